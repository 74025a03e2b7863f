using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace EZFX.EZFX2D
{
    /// <summary>
    /// Plain public fields for a 2D effect. Each min/max pair starts out equal, so a value only
    /// varies per particle once its two ends are set apart.
    /// </summary>
    public class ParticleSettings
    {
        // Name of the texture used to render particles.
        public string m_TextureFilename;

        public float m_LayerDepth = 0.0f; 

        public BlendState m_SpriteBlendMode = BlendState.Additive;
        
        // Range of values controlling the particle lifespan in seconds.
        public float m_minLifetime = 0.2f;
        /// <summary>
        /// With both ends at 0.2, every particle lives exactly 0.2 seconds.
        /// </summary>
        public float m_maxLifetime = 0.2f;

        public int m_minNumParticles = 1;
        public int m_maxNumParticles = 1;

        // Range of values controlling how fast the particles rotate. Randomly picks
        // a value in this range, then applies that as a constant rotation, specified
        // in radians per second.
        public float m_minRotationSpeed = (float)-MathHelper.PiOver4;
        /// <summary>
        /// The default spread is a quarter turn each way, about -0.785 to 0.785 radians per second.
        /// </summary>
        public float m_maxRotationSpeed = (float)MathHelper.PiOver4;

        public float m_Alpha = 1.0f;

        // Range of values controlling how slowly the particles fade away.
        public float m_minScaleDecay = 0.0f;
        public float m_maxScaleDecay = 0.0f;

        // Range of values controlling how big the particles are when first created.
        public float m_minScale = 1.0f;
        public float m_maxScale = 1.0f;

        /// <summary>
        /// RGBA values controlling particle color over lifespan.
        /// </summary>
        public Vector2[] m_Red = new Vector2[1] {new Vector2(0.0f, 255f)};
        public Vector2[] m_Green = new Vector2[1] { new Vector2(0.0f, 255f) };
        public Vector2[] m_Blue = new Vector2[1] { new Vector2(0.0f, 255f) };

        public Vector2[] m_VelocityX = new Vector2[1] { new Vector2(0.0f, 0.0f) };
        public Vector2[] m_VelocityY = new Vector2[1] { new Vector2(0.0f, 0.0f) };
        public Vector2[] m_VelocityDeviation = new Vector2[1] { new Vector2(0.0f, 0.0f) };

        public Vector2[] m_GravityX = new Vector2[1] { new Vector2(0.0f, 0.0f) };
        public Vector2[] m_GravityY = new Vector2[1] { new Vector2(0.0f, 0.0f) };

        public int m_minSpeed = 1;
        public int m_maxSpeed = 1;

        public Vector2 m_origin = Vector2.Zero;
    }

}
