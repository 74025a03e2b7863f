/*
 * Describes one stage of a staged particle effect: the share of the particle's life it covers, and
 * the texture, tint and scale range drawn while it lasts.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace SharedCode.Particles2D
{
    public struct PS2DStage
    {
        public string m_texturePath;
        public Texture2D m_texture;
        /// <summary>
        /// The percentages of all stages in one effect must add up to exactly 100, which
        /// ParticleSystem2D.LoadContent enforces.
        /// </summary>
        public int m_lifetimePercentage;
        public Color m_Color;
        public MinMaxF m_Scale;

        public PS2DStage(int lifetimePercentage, string texturePath, MinMaxF scale, Color color)
        {
            m_lifetimePercentage = lifetimePercentage;
            m_texturePath = texturePath;
            // Stays null until LoadContent runs.
            m_texture = null;
            m_Scale = scale;
            m_Color = color;
        }

        public void LoadContent(ContentManager Content)
        {
            // If loading fails the error is logged and m_texture stays null.
            try { m_texture = Content.Load<Texture2D>(m_texturePath); }
            catch (System.Exception e) { Error.Write_Ex(e); }
        }
    }
}
