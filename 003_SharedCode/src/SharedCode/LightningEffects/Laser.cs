using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.LightningEffects
{
    /// <summary>
    /// A straight beam from its sprite, at an angle
    /// </summary>
    public class LaserSettings
    {
        // angle of the beam in radians, measured on screen
        public float m_angle;
        public float m_length = 400f;
        public float m_width = 4f;
        public Color m_color = Color.Red;
    }

    /// <summary>
    /// Describes how a lightning bolt is drawn
    /// </summary>
    public class LightningDescriptor
    {
        public static LightningDescriptor Default
        {
            get { return new LightningDescriptor(); }
        }
    }

    /// <summary>
    /// Draws a laser beam as a coloured quad with its own BasicEffect
    /// </summary>
    public class Laser
    {
        LaserSettings m_settings;
        BasicEffect m_effect;
        VertexPositionColor[] m_vertices = new VertexPositionColor[4];

        public Laser(LaserSettings settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// the beam's size on screen, for its rotated collision rectangle
        /// </summary>
        public Rectangle Dimensions
        {
            get { return new Rectangle(0, 0, (int)m_settings.m_length, (int)m_settings.m_width); }
        }

        public void LoadContent()
        {
            try
            {
                m_effect = new BasicEffect(Shared.GraphicsDevice);
                m_effect.VertexColorEnabled = true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// places the beam at its origin
        /// </summary>
        public void Update(Vector3 origin)
        {
            // the beam turns counter-clockwise on screen, as the sprite's collision rectangle turns by -m_angle
            Vector3 direction = new Vector3((float)Math.Cos(m_settings.m_angle), (float)Math.Sin(m_settings.m_angle), 0f);
            Vector3 side = new Vector3(-direction.Y, direction.X, 0f) * (m_settings.m_width / 2);
            Vector3 end = origin + direction * m_settings.m_length;

            m_vertices[0] = new VertexPositionColor(origin - side, m_settings.m_color);
            m_vertices[1] = new VertexPositionColor(origin + side, m_settings.m_color);
            m_vertices[2] = new VertexPositionColor(end - side, m_settings.m_color);
            m_vertices[3] = new VertexPositionColor(end + side, m_settings.m_color);
        }

        public void Draw3DContentWithInternalShader(Matrix view, Matrix projection)
        {
            try
            {
                m_effect.World = Matrix.Identity;
                m_effect.View = view;
                m_effect.Projection = projection;

                foreach (EffectPass pass in m_effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    Shared.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, m_vertices, 0, 2);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
