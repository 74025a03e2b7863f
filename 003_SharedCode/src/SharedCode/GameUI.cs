/*
 * Holds a mutable bundle of drawing and timing parameters for one piece of text; the constructor
 * fills in neutral defaults so a caller only sets the values that differ.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SharedCode
{
    public class TextSpriteSettings
    {
        public Vector2 m_scale;
        public Vector2 m_velocity;
        public Color m_color;
        public float m_rotation;
        public Vector2 m_origin;
        public SpriteEffects m_spriteEffects;
        public float m_layerDepth;
        public int m_lifetime;
        public int m_startFadeOut;

        public TextSpriteSettings()
        {
            //set some defaults
            m_scale = Vector2.One;
            // A scale of one, zero velocity and white color draw the text at its natural size and
            // tint, without movement.
            m_velocity = Vector2.Zero;
            m_color = Color.White;
            m_rotation = 0f;
            m_origin = Vector2.Zero;
            m_spriteEffects = SpriteEffects.None;
            m_layerDepth = 0f;
            // Lifetime defaults to 1 rather than 0, and fade-out start defaults to 0.
            m_lifetime = 1;
            m_startFadeOut = 0;
        }
    }
}
