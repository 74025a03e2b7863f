/*
 * Scrolls a strip of equally sized background frames across a display area in one of four
 * directions and draws the ones in view. ResetFramePositions lays the frames end to end from a
 * start point. Update moves every frame by the scroll speed and puts any frame that has left the
 * display behind its neighbour, so the strip repeats, while Draw renders the frames that meet the
 * display bounds. Construct the layer, call LoadContent to load textures and place the frames,
 * then call Update and Draw. Update raises FrameStarted as frames first come into view; under
 * LastFrameAction.Stop it raises LastFrameEnded and halts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode.Texture2DEffects;

namespace SharedCode
{
    public class ScrollingBackgroundLayer
    {
        #region Enums

        /// <summary>
        /// Direction the frames travel; it also decides on which side ResetFramePositions stacks
        /// each following frame.
        /// </summary>
        public enum ScrollDirection
        {
            LeftToRight,
            RightToLeft,
            TopToBottom,
            BottomToTop,
        }

        /// <summary>
        /// Whether Update keeps wrapping frames forever (Loop) or halts at the end of the sequence
        /// (Stop).
        /// </summary>
        public enum LastFrameAction
        {
            Loop,
            Stop,
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every layer and every frame: when set, BackgroundFrame.Draw sends all frames
        /// through this effect, with mDisplacementTexture as its displacement map, instead of the
        /// plain sprite batch.
        /// </summary>
        public static Refraction mRefraction = null;
        public static Texture2D mDisplacementTexture = null;

        public delegate void FrameReached_EventHandler(ScrollingBackgroundLayer sender, int indexOfFrameReached);
        /// <summary>
        /// Raised by Update with the frame's index the first time that frame passes the visibility
        /// test after a reset, so at most once per frame per reset; after a reset frame 0 is
        /// already marked started and raises nothing.
        /// </summary>
        public event FrameReached_EventHandler FrameStarted;

        public delegate void LastFrameEnded_EventHandler(ScrollingBackgroundLayer sender);
        /// <summary>
        /// Raised only under LastFrameAction.Stop, just before Update turns scrolling off.
        /// </summary>
        public event LastFrameEnded_EventHandler LastFrameEnded;

        /// <summary>
        /// Cleared by Update when a Stop layer ends and set again by ResetFramePositions; while it
        /// is false, Update returns at once and the frames stay still, though Draw still draws
        /// them.
        /// </summary>
        public bool m_ScrollingEnabled = true;

        /// <summary>
        /// Frames are structs, so every change is written through the array element; copying a
        /// frame into a local and editing it would leave the layer unchanged.
        /// </summary>
        private BackgroundFrame[] m_BackgroundFrames;
        private ScrollDirection m_ScrollDirection;
        private LastFrameAction m_LastFrameAction;
        private Rectangle m_outputRect;
        /// <summary>
        /// Area that decides visibility in Draw and for FrameStarted, the edges a frame must pass
        /// before Update wraps it, and the width used to offset the last frame's extra copy.
        /// </summary>
        private Rectangle m_displayBounds;
        private Vector2 m_startPosition;
        /// <summary>
        /// Game time of the last update that moved frames; zero means none yet, so the first Update
        /// always runs.
        /// </summary>
        private TimeSpan m_lastUpdate = TimeSpan.Zero;
        /// <summary>
        /// Minimum gap, compared through Shared.SubtractTime, between two updates that move frames.
        /// Calls inside the gap return without moving anything, so the scroll speed applies per
        /// accepted update, not per call.
        /// </summary>
        private int m_millisecondsPerUpdate;
        /// <summary>
        /// Index last passed to FrameStarted; it stays 0 until that event fires.
        /// </summary>
        private int m_currentFrameIndex = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the settings and builds the frames; textures stay unloaded and all positions
        /// stay at zero until LoadContent runs. Any exception, such as from a null framePaths, is
        /// logged through Error.Write_Ex and leaves the layer partly built.
        /// </summary>
        public ScrollingBackgroundLayer(BackgroundFrameSettings[] framePaths, Rectangle outputRect,
            Rectangle displayBounds, Vector2 startPosition, ScrollDirection scrollDirection,
            LastFrameAction lastFrameAction, int millisecondsPerUpdate)
        {
            try
            {
                m_ScrollDirection = scrollDirection;
                m_LastFrameAction = lastFrameAction;
                m_displayBounds = displayBounds;
                m_BackgroundFrames = new BackgroundFrame[framePaths.Length];
                m_outputRect = outputRect;
                m_startPosition = startPosition;
                m_millisecondsPerUpdate = millisecondsPerUpdate;

                // Load the frames
                for (int i = 0; i < framePaths.Length; i++)
                {
                    // Every frame gets the same outputRect, so all frames share one width and
                    // height.
                    m_BackgroundFrames[i] = new BackgroundFrame(framePaths[i], m_outputRect);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion

        #region Properties

        public int CurrentFrameIndex
        {
            get
            {
                return m_currentFrameIndex;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads each frame's texture, then places the frames; call it before the first Draw, since
        /// a frame has no texture until then.
        /// </summary>
        public void LoadContent()
        {
            try
            {
                for (int i = 0; i < m_BackgroundFrames.Length; i++)
                {
                    m_BackgroundFrames[i].LoadContent();
                }

                // Reset the frames
                ResetFramePositions();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }


        /// <summary>
        /// Lines the frames up edge to edge from m_startPosition, each one after the previous on
        /// the side opposite the scroll direction, then restarts scrolling. Example: RightToLeft
        /// from (0, 0) with 800-wide frames gives X = 0, 800, 1600; LeftToRight gives 0, -800,
        /// -1600. With no frames, indexing frame 0 throws and the error is logged.
        /// </summary>
        public void ResetFramePositions()
        {
            try
            {
                // Setup the background frames
                Vector2 position = m_startPosition;
                for (int i = 0; i < m_BackgroundFrames.Length; i++)
                {
                    m_BackgroundFrames[i].m_currentPosition = position;
                    m_BackgroundFrames[i].m_previousPosition = position;

                    // Set this value here, because on begin invoke won't raise the FrameStarted event for the first frame
                    // Why? Because of the LastFrameAction.Stop, if it were to start from the middle of a scroll,
                    // FrameStarted would get called; even thought the scrolling never started
                    m_BackgroundFrames[i].m_FrameStarted = false;

                    // Steps the running position by this frame's width or height, so the next
                    // frame touches this one on the upstream side.
                    switch (m_ScrollDirection)
                    {
                        case ScrollDirection.LeftToRight:
                            position.X = position.X - m_BackgroundFrames[i].m_outputRect.Width;
                            break;
                        case ScrollDirection.RightToLeft:
                            position.X = position.X + m_BackgroundFrames[i].m_outputRect.Width;
                            break;
                        case ScrollDirection.TopToBottom:
                            position.Y = position.Y - m_BackgroundFrames[i].m_outputRect.Height;
                            break;
                        case ScrollDirection.BottomToTop:
                            position.Y = position.Y + m_BackgroundFrames[i].m_outputRect.Height;
                            break;
                    }
                }

                // Indicate the first frame has stared
                m_BackgroundFrames[0].m_FrameStarted = true;

                // Reset scrolling
                m_ScrollingEnabled = true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Draw(Color color, float layerDepth, SpriteFont debugFont)
        {
            Draw(color, layerDepth, debugFont, SpriteEffects.None);
        }

        /// <summary>
        /// Draws each frame that passes Shared.IsRectangleInRectangle against the display bounds at
        /// its current position, using the given effects instead of the ones in the frame's
        /// settings.
        /// </summary>
        public void Draw(Color color, float layerDepth, SpriteFont debugFont, SpriteEffects spriteEffects)
        {
            try
            {
                for (int i = 0; i < m_BackgroundFrames.Length; i++)
                {
                    if (Shared.IsRectangleInRectangle(m_BackgroundFrames[i].PositionRect, m_displayBounds))
                    {
                        m_BackgroundFrames[i].Draw(color, layerDepth, m_BackgroundFrames[i].m_currentPosition, spriteEffects);
                        // When the last frame's left edge is off screen, a second copy is drawn
                        // one display width further right. Example: on a display 800 wide, the
                        // last frame at X = -300 gets a copy at X = 500.
                        if (i + 1 == m_BackgroundFrames.Length)
                        {
                            // Last frame in the sequence
                            // Adjust the position of the frame so it stays in view
                            if (m_BackgroundFrames[i].PositionRect.Left < 0)
                            {
                                // Move the frame to fit the entire screen
                                // Draw a copy is the texture on the current position plus the display width
                                m_BackgroundFrames[i].Draw(color, layerDepth, new Vector2(m_displayBounds.Width + m_BackgroundFrames[i].m_currentPosition.X, m_BackgroundFrames[i].m_currentPosition.Y), spriteEffects);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Update the scrolling background layer
        /// </summary>
        /// <param name="elapsedTime">Frame Rate</param>
        /// <param name="scrollSpeed">Scroll Speed</param>
        public void Update(TimeSpan elapsedTime, float scrollSpeed)
        {
            try
            {
                // Nothing moves when there are no frames, after a Stop layer has ended, or before
                // m_millisecondsPerUpdate has passed since the last accepted update.
                if (m_BackgroundFrames.Length < 1) return;
                if (!m_ScrollingEnabled) return;

                if (m_lastUpdate != TimeSpan.Zero &&
                    Shared.SubtractTime(Shared.mGameTime.TotalGameTime, m_lastUpdate) < m_millisecondsPerUpdate)
                {
                    return;
                }
                // The stamp comes from Shared.mGameTime, so the throttle relies on that shared
                // game time being kept current.
                m_lastUpdate = Shared.mGameTime.TotalGameTime;

                // Record the previous position for hit detection
                int i;
                // Saving positions before any move lets PreviousPositionRect span this update's
                // motion.
                for (i = 0; i < m_BackgroundFrames.Length; i++)
                {
                    m_BackgroundFrames[i].m_previousPosition = m_BackgroundFrames[i].m_currentPosition;
                }

                // Update each frame
                int lastFrameIndex = m_BackgroundFrames.Length - 1;

                // Every branch first moves all frames, then checks each frame against the edge it
                // travels toward. A frame wholly past that edge either ends a Stop sequence or is
                // moved behind the frame before it (frame 0 goes behind the last one), which keeps
                // the strip joined.
                switch (m_ScrollDirection)
                {
                    case ScrollDirection.LeftToRight:

                        for (int j = 0; j < m_BackgroundFrames.Length; j++)
                        {
                            // Drag the current frame forward
                            m_BackgroundFrames[j].m_currentPosition.X += scrollSpeed;
                        }

                        // A frame leaves once its left X is past the display's right edge. Under
                        // Stop, the layer ends when frame lastFrameIndex - 1 is the one leaving:
                        // the event fires, scrolling stops and no further frames are checked.
                        for (int k = 0; k < m_BackgroundFrames.Length; k++)
                        {
                            // This is the elseif from the BottomToTop version of this algo
                            if (m_BackgroundFrames[k].m_currentPosition.X > m_displayBounds.Right)
                            {
                                // Stop intercepting
                                if ((m_BackgroundFrames.Length > 0) && (k == (lastFrameIndex - 1)) && (m_LastFrameAction == LastFrameAction.Stop))
                                {
                                    // Notify subscribers that the last frame has ended
                                    if (LastFrameEnded != null)
                                        LastFrameEnded(this);

                                    // Cease scrolling
                                    m_ScrollingEnabled = false;

                                    // Don't move frames anymore
                                    return;
                                }

                                // Move it to the end of the queue
                                // Verify we're not the first of the queue
                                if (k > 0)
                                {
                                    // Frame k - 1 has already been checked in this pass, so the
                                    // wrapped frame is placed one width upstream of that frame's
                                    // final position.
                                    m_BackgroundFrames[k].m_currentPosition.X = m_BackgroundFrames[k - 1].m_currentPosition.X - m_BackgroundFrames[k - 1].m_outputRect.Width;
                                }
                                else
                                {
                                    // Example: 800-wide frames at 0, -800, -1600 on a display from
                                    // 0 to 800 move by 801 to 801, 1, -799; frame 0 is past 800
                                    // and wraps to -799 - 800 = -1599, behind the last frame.
                                    m_BackgroundFrames[k].m_currentPosition.X = m_BackgroundFrames[lastFrameIndex].m_currentPosition.X- m_BackgroundFrames[lastFrameIndex].m_outputRect.Width;
                                }
                            }
                        }
                        break;
                    case ScrollDirection.RightToLeft:

                        for (int j = 0; j < m_BackgroundFrames.Length; j++)
                        {
                            // Drag the current frame forward
                            m_BackgroundFrames[j].m_currentPosition.X -= scrollSpeed;
                        }

                        // This branch tests the frame's right edge, through PositionRect, against
                        // the display's left edge; a wrapped frame starts at the right edge of the
                        // frame before it.
                        for (int k = 0; k < m_BackgroundFrames.Length; k++)
                        {
                            // This is the elseif from the BottomToTop version of this algo
                            if (m_BackgroundFrames[k].PositionRect.Right < m_displayBounds.Left)
                            {
                                // Stop intercepting
                                if ((m_BackgroundFrames.Length > 0) && (k == (lastFrameIndex - 1)) && (m_LastFrameAction == LastFrameAction.Stop))
                                {
                                    // Notify subscribers that the last frame has ended
                                    if (LastFrameEnded != null)
                                        LastFrameEnded(this);

                                    // Cease scrolling
                                    m_ScrollingEnabled = false;

                                    // Don't move frames anymore
                                    return;
                                }

                                // Move it to the end of the queue
                                // Verify we're not the first of the queue
                                if (k > 0)
                                {
                                    m_BackgroundFrames[k].m_currentPosition.X = m_BackgroundFrames[k - 1].PositionRect.Right;
                                }
                                else
                                {
                                    // Example: 800-wide frames at 0, 800, 1600 on a display
                                    // starting at 0 move by 801 to -801, -1, 799; frame 0's right
                                    // edge, -1, is past 0, so it wraps to frame 2's right edge,
                                    // 1599.
                                    m_BackgroundFrames[k].m_currentPosition.X = m_BackgroundFrames[lastFrameIndex].PositionRect.Right;
                                }
                            }
                        }
                        break;
                    // Mirrors LeftToRight on Y: a frame leaves when its top passes the display's
                    // bottom and wraps one height above the frame before it.
                    case ScrollDirection.TopToBottom:
                        for (int j = 0; j < m_BackgroundFrames.Length; j++)
                        {
                            // Drag the current frame forward
                            m_BackgroundFrames[j].m_currentPosition.Y += scrollSpeed;
                        }

                        for (int k = 0; k < m_BackgroundFrames.Length; k++)
                        {
                            // This is the elseif from the BottomToTop version of this algo
                            if (m_BackgroundFrames[k].m_currentPosition.Y > m_displayBounds.Bottom)
                            {
                                // Stop intercepting
                                if ((m_BackgroundFrames.Length > 0) && (k == (lastFrameIndex - 1)) && (m_LastFrameAction == LastFrameAction.Stop))
                                {
                                    // Notify subscribers that the last frame has ended
                                    if (LastFrameEnded != null)
                                        LastFrameEnded(this);

                                    // Cease scrolling
                                    m_ScrollingEnabled = false;

                                    // Don't move frames anymore
                                    return;
                                }

                                // Move it to the end of the queue
                                // Verify we're not the first of the queue
                                if (k > 0)
                                {
                                    m_BackgroundFrames[k].m_currentPosition.Y = m_BackgroundFrames[k - 1].m_currentPosition.Y - m_BackgroundFrames[k - 1].m_outputRect.Height;
                                }
                                else
                                {
                                    m_BackgroundFrames[k].m_currentPosition.Y = m_BackgroundFrames[lastFrameIndex].m_currentPosition.Y - m_BackgroundFrames[lastFrameIndex].m_outputRect.Height;
                                }
                            }
                        }
                        break;
                    // Mirrors RightToLeft on Y: a frame leaves when its bottom is above the
                    // display's top and wraps to the bottom of the frame before it.
                    case ScrollDirection.BottomToTop:

                        // Drag Leading Frame
                        for (int j = 0; j < m_BackgroundFrames.Length; j++)
                        {
                            // Drag the current frame forward
                            m_BackgroundFrames[j].m_currentPosition.Y -= scrollSpeed;
                        }

                        for (int k = 0; k < m_BackgroundFrames.Length; k++)
                        {
                            if (m_BackgroundFrames[k].PositionRect.Bottom < m_displayBounds.Top)
                            {
                                // Stop intercepting
                                if ((m_BackgroundFrames.Length > 0) && (k == (lastFrameIndex - 1)) && (m_LastFrameAction == LastFrameAction.Stop))
                                {
                                    // Notify subscribers that the last frame has ended
                                    if (LastFrameEnded != null)
                                        LastFrameEnded(this);

                                    // Cease scrolling
                                    m_ScrollingEnabled = false;

                                    // Don't move frames anymore
                                    return;
                                }

                                // Move it to the end of the queue
                                // Verify we're not the first of the queue
                                if (k > 0)
                                {
                                    m_BackgroundFrames[k].m_currentPosition.Y = m_BackgroundFrames[k - 1].PositionRect.Bottom;
                                }
                                else
                                {
                                    m_BackgroundFrames[k].m_currentPosition.Y = m_BackgroundFrames[lastFrameIndex].PositionRect.Bottom;
                                }
                            }
                        }
                        break;
                }

                // Flags are set only while FrameStarted has a subscriber, so frames that come into
                // view with no subscriber still count as not started.
                for (i = 0; i < m_BackgroundFrames.Length; i++)
                {
                    if (FrameStarted != null && Shared.IsRectangleInRectangle(m_BackgroundFrames[i].PositionRect, m_displayBounds))
                    {
                        if (!m_BackgroundFrames[i].m_FrameStarted)
                        {
                            // The index is stored before the handler runs, so a handler that reads
                            // CurrentFrameIndex sees the new frame.
                            m_currentFrameIndex = i;
                            FrameStarted(this, i);
                            m_BackgroundFrames[i].m_FrameStarted = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// A defined background frame for the parallax scrolling background
    /// </summary>
    public struct BackgroundFrameSettings
    {
        #region Fields

        /// <summary>
        /// Path handed to Shared.Content.Load in BackgroundFrame.LoadContent.
        /// </summary>
        internal string m_texturePath;
        /// <summary>
        /// Effects used by the three-argument BackgroundFrame.Draw; the layer's own Draw passes its
        /// own effects instead.
        /// </summary>
        internal SpriteEffects m_spriteEffects;

        #endregion

        #region Constructors

        public BackgroundFrameSettings(string texturePath, SpriteEffects spriteEffects)
        {
            m_texturePath = texturePath;
            m_spriteEffects = spriteEffects;
        }

        #endregion
    }

    /// <summary>
    /// Provides a frame of background for a ScrolingBackground object
    /// </summary>
    public struct BackgroundFrame
    {
        #region Fields

        /// <summary>
        /// Copied from m_currentPosition at the start of each Update that moves frames, and equal
        /// to it after ResetFramePositions.
        /// </summary>
        public Vector2 m_previousPosition;
        public Vector2 m_currentPosition;
        public Texture2D m_texture;
        /// <summary>
        /// Frame size; the code here reads only its Width and Height.
        /// </summary>
        public Rectangle m_outputRect;

        private BackgroundFrameSettings m_BackgroundFrameSettings;
        /// <summary>
        /// True once the frame counts as started; ResetFramePositions sets it false for every frame
        /// but frame 0, and Update sets it when raising FrameStarted.
        /// </summary>
        public bool m_FrameStarted;

        #endregion

        #region Contructors

        /// <summary>
        /// Loads a new BackgroundFrame instance
        /// </summary>
        /// <param name="backgroundFrameSettings"></param>
        /// <param name="outputRect"></param>
        public BackgroundFrame(BackgroundFrameSettings backgroundFrameSettings, Rectangle outputRect)
        {
            // Starts at the origin with no texture; the owning layer sets the positions and
            // LoadContent sets the texture.
            m_previousPosition = Vector2.Zero;
            m_currentPosition = Vector2.Zero;
            m_BackgroundFrameSettings = backgroundFrameSettings;
            m_texture = null;
            m_outputRect = outputRect;
            m_FrameStarted = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Current frame position
        /// </summary>
        /// <returns></returns>
        public Rectangle PositionRect
        {
            // Position floats are truncated toward zero, so X = -0.6 gives a left edge of 0.
            get
            {
                return new Rectangle((int)m_currentPosition.X, (int)m_currentPosition.Y, m_outputRect.Width, m_outputRect.Height);
            }
        }

        /// <summary>
        /// Last frame position
        /// </summary>
        /// <returns></returns>
        public Rectangle PreviousPositionRect
        {
            get
            {
                return new Rectangle((int)m_previousPosition.X, (int)m_previousPosition.Y, m_outputRect.Width, m_outputRect.Height);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A failed load is logged and leaves m_texture null.
        /// </summary>
        public void LoadContent()
        {
            try
            {
                m_texture = Shared.Content.Load<Texture2D>(m_BackgroundFrameSettings.m_texturePath);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Uses the sprite effects stored in the frame's settings.
        /// </summary>
        public void Draw(Color color, float layerDepth, Vector2 currentPosition)
        {
            Draw(color, layerDepth, currentPosition, m_BackgroundFrameSettings.m_spriteEffects);
        }

        /// <summary>
        /// Without refraction, a frame whose truncated X is not zero is clipped to the screen span
        /// from 0 to the frame width. The destination keeps only the part inside that span, and the
        /// source loses the same fraction of the texture, taken from the side that the flip effect
        /// puts off screen.
        /// </summary>
        public void Draw(Color color, float layerDepth, Vector2 currentPosition, SpriteEffects spriteEffects)
        {
            try
            {
                // The refraction path draws the whole output rectangle tinted white, so the color
                // argument has no effect there.
                if (ScrollingBackgroundLayer.mRefraction != null)
                {
                    ScrollingBackgroundLayer.mRefraction.DrawEffect(ScrollingBackgroundLayer.mDisplacementTexture, m_texture,
                        new Rectangle((int)currentPosition.X, (int)currentPosition.Y, m_outputRect.Width, m_outputRect.Height),
                        null, Color.White, 0.02f, 0f, Vector2.Zero, spriteEffects, layerDepth);
                }
                else if ((int)currentPosition.X < 0) // Frame reached left end of screen
                {
                    // Distorting the texture to fit the width of the frame instead of whole texture
                    float scale = ((float)-currentPosition.X / m_outputRect.Width);
                    // Example: a frame 800 wide at X = -200 with a 1024-wide texture gives scale
                    // 0.25 and offsetX 256. The destination starts at 0 with width 600, and the
                    // source keeps 768 texels starting at 256, or starting at 0 when flipped
                    // horizontally.
                    float offsetX = ((float)m_texture.Width * scale);
                    if (spriteEffects == SpriteEffects.FlipHorizontally)
                        Shared.mSpriteBatch.Draw(m_texture, new Rectangle(0, (int)currentPosition.Y, m_outputRect.Width + (int)currentPosition.X, m_outputRect.Height),
                            new Rectangle(0, 0, m_texture.Width - (int)offsetX, m_texture.Height), color, 0f, Vector2.Zero, spriteEffects, layerDepth);
                    else
                        Shared.mSpriteBatch.Draw(m_texture, new Rectangle(0, (int)currentPosition.Y, m_outputRect.Width + (int)currentPosition.X, m_outputRect.Height),
                            new Rectangle((int)offsetX, 0, m_texture.Width - (int)offsetX, m_texture.Height), color, 0f, Vector2.Zero, spriteEffects, layerDepth);
                }
                else if ((int)currentPosition.X > 0) // Frame reached right end of screen
                {
                    // Distorting
                    float scale = (1 - ((float)currentPosition.X / m_outputRect.Width));
                    // Example: the same frame at X = 200 gives scale 0.75 and width 768. The
                    // destination starts at 200 with width 600, and the source keeps texels 0 to
                    // 768, or 256 to 1024 when flipped.
                    float width = ((float)m_texture.Width * scale);
                    if (spriteEffects == SpriteEffects.FlipHorizontally)
                        Shared.mSpriteBatch.Draw(m_texture, new Rectangle((int)currentPosition.X, (int)currentPosition.Y, m_outputRect.Width - (int)currentPosition.X, m_outputRect.Height),
                            new Rectangle(m_texture.Width - (int)width, 0, (int)width, m_texture.Height), color, 0f, Vector2.Zero, spriteEffects, layerDepth);
                    else
                        Shared.mSpriteBatch.Draw(m_texture, new Rectangle((int)currentPosition.X, (int)currentPosition.Y, m_outputRect.Width - (int)currentPosition.X, m_outputRect.Height),
                            new Rectangle(0, 0, (int)width, m_texture.Height), color, 0f, Vector2.Zero, spriteEffects, layerDepth);
                }
                else
                {
                    // Reached when the truncated X is exactly 0; the whole texture fills the
                    // output rectangle, and Y is never clipped in any branch.
                    Shared.mSpriteBatch.Draw(m_texture, new Rectangle((int)currentPosition.X, (int)currentPosition.Y, m_outputRect.Width, m_outputRect.Height),
                        null, color, 0f, Vector2.Zero, spriteEffects, layerDepth);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion
    }
}
