using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Waypoints
{
    /// <summary>
    /// The waypoints a sprite moves through, and how it moves
    /// </summary>
    public class WaypointListSettings
    {
        public List<Vector2> m_waypoints = new List<Vector2>();
        public BehaviorType m_behaviorType = BehaviorType.Steering;
        public float MaxMoveSpeed = 100f;
        public float MaxMoveSpeedDelta = 50f;
        public float MaxAngularVelocity = MathHelper.Pi;
        // how near (in pixels) a sprite must come to a waypoint to reach it
        public float AtDestinationLimit = 5f;
    }

    /// <summary>
    /// The queue of waypoints still ahead of the sprite
    /// </summary>
    public class WaypointList : Queue<Vector2>
    {
        WaypointListSettings m_settings;

        public WaypointList(WaypointListSettings settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// (re)loads the waypoints from the settings
        /// </summary>
        public void LoadContent()
        {
            Clear();
            foreach (Vector2 waypoint in m_settings.m_waypoints)
                Enqueue(waypoint);
        }
    }

    /// <summary>
    /// Moves its owner sprite through its waypoints, in order, with its behavior
    /// </summary>
    public class WaypointManager
    {
        public SpriteBase mOwner;
        public WaypointListSettings mWaypointListSettings;
        public WaypointList waypointList;
        Behavior mBehavior;

        public float MoveSpeed { get; set; }
        public float MaxMoveSpeed { get { return mWaypointListSettings.MaxMoveSpeed; } }
        public float MaxMoveSpeedDelta { get { return mWaypointListSettings.MaxMoveSpeedDelta; } }

        public WaypointManager(WaypointListSettings settings, SpriteBase owner)
        {
            mWaypointListSettings = settings;
            mOwner = owner;
            waypointList = new WaypointList(settings);

            if (settings.m_behaviorType == BehaviorType.Linear)
                mBehavior = new LinearBehavior(this);
            else
                mBehavior = new SteeringBehavior(this);
        }

        public bool AtDestination
        {
            get { return Vector2.Distance(mOwner.Position_Polar, waypointList.Peek()) < mWaypointListSettings.AtDestinationLimit; }
        }

        public void Update()
        {
            try
            {
                if (waypointList.Count == 0)
                    return;

                if (AtDestination)
                {
                    waypointList.Dequeue();
                    if (waypointList.Count == 0)
                    {
                        mOwner.Velocity_Polar = Vector2.Zero;
                        return;
                    }
                }

                // behaviors steer a unit direction; the speed is applied after
                if (mOwner.Velocity_Polar != Vector2.Zero)
                    mOwner.Velocity_Polar = Vector2.Normalize(mOwner.Velocity_Polar);
                mBehavior.Update(Shared.mGameTime);
                mOwner.Velocity_Polar = mOwner.Velocity_Polar * MoveSpeed;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// marks the waypoints still ahead (a debugging view)
        /// </summary>
        public void Draw2DContent()
        {
            Texture2D marker = Debugging.CollisionTexture_Circle;
            if (marker == null)
                return;

            foreach (Vector2 waypoint in waypointList)
                Shared.mSpriteBatch.Draw(marker, waypoint, null, Color.White, 0f, new Vector2(marker.Width / 2, marker.Height / 2), 0.25f, SpriteEffects.None, 0f);
        }
    }
}
