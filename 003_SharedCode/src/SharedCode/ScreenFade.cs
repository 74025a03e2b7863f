/*
 * Runs a timed alpha fade for a render target and reports each change of fade state to
 * subscribers. A caller picks a phase with StartFadeIn, StartFadeOut, StartWait or ForceState,
 * then calls Update once per frame. Update moves the alpha one step at a time toward the target
 * and switches to Ended when the fade or wait is done. It raises FadeStateChanged on the call
 * after the state changes, because it compares the current state with the last state it saw.
 * BeginDraw and EndDraw redirect drawing into the render target and back; CurrentColor and
 * CurrentAlphaFloat expose the alpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SharedCode
{
    /// <summary>
    /// Class to control a graphics fade.
    /// </summary>
    public class ScreenFade
    {

        /// <summary>
        /// Update compares this value with the one it saw last. Any assignment to the current
        /// state, whether from a Start method, ForceState or Update itself, is announced on the
        /// next Update.
        /// </summary>
        public enum FadeState : int
        {
            None = 0,
            FadingIn = 1,
            FadingOut = 2,
            Waiting = 3,
            Ended = 4,
        }

        /// <summary>
        /// Handlers get the new state, the state seen at the previous announcement, and the
        /// GameTime of the Update call that noticed the change.
        /// </summary>
        public delegate void FadeSateChanged_EventHandler(ScreenFade sender, FadeState NewState, FadeState LastState, GameTime gameTime);
        public event FadeSateChanged_EventHandler FadeStateChanged;

      

        /// <summary>
        /// BeginDraw draws into this target. UnloadContent disposes it and sets it to null.
        /// </summary>
        public RenderTarget2D m_renderTarget;

        Color m_baseColor = Color.White;
        /// <summary>
        /// Time stamp of the last alpha step, or of the call that started the fade or wait. Both
        /// the step interval and the wait are measured from it.
        /// </summary>
        TimeSpan m_lastIncrement;

        byte m_endingAlpha;
        byte m_currentAlpha;
        /// <summary>
        /// StartFadeIn and StartFadeOut set only one of these two to a non-zero value, and that
        /// value decides the direction in Update. If the chosen step is 0, Update ends the fade on
        /// its next call.
        /// </summary>
        byte m_fadeIncrement;
        byte m_fadeDecrement;

        int m_millisecondsPerIncrement;
        int m_millisecondsToWait;

        /// <summary>
        /// Both states start as None, so nothing is announced until something changes the current
        /// state.
        /// </summary>
        FadeState m_currentFadeState;
        FadeState m_lastFadeState;

        public byte CurrentAlpha
        {
            get { return m_currentAlpha; }
            set { m_currentAlpha = value; }
        }

        public float CurrentAlphaFloat
        {
            get
            {
                // Maps 0..255 onto 0..1; for example, 51 gives 0.2.
                if (m_currentAlpha > 0)
                {
                    return m_currentAlpha / (float)255;
                }
                else
                {
                    return 0;
                }
            }
        }

        public Color CurrentColor
        {
            // Keeps the RGB of the base colour (white unless the second constructor sets it) and
            // takes the alpha from the fade; for example, white at alpha 128.
            get { return new Color(m_baseColor, m_currentAlpha); }
        }

        public FadeState CurrentState
        {
            get { return m_currentFadeState; }
        }

        public FadeState LastState
        {
            get { return m_lastFadeState; }
        }

        /// <summary>
        /// The state stays None, so Update does nothing until a Start method or ForceState is
        /// called.
        /// </summary>
        public ScreenFade(RenderTarget2D renderTarget, byte currentAlpha)
        {
            try
            {
                m_renderTarget = renderTarget;

                m_currentAlpha = currentAlpha;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public ScreenFade(RenderTarget2D renderTarget, byte currentAlpha, Color color)
        {
            try
            {
                m_renderTarget = renderTarget;

                m_currentAlpha = currentAlpha;
                m_baseColor = color;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// The start alpha is not checked against the end alpha. If start is already at or above
        /// end, the next Update that passes the announcement step sets Ended without changing
        /// alpha. Example: start 0, end 255, increment 10 and 50 ms per step give 25 steps to 250;
        /// the 26th step clamps to 255, and the call after that sets Ended.
        /// </summary>
        public void StartFadeIn(GameTime gameTime, int millisecondsPerIncrement, byte startAlpha, byte endAlpha, byte increment)
        {
            try
            {
                m_lastIncrement = gameTime.TotalGameTime;

                m_currentAlpha = startAlpha;
                m_endingAlpha = endAlpha;
                m_millisecondsPerIncrement = millisecondsPerIncrement;

                m_fadeIncrement = increment;
                m_fadeDecrement = 0;

                m_currentFadeState = FadeState.FadingIn;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Mirror of StartFadeIn. Example: start 255, end 0, decrement 20 give 12 steps to 15; the
        /// 13th step clamps to 0.
        /// </summary>
        public void StartFadeOut(GameTime gameTime, int millisecondsPerIncrement, byte startAlpha, byte endAlpha, byte decrement)
        {
            try
            {
                m_lastIncrement = gameTime.TotalGameTime;

                m_currentAlpha = startAlpha;
                m_endingAlpha = endAlpha;
                m_millisecondsPerIncrement = millisecondsPerIncrement;

                m_fadeDecrement = decrement;
                m_fadeIncrement = 0;

                m_currentFadeState = FadeState.FadingOut;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Leaves the alpha unchanged. Clearing both step sizes means a later fade must start with
        /// StartFadeIn or StartFadeOut.
        /// </summary>
        public void StartWait(GameTime gameTime, int millisecondsToWait)
        {
            try
            {
                m_millisecondsToWait = millisecondsToWait;
                m_lastIncrement = gameTime.TotalGameTime;

                m_fadeDecrement = 0;
                m_fadeIncrement = 0;

                m_currentFadeState = FadeState.Waiting;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// With bypassEvents true, the last state is set to match, so the next Update finds no
        /// difference and raises no event for this change.
        /// </summary>
        public void ForceState(FadeState state, bool bypassEvents)
        {
            try
            {
                m_currentFadeState = state;
                if (bypassEvents)
                {
                    m_lastFadeState = state;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void ForceState(FadeState state, bool bypassEvents, byte currentAlpha)
        {
            try
            {
                m_currentAlpha = currentAlpha;
                ForceState(state, bypassEvents);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// The lastState argument only takes effect when bypassEvents is false; otherwise
        /// ForceState overwrites it with state. When it takes effect, the next Update reports the
        /// pair (state, lastState).
        /// </summary>
        public void ForceState(FadeState state, bool bypassEvents, byte currentAlpha, FadeState lastState)
        {
            try
            {
                m_currentAlpha = currentAlpha;
                m_lastFadeState = lastState;
                ForceState(state, bypassEvents);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Order matters: announce the change first, then finish a wait, then step the fade. A
        /// switch to Ended made inside this call is therefore announced on the following call.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            try
            {
                if (m_currentFadeState != m_lastFadeState)
                {
                    if (FadeStateChanged != null)
                    {
                        FadeStateChanged(this, m_currentFadeState, m_lastFadeState, gameTime);
                    }
                    m_lastFadeState = m_currentFadeState;
                }

                if (m_currentFadeState == FadeState.Waiting)
                {
                    // Compares total game time, so a wait of 0 ms or less ends on the first Update
                    // in the Waiting state.
                    if (gameTime.TotalGameTime.Subtract(m_lastIncrement).TotalMilliseconds >= m_millisecondsToWait)
                    {
                        m_currentFadeState = FadeState.Ended;
                    }
                }

                // None, Waiting and Ended never touch the alpha.
                if (m_currentFadeState != FadeState.FadingIn && m_currentFadeState != FadeState.FadingOut)
                {
                    return;
                }

                // The fade continues only while the alpha is still on the far side of the target
                // in the chosen direction. Once it reaches or passes the target, the else branch
                // ends the fade.
                if ((m_fadeIncrement > 0 && m_currentAlpha < m_endingAlpha) ||
                    (m_fadeDecrement > 0 && m_currentAlpha > m_endingAlpha))
                {
                    //  Check to see if enough time has elapsed to fade again.
                    if (gameTime.TotalGameTime.Subtract(m_lastIncrement).TotalMilliseconds >= m_millisecondsPerIncrement)
                    {
                        if (m_fadeIncrement > 0)
                        {
                            // The byte addition is done as int, so the sum can exceed 255 without
                            // wrapping. For example, 250 + 10 = 260 is clamped to 255.
                            if (m_currentAlpha + m_fadeIncrement > byte.MaxValue)
                            {
                                m_currentAlpha = byte.MaxValue;
                            }
                            else if (m_currentAlpha + m_fadeIncrement > m_endingAlpha)
                            {
                                m_currentAlpha = m_endingAlpha;
                            }
                            else
                            {
                                m_currentAlpha += m_fadeIncrement;
                            }
                        }
                        else if (m_fadeDecrement > 0)
                        {
                            // The subtraction is done as int and can go negative. For example, 5 -
                            // 10 = -5, which is below zero, so the alpha is set to 0.
                            if (m_currentAlpha - m_fadeDecrement < byte.MinValue)
                            {
                                m_currentAlpha = 0;
                            }
                            else if (m_currentAlpha - m_fadeDecrement < m_endingAlpha)
                            {
                                m_currentAlpha = m_endingAlpha;
                            }
                            else
                            {
                                m_currentAlpha -= m_fadeDecrement;
                            }
                        }

                        // The stamp moves only when a step happens, and each Update makes at most
                        // one step. A long frame does not catch up on missed steps.
                        m_lastIncrement = gameTime.TotalGameTime;
                    }
                }
                else
                {
                    // Also reached when the chosen step size is 0, because neither branch of the
                    // condition can then hold.
                    m_currentFadeState = FadeState.Ended;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void BeginDraw(GraphicsDevice graphicsDevice)
        {
            try
            {
                // XNA 4.0: the render target carries its own depth-stencil buffer
                graphicsDevice.SetRenderTarget(m_renderTarget);

                // Every frame drawn into the target starts from opaque black.
                graphicsDevice.Clear(Color.Black);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void EndDraw(GraphicsDevice graphicsDevice)
        {
            try
            {
                // Setting null sends drawing back to the back buffer. It must follow BeginDraw
                // before the target's contents are used as a texture.
                graphicsDevice.SetRenderTarget(null);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void UnloadContent()
        {
            try
            {
                // Once this has run, m_renderTarget is null and needs a new instance before it is
                // drawn into again.
                m_renderTarget.Dispose();
                m_renderTarget = null;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
