using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SharedCode.Waypoints
{
    /// <summary>
    /// Steers the owner toward the waypoint at the front of waypointList without removing it,
    /// adjusting speed, heading and bank each update.
    /// </summary>
    public class SteeringBehavior : Behavior
    {
        public SteeringBehavior(WaypointManager manager)
            : base(manager)
        {

        }

        public override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Increases or Decreases the MoveSpeed
            float originalMoveSpeed = mWaypointManager.MoveSpeed;
            float newMoveSpeed = FindMaxMoveSpeed(mWaypointManager.waypointList.Peek());
            // Speed moves toward the target by at most MaxMoveSpeedDelta per second. Example:
            // delta 100 at 0.016 s allows ±1.6 per update.
            mWaypointManager.MoveSpeed = MathHelper.Clamp(newMoveSpeed,
                originalMoveSpeed - (mWaypointManager.MaxMoveSpeedDelta * elapsedTime),
                originalMoveSpeed + (mWaypointManager.MaxMoveSpeedDelta * elapsedTime));

            // Get the current polar (angular) velocity of the sprite
            float polarVelocity = (float)Math.Atan2((double)mWaypointManager.mOwner.Velocity_Polar.Y, (double)mWaypointManager.mOwner.Velocity_Polar.X);
            polarVelocity = TurnToFace(mWaypointManager.mOwner.Position_Polar, mWaypointManager.waypointList.Peek(), polarVelocity, mWaypointManager.mWaypointListSettings.MaxAngularVelocity * elapsedTime);
            // Velocity_Polar is rebuilt as a unit vector, so its length carries no speed;
            // MoveSpeed does.
            mWaypointManager.mOwner.Velocity_Polar = new Vector2((float)Math.Cos(polarVelocity), (float)Math.Sin(polarVelocity));
            mWaypointManager.mOwner.SetYRotationToPolarVelocity();

            // The following makes objects or sprites bank like an airplane or race car
            // as they turn left and right

            Vector3 waypoint3d = Shared.Calculate3DCoordinates(mWaypointManager.waypointList.Peek());
            float distFartherWing = Vector3.Distance(mWaypointManager.mOwner.m_matRotation.Left, waypoint3d);
            float distCloserWing = Vector3.Distance(mWaypointManager.mOwner.m_matRotation.Right, waypoint3d);
            float distNose = Vector3.Distance(mWaypointManager.mOwner.m_matRotation.Forward, waypoint3d);
            float distTail = Vector3.Distance(mWaypointManager.mOwner.m_matRotation.Backward, waypoint3d);

            // Banking compares the distances from the rotation matrix's Left, Right, Forward and
            // Backward directions to the waypoint in 3D. Only exactly equal wing distances level
            // out.
            if (distFartherWing > distCloserWing)
            {
                mWaypointManager.mOwner.TiltRotationX(distNose > distTail, MathHelper.TwoPi, 0.1f);
            }
            else if (distFartherWing < distCloserWing)
            {
                mWaypointManager.mOwner.TiltRotationX(distNose < distTail, MathHelper.TwoPi, 0.1f);
            }
            else // Equal distance to both wings, properly banked/tilted
            {
                mWaypointManager.mOwner.EqualizeRotationX(0.0275f);
            }
        }

        /// <summary>
        /// Lowers speed when the waypoint lies inside either turning circle, where a full-speed
        /// turn would miss it. Example: MaxMoveSpeed 200, MaxAngularVelocity 2 gives radius 100. A
        /// MaxAngularVelocity of 0 gives an infinite radius and a speed of 0.
        /// </summary>
        private float FindMaxMoveSpeed(Vector2 waypoint)
        {
            float newMoveSpeed = mWaypointManager.MaxMoveSpeed;

            // Calculate the radius
            float turnRadius = mWaypointManager.MaxMoveSpeed / mWaypointManager.mWaypointListSettings.MaxAngularVelocity;

            // This normalizes the left and right points
            Vector2 facingTangentVector = new Vector2(mWaypointManager.mOwner.Velocity_Polar.Y, -mWaypointManager.mOwner.Velocity_Polar.X);

            // Find closest point to the destination
            float nearestTangentPointDistance = Math.Min(Vector2.Distance(waypoint, mWaypointManager.mOwner.Position_Polar + facingTangentVector * turnRadius),
                                                         Vector2.Distance(waypoint, mWaypointManager.mOwner.Position_Polar - facingTangentVector * turnRadius));

            // Check if either the left or right are within the radius
            if (nearestTangentPointDistance < turnRadius)
            {
                // Calculate the angle when arriving at the waypoint
                float distance = Vector2.Distance(mWaypointManager.mOwner.Position_Polar, waypoint);
                // Example: distance 60 gives goalAngle 30; with MaxAngularVelocity 2 the speed
                // becomes 60.
                float goalAngle = distance / 2;

                // Adjust the speed accordingly
                newMoveSpeed = mWaypointManager.mWaypointListSettings.MaxAngularVelocity * goalAngle;
            }

            return newMoveSpeed;
        }

        /// <summary>
        /// Returns an angle in [-π, π] moved at most turnSpeed toward faceThis. Example: current 0,
        /// target π/2, turnSpeed 0.1 returns 0.1. If position equals faceThis, Atan2(0, 0) is 0.
        /// </summary>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            float x = faceThis.X - position.X;
            float y = faceThis.Y - position.Y;

            // Find the angle of the vector from the current position to the position we want to rotate towards
            float desiredAngle = (float)Math.Atan2(y, x);

            // Find the difference between the angle we want and the angle we have
            float difference = WrapAngle(desiredAngle - currentAngle);

            // Do not rotate faster than the move speed
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);

            // Wrapping the difference first picks the shorter turn. Example: current 3.0, desired
            // -3.0 gives -6.0, which wraps to about 0.283.
            return WrapAngle(currentAngle + difference);
        }

        /// <summary>
        /// Loops the angle around (out of bounds proofing) if it greater or smaller than a full 360 (scary, right?)
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        private static float WrapAngle(float radians)
        {
            // Each pass shifts the value by one full turn, so far-out values need many passes. NaN
            // fails both tests and is returned unchanged.
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }
            return radians;
        }
    }
}
