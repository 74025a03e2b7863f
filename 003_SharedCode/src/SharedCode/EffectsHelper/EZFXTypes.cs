/*
 * Describes one particle effect by a settings-file path, an effect count and three options, and
 * serves as the value EffectsManager uses as a dictionary key to find or create emitters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// Equality here is the default field-by-field value-type comparison, so two instances built
    /// with the same path, count and options count as one key and share a single emitter.
    /// </summary>
    public struct XMLParticles
    {
        public int m_EffectCount;
        public string m_ParticleSettingsFile;
        public bool m_clampToOwner;
        public float m_percentagePerFrame;
        /// <summary>
        /// When true, Draw2DEffects and Draw3DEffects skip this effect, and it is only drawn
        /// through DrawEffect2D or DrawEffect3D.
        /// </summary>
        public bool m_drawManually;

        /// <summary>
        /// The shorter overloads fill the omitted options with false, 1.0 and false.
        /// </summary>
        public XMLParticles(string xmlFilePath, int effectCount)
        {
            this.m_EffectCount = effectCount;
            this.m_ParticleSettingsFile = xmlFilePath;
            this.m_clampToOwner = false;
            this.m_percentagePerFrame = 1.0f;
            this.m_drawManually = false;

        }

        public XMLParticles(string xmlFilePath, int effectCount, bool clampToOwner)
        {
            this.m_EffectCount = effectCount;
            this.m_ParticleSettingsFile = xmlFilePath;
            this.m_clampToOwner = clampToOwner;
            this.m_percentagePerFrame = 1.0f;
            this.m_drawManually = false;
        }

        public XMLParticles(string xmlFilePath, int effectCount, bool clampToOwner, float percentagePerFrame)
        {
            this.m_EffectCount = effectCount;
            this.m_ParticleSettingsFile = xmlFilePath;
            this.m_clampToOwner = clampToOwner;
            this.m_percentagePerFrame = percentagePerFrame;
            this.m_drawManually = false;
        }

        public XMLParticles(string xmlFilePath, int effectCount, bool clampToOwner, float percentagePerFrame, bool drawManually)
        {
            this.m_EffectCount = effectCount;
            this.m_ParticleSettingsFile = xmlFilePath;
            this.m_clampToOwner = clampToOwner;
            this.m_percentagePerFrame = percentagePerFrame;
            this.m_drawManually = drawManually;

        }
    }
}
