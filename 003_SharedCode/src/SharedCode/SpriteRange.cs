/*
 * Watches how far its owner sprite has moved from a start point and raises SpriteRangeHit once the
 * distance reaches the range. It keeps the owner's index into the collision manager rather than a
 * reference, and looks the owner up on each Update. Start arms the check, Update must be called
 * every frame, and after firing the range disarms until Start is called again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// A SpriteRange instance is to be used to determine if a sprite has moved from a given range.
    /// It will then trigger an event to be handled.
    /// </summary>
    public class SpriteRange
    {
        public delegate void SpriteRangeHit_EventHandler(SpriteRange sender, ref SpriteBase owner, Vector3 position);
        public event SpriteRangeHit_EventHandler SpriteRangeHit;

        private Vector3 m_origin;
        private float m_range;
        private bool m_enabled = false;
        private int m_AllSpritesIndex_owner;

        public SpriteRange(SpriteBase owner)
        {
            // The index is copied once, so the owner should already be registered with the
            // collision manager before this object is built.
            m_AllSpritesIndex_owner = owner.m_AllSpritesIndex;
        }

        public float Range
        {
            get
            {
                return m_range;
            }
            set
            {
                m_range = value;
            }
        }

        public void Start(Vector3 origin)
        {
            // Reuses the range from the last Start or from the Range setter.
            Start(origin, m_range);
        }

        public void Start(Vector3 origin, float range)
        {
            try
            {
                m_origin = origin;
                m_range = range;
                m_enabled = true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return;
        }

        public void Update()
        {
            try
            {
                if (m_enabled)
                {
                    SpriteBase owner;
                    Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner, out owner);

                    // The distance is measured from the owner's center. For example, origin
                    // (0,0,0) and center (3,4,0) give a length of 5, so a range of 5 fires.
                    // Handlers, however, receive m_position_cartesian rather than the center.
                    Vector3 result = Vector3.Subtract(owner.Center_Cartesian, m_origin);
                    // With no subscriber the range neither fires nor disarms, so it keeps checking
                    // on every update.
                    if (result.Length() >= m_range && SpriteRangeHit != null)
                    {
                        SpriteRangeHit(this, ref owner, owner.m_position_cartesian);
                        // Disarmed after the handlers return, so a handler that calls Start to
                        // re-arm is switched off again here.
                        m_enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
