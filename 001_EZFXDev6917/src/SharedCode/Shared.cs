using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EZFX.SharedCode
{
    /// <summary>
    /// Some utility functions for randomization and other things
    /// </summary>
    public class Shared
    {
        /// <summary>
        /// One generator serves every helper here and the emitter's particle counts.
        /// </summary>
        internal static Random m_Random = new Random();

        public static Random Random
        { get { return m_Random; } }
        /// <summary>
        /// Return a random value between the given values
        /// </summary>
        public static float RandomF(float minValue, float maxValue)
        {
            // Works in hundredths. RandomF(0, TwoPi) picks from 0.00 to 6.27, because Random.Next
            // excludes its upper bound. Bounds in either order work, and equal bounds return that
            // value. Truncation toward zero drops anything finer than 0.01.
            int min = (int)(minValue * 100);
            int max = (int)(maxValue * 100);
            if (min < max)
                return ((float)m_Random.Next(min, max)) * 0.01f;
            else
                return ((float)m_Random.Next(max, min)) * 0.01f;
        }

        /// <summary>
        /// Same as above, with the result returned through an out parameter.
        /// </summary>
        public static void RandomF(ref float minValue, ref float maxValue, out float result)
        {
            int min = (int)(minValue * 100);
            int max = (int)(maxValue * 100);
            if (min < max)
                result = ((float)m_Random.Next(min, max)) * 0.01f;
            else
                result = ((float)m_Random.Next(max, min)) * 0.01f;
        }

        /// <summary>
        /// Return a random value between the given values
        /// </summary>
        public static double RandomD(double minValue, double maxValue)
        {
            // Unlike RandomF, the bounds are not swapped. A minValue above maxValue makes
            // Random.Next throw, and the upper bound is never returned.
            return ((double)m_Random.Next((int)(minValue * 100), (int)(maxValue * 100))) * 0.01;
        }

        /// <summary>
        /// Return a colour in between the given values chosen at random
        /// </summary>
        public static Color RandomColor(Color minValue, Color maxValue)
        {
            int r, g, b;

            // Each channel excludes its upper bound, so 255 is never picked for a channel whose
            // bounds differ. The alpha of the inputs is not used.
            r = (minValue.R < maxValue.R) ? m_Random.Next(minValue.R, maxValue.R) : m_Random.Next(maxValue.R, minValue.R);
            g = (minValue.G < maxValue.G) ? m_Random.Next(minValue.G, maxValue.G) : m_Random.Next(maxValue.G, minValue.G);
            b = (minValue.B < maxValue.B) ? m_Random.Next(minValue.B, maxValue.B) : m_Random.Next(maxValue.B, minValue.B);

            return new Color((byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// Calculates a random position on the edge of a given circle
        /// </summary>
        public static Vector2 GetRandomPositionOnCircle(float radius, Vector2 origin)
        {
            // Calculate which angle we need
            float angle = RandomF(0, MathHelper.TwoPi);

            // Figure out the point based on the radius away from the original position
            return new Vector2(origin.X + radius * (float)Math.Sin(angle), origin.Y + radius * (float)-Math.Cos(angle));
        }

        /// <summary>
        /// Calculates a random position within a given circle
        /// </summary>
        public static Vector2 GetRandomPositionWithinCircle(float radius, Vector2 origin)
        {
            // Calculate which angle we need
            float angle = RandomF(0, MathHelper.TwoPi);

            // Get the position for the outer circle
            Vector2 outerCircle = new Vector2(origin.X + radius * (float)Math.Sin(angle), origin.Y + radius * (float)-Math.Cos(angle));

            // Calcuate the position between the 2 locations
            return GetRandomPositionBetweenTwoPoints(origin, outerCircle);
        }
        
        /// <summary>
        /// Calculates a random position on the edge of a half circle defined by origin and radius
        /// </summary>
        public static Vector2 GetRandomPositionOnHalfCircle(float radius, Vector2 origin)
        {
            // Calculate which angle we need
            float angle = RandomF(0, MathHelper.Pi);

            // Figure out the point based on the radius away from the original position
            return new Vector2(origin.X + radius * (float)Math.Sin(angle), origin.Y + radius * (float)-Math.Cos(angle));
        }

        /// <summary>
        /// This function is given a retangle and it will return a Vector2 with randomized x,y coordinates between around its edge
        /// </summary>

        public static Vector2 GetRandomPositionOnRectangle(Rectangle rectangle)
        {
            Vector2 result;

            // Each edge is picked with equal chance whatever its length: 0 top, 1 bottom, 2 left,
            // 3 right. Random.Next excludes its max, so the far end of each edge is never
            // returned.
            int whichEdge = Random.Next(0, 4);
            switch (whichEdge)
            {
                case 0:
                    result = new Vector2(Random.Next(rectangle.X, rectangle.X + rectangle.Width), rectangle.Y);
                    break;
                case 1:
                    result = new Vector2(Random.Next(rectangle.X, rectangle.X + rectangle.Width), rectangle.Y + rectangle.Height);
                    break;
                case 2:
                    result = new Vector2(rectangle.X, Random.Next(rectangle.Y, rectangle.Y + rectangle.Height));
                    break;
                default:
                    result = new Vector2(rectangle.X + rectangle.Width, Random.Next(rectangle.Y, rectangle.Y + rectangle.Height));
                    break;
            }

            return result;
        }

        /// <summary>
        /// This function is given a rectangle and it will return a Vector2 with randomized x,y coordinates within its area
        /// </summary>
        public static Vector2 GetRandomPositionWithinRectangle(Rectangle rectangle)
        {
            // Returns integer coordinates only, from X up to but not including X + Width. A zero
            // width or height returns X or Y.
            return new Vector2(Random.Next(rectangle.X, rectangle.X + rectangle.Width), Random.Next(rectangle.Y, rectangle.Y + rectangle.Height));
        }

        /// <summary>
        /// This function is given two coordinates and it will return a Vector2 with randomized x,y on the line between them
        /// </summary>
        public static Vector2 GetRandomPositionBetweenTwoPoints(Vector2 start, Vector2 end)
        {
            Vector2 result;
            GetRandomPositionBetweenTwoPoints(ref start, ref end, out result);
            return result;
        }

        /// <summary>
        /// This function is given two coordinates and it will return a Vector2 with randomized x,y on the line between them
        /// </summary>
        public static void GetRandomPositionBetweenTwoPoints(ref Vector2 start, ref Vector2 end, out Vector2 result)
        {
            // Random.Next(1, 100) gives 1 to 99, so the point lies 1% to 99% of the way and never
            // on either end point.
            float amount = Random.Next(1, 100) * 0.01f;

            Vector2 distance;
            Vector2.Subtract(ref end, ref start, out distance);

            Vector2 amountToMove;
            Vector2.Multiply(ref distance, amount, out amountToMove);

            Vector2.Add(ref start, ref amountToMove, out result);
        }

        /// <summary>
        /// Gets a random position around the edges of a triangle based on 3 given points
        /// </summary>
        public static Vector2 GetRandomPositionOnTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            // Decide which pair of points we need to get the random
            // position along the line from.
            Vector2 result;
            // Each edge has a one-in-three chance regardless of its length.
            int chosenPoints = Random.Next(0, 3);
            switch (chosenPoints)
            {
                case 0: GetRandomPositionBetweenTwoPoints(ref p1, ref p2, out result); break;
                case 1: GetRandomPositionBetweenTwoPoints(ref p2, ref p3, out result); break;
                default: GetRandomPositionBetweenTwoPoints(ref p1, ref p3, out result); break;
            }
            return result;
        }

        /// <summary>
        /// Gets a random position within a triangle based on 3 given points
        /// </summary>
        public static Vector2 GetRandomPositionWithinTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            // Get a random position along the line opposite the first point.
            Vector2 result;
            // The second call passes result as both end and output. This works because end is read
            // into the difference before result is written.
            GetRandomPositionBetweenTwoPoints(ref p2, ref p3, out result);

            // Figure out the destination by traveling along the line
            GetRandomPositionBetweenTwoPoints(ref p1, ref result, out result);
            return result;
        }

        /// <summary>
        /// Calculates a position based on its origin and where the item is looking. It then rotates around that destination from the origin
        /// </summary>
        public static Vector2 CalculateOffsetDestinationFromOriginByRotation(Vector2 origin, Vector2 destination, float rotationInDegrees)
        {
            // Work out the vector between the origin and destination
            Vector2 distance;
            Vector2.Subtract(ref destination, ref origin, out distance);

            // Convert our rotation to radians
            double angle = Math.Atan2(distance.Y, distance.X);
            // Only the direction turns; the distance is kept. Origin (0,0), destination (10,0) and
            // 90 degrees give about (0,10). Equal points return the origin.
            angle += Math.PI / 180.0 * rotationInDegrees;

            // Calculate the new offset destination
            return origin + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * distance.Length();
        }

        /// <summary>
        /// Calculates a velocity vector from a given angle and returns it
        /// </summary>
        public static Vector2 CalculateVelocityFromAngle(double angle)
        {
            // The angle is in radians; the result is a unit vector.
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Calculates a destination from an origin based on velocity and distance in units
        /// </summary>
        public static Vector3 CalculateDestinationFromOriginForVelocityAndDistance(Vector3 origin, Vector3 velocity, float distance)
        {
            // Only the direction of velocity is used, so it must be non-zero.
            return Vector3.Add(origin, Vector3.Multiply(Vector3.Normalize(velocity), distance));
        }

        /// <summary>
        /// Calculates a destination from an origin based on velocity and distance in units
        /// </summary>
        public static Vector2 CalculateDestinationFromOriginForVelocityAndDistance(Vector2 origin, Vector2 velocity, float distance)
        {
            // Same rule: velocity must be non-zero.
            return Vector2.Add(origin, Vector2.Multiply(Vector2.Normalize(velocity), distance));
        }

        /// <summary>
        /// Returns the radius scaled by the sine of a random angle
        /// </summary>
        public static float GenerateRandomFloatInCircle(float radius)
        {
            // The result lies in [-radius, radius]. Because it follows a sine, it falls near the
            // ends more often than the middle.
            return (float)(radius * Math.Sin(RandomF(0, MathHelper.TwoPi)));
        }

        public static Vector3 GetRandomPositionOnSphere(Vector3 radius, Vector3 origin)
        {
            // Each radius component scales the unit direction, so unequal components give the
            // surface of an ellipsoid.
            return origin + radius * RandomSpherePoint();
        }

        public static Vector3 GetRandomPositionOnCylinder(Vector3 radius, Vector3 origin)
        {
            // Calculate which angle we need
            float angle = RandomF(0, MathHelper.TwoPi);

            // Figure out the point based on the radius away from the original position
            float heightOffset = RandomF(0, MathHelper.TwoPi);
            // heightOffset is an angle too, so Z follows a sine over origin.Z ± radius.Z.
            return new Vector3(origin.X + radius.X * (float)Math.Sin(angle), origin.Y + radius.Y * (float)-Math.Cos(angle), origin.Z + radius.Z * (float)Math.Sin(heightOffset));
        }

        private static Vector3 RandomSpherePoint()
        {
            Vector3 v;
            v = new Vector3();
            do
            {
                // Generate a random point in a cube 0.5... -0.5...
                v.X = (float)m_Random.NextDouble() - 0.5f;
                v.Y = (float)m_Random.NextDouble() - 0.5f;
                v.Z = (float)m_Random.NextDouble() - 0.5f;
            }
            while (v.LengthSquared() == 0f);
            // The loop only rejects the zero vector, which has no direction to normalize.
            v.Normalize();
            return v;
        }

        /// <summary>
        /// 3D Calculation based on 2D coordinates
        /// </summary>
        public static Vector3 Calculate3DCoordinates(Vector2 position2D, Vector2 Viewport)
        {
            // Moves the origin to the viewport centre and flips Y to point up. With viewport
            // (800,600), screen (0,0) becomes (-400,300,0).
            return new Vector3(position2D.X - Viewport.X * 0.5f, Viewport.Y * 0.5f - position2D.Y, 0);
        }

        /// <summary>
        /// 2D Calculation based on 3D coordinates
        /// </summary>
        public static Vector2 Calculate2DCoordinates(Vector3 position3D, Vector2 Viewport)
        {
            // Inverse of Calculate3DCoordinates, with Z dropped: (-400,300,z) on an 800x600
            // viewport returns (0,0).
            return new Vector2(position3D.X + Viewport.X * 0.5f, Viewport.Y * 0.5f - position3D.Y);
        }

        /// <summary>
        /// An emitter built while this is true gets no particle array, so its other methods depend
        /// on this staying true.
        /// </summary>
        public static bool mBypassParticles = false;
    }
}
