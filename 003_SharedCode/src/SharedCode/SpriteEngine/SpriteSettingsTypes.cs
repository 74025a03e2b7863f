using System;
using Microsoft.Xna.Framework;

namespace SharedCode
{
    /// <summary>
    /// A sound a sprite plays, and how it plays it
    /// </summary>
    public struct SoundEffectSettings
    {
        public string FilePath;
        public float m_volume;
        public float m_pitch;
        public float m_pan;
        public float m_randomizePitch;
        public bool m_ignoreWeaponCollisions;
    }

    /// <summary>
    /// How a sprite seeks a target
    /// </summary>
    public struct SeekSettings
    {
        public SeekType m_SeekType;
        public float m_ActivateDistance;
        public float m_SeekProximity;
        public float m_SeekSpeed;
        public float m_TurnSpeed;
    }

    /// <summary>
    /// How much a manager's sprites speed up each update, and up to what speed
    /// </summary>
    public struct Acceleration
    {
        public float m_increment;
        public float m_max;
    }

    /// <summary>
    /// The particle trail a Thrust2D leaves behind its sprite
    /// </summary>
    public struct Thrust2DSettings
    {
        public string m_ParticleSettingsFile;
        public int m_EffectCount;
    }

    /// <summary>
    /// Proximity detonation of a weapon
    /// </summary>
    public class ProximitySettings
    {
    }
}
