using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharedCode.Audio;

// Linear Behavior, is going in a fixed direction, not steering to follow waypoints
// Steering Behavior, uses steering calculations to modify it's velocity to hit waypoints

namespace SharedCode.Waypoints
{
    public enum BehaviorType
    {
        /// <summary>
        /// LinearBehavior implements Linear, setting a unit velocity toward the next queued
        /// waypoint on every update.
        /// </summary>
        Linear,
        Steering,
    }
}
