/*
 * Bundles material and lighting values whose names match the properties of XNA's BasicEffect,
 * including three directional lights, as a plain value type with a constructor that supplies
 * starting values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    public struct BasicEffectSettings
    {
        public Vector3 m_AmbientLightColor;
        public Vector3 m_DiffuseColor;
        public Vector3 m_EmissiveColor;
        public Vector3 m_SpecularColor;
        public float m_SpecularPower;
        public float m_Alpha;
        public bool m_UseDefaultLighting;
        public bool m_TextureEnabled;
        public bool m_PreferPerPixelLighting;
        public bool m_VertexColorEnabled;
        /// <summary>
        /// Each directional light has a diffuse color, direction, specular color and enabled flag;
        /// the constructor enables all three with Vector3.One for every vector.
        /// </summary>
        public Vector3 m_DirectionalLight0_DiffuseColor;
        public Vector3 m_DirectionalLight0_Direction;
        public Vector3 m_DirectionalLight0_SpecularColor;
        public bool m_DirectionalLight0_Enabled;
        public Vector3 m_DirectionalLight1_DiffuseColor;
        public Vector3 m_DirectionalLight1_Direction;
        public Vector3 m_DirectionalLight1_SpecularColor;
        public bool m_DirectionalLight1_Enabled;
        public Vector3 m_DirectionalLight2_DiffuseColor;
        public Vector3 m_DirectionalLight2_Direction;
        public Vector3 m_DirectionalLight2_SpecularColor;
        public bool m_DirectionalLight2_Enabled;

        /// <summary>
        /// The bool is never read; it only picks this constructor over the implicit parameterless
        /// one, which would leave every vector zero, alpha and specular power 0 and every flag
        /// false.
        /// </summary>
        public BasicEffectSettings(bool init)
        {
            m_AmbientLightColor = Vector3.Zero;
            m_DiffuseColor = Vector3.One;
            m_EmissiveColor = Vector3.Zero;
            m_SpecularColor = Vector3.Zero;
            m_SpecularPower = 1.99999990f;
            m_Alpha = 1.0f;
            m_UseDefaultLighting = true;
            m_TextureEnabled = true;
            m_PreferPerPixelLighting = false;
            m_VertexColorEnabled = false;
            m_DirectionalLight0_DiffuseColor = Vector3.One;
            m_DirectionalLight0_Direction = Vector3.One;
            m_DirectionalLight0_SpecularColor = Vector3.One;
            m_DirectionalLight0_Enabled = true;
            m_DirectionalLight1_DiffuseColor = Vector3.One;
            m_DirectionalLight1_Direction = Vector3.One;
            m_DirectionalLight1_SpecularColor = Vector3.One;
            m_DirectionalLight1_Enabled = true;
            m_DirectionalLight2_DiffuseColor = Vector3.One;
            m_DirectionalLight2_Direction = Vector3.One;
            m_DirectionalLight2_SpecularColor = Vector3.One;
            m_DirectionalLight2_Enabled = true;
        }
    }
}
