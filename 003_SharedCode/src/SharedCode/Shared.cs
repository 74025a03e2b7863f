#region Using Directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using EZFX;

using SharedCode.Audio;
#endregion

namespace SharedCode
{
    /// <summary>
    /// Shared holds the global game state and the math, random and text
    /// helpers used by the scenes.
    /// </summary>
    public class Shared
    {
        // The Interval enumeration is for user-friendliness.
        public enum Interval
        {
            Minutes,
            Seconds,
            Milliseconds,
        }

        /// <summary>
        /// Power-of-two values let GetSidesCollided combine sides, such as Left | Top for a point
        /// in the upper left quarter.
        /// </summary>
        [Flags]
        public enum SideCollided
        {
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            Right = 8,
        }

        /// <summary>
        /// Content, Components and GraphicsDevice read through mGame, so it must be assigned before
        /// any of them is used.
        /// </summary>
        public static Game mGame;

        /// <summary>
        /// CartesianRectangle stores a plain Rectangle but reads its Y as the top edge in a Y-up
        /// space centered on the screen. Only Bottom differs from the wrapped Rectangle.
        /// </summary>
        public struct CartesianRectangle
        {
            Rectangle m_rectangle;

            public CartesianRectangle(int X, int Y, int Width, int Height)
            {
                m_rectangle = new Rectangle(X, Y, Width, Height);
            }

            public int Top { get { return m_rectangle.Top; } }
            public int Width { get { return m_rectangle.Width; } }
            public int Height { get { return m_rectangle.Height; } }
            public int Left { get { return m_rectangle.Left; } }
            public int Right { get { return m_rectangle.Right; } }
            /// <summary>
            /// Y grows upward here, so Bottom lies Height below Top. For Bounds_Set(800, 600) the
            /// screen version has Top 300, Height 600 and Bottom -300, while Right is Left plus
            /// Width, which is 400.
            /// </summary>
            public int Bottom { get { return m_rectangle.Top - m_rectangle.Height; } }
            public Point Location { get { return m_rectangle.Location; } }
            public Point Center { get { return m_rectangle.Center; } }
            
        }

        /// <summary>
        /// These stay all zero until Bounds_Set runs, so it must run before any of the coordinate
        /// and center helpers below that read them.
        /// </summary>
        public static CartesianRectangle mBounds3D_SafeArea_Cartesian;
        public static CartesianRectangle mBounds3D_Screen_Cartesian;
        public static Rectangle mBounds2D_SafeArea;
        public static Rectangle mBounds2D_Screen;

        //////////
        #region Camera

        /// <summary>
        ///  World provides position and placement of objects within
        ///  the game world.  The objects are located along an origin of
        ///  0, 0, 0, which is relational to the center of the screen.  We
        ///  call the center of the screen a point of origin because everything
        ///  within the 3D world must be related to this point in order to
        ///  make the illusion of the world being a valid construct.  Remember
        ///  you are making a game sheet of cardboard; moving in all directions.
        /// </summary>
        public static Matrix mMatWorld;


        /// <summary>
        /// View provides the location along the 3D coordinates of the camera
        /// within the 3D world. This acts as to be like a 3D spotlight, where
        /// objects along the spotlight become illuminated through the lens.
        /// </summary>
        public static Matrix mMatView;


        /// <summary>
        /// Projection provides two things 1) it provides the map of the camera
        /// along the z-coordinate as the camera is moved forward.  As the
        /// camera is moved closer to the origin, the projection mapping then
        /// clips objects when the distances of the 3D coordinates falls below
        /// a certain distance; causing objects to be clipped.  In a sense,
        /// two people with the same vision may navigate to through that crack
        /// in the door at different distances away from the origin point.
        /// 
        /// The other thing the projection provides is the field of view.  How
        /// far or wide as the camera sweeps horizontal and vertical.  For instance,
        /// the closer two people are to looking through the crack in the door
        /// the bigger the field of view is, because they are getting closer
        /// to the door.  The field of view is much like a spot light for sight,
        /// where more of a lens can be used for illumination if the camera
        /// is placed closer to the origin.
        /// 
        /// NOTE: Just as the camera, information is almost
        /// always presented or viewed within certain framework.  An example
        /// is, in a car, we can see everything within
        /// the frame of the windows.  Outside of the window is a projection
        /// of scenery that is being brought to view.  We are thus limited to
        /// what we can see; we don't see it all.
        /// </summary>
        public static Matrix mMatProj;
        public static Matrix mMatProj_Orthographic;

        #endregion Camera

        //////////
        #region Rendering

        public static SpriteBatch mSpriteBatch;

        #endregion Rendering

        #region Timing

        /// <summary>
        /// SubtractTime(startTime), Pulsate and MoveInCircle read this, so it must hold the current
        /// frame's time before they run.
        /// </summary>
        public static GameTime mGameTime;

        #endregion Timing    

        #region Animation

        public static float mZTranslation;

		#endregion Animation

		#region Collision

		public static CollisionManager mCollisionManager;

        #endregion Collision

        #region Effects

        public static EffectsManager mEffectsManager;

        #endregion Effects

        public static AudioManager mAudioManager;

        ////////////////////////////////////
        #region Global Reference Types

        public static ContentManager Content { get { return mGame.Content; } }
        public static GameComponentCollection Components { get { return mGame.Components; } }
        public static GraphicsDevice GraphicsDevice { get { return mGame.GraphicsDevice; } }
       
        #endregion Global Reference Types

		#region Bounds Manipulation

		/// <summary>
        /// Center2D_Screen returns a 2D vector point, which
        /// represent the center of the screen in pixels.
        /// </summary>
		public static Vector2 Center2D_Screen
		{
			// This uses only Width and Height, not X and Y, so 800 by 600 gives (400, 300).
			get { return new Vector2(mBounds2D_Screen.Width * 0.50f, mBounds2D_Screen.Height * 0.50f); }
		}


        /// <summary>
        /// Center2D_SafeArea returns a 2D vector point, which
        /// represent the center of the safe area size in pixels.
        /// </summary>
        public static Vector2 Center2D_SafeArea
        {
            // This is half the safe area's size, not its position on screen. An 80 percent safe
            // area of 800 by 600 gives (320, 240), while the safe area's own middle sits at (400,
            // 300).
            get { return new Vector2(mBounds2D_SafeArea.Width * 0.50f, mBounds2D_SafeArea.Height * 0.50f); }
        }


