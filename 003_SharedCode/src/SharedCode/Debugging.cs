/*
 * Provides a static debug overlay: it keeps short server and client network message logs and five
 * quick-watch slots, loads debug textures, a font and a shader, and draws several overlays with a
 * SpriteBatch. These overlays are name/value pairs, the frame rate, each active sprite's 2D and 3D
 * debug content, collision points, pages of Error's error log, the message log and the network
 * logs. UpdateExceptions polls player one's gamepad each frame and compares it with the previous
 * frame's state, so D-pad and Back act only on the frame a button goes down. It pages through or
 * clears those logs, and it moves the page counters that DrawExceptions reads. LoadContent must
 * succeed before the overlays can draw text or textures, since the font and textures stay null
 * until then. Most methods catch exceptions and hand them to Error.Write_Ex instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace SharedCode
{
    public class Debugging
    {
        /// <summary>
        /// One entry for DrawDebugValues, drawn as a single "Name: Value" line.
        /// </summary>
        public struct DebugNameValuePairs
        {
            public string Name;
            public string Value;

            public DebugNameValuePairs(string name, string value)
            {
                this.Name = name;
                this.Value = value;
            }
        }

        /// <summary>
        /// Cap for each network log. Trimming happens before the add, so a log can hold up to 26
        /// entries: with 26 stored, one is removed and one is added, leaving 26.
        /// </summary>
        const int networkMessageLimit = 25;

        /// <summary>
        /// Returns the list object itself, so callers share and can change it; nothing in this
        /// class adds to it.
        /// </summary>
        public static List<string[]> DebugLines
        {
            get { return mDebugLines; }
        }

        static List<string[]> mDebugLines = new List<string[]>();


        /// <summary>
        /// One-based index into Error._XBOXErrorLog. UpdateExceptions keeps it between 1 and the
        /// log count, and DrawExceptions sets it back to 1 when it points past the end.
        /// </summary>
        public static int m_curentErrorPage = 1;
        /// <summary>
        /// One-based index into Error._XBOXMessageLog, moved by UpdateExceptions; DrawMessages
        /// draws every entry and does not read it.
        /// </summary>
        public static int m_curentMessagePage = 1;

        /// <summary>
        /// Last frame's pad state; a button counts as pressed only when it is down now and was up
        /// here.
        /// </summary>
        static GamePadState mLastState = new GamePadState();
        public static bool ShowSpriteBaseDebugContent = false;


        #region Network Stuff

        /// <summary>
        /// Oldest entry first; the log methods trim from the front and DrawNetworkMessages lists
        /// entries newest first.
        /// </summary>
        static List<string> mServerMessages = new List<string>();
        static List<string> mClientMessages = new List<string>();

        /// <summary>
        /// Drops the oldest entries down to networkMessageLimit, then appends, so older messages
        /// are lost first.
        /// </summary>
        public static void LogServerMessage(string message)
        {
            try
            {
                int count = mServerMessages.Count;
                if (count > networkMessageLimit)
                {
                    mServerMessages.RemoveRange(0, count - networkMessageLimit);
                }

                mServerMessages.Add(message);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Same trimming as LogServerMessage, applied to the client log.
        /// </summary>
        public static void LogClientMessage(string message)
        {
            try
            {
                int count = mClientMessages.Count;
                if (count > networkMessageLimit)
                {
                    mClientMessages.RemoveRange(0, count - networkMessageLimit);
                }

                mClientMessages.Add(message);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion Network Stuff

        #region QuickWaches

        //quick watches
        static object[] mQuickWatches = new object[5];
        /// <summary>
        /// Each member's integer value, 0 for QW_1 through 4 for QW_5, indexes the five-element
        /// mQuickWatches array.
        /// </summary>
        public enum QuickWatchSlot
        {
            QW_1,
            QW_2,
            QW_3,
            QW_4,
            QW_5
        }

        /// <summary>
        /// Replaces whatever the slot held before; nothing in this class reads the slots back.
        /// </summary>
        public static void SetQuickWatch(QuickWatchSlot slot, object value)
        {
            mQuickWatches[(int)slot] = value;
        }

        #endregion QuickWaches

        #region Textures
        /// <summary>
        /// Stretched over the whole safe area and tinted translucent red behind the error page.
        /// </summary>
        static Texture2D mErrorBGTexture;
        static Texture2D mCollisionCircle;
        static Texture2D mCollisionRectangle;
        static Texture2D mHorizontalRule;


        /// <summary>
        /// Null until LoadContent has loaded it.
        /// </summary>
        public static Texture2D CollisionTexture_Circle
        {
            get { return mCollisionCircle; }
        }

        public static Texture2D CollisionTexture_Rectangle
        {
            get { return mCollisionRectangle; }
        }
        #endregion

        #region Fonts
        /// <summary>
        /// Shared by the overlay methods; DrawScreenStats skips its text while this is null.
        /// </summary>
        public static SpriteFont mSpriteFont;
        #endregion

        #region Effect
        public static Effect mBasicShader;
        #endregion

        /// <summary>
        /// Assets load in the order listed, so a failure on one leaves it and every later one null.
        /// The exception is logged, not rethrown.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            try
            {
                mErrorBGTexture = content.Load<Texture2D>("WhiteBox");
                mCollisionCircle = content.Load<Texture2D>("CollisionCircle");
                mCollisionRectangle = content.Load<Texture2D>("CollisionRect");
                mHorizontalRule = content.Load<Texture2D>("horizontalRule");
                mSpriteFont = content.Load<SpriteFont>("Arial");
                mBasicShader = content.Load<Effect>(@"Shaders\BasicShader");
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }


        /// <summary>
        /// Call once per frame. For each non-empty log, right moves forward only while the page is
        /// below the count, left moves back only above 1, and Back clears the log. The else-if
        /// chain allows one action per log per frame. A single Back press clears the error log, the
        /// message log and, while the server log is non-empty, both network logs.
        /// </summary>
        public static void UpdateExceptions()
        {
            try
            {
                GamePadState gstate = GamePad.GetState(PlayerIndex.One);

                //Error log display and removal
                if (Error._XBOXErrorLog.Count > 0)
                {
                    int _errorCount = Error._XBOXErrorLog.Count;
                    // Example: with 3 errors and page 3, a right press is ignored.
                    if (m_curentErrorPage < _errorCount && gstate.IsButtonDown(Buttons.DPadRight) && !mLastState.IsButtonDown(Buttons.DPadRight))
                    {
                        m_curentErrorPage++;
                    }
                    else if (m_curentErrorPage > 1 && gstate.IsButtonDown(Buttons.DPadLeft) && !mLastState.IsButtonDown(Buttons.DPadLeft))
                    {
                        m_curentErrorPage--;
                    }
                    else if (gstate.IsButtonDown(Buttons.Back) && !mLastState.IsButtonDown(Buttons.Back))
                    {
                        Error._XBOXErrorLog.Clear();
                    }
                }

                //Message log display and removal
                if (Error._XBOXMessageLog.Count > 0)
                {
                    int _messageCount = Error._XBOXMessageLog.Count;
                    if (m_curentMessagePage < _messageCount && gstate.IsButtonDown(Buttons.DPadRight) && !mLastState.IsButtonDown(Buttons.DPadRight))
                    {
                        m_curentMessagePage++;
                    }
                    else if (m_curentMessagePage > 1 && gstate.IsButtonDown(Buttons.DPadLeft) && !mLastState.IsButtonDown(Buttons.DPadLeft))
                    {
                        m_curentMessagePage--;
                    }
                    else if (gstate.IsButtonDown(Buttons.Back) && !mLastState.IsButtonDown(Buttons.Back))
                    {
                        Error._XBOXMessageLog.Clear();
                    }
                }

                //Network Message logging
                if (mServerMessages.Count > 0 && gstate.IsButtonDown(Buttons.Back) && !mLastState.IsButtonDown(Buttons.Back))
                {
                    // The client log is cleared together with the server log, but only when the
                    // server log has entries; a client-only log is not cleared by Back.
                    mServerMessages.Clear();
                    mClientMessages.Clear();
                }

                //update last state variable
                mLastState = gstate;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }


        /// <summary>
        /// Displays debug content.
        /// </summary>
        public static void DrawDebugValues(SpriteBatch spriteBatch, SpriteFont spriteFont, GameTime gameTime)
        {
            // Passing null pairs means only Begin and End run and nothing is drawn.
            DrawDebugValues(spriteBatch, spriteFont, gameTime, null);
        }

        /// <summary>
        /// Displays debug content.
        /// </summary>
        public static void DrawDebugValues(SpriteBatch spriteBatch, SpriteFont spriteFont, GameTime gameTime, DebugNameValuePairs[] aDebugNameValuePairs)
        {
            if (spriteBatch == null)
            {
                return;
            }

            try
            {
                // Starts 100 px above the safe area's bottom at its left edge, and each pair moves
                // up 20 px. The third pair is drawn at Bottom - 140.
                Vector2 llCorner = new Vector2(Shared.mBounds2D_SafeArea.Left, Shared.mBounds2D_SafeArea.Bottom - 100);

                spriteBatch.Begin();

                if (aDebugNameValuePairs != null)
                {
                    foreach (DebugNameValuePairs pair in aDebugNameValuePairs)
                    {
                        spriteBatch.DrawString(spriteFont, pair.Name + ": " + pair.Value, llCorner, Color.Yellow);

                        llCorner.Y -= 20;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                // Runs even when drawing throws, so the batch is not left begun.
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Its body is empty, so calls have no effect.
        /// </summary>
        public static void DrawSafeArea(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Draws the frame percentage and current setting on screen
        /// </summary>
        public static void DrawScreenStats()
        {
            try
            {
                Vector2 llCorner = new Vector2(Shared.mBounds2D_SafeArea.Left, Shared.mBounds2D_SafeArea.Bottom - 20);

                Shared.mSpriteBatch.Begin();

                if (mSpriteFont != null)
                {
                    Shared.mSpriteBatch.DrawString(mSpriteFont, "Frame Rate: " + Shared.mFrameRate.ToString(), llCorner, Color.Yellow);
                    llCorner.Y -= 20;
                }


                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Uses one Begin/End pair on the shared batch for both each active sprite's 2D debug
        /// content and the collision point markers.
        /// </summary>
        public static void Draw2DContent()
        {
            try
            {
                //Can not draw with transparency unless we use a SpriteBatch. Will need to create a SpriteBatch to call DrawTo()
                Shared.mSpriteBatch.Begin();

                foreach (SpriteBase sb in CollisionManager.AllSpriteBaseInstances)
                {
                    if (sb.m_SpriteState == SpriteState.Active)
                    {
                        sb.Draw2DDebugContent();
                    }
                }

                foreach (Vector2 vector2 in Shared.mCollisionManager.PointsOfCollision)
                {
                    // The point is the top-left corner of a 5x5 red square, so each marker extends
                    // right and down from the point.
                    Shared.mSpriteBatch.Draw(mCollisionRectangle, new Rectangle((int)vector2.X, (int)vector2.Y, 5, 5), Color.Red);
                }

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Needs no SpriteBatch. It sets device states and SpriteBase's shared BasicEffect, then
        /// asks each active sprite to draw its own 3D debug content.
        /// </summary>
        public static void Draw3DContent()
        {
            try
            {
                //Restore render states for 3D drawing
                Shared.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                // SpriteBatch drawing changes these device states, so depth testing and opaque
                // blending are restored before 3D debug geometry is drawn.
                Shared.GraphicsDevice.BlendState = BlendState.Opaque;

                #region Prep the basic Effect (shader)

                // These settings give unlit, untextured, vertex-coloured output. They stay on the
                // static shared effect after this method returns.
                SpriteBase.mBasicEffect.AmbientLightColor = Vector3.Zero;
                SpriteBase.mBasicEffect.LightingEnabled = false;
                SpriteBase.mBasicEffect.SpecularPower = 16;
                SpriteBase.mBasicEffect.Texture = null;
                SpriteBase.mBasicEffect.TextureEnabled = false;
                SpriteBase.mBasicEffect.VertexColorEnabled = true;


                #endregion

                foreach (SpriteBase sb in CollisionManager.AllSpriteBaseInstances)
                {
                    if (sb.m_SpriteState == SpriteState.Active)
                    {
                        sb.Draw3DDebugContent();
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draws nothing while the error log is empty. Otherwise it covers the safe area in red at
        /// alpha 200 and shows one entry under a "Page: n of count" header.
        /// </summary>
        public static void DrawExceptions(SpriteBatch spriteBatch)
        {
            if (Error._XBOXErrorLog.Count <= 0)
            {
                return;
            }

            if (spriteBatch == null)
            {
                return;
            }

            try
            {
                try
                {
                    // If Begin throws, for example because the batch was already begun, End
                    // followed by Begin restarts it.
                    spriteBatch.Begin();
                }
                catch
                {
                    spriteBatch.End();
                    spriteBatch.Begin();
                }

                //draw bg
                if (mErrorBGTexture != null)
                {
                    spriteBatch.Draw(mErrorBGTexture, Shared.mBounds2D_SafeArea, new Rectangle(0, 0, mErrorBGTexture.Width, mErrorBGTexture.Height), new Color(255, 0, 0, 200), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                }

                //draw stuff
                bool bReset = true;
                Vector2 llCorner = new Vector2(Shared.mBounds2D_SafeArea.X + 20, Shared.mBounds2D_SafeArea.Y + 50);
                // Only the entry at index m_curentErrorPage - 1 is drawn. If the log has shrunk
                // below the page number, nothing is drawn and the page is reset to 1 for the next
                // frame.
                for (int i = 0; i < Error._XBOXErrorLog.Count; i++)
                {
                    if (i + 1 == m_curentErrorPage)
                    {
                        spriteBatch.DrawString(mSpriteFont, "Page: " + m_curentErrorPage + " of " + Error._XBOXErrorLog.Count + "\n" + Error._XBOXErrorLog[i], llCorner, Color.White);
                        bReset = false;
                        break;
                    }
                }
                if (bReset) m_curentErrorPage = 1;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Lists every message entry at once, 20 px apart, starting 20 px right of and 50 px below
        /// the safe area's top-left corner.
        /// </summary>
        public static void DrawMessages(SpriteBatch spriteBatch)
        {
            if (Error._XBOXMessageLog.Count <= 0)
            {
                return;
            }

            if (spriteBatch == null)
            {
                return;
            }

            try
            {
                try
                {
                    spriteBatch.Begin();
                }
                catch
                {
                    spriteBatch.End();
                    spriteBatch.Begin();
                }

                //draw stuff
                Vector2 llCorner = new Vector2(Shared.mBounds2D_SafeArea.X + 20, Shared.mBounds2D_SafeArea.Y + 50);
                for (int i = 0; i < Error._XBOXMessageLog.Count; i++)
                {
                    spriteBatch.DrawString(mSpriteFont, Error._XBOXMessageLog[i], llCorner, Color.White);
                    llCorner.Y += 20;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Draws two columns, SERVER at 350 px left of the safe area's centre and CLIENT at 50 px
        /// right of it. Each header sits at the top, with entries stacked 20 px apart below it.
        /// </summary>
        public static void DrawNetworkMessages(SpriteBatch spriteBatch)
        {
            if (mServerMessages.Count <= 0 && mClientMessages.Count <= 0)
            {
                return;
            }

            if (spriteBatch == null)
            {
                return;
            }

            try
            {
                try
                {
                    spriteBatch.Begin();
                }
                catch
                {
                    spriteBatch.End();
                    spriteBatch.Begin();
                }

                //draw stuff
                Vector2 llCorner = new Vector2(Shared.mBounds2D_SafeArea.Center.X - 350, Shared.mBounds2D_SafeArea.Top);
                spriteBatch.DrawString(mSpriteFont, "SERVER", llCorner, Color.White);
                // Walks the list backwards so the newest message sits directly under the header.
                for (int i = mServerMessages.Count - 1; i >= 0; i--)
                {
                    llCorner.Y += 20;
                    spriteBatch.DrawString(mSpriteFont, mServerMessages[i], llCorner, Color.White);
                }

                llCorner = new Vector2(Shared.mBounds2D_SafeArea.Center.X + 50, Shared.mBounds2D_SafeArea.Top);
                spriteBatch.DrawString(mSpriteFont, "CLIENT", llCorner, Color.White);
                for (int i = mClientMessages.Count - 1; i >= 0; i--)
                {
                    llCorner.Y += 20;
                    spriteBatch.DrawString(mSpriteFont, mClientMessages[i], llCorner, Color.White);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
