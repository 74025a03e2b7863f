/*
 * Keeps a fixed pool of 2D particles and drives them in one of two modes, chosen by the
 * constructor: a single-texture mode from PS2DSettings, or a staged mode from PS2DSettings_Stages
 * in which each particle changes texture, color and scale as it ages or travels. Initialize sizes
 * the pool and LoadContent loads the textures and centers the sprite origin. After that,
 * AddParticles reuses inactive slots, Update advances the active particles, and Draw renders them
 * through Shared.mSpriteBatch. Apart from the constructors, the working methods catch exceptions
 * and pass them to Error.Write_Ex instead of letting them reach the caller.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Particles2D
{
    /// <summary>
    /// A pooled 2D particle system driven either by PS2DSettings or by PS2DSettings_Stages.
    /// Call AddParticles to spawn new particles, then Update and Draw every frame.
    /// </summary>
    public class ParticleSystem2D
    {
        // Stores all the particles that have ever been created.
        private PS2DSettings mParticleSystem2DSettings;
        /// <summary>
        /// Non-null means staged mode; exactly one of the two settings fields is set, and every
        /// method that branches checks this one first.
        /// </summary>
        private PS2DSettings_Stages mPS2DSettings_Stages;
        /// <summary>
        /// Null until Initialize runs; Update and Draw return early while it is null.
        /// </summary>
        private Particle[] particles;
        public int AlphaBlendDrawOrder = 100;
        public int AdditiveDrawOrder = 200;
        /// <summary>
        /// Multiplies the maximum particle count when the pool is sized, so several bursts can be
        /// alive at once.
        /// </summary>
        public int howManyEffects = 1;

        /// <summary>
        /// Validation happens outside any try block, so a bad lifetime reaches the caller as an
        /// exception; the lifetime is later used as a divisor in InitializeParticle and Draw.
        /// </summary>
        public ParticleSystem2D(PS2DSettings ParticleSystem2DSettings, int howManyEffects)
        {
            //if the user sets these to values that could cause a crash, throw an exception.
            if (ParticleSystem2DSettings.m_Lifetime.minValue <= 0.0f) { throw new Exception("Lifetime must be greater than 1"); }

            this.mParticleSystem2DSettings = ParticleSystem2DSettings;
            this.howManyEffects = howManyEffects;
        }

        public ParticleSystem2D(PS2DSettings_Stages PS2DSettings_Stages, int howManyEffects)
        {
            //if the user sets these to values that could cause a crash, throw an exception.
            if (PS2DSettings_Stages.m_Lifetime.minValue <= 0.0f && PS2DSettings_Stages.m_LifeRange.minValue <= 0.0f) { throw new Exception("Lifetime or LifeRange must be greater than 1"); }

            this.mPS2DSettings_Stages = PS2DSettings_Stages;
            this.howManyEffects = howManyEffects;
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (mPS2DSettings_Stages != null)
                {
                    // For example, 3 effects with m_NumParticles.maxValue 40 give a pool of 120
                    // particles.
                    particles = new Particle[howManyEffects * mPS2DSettings_Stages.m_NumParticles.maxValue];
                    for (int i = 0; i < particles.Length; i++)
                    {
                        particles[i] = new Particle(true);
                    }
                }
                else
                {
                    particles = new Particle[howManyEffects * mParticleSystem2DSettings.m_NumParticles.maxValue];
                    for (int i = 0; i < particles.Length; i++)
                    {
                        particles[i] = new Particle(true);
                    }
                }
            }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        /// <summary>
        /// Loads graphics content.
        /// </summary>
        public void LoadContent()
        {
            try
            {
                if (mPS2DSettings_Stages != null && mPS2DSettings_Stages.m_PS2DStages.Length > 0)
                {
                    int totalPercentage = 0;
                    for (int i = 0; i < mPS2DSettings_Stages.m_PS2DStages.Length; i++)
                    {
                        totalPercentage += mPS2DSettings_Stages.m_PS2DStages[i].m_lifetimePercentage;
                    }

                    // The sum must be exactly 100 because Draw maps cumulative percentages onto
                    // the whole life or range, for example 30+50+20. These throws are caught below
                    // and logged, so the textures are then left unloaded.
                    if (totalPercentage > 100) { throw new Exception("Total percentage of mPS2DSettings_Stages.m_PS2DStages is greater than 100.\nThe total percentage must be equal to 100."); }
                    if (totalPercentage < 100) { throw new Exception("Total percentage of mPS2DSettings_Stages.m_PS2DStages is less than 100.\nThe total percentage must be equal to 100."); }

                    mPS2DSettings_Stages.LoadContent(Shared.Content);
                    // Integer division centers the first stage's texture, for example 33 pixels
                    // wide gives 16. Draw uses this one origin for every stage, so a stage texture
                    // of a different size rotates about a point other than its own center.
                    mPS2DSettings_Stages.m_origin.X = mPS2DSettings_Stages.m_PS2DStages[0].m_texture.Width / 2;
                    mPS2DSettings_Stages.m_origin.Y = mPS2DSettings_Stages.m_PS2DStages[0].m_texture.Height / 2;
                }
                else
                {
                    // The single-texture mode has no other way to find its texture, so a missing
                    // filename stops loading here.
                    if (string.IsNullOrEmpty(mParticleSystem2DSettings.m_textureFilename))
                    {
                        string message = "textureFilename wasn't set properly, so the " +
                            "particle system doesn't know what texture to load. Make " +
                            "sure your particle system's InitializeConstants function " +
                            "properly sets textureFilename.";
                        throw new InvalidOperationException(message);
                    }

                    // Load the texture.
                    mParticleSystem2DSettings.m_texture = Shared.Content.Load<Texture2D>(mParticleSystem2DSettings.m_textureFilename);
                    mParticleSystem2DSettings.m_origin.X = mParticleSystem2DSettings.m_texture.Width / 2;
                    mParticleSystem2DSettings.m_origin.Y = mParticleSystem2DSettings.m_texture.Height / 2;
                }
            }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        public void ResetParticles()
        {
            // Marks every slot inactive so AddParticles can reuse it; the pool itself is kept.
            try
            {
                //Whenever a new emitter is created we must reset mPS2DSettings_Stages.m_origin
                //since the emitter is shared amoung all sprites
                if (mPS2DSettings_Stages != null) { mPS2DSettings_Stages.Reset(); }

                //Clear out old effect
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].m_active = false;
                }
            }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        /// <summary>
        /// Color.Black serves as the "no tint" value; Draw treats a black particle as white faded
        /// by alpha.
        /// </summary>
        public bool AddParticles(Vector2 where) { return this.AddParticles(where, Color.Black); }
        public bool AddParticles(Vector2 where, Color color)
        {
            bool success = false;
            try
            {
                // Figure out how many new particles we can add right now.
                int numDesired;
                if (mPS2DSettings_Stages != null)
                {
                    // A new count is rolled on every call from the settings' m_NumParticles range.
                    numDesired = Shared.mRandom.Next(mPS2DSettings_Stages.m_NumParticles.minValue, mPS2DSettings_Stages.m_NumParticles.maxValue);
                }
                else
                {
                    numDesired = Shared.mRandom.Next(mParticleSystem2DSettings.m_NumParticles.minValue, mParticleSystem2DSettings.m_NumParticles.maxValue);
                }

                // Scans from the start of the pool and fills inactive slots until the count is
                // used up or the pool ends. When the pool is full, fewer particles (or none)
                // spawn, and success stays false only if no particle was started.
                for (int i = 0; i < particles.Length && numDesired > 0; i++)
                {
                    //Look for an inactive particle to reuse
                    if (particles[i].m_active == false)
                    {
                        //Create the new particle
                        InitializeParticle(ref particles[i], where, color);
                        numDesired--;

                        //Show success
                        success = true;
                    }
                }

            }
            catch (Exception e) { Error.Write_Ex(e); }
            return success;
        }

        /// <summary>
        /// Sets up a particle with random values taken from the active settings.
        /// </summary>
        protected void InitializeParticle(ref Particle p, Vector2 where)
        {
            // Spawns an untinted particle by passing the Color.Black marker.
            this.InitializeParticle(ref p, where, Color.Black);
        }
        protected void InitializeParticle(ref Particle p, Vector2 where, Color color)
        {
            try
            {
                //First, pick a random direction for the particle to fly in.
                Vector2 direction = PickRandomDirection();

                // In staged mode the scale passed to the particle is 0 because Draw takes the
                // scale from the current stage instead.
                if (mPS2DSettings_Stages != null)
                {
                    //Pick some random values for our particle
                    float speed = Shared.RandomBetween(mPS2DSettings_Stages.m_InitialSpeed.minValue, mPS2DSettings_Stages.m_InitialSpeed.maxValue);
                    float acceleration = Shared.RandomBetween(mPS2DSettings_Stages.m_Acceleration.minValue, mPS2DSettings_Stages.m_Acceleration.maxValue);
                    float lifeTime = Shared.RandomBetween(mPS2DSettings_Stages.m_Lifetime.minValue, mPS2DSettings_Stages.m_Lifetime.maxValue);
                    float liferange = Shared.RandomBetween(mPS2DSettings_Stages.m_LifeRange.minValue, mPS2DSettings_Stages.m_LifeRange.maxValue);
                    float rotationSpeed = Shared.RandomBetween(mPS2DSettings_Stages.m_RotationSpeed.minValue, mPS2DSettings_Stages.m_RotationSpeed.maxValue);

                    //Initialize the particle.
                    if (liferange > 0) { p.InitializeRanged(where, speed * direction, acceleration * direction, liferange, 0f, rotationSpeed, color); }
                    else { p.InitializeTimed(where, speed * direction, acceleration * direction, lifeTime, 0f, rotationSpeed, color); }
                }
                else
                {
                    //Pick some random values for our particle
                    float speed = Shared.RandomBetween(mParticleSystem2DSettings.m_InitialSpeed.minValue, mParticleSystem2DSettings.m_InitialSpeed.maxValue);
                    float acceleration = Shared.RandomBetween(mParticleSystem2DSettings.m_Acceleration.minValue, mParticleSystem2DSettings.m_Acceleration.maxValue);
                    float lifeTime = Shared.RandomBetween(mParticleSystem2DSettings.m_Lifetime.minValue, mParticleSystem2DSettings.m_Lifetime.maxValue);
                    float scale = Shared.RandomBetween(mParticleSystem2DSettings.m_Scale.minValue, mParticleSystem2DSettings.m_Scale.maxValue);
                    float rotationSpeed = Shared.RandomBetween(mParticleSystem2DSettings.m_RotationSpeed.minValue, mParticleSystem2DSettings.m_RotationSpeed.maxValue);

                    //Initialize the particle.
                    p.InitializeTimed(where, speed * direction, acceleration * direction, lifeTime, scale, rotationSpeed, color);
                }

                //Ranged particles decelerate over their range, timed particles over their lifetime
                if (p.m_liferange > 0) { p.m_acceleration = -p.m_velocity / p.m_liferange; }
                else { p.m_acceleration = -p.m_velocity / p.m_lifetime; }
            }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        /// <summary>
        /// These particles are fired in random directions, so a helper function
        /// is useful to compute a random unit vector.
        /// </summary>
        protected Vector2 PickRandomDirection()
        {
            try
            {
                // Angle in radians over a full turn, giving a unit vector in any direction.
                float angle = Shared.RandomBetween(0, MathHelper.TwoPi);

                return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            }
            catch (Exception e) { Error.Write_Ex(e); }
            // Only reached after an exception; the particle then spawns with no motion.
            return Vector2.Zero;
        }

        /// <summary>
        /// Updates the particle system.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            try
            {
                if (particles == null) { return; }

                // Converted to float seconds, the unit that Particle.Update receives.
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                //Go through the particles and update them
                for (int i = 0; i < particles.Length; i++)
                { if (particles[i].m_active) { particles[i].Update(elapsedTime); } }
            }
            catch (Exception e) { Error.Write_Ex(e); }
        }

        /// <summary>
        /// Draws the particle system.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (particles == null) { return; }
            try
            {
                //Go through particles and draw them
                for (int i = 0; i < particles.Length; i++)
                {
                    //Only draw active particles
                    if (particles[i].m_active)
                    {
                        //Normalized lifetime computed between 0 and 1
                        float normalizedLifetime = particles[i].m_timeSinceStart / particles[i].m_lifetime;

                        //Alpha is 0 at the start and end of the particle's life
                        //and peaks at 1 halfway through
                        float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);

                        Color color = new Color(new Vector4(1, 1, 1, alpha));
                        // A non-black tint keeps its RGB channels scaled to 0–1, but its own alpha
                        // is replaced by the fade computed above.
                        if (particles[i].m_color != Color.Black) { color = new Color(new Vector4(Convert.ToSingle(particles[i].m_color.R) / 255f, Convert.ToSingle(particles[i].m_color.G) / 255f, Convert.ToSingle(particles[i].m_color.B) / 255f, alpha)); }

                        //Scale from 0.75*m_scale to m_scale as the particle matures
                        float scale = particles[i].m_scale * (.75f + .25f * normalizedLifetime);

                        if (mPS2DSettings_Stages != null && mPS2DSettings_Stages.m_PS2DStages.Length > 0)
                        {
                            if (particles[i].m_liferange > 0)
                            {
                                // p is one percent of the particle's range in distance units, so
                                // each cumulative percentage becomes a distance threshold measured
                                // from the particle's m_origin.
                                float p = (particles[i].m_liferange) / 100f;
                                float distance = Vector2.Distance(particles[i].m_position, particles[i].m_origin);
                                int cumulativePercentage = 0;
                                for (int jj = 0; jj < mPS2DSettings_Stages.m_PS2DStages.Length; jj++)
                                {
                                    cumulativePercentage += mPS2DSettings_Stages.m_PS2DStages[jj].m_lifetimePercentage;
                                    // Draws the first stage whose threshold is beyond the distance
                                    // travelled. With liferange 200 and stages 30/50/20 the
                                    // thresholds are 60, 160 and 200, so a distance of 100 picks
                                    // the second stage; past 200 nothing is drawn. Staged drawing
                                    // uses the stage's color and a scale re-rolled each frame, not
                                    // the faded color and growing scale computed above.
                                    if (cumulativePercentage * p > distance)
                                    {
                                        Shared.mSpriteBatch.Draw(mPS2DSettings_Stages.m_PS2DStages[jj].m_texture, particles[i].m_position, null, mPS2DSettings_Stages.m_PS2DStages[jj].m_Color, particles[i].m_rotation, mPS2DSettings_Stages.m_origin, Shared.RandomBetween(mPS2DSettings_Stages.m_PS2DStages[jj].m_Scale.minValue, mPS2DSettings_Stages.m_PS2DStages[jj].m_Scale.maxValue), SpriteEffects.None, 0.0f);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Maps percentages straight onto normalized lifetime, so stage
                                // thresholds fall between 0 and 1.
                                float p = 1f / 100f;
                                int cumulativePercentage = 0;
                                for (int jj = 0; jj < mPS2DSettings_Stages.m_PS2DStages.Length; jj++)
                                {
                                    cumulativePercentage += mPS2DSettings_Stages.m_PS2DStages[jj].m_lifetimePercentage;
                                    // With stages 30/50/20 and n=0.4, 0.3 is not above 0.4 but 0.8
                                    // is, so the second stage is drawn.
                                    if (cumulativePercentage * p > normalizedLifetime)
                                    {
                                        Shared.mSpriteBatch.Draw(mPS2DSettings_Stages.m_PS2DStages[jj].m_texture, particles[i].m_position, null, mPS2DSettings_Stages.m_PS2DStages[jj].m_Color, particles[i].m_rotation, mPS2DSettings_Stages.m_origin, Shared.RandomBetween(mPS2DSettings_Stages.m_PS2DStages[jj].m_Scale.minValue, mPS2DSettings_Stages.m_PS2DStages[jj].m_Scale.maxValue), SpriteEffects.None, 0.0f);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (mParticleSystem2DSettings.m_sparkle == true)
                            {
                                // Draws the particle only on frames where the random roll is above
                                // 6, which makes it flicker.
                                if (Shared.mRandom.Next(0, 8) > 6) { Shared.mSpriteBatch.Draw(mParticleSystem2DSettings.m_texture, particles[i].m_position, null, color, particles[i].m_rotation, mParticleSystem2DSettings.m_origin, scale, SpriteEffects.None, 0.0f); }
                            }
                            else
                            {
                                // Shared.mSpriteBatch must already be between Begin and End when
                                // Draw is called, as SpriteBatch requires.
                                Shared.mSpriteBatch.Draw(mParticleSystem2DSettings.m_texture, particles[i].m_position, null, color, particles[i].m_rotation, mParticleSystem2DSettings.m_origin, scale, SpriteEffects.None, 0.0f);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { Error.Write_Ex(e); }
        }
    }
}
