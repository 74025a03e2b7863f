/*
 * A timer bound to a sprite. Starting it marks the owner Queued, and when the underlying Timer
 * expires it raises its own TimerEnded carrying the owner's index and a stored position offset.
 * The owner is looked up by index through the collision manager. The new event hides
 * Timer.TimerEnded, and base.Update still raises the base event. Which event a subscriber joins
 * therefore depends on whether it holds a SpriteTimer or a Timer reference.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// SpriteTimers are a subclass of a Timer to be used to initialize activities for a given SpriteBase instance.
    /// </summary>
    public class SpriteTimer : Timer
    {
        public delegate void TimerEnded_EventHandler(SpriteTimer sender, int AllSpritesIndex_owner, Vector3 PositionOffset);
        public new event TimerEnded_EventHandler TimerEnded;

        /// <summary>
        /// The offset is not cleared by Reset or by the Start overload without an offset, so a
        /// later Start without an offset reports the previous one.
        /// </summary>
        private Vector3 m_positionOffset = Vector3.Zero;
        private int m_AllSpritesIndex_owner;

        public SpriteTimer(SpriteBase owner)
        {
            try
            {
                m_AllSpritesIndex_owner = owner.m_AllSpritesIndex;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

        }

        public void Start(TimeSpan startTime, int fuseLength)
        {
            try
            {
                // The owner is set to Queued before the countdown begins.
                Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner)
                    .m_SpriteState = SpriteState.Queued;
                base.Start(startTime, fuseLength);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Start(TimeSpan startTime, int fuseLength, Vector3 positionOffset)
        {
            try
            {
                Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner)
                    .m_SpriteState = SpriteState.Queued;
                m_positionOffset = positionOffset;
                base.Start(startTime, fuseLength);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Only the base countdown state is cleared; the owner index and offset remain.
        /// </summary>
        public new void Reset()
        {
            base.Reset();
        }

        public new bool Update()
        {
            try
            {
                if (m_Enabled)
                {
                    // base.Update returns true on every expiry, so with iterations or continuous
                    // mode this event is raised on each one.
                    if (base.Update())
                    {
                        if (TimerEnded != null) TimerEnded(this, m_AllSpritesIndex_owner, m_positionOffset);
                        return true;
                    }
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