        /// <summary>
        /// Sets the bounding area for the SafeArea and the overall value
        /// for the screen, using the width and height for the overall
        /// bounding value
        /// </summary>
        /// <param name="width">Width of the screen window</param>
        /// <param name="height">Height of the screen window</param>
        public static void Bounds_Set(int width, int height)
        {
            try
            {
				mBounds2D_Screen = new Rectangle(0, 0, width, height);
				// The safe area is inset 10 percent on every side and spans 80 percent of each
				// dimension. 800 by 600 gives (80, 60, 640, 480), and the Cartesian safe area
				// below has left -320, top 240 and bottom -240.
				mBounds2D_SafeArea = new Rectangle((int)(width * 0.1f), (int)(height * 0.1f), (int)(width * 0.8f), (int)(height * 0.8f));

				// The 3D rectangles are centered on the origin, so 800 by 600 gives left -400 and
				// top 300.
				mBounds3D_Screen_Cartesian = new CartesianRectangle(
                    (int)(-width * 0.50f), (int)(height * 0.50f), width, height);

                mBounds3D_SafeArea_Cartesian = new CartesianRectangle(
                    (int)(-width * 0.4f), (int)(height * 0.4f), 
                    (int)(width * 0.8f), (int)(height * 0.8f));

            }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        #endregion Bounds Manipulation

        //////////
        #region Random Number

        public static Random mRandom = new Random();

        /// <summary>
        /// RandomF returns a float value between
        /// the given values, with a precision of three
        /// decimal places.  Random is only instanced
        /// once within the game.  An example
        /// of creating random is as follows:
        /// 
        /// foreach ( Entity entity in entitySystem )
        ///   entity.RandomDirection = Shared.RandomF( 5.0f, 15.0f );
        /// </summary>
        /// <param name="minValue">float minimum value limit</param>
        /// <param name="maxValue">float maximum value limit</param>
        /// <returns>float</returns>
        public static float RandomF(float minValue, float maxValue)
        {
            // Convert to an interger using a power of 1,000.
            // This is because the point value is arbitrary so
            // decimals points should be no larger than 3 in length.
            int i_minValue = (int)(minValue * 1000);
            // Scaling by 1000 and casting truncates toward zero, so only three decimals survive.
            // Magnitudes must stay well below about 2,147,483 for the scaled value to fit an int.
            // Random.Next excludes its upper bound, so RandomF(5, 15) yields 5.000 to 14.999.
            // Equal bounds return the minimum, and a minimum above the maximum makes Random.Next
            // throw.
            int i_maxValue = (int)(maxValue * 1000);

            // Instanced class Random has been instanced as mRandom
            int i_randomInterger = mRandom.Next(i_minValue, i_maxValue);

            // Convert back to a float value.
            return (i_randomInterger * 0.001f);
        }

        #endregion Random Number

        //////////
        #region Point2Vector Calculation

        public static Point Vector2ToPoint(Vector2 vector, Rectangle ScreenBounds)
        {
            // Dividing by 1 / Right is the same as multiplying by Right, so a 0 to 1 position
            // becomes pixels: 0.5 across 800 gives 400. The result is truncated to int.
            return new Point((int)(vector.X / ((double)1 / ScreenBounds.Right)), (int)(vector.Y / ((double)1 / ScreenBounds.Bottom)));
        }

        public static Vector2 PointToVector2(Point point, Rectangle ScreenBounds)
        {
            // This is the inverse of Vector2ToPoint, so 400 across 800 gives 0.5.
            return new Vector2(point.X * ((float)1 / ScreenBounds.Right), point.Y * ((float)1 / ScreenBounds.Bottom));
        }

        public static Rectangle PointToRect(Point point)
        {
            // The 45 by 55 box puts the point near its middle, since 22 and 27 are the halves
            // rounded down.
            return new Rectangle(point.X - 22, point.Y - 27, 45, 55);
        }

        #endregion Point2Vector Calculation

        #region Screen and Pixel Coordinates
        // Screen coordinates, which are normalized, and pixel coordinates.
        //
        // Vectors that represent screen proportions per screen values. Vectors
        // that represent a specific pixel on screen.

        public static Vector2 Coordinates_ScreenToPixels_Vector2(Vector2 screen)
        {
            // Normalized 0 to 1 input maps to the full screen size, so 0.25 of 800 gives 200.
            return new Vector2(screen.X * mBounds2D_Screen.Width, screen.Y * mBounds2D_Screen.Height);
        }

        public static Vector2 Coordinates_PixelsToScreen_Vector2(Vector2 pixels)
        {
            // Pixels become 0 to 1 fractions of the screen, so 200 of 800 gives 0.25.
            return new Vector2((float)((1.0f / mBounds2D_Screen.Width) * pixels.X), ((1.0f / mBounds2D_Screen.Height) * pixels.Y));
        }

        public static Rectangle PointToRect(Point point, Rectangle spriteRect)
        {
            return new Rectangle(point.X - 22, point.Y - 27, 45, 55);
        }

        #endregion Screen and Pixel Coordinates

        //////////
        #region 3D and 2D Coordinate Translations

        public static Vector3 Calculate3DCoordinates(Vector2 position2D)
        {
            // This turns a top-left, Y-down pixel into a centered, Y-up point with Z 0. On 800 by
            // 600, (0,0) becomes (-400,300,0) and (400,300) becomes the origin.
            return new Vector3((position2D.X - (float)mBounds2D_Screen.Width * 0.50f), ((float)mBounds2D_Screen.Height * 0.50f) - position2D.Y, 0.0f);
        }

        public static Vector2 Calculate2DCoordinates(Vector3 position3D)
        {
            // This is the inverse of Calculate3DCoordinates; Z is dropped.
            return new Vector2(position3D.X + (float)mBounds2D_Screen.Width * 0.50f, ((float)mBounds2D_Screen.Height * 0.50f) + -position3D.Y);
        }

        #endregion 3D and 2D Coordinate Translations

        //////////
        #region Bottom Bounds Check

        public static bool CheckBoundsX(Rectangle rect, Rectangle bounds)
        {
            // This is true when the rectangle pokes past the left or right edge. Resting exactly
            // on an edge counts as inside.
            return (rect.Left < bounds.Left || rect.Right > bounds.Right);
        }

        public static bool CheckBoundsY(Rectangle rect, Rectangle bounds)
        {
            // The same test is applied to Y in screen coordinates, where Top is the smaller value.
            return (rect.Top < bounds.Top || rect.Bottom > bounds.Bottom);
        }

        #endregion Bottom Bounds Check

        /// <summary>
        /// targetPosition is a 0 to 1 screen fraction and, after conversion, is treated as the
        /// target's center.
        /// </summary>
        public static bool IsPointInTarget(Point mousePosition, Vector2 targetPosition, Rectangle targetRect, Rectangle ScreenBounds)
        {
            Point targetTopLeftPosition = Vector2ToPoint(targetPosition, ScreenBounds);

            int addPadding = 1;

            // Integer halving and the one-pixel padding on each side shrink the hit area, so a 45
            // wide target centered at 400 accepts X from 380 to 420.
            if (mousePosition.X > targetTopLeftPosition.X - (targetRect.Width / 2) + addPadding
            && mousePosition.X < targetTopLeftPosition.X + (targetRect.Width / 2) - addPadding
            && mousePosition.Y > targetTopLeftPosition.Y - (targetRect.Height / 2) + addPadding
            && mousePosition.Y < targetTopLeftPosition.Y + (targetRect.Height / 2) - addPadding)
            {
                return (true);
            }

            return (false);
        }


        /// <summary>
        /// Corners come clockwise on a Y-down screen: top left, top right, bottom right, bottom
        /// left.
        /// </summary>
        public static Vector2[] GetCornersForRectangle(Rectangle rectangle)
        {
            return new Vector2[] 
            { 
                new Vector2((float)rectangle.Left, (float)rectangle.Top),
                new Vector2((float)rectangle.Right, (float)rectangle.Top),
                new Vector2((float)rectangle.Right, (float)rectangle.Bottom),
                new Vector2((float)rectangle.Left, (float)rectangle.Bottom),
            };
        }

        /// <summary>
        /// Here the rectangle's Y is its top in Y-up space, so the bottom corners lie Height below
        /// it rather than above.
        /// </summary>
        public static Vector2[] GetCornersForRectangle_Cartesian(Rectangle rectangle)
        {
            return new Vector2[] 
            { 
                new Vector2((float)rectangle.Left, (float)rectangle.Top), // TL
                new Vector2((float)rectangle.Right, (float)rectangle.Top), // TR
                new Vector2((float)rectangle.Right, (float)rectangle.Top - rectangle.Height), // BR
                new Vector2((float)rectangle.Left, (float)rectangle.Top - rectangle.Height), // BL
            };
        }

        /// <summary>
        /// Comparisons are strict, so a point on an edge or on a center line is left out of that
        /// half. A point can set two flags at once, such as Left and Top.
        /// </summary>
        public static SideCollided GetSidesCollided(Vector2 sourcePoint, Rectangle targetRect)
        {
            Vector2 targetCenter = new Vector2((float)targetRect.Center.X, (float)targetRect.Center.Y);

            SideCollided sideCollided = SideCollided.None;

            // Left half
            if (sourcePoint.X > targetRect.Left 
                && sourcePoint.X < targetCenter.X 
                && sourcePoint.Y > targetRect.Top 
                && sourcePoint.Y < targetRect.Bottom)
            {
                sideCollided |= SideCollided.Left;
            }

            // Top half
            if (sourcePoint.X > targetRect.Left 
                && sourcePoint.X < targetRect.Right 
                && sourcePoint.Y > targetRect.Top 
                && sourcePoint.Y < targetCenter.Y)
            {
                sideCollided |= SideCollided.Top;
            }

            // Right half
            if (sourcePoint.X > targetCenter.X 
                && sourcePoint.X < targetRect.Right 
                && sourcePoint.Y > targetRect.Top 
                && sourcePoint.Y < targetRect.Bottom)
            {
                sideCollided |= SideCollided.Right;
            }

            // Bottom half
            if (sourcePoint.X > targetRect.Left 
                && sourcePoint.X < targetRect.Right 
                && sourcePoint.Y > targetCenter.Y 
                && sourcePoint.Y < targetRect.Bottom)
            {
                sideCollided |= SideCollided.Bottom;
            }

            return (sideCollided);
        }

        public static SideCollided GetSideCollided(Vector2 sourcePoint, Rectangle targetRect)
        {
            // Only one side is returned, tried in the order Top, Left, Right, Bottom, so a point
            // in the upper left quarter gives Top. Edges are included but the center lines are
            // not, so the exact center gives None.
            Vector2 targetCenter = new Vector2((float)targetRect.Center.X, (float)targetRect.Center.Y);

            // Top half
            if (sourcePoint.Y >= targetRect.Top
                && sourcePoint.Y < targetCenter.Y
                && sourcePoint.X >= targetRect.Left
                && sourcePoint.X <= targetRect.Right)
            {
                return (SideCollided.Top);
            }
            else if (sourcePoint.X >= targetRect.Left
                && sourcePoint.X < targetCenter.X
                && sourcePoint.Y >= targetRect.Top
                && sourcePoint.Y <= targetRect.Bottom)
            {
                return (SideCollided.Left);
            }
            else if (sourcePoint.X > targetCenter.X
                && sourcePoint.X <= targetRect.Right
                && sourcePoint.Y >= targetRect.Top
                && sourcePoint.Y <= targetRect.Bottom)
            {
                return (SideCollided.Right);
            }
            else if (sourcePoint.Y <= targetRect.Bottom
                && sourcePoint.Y > targetCenter.Y
                && sourcePoint.X >= targetRect.Left
                && sourcePoint.X <= targetRect.Right)
            {
                return (SideCollided.Bottom);
            }

            return (SideCollided.None);
        }

        /// <summary>
        /// The test is strict, so points on the border are outside, unlike IsVectorInRect which
        /// includes them.
        /// </summary>
        public static bool IsPointInRect(Point point, Rectangle rect)
        {
            return ( point.X > rect.Left 
                && point.X < rect.Right
                && point.Y > rect.Top 
                && point.Y < rect.Bottom);
        }

        public static bool IsVectorInRect(Vector2 position, Rectangle rect)
        {
            return ( position.X >= rect.Left
                && position.X <= rect.Right
                && position.Y >= rect.Top
                && position.Y <= rect.Bottom );
        }

        /// <summary>
        /// Touching circles do not count: centers 10 apart with radii 4 and 6 give 100, which is
        /// not below 100, so the result is false.
        /// </summary>
        public static bool CirclesColliding(Vector2 sourcePosition, float sourceRadius, Vector2 targetPosition, float targetRadius)
        {
            float deltaX = targetPosition.X - sourcePosition.X;
            float deltaY = targetPosition.Y - sourcePosition.Y;

            // The sum of the radii define how close to the 
            // the center point (position of each sprite) allowed
            float sumRadii = sourceRadius + targetRadius;

            // Measuring the squared distance between the two position vectors and
            // comparing it to the squared sum of the radii avoids a square root.

            if (((deltaX * deltaX) + (deltaY * deltaY)) < (sumRadii * sumRadii))
            {
                return (true);
            }

            return (false);
        }
        /// <summary>
        /// Z is ignored and the edges count as inside.
        /// </summary>
        public static bool IsVectorInRectangle(Vector3 objectPosition, Rectangle targetRect)
        {
            if (objectPosition.X >= targetRect.X
                && objectPosition.X <= targetRect.X + targetRect.Width
                && objectPosition.Y >= targetRect.Y
                && objectPosition.Y <= targetRect.Y + targetRect.Height)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// In the Y-up space Bottom is the smaller Y, so Y must lie from Bottom up to Top.
        /// </summary>
        public static bool IsVectorInCartesianRectangle(Vector3 objectPosition, CartesianRectangle targetRect)
        {
            if (objectPosition.X >= targetRect.Left
                && objectPosition.X <= targetRect.Right
                && objectPosition.Y >= targetRect.Bottom
                && objectPosition.Y <= targetRect.Top)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// This is true when any corner of source lies inside target, edges included. A source that
        /// covers target entirely, or crosses it without a corner inside, gives false.
        /// </summary>
        public static bool IsCartesianRectInCartesianRectangle(CartesianRectangle sourceRect, CartesianRectangle targetRect)
        {
            // Top Left
            if (sourceRect.Left >= targetRect.Left
                && sourceRect.Left <= targetRect.Right
                && sourceRect.Top >= targetRect.Bottom
                && sourceRect.Top <= targetRect.Top)
            {
                return (true);
            }
            // Top Right
            else if (sourceRect.Right >= targetRect.Left
                && sourceRect.Right <= targetRect.Right
                && sourceRect.Top >= targetRect.Bottom
                && sourceRect.Top <= targetRect.Top)
            {
                return (true);
            }
            // Bottom Left
            else if (sourceRect.Left >= targetRect.Left
                && sourceRect.Left <= targetRect.Right
                && sourceRect.Bottom >= targetRect.Bottom
                && sourceRect.Bottom <= targetRect.Top)
            {
                return (true);
            }
            // Bottom Right
            else if (sourceRect.Right >= targetRect.Left
                && sourceRect.Right <= targetRect.Right
                && sourceRect.Bottom >= targetRect.Bottom
                && sourceRect.Bottom <= targetRect.Top)
            {
                return (true);
            }
            return (false);
        }


        public enum Corner
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            None
        }

        /// <summary>
        /// The first corner of source found inside target wins, in the order top left, top right,
        /// bottom left, bottom right. Edges are included, so rectangles that only share an edge
        /// still report a corner.
        /// </summary>
        public static Corner GetRectangleCornerInRectangle(Rectangle sourceRect, Rectangle targetRect)
        {
            // Top Left
            if (sourceRect.X >= targetRect.X
                && sourceRect.X <= targetRect.X + targetRect.Width
                && sourceRect.Y >= targetRect.Y
                && sourceRect.Y <= targetRect.Y + targetRect.Height)
            {
                return (Corner.TopLeft);
            }
            // Top Right
            else if (sourceRect.Right >= targetRect.X
                && sourceRect.Right <= targetRect.X + targetRect.Width
                && sourceRect.Y >= targetRect.Y
                && sourceRect.Y <= targetRect.Y + targetRect.Height)
            {
                return (Corner.TopRight);
            }
            // Bottom Left
            else if (sourceRect.X >= targetRect.X
                && sourceRect.X <= targetRect.X + targetRect.Width
                && sourceRect.Bottom >= targetRect.Y
                && sourceRect.Bottom <= targetRect.Y + targetRect.Height)
            {
                return (Corner.BottomLeft);
            }
            // Bottom Right
            else if (sourceRect.Right >= targetRect.X
                && sourceRect.Right <= targetRect.X + targetRect.Width
                && sourceRect.Bottom >= targetRect.Y
                && sourceRect.Bottom <= targetRect.Y + targetRect.Height)
            {
                return (Corner.BottomRight);
            }
            return (Corner.None);
        }

        /// <summary>
        /// This shares the corner rule, so a source that wholly covers target gives false.
        /// </summary>
        public static bool IsRectangleInRectangle(Rectangle sourceRect, Rectangle targetRect)
        {
            if (GetRectangleCornerInRectangle(sourceRect, targetRect) != Corner.None)
                return (true);

            return (false);
        }

        /// <summary>
        /// RotatedRectangle keeps the four edges of a rectangle after rotation, for edge-crossing
        /// tests.
        /// </summary>
        public struct RotatedRectangle
        {
            public enum RotationOrigin
            {
                Center,
                TopLeft,
                TopRight,
                BottomLeft,
                BottomRight
            }

            public Line Top;
            public Line Right;
            public Line Left;
            public Line Bottom;

            /// <summary>
            /// The corners are rotated about the chosen origin and joined into four edge lines.
            /// Left and Right run from the top corners down, and Top and Bottom run from the left
            /// corners across.
            /// </summary>
            public RotatedRectangle( Rectangle rectangle, float rotation, RotationOrigin rotationOrigin)
            {
                // The top left corner is the default point of rotation.

                Vector2 arbitraryPoint = new Vector2((float)rectangle.Left, (float)rectangle.Top);

                // TopLeft has no case because the default already holds the top left corner.
                switch (rotationOrigin)
                {
                    case RotationOrigin.TopRight: arbitraryPoint = new Vector2((float)rectangle.Right, (float)rectangle.Y); break;
                    case RotationOrigin.BottomLeft: arbitraryPoint = new Vector2((float)rectangle.Left, (float)rectangle.Bottom); break;
                    case RotationOrigin.BottomRight: arbitraryPoint = new Vector2((float)rectangle.Right, (float)rectangle.Bottom); break;
                    case RotationOrigin.Center: arbitraryPoint = new Vector2((float)rectangle.Center.X, (float)rectangle.Center.Y); break;
                }

                Vector2 topLeft = RotateAroundPoint(new Vector2((float)rectangle.Left, (float)rectangle.Top), arbitraryPoint, rotation);
                Vector2 topRight = RotateAroundPoint(new Vector2((float)rectangle.Right, (float)rectangle.Top), arbitraryPoint, rotation);
                Vector2 bottomLeft = RotateAroundPoint(new Vector2((float)rectangle.Left, (float)rectangle.Bottom), arbitraryPoint, rotation);
                Vector2 bottomRight = RotateAroundPoint(new Vector2((float)rectangle.Right, (float)rectangle.Bottom), arbitraryPoint, rotation);

                Top = new Line(topLeft, topRight);
                Bottom = new Line(bottomLeft, bottomRight);
                Left = new Line(topLeft, bottomLeft);
                Right = new Line(topRight, bottomRight);
            }

            /// <summary>
            /// The crossing point is discarded here; only the yes or no answer is kept.
            /// </summary>
            public bool IntersectsWith(RotatedRectangle target)
            {
                Vector2? intersection = null;

                return (IntersectsWith(target, out intersection));
            }

            /// <summary>
            /// Every edge of this rectangle is tested against every edge of the target, and the
            /// first crossing found in the order written is returned. Only edge crossings count, so
            /// a rectangle lying wholly inside the other crosses no edge and gives false.
            /// </summary>
            public bool IntersectsWith(RotatedRectangle target, out Vector2? intersection)
            {
                if (Shared.LineIntersectLine(Top, target.Top, out intersection)) return (true);
                if (Shared.LineIntersectLine(Top, target.Left, out intersection)) return (true);
                if (Shared.LineIntersectLine(Top, target.Right, out intersection)) return (true);
                if (Shared.LineIntersectLine(Top, target.Bottom, out intersection)) return (true);

                if (Shared.LineIntersectLine(Left, target.Top, out intersection)) return (true);
                if (Shared.LineIntersectLine(Left, target.Left, out intersection)) return (true);
                if (Shared.LineIntersectLine(Left, target.Right, out intersection)) return (true);
                if (Shared.LineIntersectLine(Left, target.Bottom, out intersection)) return (true);

                if (Shared.LineIntersectLine(Right, target.Top, out intersection)) return (true);
                if (Shared.LineIntersectLine(Right, target.Left, out intersection)) return (true);
                if (Shared.LineIntersectLine(Right, target.Right, out intersection)) return (true);
                if (Shared.LineIntersectLine(Right, target.Bottom, out intersection)) return (true);

                if (Shared.LineIntersectLine(Bottom, target.Top, out intersection)) return (true);
                if (Shared.LineIntersectLine(Bottom, target.Left, out intersection)) return (true);
                if (Shared.LineIntersectLine(Bottom, target.Right, out intersection)) return (true);
                if (Shared.LineIntersectLine(Bottom, target.Bottom, out intersection)) return (true);

                return (false);
            }
        }

        /// <summary>
        /// Both rectangles turn about their own top left corner rather than their center, so the
        /// same rotation swings a larger rectangle's far corners further.
        /// </summary>
        public static bool CheckCollisionRotatedRectangles(Rectangle rectA, float rotationA, Rectangle rectB, float rotationB, out Vector2? pointOfCollision)
        {
            RotatedRectangle rotatedRectA = new RotatedRectangle(rectA, rotationA, RotatedRectangle.RotationOrigin.TopLeft);
            RotatedRectangle rotatedRectB = new RotatedRectangle(rectB, rotationB, RotatedRectangle.RotationOrigin.TopLeft);

            return (rotatedRectA.IntersectsWith(rotatedRectB, out pointOfCollision));
        }

        /// <summary>
        /// The point is moved so the origin sits at zero, rotated about the axis, then moved back.
        /// CreateFromAxisAngle expects a unit-length axis.
        /// </summary>
        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 originPoint, Vector3 rotationAxis, float radiansToRotate)
        {
            Vector3 result = point - originPoint;
            result = Vector3.Transform(result, Matrix.CreateFromAxisAngle(rotationAxis, radiansToRotate));
            result = result + originPoint;

            return (result);
        }

        /// <summary>
        /// This works in polar form: the offset from origin keeps its length and its Atan2 angle
        /// gains rotation. For point (10,0) about (0,0) with a rotation of half pi, the result is
        /// about (0,10), which is clockwise on a screen whose Y grows downward.
        /// </summary>
        public static Vector2 RotateAroundPoint(Vector2 point, Vector2 origin, float rotation)
        {
            // A point sitting on the origin has no angle to turn, so it is returned as it is.
            var point2MatchesOrigin = point - origin;
            if (point2MatchesOrigin == Vector2.Zero) 
                return (point);

            float globalAngle = (float)Math.Atan2(point2MatchesOrigin.Y, point2MatchesOrigin.X);
            globalAngle += rotation;

            point2MatchesOrigin = point2MatchesOrigin.Length() * new Vector2((float)Math.Cos(globalAngle), (float)Math.Sin(globalAngle));

            return (point2MatchesOrigin + origin);
        }

        public struct Line
        {
            public Vector2 Start;
            public Vector2 End;
            public Line(Vector2 start, Vector2 end)
            {
                Start = start;
                End = end;
            }
        }

        public static bool LineIntersectLine(Line lineA, Line lineB, out Vector2? intersection)
        {
            intersection = null;

            // The segments are handled parametrically. u is the fraction along lineA and v the
            // fraction along lineB where the two infinite lines meet, and d is the cross product
            // of their directions. For A from (0,0) to (10,0) and B from (5,-5) to (5,5), d is 100
            // and ua and ub are both 50. So u and v are 0.5 and the crossing is (5,0).
            float d = (((lineB.End.Y - lineB.Start.Y) * (lineA.End.X - lineA.Start.X)) - ((lineB.End.X - lineB.Start.X) * (lineA.End.Y - lineA.Start.Y)));
            float ua = (((lineB.End.X - lineB.Start.X) * (lineA.Start.Y - lineB.Start.Y)) - ((lineB.End.Y - lineB.Start.Y) * (lineA.Start.X - lineB.Start.X)));
            float ub = (((lineA.End.X - lineA.Start.X) * (lineA.Start.Y - lineB.Start.Y)) - ((lineA.End.Y - lineA.Start.Y) * (lineA.Start.X - lineB.Start.X)));

            // A zero d means the segments are parallel or lie on one line. This branch always
            // returns false, so overlapping collinear edges never count as an intersection and
            // intersection stays null.
            if (d == 0.0f)
            {
                return (ua == 0.0f && ub == 0.0f && false);
            }

            float u = ua / d;
            float v = ub / d;

            // Both fractions must fall between 0 and 1 inclusive, so segments that only touch at
            // an endpoint still count. The point is rebuilt from lineA alone.
            if (u >= 0.0f && u <= 1.0f && v >= 0.0f && v <= 1.0f)
            {
                intersection = new Vector2(
                    lineA.Start.X + (u * (lineA.End.X - lineA.Start.X)),
                    lineA.Start.Y + (u * (lineA.End.Y - lineA.Start.Y)));

                return (true);
            }
            return (false);
        }

        /// <summary>
        /// RandomVector returns a Vector2 from the offset sent.  It produces
        /// a random offset between -offsetAmount and offsetAmount on each
        /// axis and adds it to the current position.
        /// </summary>
        /// <param name="current">Vector2 - Current x,y vector position</param>
        /// <returns>Vector2</returns>
        public static Vector2 RandomVector(Vector2 current, float offsetAmount)
        {
            // Each axis gets its own independent offset, so the result falls in a square around
            // current, not a circle.
            return (current +
                new Vector2((float)Shared.RandomBetween(-offsetAmount, offsetAmount),
                    (float)Shared.RandomBetween(-offsetAmount, offsetAmount)));
        }

        /// <summary>
        /// RandomVector returns a Vector3 from the offset sent.  It produces
        /// a random offset between -offsetAmount and offsetAmount on the
        /// X and Y axis and adds it to the current position.  The third
        /// position holds the Vector Z height.
        /// </summary>
        /// <param name="current">Vector3 - Current x,y,z vector position</param>
        /// <returns>Vector3</returns>
        public static Vector3 RandomVector(Vector3 current, float offsetAmount)
        {
            // Z is left as given; only X and Y are offset.
            return (current +
                new Vector3((float)Shared.RandomBetween(-offsetAmount, offsetAmount),
                    (float)Shared.RandomBetween(-offsetAmount, offsetAmount), 0f));
        }

        /// <summary>
        /// RandomBetween returns a random value between the min and
        /// max value parameters, using Random.NextDouble scaled to
        /// the range.
        /// </summary>
        /// <param name="min">Float - Given Miniumum</param>
        /// <param name="max">Float - Given Maximum</param>
        /// <returns></returns>
        public static float RandomBetween(float min, float max)
        {
            // NextDouble is at least 0 and below 1, so the result lies in [min, max). With min
            // above max the same formula simply runs the range backward.
            return (min + (float)mRandom.NextDouble() * (max - min));
        }

        /// <summary>
        /// RandomBetween_NextInt returns a random whole value between the min and max
        /// parameters.  When min is not smaller than max, the range is negated
        /// before calling Random.Next and the result is negated back.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float RandomBetween_NextInt(int min, int max)
        {
            // Equal bounds return min, since Random.Next returns its lower bound when both are
            // equal. With min 5 and max 2, the negated call draws -5 to -3, giving 3 to 5, so the
            // range then includes min and excludes max. The result is always a whole number,
            // returned as a float.
            return (min < max ? mRandom.Next(min, max) : -mRandom.Next(-min, -max));
        }


        /// <summary>
        /// SplitAtIndex wraps text into lines of at least splitIndex characters, breaking only
        /// between words, and adds 20 to yOffset per output line. With splitIndex 10, "the quick
        /// brown fox" becomes "the quick \nbrown fox \n", yOffset grows by 40 and lines grows by 4.
        /// </summary>
        public static string SplitAtIndex(string line, int splitIndex, ref int yOffset, ref int lines)
        {
            try
            {
                line = line.Trim();

                // Spaces become '|' before splitting, so a '|' already in the text also breaks
                // words. A run of spaces yields empty words that each add one space.
                line = line.Replace(" ", "|");

                string[] words = line.Split('|');
                string formattedLines = "";
                string lineToAdd = "";

                foreach (string word in words)
                {
                    // lines grows once per word, not once per output line.
                    lines++;

                    lineToAdd += word + " ";
                    // Limit at what we would consider
                    // a splitable index
                    if (lineToAdd.Length >= splitIndex) 
                    {
                        // Organize our new list of lines to parse
                        // out and use
                        formattedLines += lineToAdd + "\n";

                        // Quit if you find our directives
                        if (lineToAdd.Contains("----------------------------------------"))
                        {
                            // Once a flushed line holds a run of forty dashes, the remaining words
                            // are dropped.
                            break;
                        }
                        lineToAdd = ""; // Reset line to add.
                    }
                }

                // Any words left over form a final line shorter than splitIndex.
                if (lineToAdd.Length > 0 && lineToAdd.Length < splitIndex)
                {
                    formattedLines += lineToAdd + "\n";
                }

                // How many new lines have we created to offset our
                // yOffset which is used to offset our reported position
                int newLineIndex = 0;
                // Each pass adds 20 and moves to the next newline, and the loop ends when the
                // newline found is the last one, so n lines add 20 times n. formattedLines always
                // ends with a newline here, because the last word leaves either a flushed line or
                // a remainder added above.
                do
                {
                    yOffset += 20;
                    newLineIndex = formattedLines.IndexOf("\n", newLineIndex + 1);

                    // Exit when we have reached the last new line
                } while (formattedLines.IndexOf("\n", newLineIndex) != formattedLines.LastIndexOf("\n"));

                // Return our formatted lines
                return (formattedLines);
            }
            catch (Exception e) { Error.Write_Ex(e); }

            // Exit!!
            return (line);
        }

        /// <summary>
        /// Each character is measured on its own and the widths are summed, so spacing and kerning
        /// between characters are not counted. Characters are kept while the running total stays
        /// below maxWidth, and the first one that reaches it ends the text.
        /// </summary>
        public static string TrimSpriteFontString(SpriteFont font, string text, float maxWidth)
        {
            try
            {
                float totalChar = 0;

                char[] words = text.ToCharArray();
                text = "";

                foreach (char word in words)
                {
                    totalChar += font.MeasureString(word.ToString()).X;
                    if (totalChar < maxWidth)
                    {
                        text += word;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception e) { Error.Write_Ex(e); }
            return (text);
        }

		public static int SubtractTime(TimeSpan startTime)
		{
			return (SubtractTime(mGameTime.TotalGameTime, startTime));
		}

        /// <summary>
        /// Only the Minutes, Seconds and Milliseconds components are summed, so whole hours and
        /// days fall out: a span of 1:02:03.004 gives 123004. A start later than current gives a
        /// negative result.
        /// </summary>
        public static int SubtractTime(TimeSpan currentTime, TimeSpan startTime)
       {
           TimeSpan span1 = currentTime.Subtract(startTime);

            return (span1.Minutes * 60000)
                 + ((currentTime.Subtract(startTime).Seconds) * 1000)
                 + (currentTime.Subtract(startTime).Milliseconds);
        }

        // Returns the total milliseconds between the two times through
        // an out parameter.
        public static void SubtractTime(ref TimeSpan currentTime, ref TimeSpan startTime, out Double result)
        {
            // TotalMilliseconds keeps hours, days and fractions of a millisecond, unlike the int
            // overloads.
            result = currentTime.Subtract(startTime).TotalMilliseconds;
        }

		/// <summary>
		/// mFrameRate holds the number of frames drawn during the last
        /// second, as counted by FrameRate_UpdateDrawCount and
        /// recalculated in FrameRate_Update.
		/// </summary>
        public static int mFrameRate = 0;
        /// <summary>
        /// FrameRate_UpdateDrawCount counts this up on each draw, and FrameRate_Update clears it
        /// when the second rolls over.
        /// </summary>
        private static int mFrameCounter = 0;
        private static TimeSpan mFrameRate_ElapsedTime;

        public static void GC_UpdateTotal()
        {
        }

		public static void FrameRate_Update(GameTime gameTime)
		{
			try
			{
				mFrameRate_ElapsedTime += gameTime.ElapsedGameTime;

                // The comparison is strict, so exactly one second of elapsed time waits for the
                // next update. Subtracting one second instead of resetting keeps the leftover time
                // for the next count.
                if (mFrameRate_ElapsedTime > TimeSpan.FromSeconds(1))
                {
                    mFrameRate_ElapsedTime -= TimeSpan.FromSeconds(1);
                    mFrameRate = mFrameCounter;
                    mFrameCounter = 0;
                }

			}
			catch (Exception e) { Error.Write_Ex(e); }
		}

		public static void FrameRate_UpdateDrawCount()
		{
			mFrameCounter++;
		}


		/// <summary>
		/// GenerateRandomPositionBetweenPoints returns a 2D Vector with a random X
		/// between the X values of the two points and a random Y between their
		/// Y values.  When a from value is larger than its to value, the
		/// random value is negated.
		/// </summary>
		/// <returns>Vector2 - Random position between the two points.</returns>
		public static Vector2 GenerateRandomPositionBetweenPoints(Vector2 pointFrom, Vector2 pointTo)
		{
			try
			{
				// We presume that our position X will be larger to the right.
				// Try to keep within the range, and if you can't then see below.

				// Create a defaul variable for storing our value while
				// we determine how to store the real value
				float xPos = 0;

				// When from is not below to, the random value is drawn between to and from and
				// then negated, so X from 10 to 2 gives -9.999 to -2. Equal values also take this
				// branch, so 5 and 5 give -5.
				if (pointFrom.X < pointTo.X)
				{
					// When pointFrom.X is smaller then we can add it naturally
					xPos = RandomF(pointFrom.X, pointTo.X);
				}
				else
				{
					// When pointFrom.X is larger, we subtract it now
					xPos = -RandomF(pointTo.X, pointFrom.X);
				}

				float yPos = 0;

                if (pointFrom.Y < pointTo.Y)
                {
                    yPos = RandomF(pointFrom.Y, pointTo.Y);
                }
                else
                {
                    yPos = -RandomF(pointTo.Y, pointFrom.Y);
                }
                return (new Vector2(xPos, yPos));
			}
			catch (Exception e) { Error.Write_Ex(e); }

			return (Vector2.Zero);
		}


        /// <summary>
        /// GenerateRandomPositionBetweenPointsV3 returns a random position based on the
        /// X, Y, and Z positions sent using a Vector3 from the points.
        /// 
        /// Each axis is randomized separately between the values of the two points.
        /// </summary>
        /// <param name="pointFrom"></param>
        /// <param name="pointTo"></param>
        /// <returns></returns>
		public static Vector3 GenerateRandomPositionBetweenPointsV3(Vector3 pointFrom, Vector3 pointTo)
		{
			try
			{
				// We presume that our position X will be larger to the right.
				// Try to keep within the range, and if you can't then see below.

				// Create a defaul variable for storing our value while
				// we determine how to store the real value
				float xPos = 0;

				// Each axis follows the same rule as the 2D version, including the negation when
				// from is not below to.
				if (pointFrom.X < pointTo.X)
				{
					// When pointFrom.X is smaller then we can add it naturally
					xPos = RandomF(pointFrom.X, pointTo.X);
				}
				else
				{
					// When pointFrom.X is larger, we subtract it now
					xPos = -RandomF(pointTo.X, pointFrom.X);
				}

				float yPos = 0;

				if (pointFrom.Y < pointTo.Y)
				{
					yPos = RandomF(pointFrom.Y, pointTo.Y);
				}
				else
				{
					yPos = -RandomF(pointTo.Y, pointFrom.Y);
				}

                float zPos = 0;

				if (pointFrom.Z < pointTo.Z)
				{
					zPos = RandomF(pointFrom.Z, pointTo.Z);
				}
				else
				{
					zPos = -RandomF(pointTo.Z, pointFrom.Z);
				}

				return (new Vector3(xPos, yPos, zPos));
			}
			catch (Exception e) { Error.Write_Ex(e); }

			return (Vector3.Zero);
		}

		public static Vector2 GenerateRandomPositionOnRectangle(Rectangle rectangle)
		{
			try
			{
				// X spans the full width but Y only the top tenth of the height, so height 100
				// gives Y from Y to Y+9. A height under 10 truncates that band to zero, and Y
				// itself is always returned.
				return new Vector2(
					mRandom.Next(rectangle.X, rectangle.X + rectangle.Width),
					mRandom.Next(rectangle.Y, rectangle.Y + (int)(rectangle.Height * 0.1f)));
			}
			catch (Exception e) { Error.Write_Ex(e); }
			return (Vector2.Zero);
		}

		public static Vector2 GenerateRandomPositionOnRectangle_Perimeter(Rectangle rectangle)
		{
			try
			{
				// Cases 0 to 3 pick the top, bottom, left and right edge. Next excludes its upper
				// bound, so the top and bottom edges never reach X+Width and the side edges never
				// reach Y+Height. A negative width or height makes Next throw; the error is logged
				// and Vector2.Zero returned.
				switch (mRandom.Next(0, 4))
				{
					case 0:
						return (new Vector2(mRandom.Next(rectangle.X, rectangle.X + rectangle.Width), (float)rectangle.Y));
					case 1:
						return (new Vector2(mRandom.Next(rectangle.X, rectangle.X + rectangle.Width), (float)rectangle.Y + rectangle.Height));
					case 2:
						return (new Vector2(rectangle.X, mRandom.Next(rectangle.Y, rectangle.Y + rectangle.Height)));
					case 3:
						return (new Vector2(rectangle.X + rectangle.Width, mRandom.Next(rectangle.Y, rectangle.Y + rectangle.Height)));
				}
			}
			catch (Exception e) { Error.Write_Ex(e); }
			return (Vector2.Zero);
		}


        /// <summary>
        /// GenerateRandomPointOnCircle returns a point randomly on a circle.
        /// </summary>
        /// <param name="position">Vector2 Origin</param>
        /// <param name="Radius">Radius of the circle</param>
        /// <returns>Vector2</returns>
        public static Vector2 GenerateRandomPointOnCircle(Vector2 position, float radius)
        {
			try
			{
				// The angle spans 0 to just under two pi, and the point lies on the circumference,
				// never inside it.
				double angle = ((mRandom.NextDouble() * Math.PI) * 2);

				float xPosition = (float)Math.Cos(angle);
				float zPosition = (float)Math.Sin(angle);

                return (new Vector2(xPosition * radius, zPosition * radius) + position);
			}
			catch (Exception e) { Error.Write_Ex(e); }

			return (Vector2.Zero);

        }

        /// <summary>
        /// InsertCommasInNumber accepts an integer and returns a string.
        /// The integer has comas inserted if needed to separate the 
        /// thousandths.
        /// </summary>
        /// <param name="number">Integer - number to evaluate.</param>
        /// <returns>String
        /// </returns>
        public static string InsertCommasInNumber(int number)
        {
            //Declare a few variables  
            string forwardString = number.ToString();
            // Values from -999 to 999 come back unchanged as the plain ToString text.
            string reversedString = forwardString;

			try
			{
				//Check for numbers larger than 999, and bigger than -999, use absolute values  
				if (number > 999 || number < -999)
				{
					// Walking from the right, a comma goes before every third digit counted from
					// the end, and inserting right to left keeps the earlier indexes valid. For
					// -1234567, commas go in at 5 then 2, giving "-1,234,567". For -123456 the i >
					// 1 rule skips index 1, so no comma lands right after the sign.
					for (int i = forwardString.Length; i > 0; i--)
					{
						//Check to see if we need to add a comma, never in front of the sign
						if (i > (number < 0 ? 1 : 0) && i < forwardString.Length && (forwardString.Length - i) % 3 == 0)
						{
							//Insert the commas, right to left so earlier positions stay valid
							reversedString = reversedString.Insert(i, ",");
						}
					}
				}
			}
			catch (Exception e) { Error.Write_Ex(e); }

			//Send back the reversed string
			return (reversedString);
        }

        // GetCircumferencePoints returns the point on a circle of the given
        // radius around the origin.  The angle is in radians, measured
        // clockwise on screen from straight up.

        public static Vector2 GetCircumferencePoints(float Radius, Vector2 origin, float Angle)
        {
            float xPos;
            float yPos;

            // There are 2 pi (about 6.28) radians in a full circle.
            //
            // To convert from degrees to radians:
            // angle_in_degrees * Math.Pi / 180. 

            xPos = (float)(origin.X + (float)Radius * Math.Sin(Angle));
            // Angle 0 is straight up on a Y-down screen. Radius 10 about (0,0) gives (0,-10), and
            // half pi gives (10,0).
            yPos = (float)(origin.Y + (float)Radius * -Math.Cos(Angle));

            return (new Vector2(xPos, yPos));
        }

        /// <summary>
        /// ApplySpeedToVelocity2 returns a normailized velcoty for the
        /// vector sent, and then you may express the desired speed
        /// to the velocity by adding it to the normalized vector.
        /// 
        /// Hint: most framework should normalize their values for
        /// component speed.
        /// </summary>
        /// <param name="velocity">Vector2</param>
        /// <param name="speed">Float - sans direction</param>
        /// <returns>Vector2 - normalized velocity</returns>
        public static Vector2 ApplySpeedToVelocity2(Vector2 velocity, float speed)
        {
            // The direction is kept and its length set to speed, so (3,4) at speed 10 becomes
            // (6,8). A zero vector has no direction, so callers must not pass one.
            velocity.Normalize();
            velocity *= speed;

            return (velocity);
        }

        public static void ApplySpeedToVelocity2(ref Vector2 velocity, float speed, out Vector2 result)
        {
            // The copy leaves the caller's velocity untouched; only result changes.
            Vector2 normalizedVector = velocity;

            normalizedVector.Normalize();

            Vector2.Multiply(ref normalizedVector, speed, out result);
        }


        /// <summary>
        /// ApplySpeedToVelocity3 returns a normailized velcoty for the
        /// vector sent, and then you may express the desired speed
        /// to the velocity by adding it to the normalized vector.
        /// 
        /// Hint: most framework should normalize their values for
        /// component speed.
        /// </summary>
        /// <param name="velocity">Vector3</param>
        /// <param name="speed">Float - sans direction</param>
        /// <returns>Vector3 - normalized velocity</returns>
        public static Vector3 ApplySpeedToVelocity3(Vector3 velocity, float speed)
        {
            // This normalizes in place, then scales, so (0,3,4) at speed 10 becomes (0,6,8).
            velocity.Normalize();
            Vector3.Multiply(ref velocity, speed, out velocity);

            return (velocity);
        }

        public static void ApplySpeedToVelocity3(ref Vector3 velocity, float speed, out Vector3 result)
        {
            // As in the Vector2 overload, the copy keeps the caller's velocity unchanged.
            Vector3 normalizedVector = velocity;

            normalizedVector.Normalize();
            Vector3.Multiply(ref normalizedVector, speed, out result);
        }

        // GetRandomPositionOnCircle picks a random angle between 0 and
        // two pi (a full circle) and uses the radius to return a 2D
        // position offset from the specified origin.

        public static Vector2 GetRandomPositionOnCircle(float radius, Vector2 origin)
        {
            // The orientation matches GetCircumferencePoints, with 0 straight up. RandomF keeps
            // three decimals and stops below 6.283.
            float angle = RandomF(0,MathHelper.TwoPi);

            return (new Vector2((float)(origin.X + radius * Math.Sin(angle)), (float)(origin.Y + radius * -Math.Cos(angle))));
        }


        // GetRandomPositionOnRectangle picks one of the four sides of the
        // rectangle at random, and then a random point along that side.

        public static Vector2 GetRandomPositionOnRectangle(Rectangle rectangle)
        {
            // The edge choice matches GenerateRandomPositionOnRectangle_Perimeter, with case 3
            // handled by the return after the switch. There is no catch here, so a negative width
            // or height throws to the caller.
            switch (mRandom.Next(0, 4))
            {
                case 0: return (new Vector2(mRandom.Next(rectangle.X, rectangle.X + rectangle.Width), rectangle.Y));
                case 1: return (new Vector2(mRandom.Next(rectangle.X, rectangle.X + rectangle.Width), rectangle.Y + rectangle.Height));
                case 2: return (new Vector2(rectangle.X, mRandom.Next(rectangle.Y, rectangle.Y + rectangle.Height)));
                default: break;
            }
            return (new Vector2(rectangle.X + rectangle.Width, mRandom.Next(rectangle.Y, rectangle.Y + rectangle.Height)));
        }

		/// <summary>
		/// GetRandomPositionBetweenTwoPoints returns a random position along a point vector sent
		/// from start to end.
		/// </summary>
		/// <param name="start">Vector2, the point of origin</param>
		/// <param name="end">Vector2, the point of termination</param>
		/// <returns>Vector2, a random place along the vector where to move.</returns>
        public static Vector2 GetRandomPositionBetweenTwoPoints(Vector2 start, Vector2 end)
        {
            Vector2 returnVector;

            GetRandomPositionBetweenTwoPoints(ref start, ref end, out returnVector);

            return (returnVector);
        }

        /// <summary>
        /// GetRandomPositionBetweenTwoPoints returns a random position between
        /// the start and end value.
        /// </summary>
        /// <param name="start">Vector2 - starting point</param>
        /// <param name="end">Vector2 - ending point</param>
        /// <param name="result">Vector2 - result</param>
        public static void GetRandomPositionBetweenTwoPoints(ref Vector2 start, ref Vector2 end, out Vector2 result)
        {
            Vector2 vectorDifference;
            Vector2 productVectorDifference;

            // A random fraction between 1% and 99%.
            float randomFraction = mRandom.Next(1, 100) * 0.01f;

            // we multiply the difference on
            // the scale of 1% to 99%, which represents 
            // a fraction of the distance between the
            // two given points.
            Vector2.Subtract(ref end, ref start, out vectorDifference);

            // The fraction is whole hundredths from 0.01 to 0.99, so neither endpoint is ever
            // returned. Start (0,0), end (100,50) and a fraction of 0.25 give (25,12.5).
            Vector2.Multiply(ref vectorDifference, randomFraction, out productVectorDifference);

            // Finishes the simple random vector selection between the
            // two given points.
            Vector2.Add(ref start, ref productVectorDifference, out result);
        }

        /// <summary>
        /// GetRandomPositionOnTriangle returns a random position on
        /// the edges of the triangle given.  One edge is picked at random,
        /// and then sent to the - between points calculation.
        /// </summary>
        /// <param name="p1">Vector2D1</param>
        /// <param name="p2">Vector2D2</param>
        /// <param name="p3">Vector2D3</param>
        /// <returns>Vector2</returns>
        public static Vector2 GetRandomPositionOnTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            Vector2 result;

            // Each edge is picked with equal chance whatever its length, so points crowd more
            // densely on shorter edges.
            switch (mRandom.Next(0, 3))
            {
                case 0: GetRandomPositionBetweenTwoPoints(ref p1, ref p2, out result); break;
                case 1: GetRandomPositionBetweenTwoPoints(ref p2, ref p3, out result); break;
                default: GetRandomPositionBetweenTwoPoints(ref p1, ref p3, out result); break;
            }

            return (result);
        }

        /// <summary>
        /// CalculateRightTriangle_OppositeSideFromAngleAndAdjacentSide calculates the
        /// length of the opposite side of a right triangle from the adjacent side
        /// and the angle, using the tangent.
        /// 
        /// Hint: this can be used to produce a Y step for an angle, or to locate
        /// a muzzle blast against the tip of a weapon.
        /// </summary>
        /// <param name="adjacentSide">Float - adjacentSide to use</param>
        /// <param name="angleInRadians">Float - angleInRadians to use</param>
        /// <returns>Float - result</returns>
        public static float CalculateRightTriangle_OppositeSideFromAngleAndAdjacentSide(float adjacentSide, float angleInRadians)
        {
            // Tan grows without bound near plus or minus half pi. An adjacent side of 10 at a
            // quarter pi gives 10.
            return ((float)Math.Tan(angleInRadians) * adjacentSide);
        }

        /// <summary>
        /// CalculateAngleFromVelocity returns a double value using the
        /// velocity sent in.  The Velocity will normally be the velocity
        /// for X, and Y.
        /// 
        /// Hint: this is a cartesian to polar like angle structure
        /// for the return angle, in radians.
        /// </summary>
        /// <param name="velocity">Vector2 - vector velocity</param>
        /// <returns>Double - angle</returns>
        public static double CalculateAngleFromVelocity(Vector2 velocity)
        {
            // Atan2 returns -pi to pi, and a zero velocity gives 0.
            return (Math.Atan2(velocity.Y, velocity.X));
        }

        /// <summary>
        /// CalculateVelocityFromAngle returns a Vector2 of a velocity from
        /// the indicated angle.  This method has an overload
        /// to include a float and a double.
        /// </summary>
        /// <param name="angle">Double - angle value</param>
        /// <returns>Vector2 - velocity.</returns>
        public static Vector2 CalculateVelocityFromAngle(double angle)
        {
            // The result has unit length; angle 0 gives (1,0).
            return (new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
        }

		/// <summary>
		/// CalculateVelocityFromAngle returns a Vector2 of a velocity from
		/// the indicated angle for float.
		/// </summary>
		/// <param name="angle">Float - angle value</param>
		/// <returns>Vector2 - velocity.</returns>
		public static Vector2 CalculateVelocityFromAngle(float angle)
		{
			return (new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
		}


        /// <summary>
        /// CalculateVelocityToDestination does exactly as the method is called.
        /// It calculates a velocity between the point of origin and destination
        /// for then a direction can be determined along the vector.
        /// </summary>
        /// <param name="destination">Vector3 - Destination point.</param>
        /// <param name="origin">Vector3 - Point of origin.</param>
        /// <returns>Vector</returns>
        public static Vector3 CalculateVelocityToDestination(Vector3 destination, Vector3 origin)
        {
            return (Vector3.Subtract(destination, origin));
        }

        public static void CalculateVelocityToDestination(ref Vector3 destination, ref Vector3 origin, out Vector3 velocity)
        {
            Vector3.Subtract(ref destination, ref origin, out velocity);
        }

		/// <summary>
		/// CalculateVelocityToDestination does exactly as the method is called.
		/// It calculates a velocity between the point of origin and destination
		/// for then a direction can be determined along the vector.
		/// </summary>
		/// <param name="destination">Vector2 - Destination point.</param>
		/// <param name="origin">Vector2 - Point of origin.</param>
		/// <returns>Vector</returns>
        public static Vector2 CalculateVelocityToDestination(Vector2 destination, Vector2 origin)
        {
            return (Vector2.Subtract(destination, origin));
        }

        public static void CalculateVelocityToDestination(ref Vector2 destination, ref Vector2 origin, out Vector2 velocity)
        {
            Vector2.Subtract(ref destination, ref origin, out velocity);
        }

        /// <summary>
        /// CalculateOffsetDestinationFromOriginByRotation takes origin and destination providing
        /// the resulting destination from the origin as an offset by rotation.
        /// 
        /// The destination is rotated around the origin by rotationInDegrees, keeping
        /// the same distance from the origin.
        /// 
        /// You must apply your own velocity normalization.
        /// </summary>
        /// <param name="origin">Vector2 - Origin</param>
        /// <param name="destination">Vector2 - Destination</param>
        /// <returns>Vector2 Destination from origin value.</returns>
        public static Vector2 CalculateOffsetDestinationFromOriginByRotation(Vector2 origin, Vector2 destination, float rotationInDegrees)
        {
            // Calculate the point position of the destination from the origin
            Vector2 destinationFromOrigin;

            Vector2.Subtract(ref destination, ref origin, out destinationFromOrigin);

            // We use the vector direction of our point
            double angle = Math.Atan2((double)destinationFromOrigin.Y, (double)destinationFromOrigin.X);

            // Add the rotation, converted from degrees to radians.
            angle += (Math.PI / 180) * rotationInDegrees;

            // The offset keeps its length and turns by the degrees given. Origin (0,0),
            // destination (10,0) and 90 degrees give about (0,10).
            return (origin + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * destinationFromOrigin.Length());
        }

        /// <summary>
        /// WrapAngle returns a radian angle equivalent wrapped into the range
        /// of -Pi to Pi.  Our simple method uses while loops to add or subtract
        /// two Pi until the value is within the range.
        /// </summary>
        /// <param name="radians">Float - radians</param>
        /// <returns>Float - return value to use for radians</returns>
        public static float WrapAngle(float radians)
        {
            // Both ends of the range survive unchanged, so pi and -pi are returned as they are,
            // and 4 becomes about -2.283. Each pass moves one full turn, so very large inputs loop
            // many times.
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }

            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }

            return (radians);
            
        }

		/// <summary>
		/// SubtractAngle returns a calculation where the, angle variation is subtracted from the provided
		/// angle parameter, but the angle is then wrapped to the shortest tangent.
		/// </summary>
		/// <param name="angle"></param>
		/// <param name="decrement"></param>
		/// <returns></returns>
        public static float SubtractAngle(float angle, float decrement)
        {
            return (Shared.WrapAngle(angle - decrement));
        }

		/// <summary>
		/// AddAngle returns a calculation where the, angle variation is added to the provided
		/// angle parameter, but the angle is then wrapped to the shortest tangent.
		/// </summary>
		/// <param name="angle"></param>
		/// <param name="decrement"></param>
		/// <returns></returns>
        public static float AddAngle(float angle, float decrement)
        {
            return (Shared.WrapAngle(angle + decrement));
        }

        /// <summary>
        /// GetAngleDistance returns a calculated distance between the two angles
        /// in question.  We have written in an additive saturation method for
        /// allowing the calculation to factor the direction as part of the equation.
        /// 
        /// The instance of the variable is directional in terms of telling the
        /// caller whether the angle suggestions should be factored in a clockwise
        /// or counter clockwise fashion.
        /// </summary>
        /// <param name="start">Float - starting angle</param>
        /// <param name="end">Float - ending angle distance</param>
        /// <param name="clockwise">Boolean - traveling clockwise/counter-clockwise</param>
        /// <returns>Float - Calculated value of the distance.</returns>
        public static float GetAngleDistance(float start, float end, bool clockwise)
        {
            // Create a default distance
            float distance = 0;

            // Wrap our angle of travel by range
            start = WrapAngle(start);

            // Check to see if the angle is less than zero, because
            // each circle contains a total of two Pi, therefore
            // we would want to jump to the next cycle before bounding
            // the value.
            if (start < 0)
            {
                // Both angles end up in 0 to two pi, so the distances below are never negative.
                start += MathHelper.TwoPi;
            }
            
            // At this point we have wrapped our end definition
            // to the shorted distance.
            end = WrapAngle(end);

            // Check the wrapped value.  If the wrapped value
            // is less then zero, then jump cycle. Two pi
            // Yes this method use MathHelper.TwoPi to produce
            // the desired results.  The values of two Pi are
            // similar to a location along a cycle.  This could be
            // up two Pi, but no more than 2 * Pi.
            if (end < 0)
            {
                end += MathHelper.TwoPi;
            }

            // Finally, we check our direction to see if we
            // are working in a clockwise or counter-clockwise
            // format.
            if (clockwise)
            {
                // Clockwise to distance is relative to a 
                // native addition on a "clock" gauge.  The
                // distance produced is relative to the start,
                // end angles sent.

                // Though verification of the angles between
                // cycles does not account for impossibly large
                // or small numbers relative to the switch
                // in direction.

                if (start > end)
                {
                    // Clockwise here means the angle decreasing, so start 3 and end 1 give 2.
                    // Equal angles leave distance at 0.
                    distance = start - end;
                }
                else if (end > start)
                {
                    // This passes through zero: start 1 and end 3 give 1 + 6.283 - 3, about 4.283.
                    distance = start + MathHelper.TwoPi - end;
                }
            }
            else
            {
                // Counter-clockwise travels in an sublte 
                // subtractve approach from the site of the
                // markers.

                if (start > end)
                {
                    // Counter-clockwise means the angle increasing. Start 3 and end 1 give 1 +
                    // 6.283 - 3, about 4.283, and start 1 and end 3 give 2.
                    distance = (end + MathHelper.TwoPi - start);
                }
                else
                {
                    distance = end - start;
                }
            }


            // Return the calculated values
            return (distance);
        }

        /// <summary>
        /// GetAngleClosestDirectionIsClockwise returns a boolean value 
        /// for stating the direction in a polar fashion the angle may
        /// sweep when attempting to reach the target by way of the
        /// polar angle axis.
        /// </summary>
        /// <param name="start">Float - starting point</param>
        /// <param name="end">Float - ending point</param>
        /// <returns>Boolean true/false</returns>
        public static bool GetAngleClosestDirectionIsClockwise(float start, float end)
        {
            float distance;

            return (GetAngleClosestDirectionIsClockwise(start, end, out distance));
        }

		/// <summary>
		/// GetAngleClosestDirectionIsClockwise returns a boolean value 
		/// for stating the direction in a polar fashion the angle may
		/// sweep when attempting to reach the target by way of the
		/// polar angle axis.
		/// </summary>
		/// <param name="start">Float - starting point</param>
		/// <param name="end">Float - ending point</param>
        /// <param name="distance">Float - distance</param>
        /// <returns>Boolean true/false</returns>
        public static bool GetAngleClosestDirectionIsClockwise(float start, float end, out float distance)
        {
            // Wrap our start angle
            start = MathHelper.WrapAngle(start);

            // Wrap our end angle
            end = MathHelper.WrapAngle(end);

            // Calculate the difference between the
            // angles relative to the start angle.
            end = MathHelper.WrapAngle(end + (0f - start));

            // Here we calculate our distance angle
            start += (0f - start);
            // end now holds the target relative to start, within -pi to pi. A value at or below
            // zero means the shorter way is by decreasing the angle, reported as true, and
            // distance is its size. Start 1 and end 0.5 give true and 0.5, and equal angles give
            // true and 0.
            if (end < 0f)
            {
                distance = -end;
            }
            else
            {
                distance = end;
            }

            // Finally we check the result of our
            // calculations and make sure to wrap the
            // output result correctly.
            bool flag = MathHelper.WrapAngle(end) <= 0f;

            // Send back our direction flag
            return (flag);
        }

        /// <summary>
        /// TurnToFace allows a ship to turn to face a target at the speed
        /// provided.  The amount that the ship turns will be no more than
        /// the turnSpeed.  Therefore, notice that caution should be in place
        /// in that the code maintains that the turnSpeed declared is equal
        /// to time * the value.  This is to keep the turning speed consistent
        /// across slower or faster machines.
        /// </summary>
        /// <param name="position">Vector2 - position.</param>
        /// <param name="faceThis">Vector2 - faceThis</param>
        /// <param name="currentAngle">Float - currentAngle</param>
        /// <param name="turnSpeed">Float - turnSpeed</param>
        /// <returns>Float - clamped value of the ship's rotation</returns>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            // X travel distance to travel from origin to destination
            float x = faceThis.X - position.X;
            
            // Y travel distance to travel from origin to destination
            float y = faceThis.Y - position.Y;

            // Calculate the new angle based on the x,y components of a triangle
            float desiredAngle = (float)Math.Atan2(y, x);

            // Determine the difference in the DesiredAngle and the CurrentAngle
            // to arrive at how much we need to turn.
            float difference = WrapAngle(desiredAngle - currentAngle);

            // Clamp the Difference so the rotation never turns
            // faster than the turn speed.
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);

            // return our clamped value of the ship's rotation
            return (WrapAngle(currentAngle + difference));
        }

