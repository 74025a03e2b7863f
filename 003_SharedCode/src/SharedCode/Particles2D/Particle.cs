/*
 * Describes one 2D particle, moved each Update by adding acceleration to velocity and then
 * velocity to position. It ends in one of two ways: a timed particle becomes inactive once its
 * elapsed time exceeds its lifetime, and a ranged particle once it is farther than its range from
 * where it started. Because Particle is a struct, calling InitializeTimed, InitializeRanged or
 * Update on a copy changes only that copy, so callers must call them on the stored element.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Particles2D
{
    public struct Particle
    {
        public Vector2 m_position;
        public Vector2 m_velocity;
        public Vector2 m_acceleration;
        public Color m_color;
        public Vector2 m_origin;
        /// <summary>
        /// Seconds of life for a timed particle; InitializeRanged sets it to 0.
        /// </summary>
        public float m_lifetime;
        /// <summary>
        /// A value above zero is what makes Update use the distance test instead of the time test.
        /// </summary>
        public float m_liferange;
        public float m_timeSinceStart;
        public float m_scale;
        public float m_rotation;
        public float m_rotationSpeed;
        public bool m_active;

        /// <summary>
        /// The argument is not read; the constructor leaves the particle inactive, white, at zero
        /// scale and at rest.
        /// </summary>
        public Particle(bool init)
        {
            m_position = Vector2.Zero;
            m_velocity = Vector2.Zero;
            m_acceleration = Vector2.Zero;
            m_origin = Vector2.Zero;
            m_color = Color.White;
            m_lifetime = 0;
            m_liferange = 0;
            m_timeSinceStart = 0;
            m_scale = 0;
            m_rotation = 0;
            m_rotationSpeed = 0;
            m_active = false;
        }

        public void InitializeTimed(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed, Color color)
        {
            try
            {
                m_position = position;
                m_velocity = velocity;
                m_acceleration = acceleration;
                m_lifetime = lifetime;
                // Zeroing the range is what makes Update test the lifetime for this particle.
                m_liferange = 0;
                m_scale = scale;
                m_rotationSpeed = rotationSpeed;
                m_color = color;
                m_timeSinceStart = 0;
                // Random start angle between 0 and 2π from Shared.RandomBetween.
                m_rotation = Shared.RandomBetween(0, 2 * (float)Math.PI);
                m_active = true;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void InitializeRanged(Vector2 position, Vector2 velocity, Vector2 acceleration, float liferange, float scale, float rotationSpeed, Color color)
        {
            try
            {
                // The origin is recorded only in ranged mode, because the distance test measures
                // from it.
                m_origin = position;
                m_position = position;
                m_velocity = velocity;
                m_acceleration = acceleration;
                m_lifetime = 0;
                m_liferange = liferange;
                m_scale = scale;
                m_rotationSpeed = rotationSpeed;
                m_color = color;
                m_timeSinceStart = 0;
                m_rotation = Shared.RandomBetween(0, 2 * (float)Math.PI);
                m_active = true;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Velocity is updated before position, so this frame's move already uses the new velocity.
        /// Example: v = 0, a = 10, dt = 0.1 gives v = 1 and a move of 0.1. The particle keeps
        /// moving while inactive if Update is still called.
        /// </summary>
        public void Update(float dt)
        {
            try
            {
                m_velocity += m_acceleration * dt;
                m_position += m_velocity * dt;
                m_rotation += m_rotationSpeed * dt;

                m_timeSinceStart += dt;

                if (m_liferange > 0)
                {
                    if (Vector2.Distance(m_position, m_origin) > m_liferange)
                    {
                        m_active = false; //it's now useless in the system
                    }
                }
                else
                {
                    // Strictly greater than, so a particle with lifetime 2 stays active until the
                    // update that takes its elapsed time past 2.
                    if (m_timeSinceStart > m_lifetime)
                    {
                        m_active = false; //it's now useless in the system
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
