using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// Per-particle state for the 2D emitter. Initialize resets it for reuse, and Update advances
    /// it until m_active turns false once m_timeSinceStart passes m_lifetime.
    /// </summary>
    class Particle
    {
        #region Initialized Variables

        // a collection of private/public serializeable variables can be totally customized for each instance of a particle emitter
        public Vector2 m_position;
        public Vector2 m_velocity;
        public Vector2 m_gravity;
        /// <summary>
        /// Only read by LifeDistance; it stays at zero unless set from outside.
        /// </summary>
        public Vector2 m_origin = Vector2.Zero;
        // delta records for particle calcs
        internal int m_lastVelocityXIndex;
        /// <summary>
        /// Each index names the last entry applied from the matching settings array; -1 means no
        /// entry has been applied yet.
        /// </summary>
        internal int m_lastVelocityYIndex;
        internal int m_lastGravityXIndex;
        internal int m_lastGravityYIndex;
        internal int m_lastVelocityDeviationIndex;

        // velocity speed
        public float m_speed;
        // drawing life length
        public float m_lifetime;
        // current time since starting its life length
        public float m_timeSinceStart;
        // current drawn render-time scale
        public float m_scale;
        // scale decay (bigger or shrink)
        public float m_scaleDecay;
        // current rotation angle (randomly assigned by default)
        public float m_rotation;
        // rate of rotation spin
        public float m_rotationSpeed;
        // is this particle active?
        public bool  m_active;
        // color of the drawn particle
        public Color m_color;
        // percentage of lifetime
        internal float m_normalizedLifetime;

        // shared zero vector used for comparisons and resets
        public static Vector2 Vector2_Zero = Vector2.Zero;

        #endregion

        // returns the distance between the particle's position and its origin
        public float LifeDistance
        { get { return Vector2.Distance(m_position, m_origin); } }

        /// <summary>
        /// Establishes all of the variables used in Particle calculations
        /// </summary>
        public void Initialize(Vector2 position, float speed, float lifetime, float scale, float scaleDecay, float rotationSpeed, ref ParticleSettings m_settings)
        {
            // initalize values so that they are available in the following code
            try
            {
                // Starting at -1 makes the next GetCurrentLifeValueIndexed call scan from entry 0.
                m_lastVelocityXIndex = -1;
                m_lastVelocityYIndex = -1;
                m_lastGravityXIndex = -1;
                m_lastGravityYIndex = -1;
                m_lastVelocityDeviationIndex = -1;

                // Vector2 is a struct, so this copies the shared zero value and never aliases it.
                m_velocity = Particle.Vector2_Zero;
                
                m_scale = scale;
                m_scaleDecay = scaleDecay;
                m_rotationSpeed = rotationSpeed;

                // gets the current life value color using particle settings and life vector values
                GetCurrentLifeValueColor(ref m_color, ref m_settings);

                // set a random rotation
                m_rotation = Shared.RandomF(0.0f, MathHelper.TwoPi);

                // explicitly set the first position where the emitter will spawn the particle
                m_position = position;
                // set its total potential lifetime
                m_lifetime = lifetime;
                // set its physical traversal speed at spawning in time
                m_speed = speed;
                // zero out any current length of time in current life
                m_timeSinceStart = 0.0f;
                // give the particle a random rotation angle at spawning
                m_rotation = Shared.RandomF(0.0f, MathHelper.TwoPi); 
                // tell this particle that is its OK to be updated and be used to draw pixels on screen
                m_active = true;
                // number of percentage in [0,1] form for lifetime since starting
                m_normalizedLifetime = 0.0f;
            }
            catch (Exception ex)
            { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// dt must be in the same time unit as m_lifetime. A zero m_lifetime makes the normalized
        /// lifetime infinite or NaN. Scale only changes while the result stays above zero, so decay
        /// never flips it negative.
        /// </summary>
        public void Update(float dt, ref ParticleSettings m_settings)
        {
            // update the position of the drawn particle accordingly based on time constraints
            try
            {
                // update position based on velocity and speed over a specified time increment
                m_position += (m_velocity * m_speed) * dt;
                // update position based on gravity force and uniform acceleration over a specified time increment
                m_position += (m_gravity) * dt;

                // is drawn particle getting smaller or bigger?
                if (m_scale + (m_scaleDecay * dt) > 0)
                { m_scale += (m_scaleDecay * dt); }

                // update how fast this particle is rotating
                m_rotation += m_rotationSpeed * dt;
                // update how long this particles has been alive and in current life
                m_timeSinceStart += dt;

                // update percentage total of overall life cycle
                m_normalizedLifetime = (float)m_timeSinceStart / (float)m_lifetime;

                // if we've already had this particle playing for more spawned time than a specified lifetime, then set the particle to inactive
                if (m_timeSinceStart > m_lifetime)
                { m_active = false; }

                // update color of the drawn particle based on its position in the corresponding color and alpha maps
                GetCurrentLifeValueColor(ref m_color, ref m_settings);
            }
            catch (Exception ex)
            { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Uses m_normalizedLifetime as it stands when called. Alpha fades linearly: m_Alpha 0.8 at
        /// normalized life 0.25 gives 0.8 * 0.75 = 0.6, so A = (byte)153.
        /// </summary>
        internal void GetCurrentLifeValueColor(ref Color color, ref ParticleSettings m_settings)
        {
            // We'll iterate through live values to colorize all of the colors
            for (int i = 0; (i < m_settings.m_Red.Length) || (i < m_settings.m_Green.Length) || (i < m_settings.m_Blue.Length); i++)
            {
                // Each later entry whose life X is already passed overwrites the earlier one, so
                // the last passed entry in array order wins. Y is truncated to a byte, so it
                // should lie in 0–255. A channel whose entries are all still ahead keeps its
                // previous value.
                if ((i < m_settings.m_Red.Length) && (m_normalizedLifetime > m_settings.m_Red[i].X))
                { color.R = (byte)m_settings.m_Red[i].Y; }

                if ((i < m_settings.m_Green.Length) && (m_normalizedLifetime > m_settings.m_Green[i].X))
                { color.G = (byte)m_settings.m_Green[i].Y; }

                if ((i < m_settings.m_Blue.Length) && (m_normalizedLifetime > m_settings.m_Blue[i].X))
                { color.B = (byte)m_settings.m_Blue[i].Y; }

            }

            // We use the saved normalized time to modulate the alpha layer over the color layers
            float newAlpha = m_settings.m_Alpha * (1 - m_normalizedLifetime);

            // scale the alpha into the byte range of the color
            color.A = (byte)(newAlpha * 255f);
        }

        /// <summary>
        /// This method uses a particles current normalized life value and calculated velocity mapping array to correctly and dynamically change a specific float velocity value
        /// when is passed to this routine in order for this particle to increment along the total life times effecting a change on this particles velocity value if so needed
        /// </summary>
        /// <param name="lastIndexApplied">the index of the last applied value, updated when a new value is applied</param>
        /// <param name="returnVal">the new calculated float value to return for the velocity given the particles current life situation</param>
        /// <param name="values">indexed array of [life, value] pairs that affect a value of a particle over the time it has been alive</param>
        /// <returns>a boolean value stating whether or not there was a change in velocity from the given array of velocity [0,1] scaled values</returns>
        internal bool GetCurrentLifeValueIndexed(ref int lastIndexApplied, ref float returnVal, ref Vector2[] values)
        {
            // we need to check to see if we are at the next index list to apply a velocity performance against
            for (int i = lastIndexApplied + 1; i < values.Length; i++)
            {    
                // and OK we are finally to the index of value adjustments that we needed to start at!
                if (m_normalizedLifetime > values[i].X)
                {
                    // Takes the first entry after lastIndexApplied whose life is passed. If
                    // several thresholds were crossed in one step, later calls catch up one entry
                    // at a time. An empty array, or one with nothing new passed, returns false and
                    // leaves returnVal untouched.
                    returnVal = values[i].Y;
                    // Recording the index keeps this entry from being applied again.
                    lastIndexApplied = i;

                    // just exit out once we reach the proper indexed value based on the increasing parameters of a particles life
                    return true;
                }
            }

            // if we didn't update the velocity this subroutine, then simply return false as we need no updating of this property this upates-cycle
            return false;
        }
    }
}