        /// <summary>
        /// CalculateHoriontalOffsetFromRotation calculates a vector offset based on
        /// a rotation factor.  The method is much the same as the angle version however
        /// instead of using an angle, it uses the rotation of a World or the like Matrix.
        /// The offset can be positive or negative.
        /// 
        /// Hot Tip: set the offset to a negative value to move the object the other way
        /// along the side axis.
        /// </summary>
        /// <param name="objectTransformed">Position matrix of the object to transform</param>
        /// <param name="offset">Signed float for determining direction and amount to offset</param>
        /// <returns>Vector3 offset</returns>
        public static Vector3 CalculateHoriontalOffsetFromRotation(Matrix objectTransformed, float offset)
        {
            // Declare variables for calculating the offsetVector
            Vector3 vScale;
            // Decompose puts the matrix translation into vOffsetBaseFacingInRotation, so the
            // offset is added to the object's own position.
            Quaternion qRotation;
            Vector3 vOffsetBaseFacingInRotation;

            // Decompose the Position Matrix to find its scale, rotation and translation
            objectTransformed.Decompose(out vScale, out qRotation, out vOffsetBaseFacingInRotation);

            // Building the matrix from the rotation alone keeps Left at unit length, so the step
            // equals offset even for a scaled matrix. Left points opposite Right, so a positive
            // offset moves toward the object's left.
            Matrix offsetMatrix = Matrix.CreateFromQuaternion(qRotation);

            // Add to the Vector's position the product of the Offset and
            // the offset Vector based on the rotation Quaternion.
            vOffsetBaseFacingInRotation += offsetMatrix.Left * offset;

            return (vOffsetBaseFacingInRotation);
        }

