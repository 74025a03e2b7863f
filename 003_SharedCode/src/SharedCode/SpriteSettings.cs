/*
 * Collects the settings for one sprite in a single value: model and texture paths, scale and
 * motion, physics and combat values, sounds, animations, type and collision categories, lightning,
 * laser and waypoint settings, up to four particle effects, BasicEffect material values and a
 * projection type. The constructor fills every field with a starting value. The four nullable
 * particle fields are of the key type EffectsManager uses to look up emitters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SharedCode
{
    /// <summary>
    /// Copying this struct copies its value fields, but the lightning, laser and waypoint settings
    /// are reference types (the constructor assigns them null), so copies share those objects.
    /// </summary>
    public struct SpriteSettings
    {
        public Rectangle m_CollisionRectangle;

        public string m_ModelPath;
        public string m_ModelTexturePath;
        public string m_name;

        public Vector3 m_Scale;
        public Vector3 m_velocity;
        public Vector3 m_rotationSpeed;
        public Vector3 m_diffuseColor;

        public Quaternion m_rotationIdentity;
        public bool m_CenterModel;
        

        public int m_velocityValue;
        public float m_Speed;
        public float m_Radius;
        public float m_mass;
        public bool m_isWeapon;
        public int m_DefaultHealth;
        public bool m_Invulnerable;
        public int m_Damage;
        public bool m_ignoreScrollSpeed;

        public SoundEffectSettings m_ActivateSoundEffect;
        public SoundEffectSettings m_DeActivateSoundEffect;
        /// <summary>
        /// These two may be null, unlike the activate and deactivate sounds, which always hold a
        /// value.
        /// </summary>
        public SoundEffectSettings? m_ImpactSoundEffect;
        public SoundEffectSettings? m_3DSoundEffect;

        public int m_points;

        public SeekSettings m_SeekSettings;
        public int m_fireDelay;

        public AnimationSettings m_AnimationSettings_Update;
        public AnimationSettings m_AnimationSettings_Activate;
        public AnimationSettings m_AnimationSettings_Deactivate;

        public SpriteType m_SpriteType;
        public SpriteType m_CollidesWith;
        public SpriteActions m_SpriteActions;

        public LightningEffects.LightningBolt3DSettings m_LightningBolt3DSettings;
        public LightningEffects.LaserSettings m_LaserSettings;

        public bool m_AllowOutOfBoundsActivation;
        public bool m_AllowSpriteToExistOutOfBounds;

        public Waypoints.WaypointListSettings m_WaypointListSettings;

        /// <summary>
        /// Null means no effect for that event; EffectsManager treats a null key as a no-op for
        /// adding, spawning and drawing, and returns null on lookup.
        /// </summary>
        public XMLParticles? m_XMLParticles_Activate;
        public XMLParticles? m_XMLParticles_Update;
        public XMLParticles? m_XMLParticles_Impact;
        public XMLParticles? m_XMLParticles_Deactivate;

        public BasicEffectSettings m_BasicEffectSettings;
        public ProjectionType m_ProjectionType;

        /// <summary>
        /// The bool is not read; it selects this constructor over the implicit one, which would
        /// leave, for example, m_Scale at (0,0,0) instead of (1,1,1), m_mass at 0 instead of 1 and
        /// m_rotationIdentity as the all-zero quaternion instead of Identity.
        /// </summary>
        public SpriteSettings(bool initialize)
        {
            this.m_CollisionRectangle = new Rectangle();
            this.m_ModelPath = null;
            this.m_name = "";
            this.m_ModelTexturePath = null;
            this.m_Scale = new Vector3(1f, 1f, 1f);
            this.m_velocity = Vector3.Zero;
            this.m_rotationSpeed = Vector3.Zero;
            this.m_diffuseColor = Vector3.One;
            this.m_rotationIdentity = Quaternion.Identity;
            this.m_CenterModel = true;

            this.m_velocityValue = 0;
            this.m_Speed = 0;
            this.m_Radius = 0;
            this.m_mass = 1;
            this.m_isWeapon = false;
            this.m_Invulnerable = false;
            this.m_DefaultHealth = 0;
            this.m_Damage = 0;
            this.m_fireDelay = 0;
            this.m_ActivateSoundEffect = new SoundEffectSettings();
            this.m_DeActivateSoundEffect = new SoundEffectSettings();
            this.m_ImpactSoundEffect = null;
            this.m_3DSoundEffect = null;
            
            this.m_points = 0;

            this.m_AnimationSettings_Update = new AnimationSettings();
            this.m_AnimationSettings_Activate = new AnimationSettings();
            this.m_AnimationSettings_Deactivate = new AnimationSettings();
            this.m_ignoreScrollSpeed = false;
            this.m_SeekSettings = new SeekSettings();

            this.m_SpriteType = SpriteType.None;
            this.m_CollidesWith = SpriteType.None;
            this.m_SpriteActions = SpriteActions.None;
            // No lightning, laser or waypoint settings objects are created here; these stay null
            // until assigned.
            this.m_LightningBolt3DSettings = null;
            this.m_LaserSettings = null;
            this.m_AllowOutOfBoundsActivation = false;
            this.m_AllowSpriteToExistOutOfBounds = false;
            this.m_WaypointListSettings = null;

            this.m_XMLParticles_Activate = null;
            this.m_XMLParticles_Update = null;
            this.m_XMLParticles_Impact = null;
            this.m_XMLParticles_Deactivate = null;
            // Uses the BasicEffectSettings constructor so material values start with alpha 1 and
            // default lighting on rather than all zero.
            this.m_BasicEffectSettings = new BasicEffectSettings(true);
            this.m_ProjectionType = ProjectionType.Perspective;
        }
    }
}
