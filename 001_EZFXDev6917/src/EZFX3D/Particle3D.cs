using System;
using Microsoft.Xna.Framework;
using EZFX.SharedCode;

namespace EZFX.EZFX3D
{
    /// <summary>
    /// A single point-sprite particle of a ParticleEmitter3D (the 3D counterpart of EZFX2D.Particle)
    /// </summary>
    public class Particle3D
    {
        #region Initialized Variables

        public enum ParticleState
        {
            Free,
            Active
        }

        // is this particle free to be activated or alive and drawn?
        public ParticleState m_ParticleState = ParticleState.Free;
        // current world position
        public Vector3 m_position;
        // current velocity in units per second
        public Vector3 m_velocity;
        // drawing life length in seconds
        public float m_lifetime;
        // current time since starting its life length
        public float m_timeSinceStart;
        // share of the life length still to live, in [0,1] (the shader's fade)
        public float m_lifeRemaining;
        // current drawn color
        public Vector4 m_color;
        // current drawn point size
        public float m_scale;

        #endregion

        /// <summary>
        /// Frees this particle so that the emitter may activate it again
        /// </summary>
        public void Free()
        {
            m_ParticleState = ParticleState.Free;
            m_lifeRemaining = 0f;
        }

        /// <summary>
        /// Brings a free particle to life at the given position, with its values picked from the settings
        /// </summary>
        public void Activate(Random random, ref ParticleSettings3D settings, ref Vector3 position)
        {
            try
            {
                // An active particle is left untouched, so repeated emits never restart one
                // mid-life.
                if (m_ParticleState == ParticleState.Active)
                    return;

                // Offset and random speed spread each axis over [-range, range), so a zero
                // component gives no spread on that axis.
                m_position = position + RandomVector(random, settings.m_Offset);
                m_velocity = settings.m_Velocity + RandomVector(random, settings.m_rndSpeed);
                // The lifetime is picked once per activation, from the min up to just below the
                // max. Reversed bounds also work.
                m_lifetime = MathHelper.Lerp(settings.m_lifetime.minValue, settings.m_lifetime.maxValue, (float)random.NextDouble());
                m_timeSinceStart = 0f;
                m_lifeRemaining = 1f;
                m_color = settings.m_StartColor.ToVector4();
                // Only the X of the size vectors is used.
                m_scale = settings.m_StartSize.X;
                m_ParticleState = ParticleState.Active;
            }
            catch (Exception ex)
            { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Moves, colors and ages an active particle; returns whether it is still alive
        /// </summary>
        public bool update(int elapsedMilliseconds, Random random, ref ParticleSettings3D settings)
        {
            if (m_ParticleState != ParticleState.Active)
                return false;

            // Milliseconds to seconds: 16 ms gives 0.016 s.
            float dt = elapsedMilliseconds * 0.001f;
            m_timeSinceStart += dt;

            // This is checked before the division below, so a lifetime of zero or less frees the
            // particle on its first update instead of dividing by it.
            if (m_timeSinceStart >= m_lifetime)
            {
                Free();
                return false;
            }

            float normalizedLifetime = m_timeSinceStart / m_lifetime;
            m_lifeRemaining = 1f - normalizedLifetime;

            // Velocity takes gravity before the position moves, so this step already includes it.
            // Gravity (0,-10,0) over 0.016 s first adds -0.16 to the Y velocity.
            m_velocity += settings.m_gravity * dt;
            m_position += m_velocity * dt;

            // normalizedLifetime stays below 1 here, so color and size never fully reach the end
            // values.
            m_color = Vector4.Lerp(settings.m_StartColor.ToVector4(), settings.m_EndColor.ToVector4(), normalizedLifetime);
            m_scale = MathHelper.Lerp(settings.m_StartSize.X, settings.m_EndSize.X, normalizedLifetime);

            return true;
        }

        // a random vector within [-range, range] on each axis
        static Vector3 RandomVector(Random random, Vector3 range)
        {
            // Each axis is independent: range (1,0,2) gives X in [-1,1), Y exactly 0 and Z in
            // [-2,2).
            return new Vector3(range.X * (float)(random.NextDouble() * 2 - 1),
                               range.Y * (float)(random.NextDouble() * 2 - 1),
                               range.Z * (float)(random.NextDouble() * 2 - 1));
        }
    }
}