        /// <summary>
        /// CalculateRotationQuaternionFromYawPitchRoll returns a normalized
        /// rotation for a given set of angles that represent
        /// the pitch, yaw, and roll of the component in question, each
        /// scaled by the negated speed around the axes of the position matrix.
        /// </summary>
        /// <param name="positionMatrix">Matrix - supplies the right, up and backward axes</param>
        /// <param name="PitchAngle">Float - pitchAngle</param>
        /// <param name="YawAngle">Float - yawAngle</param>
        /// <param name="RollAngle">Float - rollAngle</param>
        /// <param name="speed">Float - multiplier for the angles</param>
        /// <returns>Quaternion - the rotation</returns>
        public static Quaternion CalculateRotationQuaternionFromYawPitchRoll(Matrix positionMatrix, float PitchAngle, float YawAngle, float RollAngle, float speed)
        {
            // Each angle is scaled by the negated speed before use, so a positive angle turns the
            // opposite way from CreateFromAxisAngle's usual sense. The axes come from the given
            // matrix, not the world axes.
            Quaternion quatPitch = Quaternion.CreateFromAxisAngle(positionMatrix.Right, (PitchAngle * -(speed)));
            Quaternion quatYaw = Quaternion.CreateFromAxisAngle(positionMatrix.Up, (YawAngle * -(speed)));
            Quaternion quatRoll = Quaternion.CreateFromAxisAngle(positionMatrix.Backward, (RollAngle * -(speed)));

            // Quaternion products do not commute, so changing the order of yaw, pitch and roll
            // changes the combined rotation. Normalizing keeps float error from scaling it.
            Quaternion quatRotationCalculated = (quatYaw * quatPitch * quatRoll);
            quatRotationCalculated.Normalize();

            return (quatRotationCalculated);
        }


