/*
 * Gives waypoint movement strategies a shared base: each behavior holds the WaypointManager it
 * steers and sets the manager's speed to maximum when it is created. LinearBehavior points the
 * owner's polar velocity at the next waypoint without removing that waypoint.
 */
using System;
using Microsoft.Xna.Framework;

namespace SharedCode.Waypoints
{
    public abstract class Behavior
    {
        protected WaypointManager mWaypointManager;

        public abstract void Update(GameTime gameTime);
        protected Behavior(WaypointManager manager)
        {
            mWaypointManager = manager;
            mWaypointManager.MoveSpeed = mWaypointManager.MaxMoveSpeed;
        }
    }

    class LinearBehavior : Behavior
    {
        public LinearBehavior(WaypointManager manager)
            : base(manager)
        {

        }
        public override void Update(GameTime gameTime)
        {
            // Waypoint minus position, normalized to unit length.
            Vector2 direction = -(mWaypointManager.mOwner.Position_Polar - mWaypointManager.waypointList.Peek());
            direction.Normalize();
            mWaypointManager.mOwner.Velocity_Polar = direction;
        }
    }
}
