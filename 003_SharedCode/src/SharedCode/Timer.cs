/*
 * Counts down a fuse against Shared.mGameTime.TotalGameTime and reports expiry through Update's
 * return value and TimerEnded. Nothing happens unless Update is polled, normally once per frame.
 * The Start overloads set the start time and fuse, and reset the iteration count. After an expiry,
 * m_iterations and m_Continuous decide what happens next: a plain timer disables itself, an
 * iterated one restarts until its count is used up, and a continuous one restarts indefinitely.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// Timers can be set with a given start time and duration.
    /// When the duration of the timer has expired, an event is triggered.
    /// 
    /// Notes:  There are two ways to initialize timers:
    ///         - TimerEnded() can be hooked up to a delegate to handle the timer's event.
    ///         - or, for child timers of the SpriteBase class, the SpriteBase class handles the event internally.
    /// </summary>
    public class Timer
    {
        public delegate void TimerEnded_EventHandler(Timer sender);
        public event TimerEnded_EventHandler TimerEnded;

        protected TimeSpan m_startTime = TimeSpan.Zero;
        public bool m_Enabled = false;
        protected int m_fuseMilliseconds = 0;
        public bool m_Continuous = false;
        /// <summary>
        /// The default of 1 means a single expiry with no restarts.
        /// </summary>
        public int m_iterations = 1;
        private int m_timesIterated = 0;

        public Timer()
        {
        }

        public Timer(bool continuous)
        {
            m_Continuous = continuous;
        }

        public Timer(int iterations)
        {
            // Choosing an iteration count forces non-continuous mode.
            m_Continuous = false;
            m_iterations = iterations;
        }

        public int ElapsedTime()
        {
            return Shared.SubtractTime(Shared.mGameTime.TotalGameTime , m_startTime); 
        }

        public void Start(int fuseLength)
        {
            m_Enabled = true;
            // This overload starts counting from the current game time instead of a caller-given
            // start.
            m_startTime = Shared.mGameTime.TotalGameTime;
            m_fuseMilliseconds = fuseLength;
            m_timesIterated = 0;
        }

        public void Start(TimeSpan startTime, int fuseLength)
        {
            m_Enabled = true;
            m_startTime = startTime;
            m_fuseMilliseconds = fuseLength;
            m_timesIterated = 0;
        }

        public void Start(TimeSpan startTime, int fuseLength, bool continuous)
        {
            m_Enabled = true;
            m_startTime = startTime;
            m_fuseMilliseconds = fuseLength;
            m_Continuous = continuous;
            m_timesIterated = 0;
        }

        public void Start(TimeSpan startTime, int fuseLength, int iterations)
        {
            m_Enabled = true;
            m_startTime = startTime;
            m_fuseMilliseconds = fuseLength;
            m_Continuous = false;
            m_timesIterated = 0;
            m_iterations = iterations;
        }

        /// <summary>
        /// m_Continuous and m_iterations survive a Reset, so the next Start keeps the previous mode
        /// unless its overload sets it.
        /// </summary>
        public void Reset()
        {
            m_Enabled = false;
            m_startTime = TimeSpan.Zero;
            m_fuseMilliseconds = 0;
            m_timesIterated = 0;
        }

        public bool IterationsRemain
        {
            get
            {
                // For example, with m_iterations 3 the first two expiries (count 0, then 1, each
                // less than 2) restart the timer, and the third falls through, giving three
                // expiries in total. With 1 or fewer this is never true.
                return m_iterations > 1 &&
                    m_timesIterated < m_iterations - 1;
            }
        }

        public bool Update()
        {
            try
            {
                // The elapsed value from Shared.SubtractTime is compared against the fuse, so a
                // fuse of 0 expires on the first Update after Start.
                if (m_Enabled && Shared.SubtractTime( Shared.mGameTime.TotalGameTime, m_startTime) >= m_fuseMilliseconds)
                {
                    if (m_Enabled )
                    {
                        if (IterationsRemain)
                        {
                            m_timesIterated++;
                            // The new period begins at the frame where expiry was detected, not at
                            // start plus fuse, so any lateness is not carried over.
                            m_startTime = Shared.mGameTime.TotalGameTime;
                        }
                        else if (!m_Continuous)
                        {
                            m_Enabled = false;
                            m_timesIterated = 0;
                        }
                        else
                        {
                            m_startTime = Shared.mGameTime.TotalGameTime;
                        }

                        // Raised after the state has been updated, so a handler sees the timer
                        // already disabled or restarted and can call Start without its change
                        // being overwritten.
                        if (TimerEnded != null) TimerEnded(this);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
    }
}
