/*
 * Holds the configuration that WeaponManagerBase reads to build its pool: pool size, launch
 * offset, the sprite settings for each projectile, detonation particle settings in single or
 * staged form, particle count, and thrust and proximity settings. The public parameterless
 * constructor serves XML serialization. Each other overload sets a different subset, and whatever
 * it skips keeps its default value. The three PS2DSettings overloads set the single detonation
 * settings and not the staged ones, while the staged overload does the reverse.
 */
using Microsoft.Xna.Framework;
using SharedCode.Particles2D;

namespace SharedCode.Weapons
{
    public class WeaponManagerSettings
    {
        /// <summary>
        /// Number of WeaponBase projectiles the manager creates.
        /// </summary>
        public int m_sprites;
        /// <summary>
        /// Added to each projectile's launch point, after the per-shot offset, when its activation
        /// timer ends.
        /// </summary>
        public Vector3 m_launchOffset;
        /// <summary>
        /// Also passed to the SpriteManagerBase base class and to every pooled projectile, and
        /// supplies the manager's fire delay.
        /// </summary>
        public SpriteSettings m_SpriteSettings;
        public PS2DSettings m_DetonationPS2DSettings;
        public PS2DSettings_Stages mDetonationPS2DSettings_Stages;
        public int m_DetonationParticleCount;
        public Thrust2DSettings m_Thrust2DSettings;
        public ProximitySettings m_proximitySettings;

        public WeaponManagerSettings()
        {
            //parameterless ctor for Xml Serializing
        }

        public WeaponManagerSettings(int sprites, Vector3 launchOffset, SpriteSettings SpriteSettings, PS2DSettings DetonationPS2DSettings, int DetonationParticleCount)
        {
            m_sprites = sprites;
            m_launchOffset = launchOffset;
            m_SpriteSettings = SpriteSettings;
            m_DetonationPS2DSettings = DetonationPS2DSettings;
            m_DetonationParticleCount = DetonationParticleCount;

            // Assigns the same null a class field would hold anyway; this overload leaves
            // m_Thrust2DSettings unset.
            m_proximitySettings = null;
        }

        public WeaponManagerSettings(int sprites, Vector3 launchOffset, SpriteSettings SpriteSettings, PS2DSettings DetonationPS2DSettings, int DetonationParticleCount, Thrust2DSettings thrust2DSettings)
        {
            m_sprites = sprites;
            m_launchOffset = launchOffset;
            m_SpriteSettings = SpriteSettings;
            m_DetonationPS2DSettings = DetonationPS2DSettings;
            m_DetonationParticleCount = DetonationParticleCount;

            m_Thrust2DSettings = thrust2DSettings;
            m_proximitySettings = null;
        }

        public WeaponManagerSettings(int sprites, Vector3 launchOffset, SpriteSettings SpriteSettings, PS2DSettings DetonationPS2DSettings, int DetonationParticleCount, Thrust2DSettings thrust2DSettings, ProximitySettings proximitySettings)
        {
            m_sprites = sprites;
            m_launchOffset = launchOffset;
            m_SpriteSettings = SpriteSettings;
            m_DetonationPS2DSettings = DetonationPS2DSettings;
            m_DetonationParticleCount = DetonationParticleCount;

            m_Thrust2DSettings = thrust2DSettings;
            m_proximitySettings = proximitySettings;
        }

        /// <summary>
        /// The only overload that fills mDetonationPS2DSettings_Stages; it leaves
        /// m_DetonationPS2DSettings unset.
        /// </summary>
        public WeaponManagerSettings(int sprites, Vector3 launchOffset, SpriteSettings SpriteSettings, PS2DSettings_Stages DetonationPS2DSettings_Stages, int DetonationParticleCount, Thrust2DSettings thrust2DSettings, ProximitySettings proximitySettings)
        {
            m_sprites = sprites;
            m_launchOffset = launchOffset;
            m_SpriteSettings = SpriteSettings;
            mDetonationPS2DSettings_Stages = DetonationPS2DSettings_Stages;
            m_DetonationParticleCount = DetonationParticleCount;

            m_Thrust2DSettings = thrust2DSettings;
            m_proximitySettings = proximitySettings;
        }
    }
}
