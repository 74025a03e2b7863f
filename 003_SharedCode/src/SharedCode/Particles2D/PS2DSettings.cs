/*
 * Holds the settings for a single-texture particle system; ParticleSystem2D reads the min/max
 * ranges when it spawns each particle, and its LoadContent fills m_texture from m_textureFilename.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace SharedCode.Particles2D
{
    /// <summary>
    /// Settings for a single-texture 2D particle system.
    /// </summary>
    public class PS2DSettings
    {
        public Texture2D m_texture;
        public string m_textureFilename;
        /// <summary>
        /// maxValue also sizes the ParticleSystem2D pool.
        /// </summary>
        public MinMax m_NumParticles;
        public MinMaxF m_InitialSpeed;
        public MinMaxF m_Acceleration;
        /// <summary>
        /// minValue must be above zero or the ParticleSystem2D constructor throws.
        /// </summary>
        public MinMaxF m_Lifetime;
        public MinMaxF m_Scale;
        public PS2DStage[] m_TextureLifetimePairs;
        public bool m_sparkle;

        //setup emitter stuff
        public Vector2 m_origin = Vector2.Zero;
        public MinMaxF m_RotationSpeed = new MinMaxF(-MathHelper.PiOver4, MathHelper.PiOver4);
        public BlendState m_spriteBlendMode = BlendState.Additive;
    }
}