        /// <summary>
        /// CalculateDestinationFromOriginForVelocityAndDistance calculates a Vector3 destination by creating
        /// a Vector3 normalized to the sum of an angle.  This bounds the normalization between 0.0f and 1.0f
        /// for allocating a velocity along the differential set for the componenet of x and y.
        /// </summary>
        /// <param name="origin">Vector3D</param>
        /// <param name="angle">float</param>
        /// <param name="distance">float</param>
        /// <returns>Vector3d</returns>
        public static Vector3 CalculateDestinationFromOriginForVelocityAndDistance(Vector3 origin, float angle, float distance)
        {
            // The cosine and sine vector already has unit length, and its Z is always 0. Origin
            // (0,0,0), angle 0 and distance 5 give (5,0,0).
            return (Vector3.Add(origin, Vector3.Multiply(
                Vector3.Normalize(
                    new Vector3(
                        (float)Math.Cos(angle),
                        (float)Math.Sin(angle), 
                        0)), 
                distance)));
        }

        /// <summary>
        /// CalculateDestinationFromOriginForVelocityAndDistance calculates a Vector2 destination by creating
        /// a Vector2 normalized to the sum of an angle.  This bounds the normalization between 0.0f and 1.0f
        /// for allocating a velocity along the differential set for the componenet of x and y.
        /// </summary>
        /// <param name="origin">Vector2</param>
        /// <param name="angle">float</param>
        /// <param name="distance">float</param>
        /// <returns>Vector2</returns>
        public static Vector2 CalculateDestinationFromOriginForVelocityAndDistance(Vector2 origin, float angle, float distance)
        {
            // Origin (1,1), angle half pi and distance 2 give about (1,3).
            return (Vector2.Add(origin, Vector2.Multiply(
                Vector2.Normalize(
                    new Vector2(
                        (float)Math.Cos(angle),
                        (float)Math.Sin(angle))),
                distance)));
        }



