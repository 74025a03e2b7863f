using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// This runs a fixed pool of 2D particles. Add methods take particles from a free queue,
    /// UpdateBase returns expired ones to it, and Draw renders the active ones. The pool size is
    /// set when the pool is created, as effect instances times the settings' maximum particle
    /// count.
    /// </summary>
    public class ParticleEmitter2D
    {
        #region Constants for our calculations

        const float mTwoPI = MathHelper.TwoPi;
        const float mPI = MathHelper.Pi;
        /// <summary>
        /// This is half a degree in radians. Multiplying a degree count by it gives half that
        /// angle, which PickDeviatedDirection uses as a plus-or-minus span.
        /// </summary>
        const float mPIDiv360 = MathHelper.Pi / 360;

        #endregion

        #region General Properties

        public static int m2DParticleCount = 0;
        // Create a Random object for when we need a random number
        private readonly Random mRandom = new System.Random();
        // Percentage rate of new particles appearing in relation to the number of open particle slots in a particle emitter's pool
        float m_percentagePerFrame = 1.0f;
        // How many particle effect instances there are total (helps determine how many particles in our global pool)
        int m_effectInstances = 1;

        /// <summary>
        /// This throws if read before the pool is created, since the queue is null until then.
        /// </summary>
        public int FreeParticleCount
        { get { return freeParticles.Count; } }

        public float PercentagePerFrame
        {
            get { return m_percentagePerFrame; }
            set
            {
                m_percentagePerFrame = value;
                // Negative values become 0.01 and values above 1 become 1. Exactly 0 is kept, so a
                // rate of 0 makes InitParticles spawn nothing.
                if (m_percentagePerFrame < 0) m_percentagePerFrame = 0.01f;
                else if (m_percentagePerFrame > 1) m_percentagePerFrame = 1f;
            }
        }

        #endregion

        #region Particle Emitter Properties

        // settings for our particles
        private ParticleSettings m_settings;

        public ParticleSettings Settings { get { return m_settings; } }

        /// <summary>
        /// DrawBase does not set a blend state, so callers read it here when calling
        /// SpriteBatch.Begin.
        /// </summary>
        public BlendState SpriteBlendMode { get { return m_settings.m_SpriteBlendMode; } }

        // used for rotation calculations
        private float m_rotationAngle = 0f;
        // a count of active particles that lets us skip update loops if there are none
        int m_activeParticles = 0;
        // ints for defining our depth layer for drawing in the proper order
        public int AlphaBlendDrawOrder = 100;
        public int AdditiveDrawOrder = 200;

        #region Optimization Arrays and Data Structures

        // pool of all the particles we will dynamically run through rather than create/destroy each frame
        Particle[] m_particles = null;
        internal Particle[] Particles { get { return m_particles; } }

        // pool of particles free for re-assignment for immediate drawing
        Queue<Particle> freeParticles;

        /// <summary>
        /// This builds a new list on every access, a snapshot of the particles active at that
        /// moment. It requires the pool to exist.
        /// </summary>
        internal List<Particle> ActiveParticles 
        { 
            get 
            {
                List<Particle> resultList = new List<Particle>();

                for (int i = 0; i < m_particles.Length; i++)
                {
                    if(m_particles[i].m_active)
                        resultList.Add(m_particles[i]);
                }

                return resultList;
            }
        }

        /// <summary>
        /// This is the pool capacity, not the number of live particles, and it is 0 before the pool
        /// is created.
        /// </summary>
        public int ParticleCount
        {
            get 
            {
                // if our object was never initialized, balk!
                if (m_particles == null) return 0;
                return m_particles.Length; 
            }
        }

        #endregion

        #region Testing / Checks

        // check to see if this object has been initialized
        bool m_Initialized = false;
        // check to see if this object has been textured
        internal Texture2D m_instanceTexture = null;

        public bool Initalized { get { return m_Initialized; } }

        #endregion

        #endregion

        #region Constructors / Destructors

        // Simple Constructor
        public ParticleEmitter2D(ParticleSettings particleSettings2D, int effectInstances)
        {
            // This only stores settings. Initialize must run before any Add method, which
            // otherwise throws.
            m_settings = particleSettings2D;
            m_effectInstances = effectInstances;
        }

        // Extended Constructor for Full Initialization
        public ParticleEmitter2D(string particleSettingsPath, int effectInstances, ContentManager content)
        {
            // This loads the settings and texture and builds the pool, so the emitter is ready to
            // use on return.
            m_settings = content.Load<ParticleSettings>(particleSettingsPath);
            m_effectInstances = effectInstances;

            InitializeAndLoadContent(content);
        }

        // reset the number of effects instances totals without losing the particle setting settings
        public void ResetEffectCount(int howManyEffects)
        {
            // update effect count
            m_effectInstances = howManyEffects;

            // reset objects
            m_particles = null;
            freeParticles = null;
            m_activeParticles = 0;
            // Particles already on screen are discarded, and the new pool starts with every slot
            // free.
            CreateParticles();

            // This forces a full collection here, so the discarded pool is reclaimed at this point
            // rather than during a later frame.
            System.GC.Collect();
        }

        /// <summary>
        /// The pool size is effect instances times the per-effect maximum. For example, 4 instances
        /// with a maximum of 50 gives 200 particles, all starting on the free queue. A size of zero
        /// leaves m_Initialized false, so the Add methods then throw. When particles are bypassed,
        /// nothing is created and m_particles stays null.
        /// </summary>
        void CreateParticles()
        {
            if (Shared.mBypassParticles)
            { return; }

            // create a pool of particles we will update dynamically at runtime
            m_particles = new Particle[m_effectInstances * m_settings.m_maxNumParticles];
            // create a list of particles that are inactive immediately ready to be used at no cost performance wise
            freeParticles = new Queue<Particle>(m_effectInstances * m_settings.m_maxNumParticles);

            // for each max particle for each effects instances we need to create a particle and place it in our free particle collection
            for (int i = 0; i < m_particles.Length; i++)
            {
                // create the particle
                m_particles[i] = new Particle();
                // enqueue the particle as a free particle
                freeParticles.Enqueue(m_particles[i]);
            }

            // if we created the expected particle amounts
            if (m_particles.Length > 0 && freeParticles != null)
            { m_Initialized = true; }

            // This is a static total across every emitter, and this class only adds to it.
            // ResetEffectCount therefore counts the new pool on top of the old one.
            m2DParticleCount += m_particles.Length;

            // set the active particle back to nothing
            m_activeParticles = 0;
        }

        // Default Content Loading Initialization
        public void Initialize()
        { CreateParticles(); }

        public void Initialize(ref Texture2D texture)
        {
            CreateParticles();

            // The origin is filled in only when the settings leave it at zero, so a configured
            // origin wins. Integer division rounds down: a 65x33 texture gives an origin of (32,
            // 16).
            if (texture != null && m_settings.m_origin == Particle.Vector2_Zero)
            {
                m_settings.m_origin.X = texture.Width / 2;
                m_settings.m_origin.Y = texture.Height / 2;
            }
        }
        // Extended Content Loading Initialization
        public void InitializeAndLoadContent(ContentManager Content)
        {
            // The texture must load before the origin check below, because the centre is derived
            // from its size.
            m_instanceTexture = Content.Load<Texture2D>(Settings.m_TextureFilename);
            CreateParticles();

            if (m_instanceTexture != null && m_settings.m_origin == Particle.Vector2_Zero)
            {
                m_settings.m_origin.X = m_instanceTexture.Width / 2;
                m_settings.m_origin.Y = m_instanceTexture.Height / 2;
            }
        }

        // utility function to reset all particle values
        public void ResetParticles()
        {
            // The pool must already exist. Emptying the queue and then re-adding every particle
            // leaves each one on it exactly once, with none counted as active.
            if (Shared.mBypassParticles)
            { return; }

            // clear out our free particle pool
            freeParticles.Clear();
            m_activeParticles = 0;

            for (int i = 0; i < m_particles.Length; i++)
            {
                // set this as an inactive particle
                m_particles[i].m_active = false;

                // set our particle off the screen until its called to be used
                m_particles[i].m_position.X = -1000f;
                // This parks the particle off screen, so a stale position is never shown before it
                // is reinitialized.
                m_particles[i].m_position.Y = -1000f;

                // recapture all particles that we reset as free, inactive particles
                freeParticles.Enqueue(m_particles[i]);
            }
        }

        #endregion

        #region Implementation

        // main initialization routine for adding a particle into our instances particle pool
        void InitParticles(int numParticles, Vector2 where)
        {
            if (Shared.mBypassParticles)
            { return; }

            // This is also thrown when the pool was created empty, since m_Initialized is set only
            // for a non-empty pool.
            if (!Initalized)
            { throw new Exception("Initalize and LoadContent must be called prior to calling this method."); }

            // how many particles to initialize?
            int particlesInitialized = (int)(numParticles * m_percentagePerFrame);

            // Requests beyond the free pool are dropped without error. With every slot in use,
            // nothing new spawns until UpdateBase returns particles to the queue.
            for (int i = 0; i < particlesInitialized && freeParticles.Count > 0; i++)
            {
                // grab a free particle from the pool
                Particle p = freeParticles.Dequeue();
                // have it be initialized for specific position and other custom settings immediately for drawing
                InitializeParticle(ref p, where);
            }
        }

        #region Particle-Creation Methods

        public void AddParticles(Vector2 where)
        { AddParticles(where, 1); }

        /// <summary>
        /// Each instance picks its own count from the settings' min and max particle counts, and
        /// PercentagePerFrame scales it afterwards.
        /// </summary>
        public void AddParticles(Vector2 where, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesAboutCircle(float Radius, Vector2 origin)
        { AddParticlesAboutCircle(Radius, origin, 1); }

        public void AddParticlesAboutCircle(float Radius, Vector2 origin, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                Vector2 where = Shared.GetRandomPositionOnCircle(Radius, origin);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesFillCircle(float Radius, Vector2 origin)
        { AddParticlesFillCircle(Radius, origin, 1); }

        public void AddParticlesFillCircle(float Radius, Vector2 origin, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                Vector2 where = Shared.GetRandomPositionWithinCircle(Radius, origin);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesInHalfCircle(float Radius, Vector2 origin)
        { AddParticlesInHalfCircle(Radius, origin, 1); }

        public void AddParticlesInHalfCircle(float Radius, Vector2 origin, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                Vector2 where = Shared.GetRandomPositionOnHalfCircle(Radius, origin);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesAboutRectangle(Rectangle rectangle)
        { AddParticlesAboutRectangle(rectangle, 1); }

        public void AddParticlesAboutRectangle(Rectangle rectangle, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                Vector2 where = Shared.GetRandomPositionOnRectangle(rectangle);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesFillRectangle(Rectangle rectangle)
        { AddParticlesFillRectangle(rectangle, 1); }

        public void AddParticlesFillRectangle(Rectangle rectangle, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                Vector2 where = Shared.GetRandomPositionWithinRectangle(rectangle);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesInLine(Vector2 start, Vector2 end)
        { AddParticlesInLine(start, end, 1); }

        public void AddParticlesInLine(Vector2 start, Vector2 end, int instancesPerFrame)
        { AddParticlesInLine(start, end, 0.0f, instancesPerFrame); }

        /// <summary>
        /// A rotation is applied only when positive. It is applied to end on every iteration, so it
        /// compounds: with 3 instances at 10 degrees, the end point turns 10, 20 and then 30
        /// degrees about start.
        /// </summary>
        public void AddParticlesInLine(Vector2 start, Vector2 end, float rotationInDegrees, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // if we are recalculating the new end point for offset rotation
                if (rotationInDegrees > 0f)
                { end = Shared.CalculateOffsetDestinationFromOriginByRotation(start, end, rotationInDegrees); }

                // where we want to place our particles between our two specified points
                Vector2 where = Shared.GetRandomPositionBetweenTwoPoints(start, end);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesAboutTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        { AddParticlesAboutTriangle(p1, p2, p3, 1); }

        public void AddParticlesAboutTriangle(Vector2 p1, Vector2 p2, Vector2 p3, int instancesPerFrame)
        { AddParticlesAboutTriangle(p1, p2, p3, 0.0f, instancesPerFrame); }

        /// <summary>
        /// As in the line version, p2 and p3 turn about p1 again on every iteration, so the
        /// triangle keeps rotating across instances. A non-positive rotation leaves it as given.
        /// </summary>
        public void AddParticlesAboutTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationInDegrees, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // if we are recalculating the new triangle points for offset rotation
                if (rotationInDegrees > 0f)
                {
                    p2 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p2, rotationInDegrees);
                    p3 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p3, rotationInDegrees);
                }

                // where we want to place our particles on the triangle
                Vector2 where = Shared.GetRandomPositionOnTriangle(p1, p2, p3);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesFillTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationInDegrees)
        { AddParticlesFillTriangle(p1, p2, p3, rotationInDegrees, 1); }

        /// <summary>
        /// p2 and p3 rotate about p1 with the same compounding as in AddParticlesAboutTriangle.
        /// </summary>
        public void AddParticlesFillTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationInDegrees, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // if we are recalculating the new triangle anchor points for offset rotation
                if (rotationInDegrees > 0f)
                {
                    p2 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p2, rotationInDegrees);
                    p3 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p3, rotationInDegrees);
                }

                // where we want to place our particles within our three anchor points
                Vector2 where = Shared.GetRandomPositionWithinTriangle(p1, p2, p3);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        /// <summary>
        /// originOffset is passed on as the radius.
        /// </summary>
        public void AddParticlesAboutRotatingCircle(Vector2 origin, float rotationSpeed, float originOffset, float distanceFromOrigin)
        { AddParticlesAboutRotatingCircle(origin, rotationSpeed, originOffset, distanceFromOrigin, 1); }

        /// <summary>
        /// The angle advances by rotationSpeed degrees per instance and accumulates in
        /// m_rotationAngle, which all rotating Add methods share. For example, 3 degrees over 60
        /// instances moves it by 180 degrees, or PI radians.
        /// </summary>
        public void AddParticlesAboutRotatingCircle(Vector2 origin, float rotationSpeed, float radius, float distanceFromOrigin, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // gather a random position on a circle using an origin off-set from the emitters center point
                Vector2 where = Shared.GetRandomPositionOnCircle(radius, origin);

                // increment rotation angle based on a calculated increment and rotation speed
                m_rotationAngle += (MathHelper.Pi / 180) * rotationSpeed;

                // position the generated random point using the current rotation angle and a set distance from origin
                where = Shared.CalculateDestinationFromOriginForVelocityAndDistance(where, Shared.CalculateVelocityFromAngle(m_rotationAngle), distanceFromOrigin);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesAboutRotatingRectangle(Rectangle rectangle, float rotationSpeed, float distanceFromOrigin)
        { AddParticlesAboutRotatingRectangle(rectangle, rotationSpeed, distanceFromOrigin, 1); }

        /// <summary>
        /// A random point inside the rectangle is pushed distanceFromOrigin along the shared
        /// rotation angle, so the spawn point circles around it as the angle advances.
        /// </summary>
        public void AddParticlesAboutRotatingRectangle(Rectangle rectangle, float rotationSpeed, float distanceFromOrigin, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // where we want to place the center point of our distance
                Vector2 where = Shared.GetRandomPositionWithinRectangle(rectangle);

                // increment rotation angle based on a calculated increment and rotation speed
                m_rotationAngle += (MathHelper.Pi / 180) * rotationSpeed;

                // position the generated random point using the current rotation angle and a set distance from origin
                where = Shared.CalculateDestinationFromOriginForVelocityAndDistance(where, Shared.CalculateVelocityFromAngle(m_rotationAngle), distanceFromOrigin);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        public void AddParticlesAboutRotatingTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationSpeed, float incrementInDegrees, float distanceFromOrigin)
        { AddParticlesAboutRotatingTriangle(p1, p2, p3, rotationSpeed, incrementInDegrees, distanceFromOrigin, 1); }

        /// <summary>
        /// Here rotationSpeed turns p2 and p3 about p1 by that many degrees each iteration, while
        /// incrementInDegrees advances the shared m_rotationAngle.
        /// </summary>
        public void AddParticlesAboutRotatingTriangle(Vector2 p1, Vector2 p2, Vector2 p3, float rotationSpeed, float incrementInDegrees, float distanceFromOrigin, int instancesPerFrame)
        {
            // for each instance we need to initialize
            for (int i = 0; i < instancesPerFrame; i++)
            {
                // if we are recalculating the new triangle anchor points for offset rotation
                if (rotationSpeed > 0f)
                {
                    p2 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p2, rotationSpeed);
                    p3 = Shared.CalculateOffsetDestinationFromOriginByRotation(p1, p3, rotationSpeed);
                }

                // where we want to place our particles on our three anchor points
                Vector2 where = Shared.GetRandomPositionOnTriangle(p1, p2, p3);

                // increment rotation angle based on a calculated increment and rotation speed
                m_rotationAngle += (MathHelper.Pi / 180) * incrementInDegrees;
                // position the generated random point using the current rotation angle and a set distance from origin
                where = Shared.CalculateDestinationFromOriginForVelocityAndDistance(where, Shared.CalculateVelocityFromAngle(m_rotationAngle), distanceFromOrigin);

                // figure out how many particles are within a acceptable min/max range
                int howManyAcceptableRandomParticles = Shared.Random.Next(m_settings.m_minNumParticles, m_settings.m_maxNumParticles);
                // initialize that many particles
                InitParticles(howManyAcceptableRandomParticles, where);
            }
        }

        #endregion

        #region Particle initialization and created methods

        /// <summary>
        /// Each random value is drawn on its own between its min and max, so a particle's speed,
        /// lifetime and scale are unrelated to one another. The active count rises by one per
        /// initialized particle, and UpdateBase lowers it when a particle turns inactive.
        /// </summary>
        void InitializeParticle(ref Particle p, Vector2 where)
        {
            // meat of where we calculate and set every particles individual behavioral values using the properties of the emitter defined by a ParticleSettings file
            float randomSpeed = Shared.RandomF((float)m_settings.m_minSpeed, (float)m_settings.m_maxSpeed);
            float randomLifetime = Shared.RandomF(m_settings.m_minLifetime, m_settings.m_maxLifetime);
            float randomScale = Shared.RandomF(m_settings.m_minScale, m_settings.m_maxScale);
            float randomScaleDecay = Shared.RandomF(m_settings.m_minScaleDecay, m_settings.m_maxScaleDecay);
            float randomRotationSpeed = Shared.RandomF(m_settings.m_minRotationSpeed, m_settings.m_maxRotationSpeed);
            
            //init the current particle using our calculated/defaulted settings, passing them along
            //since particles have limited knowledge we explicitly tell them everything about themselves that we give them
            p.Initialize(where, randomSpeed, randomLifetime, randomScale, randomScaleDecay, randomRotationSpeed, ref m_settings);
            // increment our count of active particles by one
            m_activeParticles++;
        }

        Vector2 PickRandomDirection(float randomizeIntensity)
        {
            // This is a unit vector at a random angle scaled by randomizeIntensity. For example,
            // angle 0 with intensity 5 gives (5, 0).
            float hOff = Shared.RandomF(0, mTwoPI); // calculate a random angle to 'push' in radians
            return new Vector2((float)Math.Cos(hOff), (float)Math.Sin(hOff)) * randomizeIntensity; // push the particle in a direction inside of the circle the angle degrees around that circle
        }

        /// <summary>
        /// This method will take a directional angle and then apply a degreesAngleDeviation to that random directional angle
        /// </summary>
        /// <param name="particle">Requires a particle object to apply the deviation to</param>
        void PickDeviatedDirection(ref Particle particle)
        {
            float angleDeviationInDegrees = 0f;

            // The setting is treated as a full spread. Multiplying by PI/360 turns degrees into
            // half that many radians, so the new heading lands within plus or minus half the
            // spread. For example, 90 gives plus or minus PI/4, a 90 degree cone around the
            // current heading.
            if (particle.GetCurrentLifeValueIndexed(ref particle.m_lastVelocityDeviationIndex, ref angleDeviationInDegrees, ref m_settings.m_VelocityDeviation))
            {
                // converts our angle range into radians
                angleDeviationInDegrees *= mPIDiv360;
                // gets the current velocity angle
                double PI = Math.Atan2(particle.m_velocity.Y, particle.m_velocity.X);
                // defines this angle as a relative direction plus/minus the angle of relative deviation
                PI = Shared.RandomD(PI - angleDeviationInDegrees, PI + angleDeviationInDegrees);

                // handles wrapping
                if (PI > mTwoPI) { PI -= mTwoPI; }
                else { if (PI < 0) { PI += mTwoPI; } }
                
                // Atan2 gives an angle in [-PI, PI], and the random span can push it further
                // either way. One wrap step moves a negative result up by 2PI before Cos and Sin
                // are taken.
                Vector2 directionalAngle = new Vector2((float)Math.Cos(PI), (float)Math.Sin(PI));
                // The old speed becomes the length of the new direction, so deviation turns a
                // particle without speeding it up or slowing it down. A zero velocity stays zero.
                Vector2.Multiply(ref directionalAngle, particle.m_velocity.Length(), out particle.m_velocity);
            }
        }


        #endregion

        #region Update Routines

        /// <summary>
        /// The active-count check only skips work; UpdateBase repeats it along with the null and
        /// bypass checks.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // if we have no particles active any ways, lets skip this update loop to save cycles
            if (m_activeParticles > 0)
                UpdateBase(gameTime, null);
        }

        public virtual void Update(GameTime gameTime, Vector2 amountToMove)
        {
            // if we have no particles active any ways, lets skip this update loop to save cycles
            if (m_activeParticles > 0)
                UpdateBase(gameTime, amountToMove);
        }

        public virtual void Update(GameTime gameTime, Vector2 currentPosition, Vector2 previousPosition)
        {
            // if we have no particles active any ways, lets skip this update loop to save cycles
            if (m_activeParticles > 0)
            {
                Vector2 amountToMove = new Vector2();
                // This is the movement since the last frame. For example, current (110, 50) minus
                // previous (100, 50) gives (10, 0).
                Vector2.Subtract(ref currentPosition, ref previousPosition, out amountToMove);
                UpdateBase(gameTime, amountToMove);
            }
        }
        
        /// <summary>
        /// handles the shared particle routine that all update methods and routines use through a base method
        /// </summary>
        internal void UpdateBase(GameTime gameTime, Vector2? amountToMove)
        {
            // if we have no particles then we need to skip this routine
            if (m_particles == null || m_activeParticles <= 0)
            { return; }

            if (Shared.mBypassParticles)
            { return; }
            
            // get how much time is flying by second
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;


            // iterate through our current particle pool and update accordingly
            for (int particleIndex = 0; particleIndex < m_particles.Length; particleIndex++)
            {
                // if this is an active particle lets perform some logic against it
                if (m_particles[particleIndex].m_active)
                {
                    // calculate any current life value velocity scenarios to apply to the particle before the update routine as a whole
                    m_particles[particleIndex].GetCurrentLifeValueIndexed(ref m_particles[particleIndex].m_lastVelocityXIndex, ref m_particles[particleIndex].m_velocity.X, ref m_settings.m_VelocityX);
                    // Order matters here. Scheduled velocity values go in first so the deviation
                    // below turns the scheduled velocity, and gravity is set before Update so
                    // Update sees this frame's value.
                    m_particles[particleIndex].GetCurrentLifeValueIndexed(ref m_particles[particleIndex].m_lastVelocityYIndex, ref m_particles[particleIndex].m_velocity.Y, ref m_settings.m_VelocityY);

                    // applies a velocity deviation total against the particles current angle based on current life values
                    PickDeviatedDirection(ref m_particles[particleIndex]);

                    // calculate any current life value gravity scenarios to apply to the particle before the update routine as a whole
                    m_particles[particleIndex].GetCurrentLifeValueIndexed(ref m_particles[particleIndex].m_lastGravityXIndex, ref m_particles[particleIndex].m_gravity.X, ref m_settings.m_GravityX);
                    m_particles[particleIndex].GetCurrentLifeValueIndexed(ref m_particles[particleIndex].m_lastGravityYIndex, ref m_particles[particleIndex].m_gravity.Y, ref m_settings.m_GravityY);

                    // A particle that Update leaves inactive goes back on the free queue in the
                    // same pass, and the active count drops by one. The drag offset below still
                    // shifts its position.
                    m_particles[particleIndex].Update(elapsedSeconds, ref m_settings);

                    // if this particle was deemed inactive in the last routine then
                    if (!m_particles[particleIndex].m_active)
                    {
                        // recapture this particle and enqueue it to be used again immediately
                        freeParticles.Enqueue(m_particles[particleIndex]);
                        // decrement our active particle count accordingly
                        m_activeParticles--;
                    }

                    // if there was a drag we need to apply to the particle
                    if (amountToMove != null)
                    { m_particles[particleIndex].m_position = Vector2.Add(m_particles[particleIndex].m_position, (Vector2)amountToMove); }
                }
            }
        }

        /// <summary>
        /// Moves particles already draw based on a previous position to the one defined as a specific vector2 draw point for on-the-fly translating of drawn particles
        /// </summary>
        public void MoveParticles(GameTime gameTime, Vector2 amountToMove)
        {
            // if we have no particles then we need to skip this routine
            if (m_particles == null)
            { return; }

            // This moves particles without updating them. gameTime is not used, and a zero offset
            // leaves positions untouched.
            if (Shared.mBypassParticles)
            { return; }
                        
            // iterate through our current particle pool and update accordingly
            for (int particleIndex = 0; particleIndex < m_particles.Length; particleIndex++)
            {
                // if this is an active particle lets perform some logic against it
                if (m_particles[particleIndex].m_active)
                {
                    // if there is an amount to move, apply it to the particle
                    if (amountToMove != Particle.Vector2_Zero)
                    { Vector2.Add(ref m_particles[particleIndex].m_position, ref amountToMove, out m_particles[particleIndex].m_position); }
                }
            }
        }

        #endregion

        #region Draw Routines

        /// <summary>
        /// m_instanceTexture is set only by InitializeAndLoadContent. Emitters set up any other way
        /// need the overload that takes a texture.
        /// </summary>
        public virtual void Draw(ref SpriteBatch spriteBatch)
        { DrawBase(ref spriteBatch, ref m_instanceTexture); }

        public virtual void Draw(ref SpriteBatch spriteBatch, ref Texture2D texture)
        { DrawBase(ref spriteBatch, ref texture); }

        /// <summary>
        /// This draws into whatever SpriteBatch the caller has begun. Begin and End belong to the
        /// caller, which should use SpriteBlendMode. Each particle is drawn with the full texture,
        /// the shared origin and the settings' layer depth.
        /// </summary>
        internal void DrawBase(ref SpriteBatch spriteBatch, ref Texture2D texture)
        {
            // if this has no particles or simply doesn't require a update at the moment, we should skip this routine to save cycles
            if (m_particles == null || m_activeParticles <= 0)
            { return; }

            if (Shared.mBypassParticles)
            { return; }

            // increment through our particles drawing them defined by their drawing properties we set in the update routine
            for (int i = 0; i < m_particles.Length; i++)
            {
                // if this particle is an active particle then draw it
                if (m_particles[i].m_active)
                {
                    spriteBatch.Draw(texture,
                        m_particles[i].m_position,
                        null,
                        m_particles[i].m_color,
                        m_particles[i].m_rotation,
                        m_settings.m_origin,
                        m_particles[i].m_scale,
                        SpriteEffects.None,
                        m_settings.m_LayerDepth);
                }
            }
        }

        #endregion 

        #endregion
    }
}
