/*
 * A short-lived text label that drifts by a velocity and can blink before it expires. The
 * constructor first marks as dead each entry in Main._fadeTextQueue sitting at exactly the same
 * position, then records text, color, size, alignment, background and localization arguments. Each
 * frame, Update moves the label by velocity times elapsed time, and CheckEnd advances the blink
 * counter and sets m_dead from either a seconds duration or the blink count. The KillWhere methods
 * let callers mark labels dead by matching or not matching caption, position or color. Every
 * method logs exceptions through Error.Write_Ex instead of throwing.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SharedCode;

namespace NORBETRO
{
    public class FadeText
    {
        /// <summary>
        /// Chosen per label and kept in m_background; nothing in this class reads it, so its effect
        /// depends on the code that draws the label.
        /// </summary>
        public enum Background : int
        {
            None,
            InfoBox,
            PlayerTransition,
            TallyCardPoints,
            GoldCoins,
            SavedBy,
            SafeFromLastCard
        };

        /// <summary>
        /// After construction m_dead is only ever set to true, by CheckEnd or a KillWhere method;
        /// m_hidden flips on each blink step.
        /// </summary>
        internal bool m_dead, m_hidden;
        internal Vector2 m_position, m_velocity;
        internal float m_size;      // float used for sprite batching.
        internal Color m_color = Color.White;
        internal string m_text = "";

        internal Background m_background = Background.None;

        internal object[] m_args; // Used for localization.
        internal FontShared.Align m_align;

        /// <summary>
        /// Counts the blinks left; it drops by one each time a hidden label is shown again, and
        /// blinking stops once it reaches zero.
        /// </summary>
        private int m_totalFlickers;
        private int m_framesPerFlicker;
        /// <summary>
        /// Incremented once per CheckEnd call and never reset, so blink steps fall on every
        /// multiple of m_framesPerFlicker.
        /// </summary>
        private int m_frameCount;
        /// <summary>
        /// Display time in whole seconds; zero or less means the label ends when its blinks run
        /// out.
        /// </summary>
        private int m_duration;

        private TimeSpan m_startTime;

        public FadeText( int duration, int totalFlickers, int framesPerFlicker, string text, Color color, Vector2 position, GameTime startTime, float size, Vector2 velocity, Background background,
            FontShared.Align align, params object[] args )
        {
            try
            {
                // The new label is not in the queue yet, so only older labels are affected;
                // Vector2 equality is exact, so a label offset by a fraction is kept.
                foreach ( FadeText tex in Main._fadeTextQueue)
                {
                    // Lets clear the other Fade Texts that are going to be animated in the same place.
                    tex.KillWherePosition(position);
                }

                this.m_size = size;
                this.m_totalFlickers = totalFlickers;
                this.m_framesPerFlicker = framesPerFlicker;
                this.m_frameCount = 0;

                m_hidden = false;
                m_dead = false;
                this.m_duration = duration;
                m_text = text;
                m_color = color;
                m_position = position; // should be from beggining of text.
                this.m_startTime = startTime.TotalGameTime;
                this.m_velocity = velocity;
                this.m_background = background;

                this.m_align = align;
                this.m_args = args;
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void CheckEnd( GameTime currentTime )
        {
            try
            {
                this.m_frameCount++;

                // When the three counts sum to zero or less, nothing here sets m_dead, and the
                // label stays until a KillWhere call.
                if ( this.m_totalFlickers + this.m_framesPerFlicker + this.m_duration > 0 )
                {
                    // Example with 2 blinks every 5 frames and duration 0: frame 5 hides, frame 10
                    // shows and leaves 1, frame 15 hides, frame 20 shows and leaves 0, and the
                    // label is marked dead while visible.
                    if ( this.m_totalFlickers > 0 && this.m_framesPerFlicker > 0 )
                    {
                        // Should flicker each frame?
                        if ( this.m_frameCount % this.m_framesPerFlicker == 0 )  // Resetting frame count would be more accurate.
                        {
                            // Let the flickering express itself.
                            if ( m_hidden )
                            {
                                this.m_totalFlickers--;
                            }
                            m_hidden = !m_hidden; // flip it.
                        }
                    }

                    // Check both flickering and Display time.
                    if ( this.m_duration > 0 )
                    {
                        // End if it has been shown long enough, Flickers have ended or duration has passed.
                        m_dead = (currentTime.TotalGameTime.Subtract(this.m_startTime)).Seconds >= this.m_duration;
                    }
                    else
                    {
                        // If the time displayed is zero, then lets wait on flickers.
                        // else end the display after flickering has happened.
                        m_dead = this.m_totalFlickers <= 0;
                    }
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }
        // Time based movements.
        public void Update(GameTime time, TimeSpan elapsedTime)
        {
            try
            {
                // This fixes weird forward motion seen when the player moves to 
                if(m_startTime == default(TimeSpan))
                {
                    // A start time of zero, as when the label was built at total game time zero,
                    // is replaced by the time of the first update.
                    m_startTime = time.TotalGameTime;
                }

                if (elapsedTime.Seconds <= (time.TotalGameTime.Seconds + 0.1f))
                {
                    // Movement scales with elapsed time: velocity (0, -60) with 0.5 s elapsed
                    // moves the label 30 units toward negative y.
                    m_position += Vector2.Multiply(m_velocity, (float)elapsedTime.TotalSeconds);
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
}

        //Useful in cases where FadeText are added more than once and needs to be replaced.
        public void KillWhereCaption(string caption)
        {
            try
            {
                // String equality is ordinal and case-sensitive, so "Go" does not kill "go".
                if (m_text == caption)
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWhereNotCaption(string caption)
        {
            try
            {
                // The KillWhere methods only set m_dead and never clear it, so several calls in a
                // row leave only the labels that pass every test.
                if (m_text != caption)
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWherePosition(Vector2 position)
        {
            try
            {
                if (m_position == position)
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWhereNotPosition(Vector2 position)
        {
            try
            {
                if (m_position != position)
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWhereNotColor(Color color)
        {
            try
            {
                if (m_color != color)
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWhereColor(Color color)
        {
            try
            {
                if (m_color == color)
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWhereCaptionContains(string caption)
        {
            try
            {
                // Contains is ordinal; a null caption throws inside the try and is only logged,
                // leaving the label alive.
                if (m_text.Contains(caption))
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        public void KillWhereCaptionNotContains(string caption)
        {
            try
            {
                if (!m_text.Contains(caption))
                {
                    m_dead = true;
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }
    }
}