        /// <summary>
        /// Pulsate returns a float value between the given range.
        /// </summary>
        /// <param name="speed">Float - speed of oscillation</param>
        /// <param name="min">Float - minimum perimeter</param>
        /// <param name="max">Float - maximum perimeter</param>
        /// <returns>Float - different between the perimeters.</returns>
        public static float Pulsate(float speed, float min, float max)
        {
			// TotalGameTime - Provides the total measurement of time that has passed since the
			// game was started.
			double time = mGameTime.TotalGameTime.TotalSeconds * speed;

            // The sine ranges from -1 to 1.  Adding 1 and halving it maps it to
            // 0 to 1, which is then scaled to the range between min and max.

            return (min + ( ((float)Math.Sin(time) + 1) / 2) * (max - min));
        }

        /// <summary>
        /// MoveInCircle returns a point on a unit circle around the origin.  This is rotation math,
        /// the angle is the total game time multiplied by the speed, and for the Sin, and Cos
        /// values.  In addition to answering - how do I go in a circle, this is a model you
        /// can use for scaling in a circle / up and down non-linearly, since by default it's
        /// time based.
        /// </summary>
        /// <param name="speed">float to use sa a multiplier</param>
        /// <returns>Vector2D</returns>
        public static Vector2 MoveInCircle(float speed)
        {
            // One full circle takes two pi divided by speed seconds of total game time, and a
            // negative speed circles the other way.
            double angle = mGameTime.TotalGameTime.TotalSeconds * speed;

            // Cos gives the X, Sin gives the second component.
            float xPosition = (float)Math.Cos(angle);
            float zPosition = (float)Math.Sin(angle);

            return (new Vector2(xPosition, zPosition));
        }


