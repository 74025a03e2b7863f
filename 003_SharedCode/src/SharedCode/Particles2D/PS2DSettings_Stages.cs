/*
 * Holds the settings for a particle system whose look changes in stages; each PS2DStage supplies
 * its own texture, color and scale, and ParticleSystem2D picks the stage by how far through its
 * life or range a particle is.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace SharedCode.Particles2D
{
    public class PS2DSettings_Stages
    {
        public MinMaxF m_InitialSpeed;
        public MinMaxF m_Lifetime;
        /// <summary>
        /// When the value rolled from this range is above zero, a particle is ranged and its stages
        /// follow distance travelled instead of time.
        /// </summary>
        public MinMaxF m_LifeRange;
        public bool m_sparkle;
        public MinMaxF m_Acceleration;
        public MinMax m_NumParticles;
        public PS2DStage[] m_PS2DStages;

        //Setup emitter.
        public Vector2 m_origin = Vector2.Zero;
        public BlendState m_spriteBlendMode = BlendState.Additive;
        public MinMaxF m_RotationSpeed = new MinMaxF(-MathHelper.PiOver4, MathHelper.PiOver4); //Pointless variable that will usually be overwritten.

        public void LoadContent(ContentManager Content)
        {
            //Load the texture specified by the user.
            try { for (int i = 0; i < m_PS2DStages.Length; i++) { m_PS2DStages[i].LoadContent(Content); } }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        public void Reset()
        {
            try
            {
                //On effect reset resent these.
                m_origin = Vector2.Zero;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
    }
}