        /// <summary>
        /// MoveInCircle returns a Vector2 position offset from an object to create
        /// a basic circular rotation.
        /// 
        /// We base the rotation on the MoveInCircle(speed) point, which is
        /// scaled by 128.0f as the radius of the circle, then add an offset
        /// that centers the texture within the bounds.
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="texture"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        public static Vector2 MoveInCircle(Rectangle bounds, Texture2D texture, float speed)
        {
            // The subtraction and halving are done in int before the conversion to float, so odd
            // differences truncate: bounds 800 wide and a texture 101 wide give 349.
            float xPosition = (bounds.Width - texture.Width) / 2;
            float yPosition = (bounds.Height - texture.Height) / 2;

            // The circle has a fixed radius of 128 pixels around the centered offset. That offset
            // is relative to the bounds' size, not their X and Y.
            return (MoveInCircle(speed) * 128.0f + new Vector2(xPosition, yPosition));
        }

        /// <summary>
        /// ParseString returns the string form of the value, using the
        /// string concatenation plus operator.  A null value gives an
        /// empty string.
        /// </summary>
        /// <param name="value">Object - should actually be an object</param>
        /// <returns>String - copy of the value</returns>
        public static string ParseString(object value)
        {
            return ("" + value);
        }

        public static string FormatParagraph(string paragraph, int charsPerLine)
        {
            return (FormatParagraph(paragraph, charsPerLine, "\n"));
        }


        public static string FormatParagraph(string paragraph, int charsPerLine, string newLineDelimeter)
        {
            string msg = paragraph;
            try
            {
                // Text no longer than charsPerLine is returned untouched, newlines included.
                // Longer text has every newline turned into a space first.
                if (paragraph.Length > charsPerLine)
                {
                    string removedCR = msg.Replace("\n", " ");

                    int nextParset = 0;
                    while (nextParset < removedCR.Length)
                    {
                        if (nextParset > 0)
                        {
                            // The delimiter goes before the space found, so each new line starts
                            // with that space: "aaa bbb ccc" with 4 chars per line becomes "aaa
                            // bbb\n ccc". Lines run past charsPerLine up to the next space.
                            removedCR = removedCR.Insert(nextParset, newLineDelimeter);
                        }

                        // The loop stops once the rest fits within one more line.
                        if (charsPerLine + nextParset >= removedCR.Length)
                        {
                            break;
                        }

                        nextParset += charsPerLine;

                        if (nextParset < removedCR.Length)
                        {
                            // When no further space is found, the rest stays on the final line.
                            nextParset = removedCR.IndexOf(" ", nextParset);
                        }

                        if (nextParset < 0)
                        {
                            break;
                        }
                    }
                    paragraph = removedCR;
                }
            }
            catch (Exception) { }

            // Any exception, such as one from a null paragraph, is swallowed and the paragraph
            // returned as it came in.
            return (paragraph);
        }

        //////////
        #region Garbage Collector FX

        public static int mGC_TotalCollections = 0;

        #endregion Garbage Collector FX
    }
}
