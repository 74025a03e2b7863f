using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using EZFX.SharedCode;

namespace EZFX.EZFX3D
{
    /// <summary>
    /// Draws every particle as one point from a single-vertex buffer, moved into place by a
    /// per-particle translation. The particle count is fixed when the array is built. While
    /// Shared.mBypassParticles is set, every method below returns before touching the array.
    /// </summary>
    public class ParticleEmitter3D
    {
        public ParticleSettings3D m_settings;
        /// <summary>
        /// Static, so each Initalize call overwrites it for every emitter.
        /// </summary>
        static Vector2 screenBounds;

        VertexBuffer mVB;
        VertexDeclaration mCustomVtDeclaration;

        Particle3D[] m_particles;

        Effect mfxPtSpt = null; // The Effect (shader)
        EffectParameter mfxPtSptWVP = null;    // Effect's "WorldViewProjection" property
        EffectParameter mfxPtSptTex = null;    // Effect's "Texture" property
        EffectParameter mfxPtSptSize = null;    // Effect's "Size" property
        EffectParameter mfxPtSptFade = null;    // Effect's "Fade" property
        EffectParameter mfxPtSptColor = null;   // Effect's "Color" property

        Texture2D m_texture;

        public int m_LiveParticles;

        tCustomVertex[] mvtPtSprite = new tCustomVertex[1];

        static Random mRand = new Random();

        Vector3 vectorZero;

        /// <summary>
        /// Initializes the Particle Emitter with to use the correct setting
        /// </summary>
        public ParticleEmitter3D(ParticleSettings3D setting)
        {
            m_settings = setting;

            if (Shared.mBypassParticles)
            {
                return;
            }

            // Random.Next excludes the max, so min 50 and max 100 give 50 to 99 particles. Equal
            // bounds, as in the default 100, give exactly that count, and a min above the max
            // throws. Only the array is made here. Initalize fills it, so it must run before any
            // add, update or reset.
            m_particles = new Particle3D[Shared.Random.Next(m_settings.m_totalParticles.minValue, m_settings.m_totalParticles.maxValue)];

            m_LiveParticles = 0;

            vectorZero = Vector3.Zero;
        }

        /// <summary>
        /// Returns the currently used settings
        /// </summary>
        public ParticleSettings3D Settings
        { get { return m_settings; } }

        /// <summary>
        /// Returns the number of particles that will be emitted
        /// </summary>
        public int ParticleCount
        {
            get
            {
                if (m_particles == null)
                    return 0;
                return m_particles.Length;
            }
        }

        #region Initialization
        /// <summary>
        /// Enables the processing for the particle emitter
        /// </summary>
        public void Initalize(GraphicsDevice device, Vector2 viewportDimensions)
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            screenBounds = viewportDimensions;

            // Vertex that defines a Position XYZ, a Color, and a vector to reflect size
            Vector3 v3pos = new Vector3(0, 0, 0);
            Vector4 v4color = new Vector4(.7f, .8f, 0.0f, 1.0f);
            float fSize = 10.0f;
            // One vertex at the origin serves every particle. Each particle's position comes from
            // the translation in the world-view-projection matrix at draw time.
            mvtPtSprite[0] = new tCustomVertex(v3pos, v4color, fSize);
            mVB = new VertexBuffer(device, typeof(tCustomVertex), mvtPtSprite.Length, BufferUsage.WriteOnly);
            mVB.SetData(mvtPtSprite);

            // Create vertex declaration.  This is mandatory in XNA
            mCustomVtDeclaration = new VertexDeclaration(tCustomVertex.VertexElements);

            // allocate the particles list
            for (int i = 0; i < m_particles.Length; i++)
            {
                m_particles[i] = new Particle3D();
            }
            
        }

        /// <summary>
        /// Allows the particles to be reallocated across NOTE: Try to avoid
        /// </summary>
        public void ReAllocateParticles()
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            // Active particles are dropped with the old array, and the count is drawn again, so it
            // can differ from before.
            m_particles = new Particle3D[Shared.Random.Next(m_settings.m_totalParticles.minValue, m_settings.m_totalParticles.maxValue)];
            // allocate the particles list
            for (int i = 0; i < m_particles.Length; i++)
            {
                m_particles[i] = new Particle3D();
            }
            m_LiveParticles = 0;
        }

        /// <summary>
        /// Resets all the active particles
        /// </summary>
        public void ResetParticles()
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            for (int i = 0; i < m_particles.Length; i++)
                m_particles[i].Free();

            m_LiveParticles = 0;
        }
        #endregion
        #region Loading Content
        /// <summary>
        /// Loads all the external data required for the particle simulation
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            // The effect must be loaded first, because it binds mfxPtSptTex, which the texture is
            // set on next.
            LoadEffect(content.Load<Effect>(@"shaders\PointSprite"));
            // This replaces any texture given to SetTexture earlier.
            m_texture = content.Load<Texture2D>(m_settings.m_TextureFilename);

            mfxPtSptTex.SetValue(m_texture);
        }

        /// <summary>
        /// Allows the usage of a custom defined shader
        /// </summary>
        public void LoadEffect(Effect effect)
        {
            // A custom effect must declare fx_WVP, fx_Texture, fx_Scale, fx_Fade and fx_Color, the
            // names bound below.
            if (Shared.mBypassParticles)
            {
                return;
            }

            // Create the effect
            mfxPtSpt = effect;

            // bind the effect (shared) properties
            mfxPtSptWVP = mfxPtSpt.Parameters["fx_WVP"];
            mfxPtSptTex = mfxPtSpt.Parameters["fx_Texture"];
            mfxPtSptSize = mfxPtSpt.Parameters["fx_Scale"];
            mfxPtSptFade = mfxPtSpt.Parameters["fx_Fade"];
            mfxPtSptColor = mfxPtSpt.Parameters["fx_Color"];
        }

        /// <summary>
        /// Allows the texture to be set NOTE: This will only take effect after the simulation has finished being processed for that frame!
        /// </summary>
        public void SetTexture(Texture2D texture)
        {
            m_texture = texture;
            // Before any effect is loaded the texture is only stored. LoadEffect does not apply
            // it, and LoadContent replaces it with the one named in the settings.
            if (mfxPtSpt != null)
            {
                mfxPtSptTex.SetValue(m_texture);
            }
        }
        #endregion
        #region Updates And Drawing
        /// <summary>
        /// Processes the creation of all new particles NOTE: This will set them all to "Active" initially
        /// </summary>
        public void AddParticles(Vector3 position)
        {
            // Tries every slot. Free particles start at position, and active ones keep their state
            // because Activate skips them. m_LiveParticles is left for the next Update to recount.
            if (Shared.mBypassParticles)
            {
                return;
            }

            // Loop through the particles...
            for (int i = 0; i < m_particles.Length; i++)
            {
                // Add a new particle
                m_particles[i].Activate(mRand, ref m_settings, ref position);
            }
        }

        /// <summary>
        /// Processes the creation of new particles showing the percentage "Active" given 
        /// </summary>
        public void AddParticles(Vector3 position, float percentagePerFrame)
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            // The product is truncated. 200 particles at 0.05 give a cap of 10, and any share
            // below 1/200 gives 0, so nothing starts.
            int numberToActivate = (int)(m_particles.Length * percentagePerFrame);

            // Loop through the particles...
            for (int i = 0; i < m_particles.Length; i++)
            {
                // The count still holds the live total from the last Update. It rises for each
                // slot tried, including slots that were already active, so the cap counts tries
                // from the start of the array.
                if (m_LiveParticles < numberToActivate)
                {
                    // Add a new particle
                    m_particles[i].Activate(mRand, ref m_settings, ref position);
                    m_LiveParticles++;
                }
            }
        }

        /// <summary>
        /// Processes all the updates to particles NOTE Must be called ahead of the draw function at all times
        /// </summary>
        public void Update(GameTime gameTime)
        {
            Update(gameTime, vectorZero);
        }

        public void Update(GameTime gameTime, Vector3 amountToMove)
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            // Recounted from scratch each frame, so it only reflects particles still alive after
            // this update. TimeSpan.Milliseconds is only the 0-999 part, so a frame is assumed to
            // be shorter than one second.
            m_LiveParticles = 0;

            // Computation in Milliseconds
            int elapsedTimeMillis = gameTime.ElapsedGameTime.Milliseconds;

            // Loop through the particles...
            for (int i = 0; i < m_particles.Length; i++)
            {
                // We only need to worry about
                // particles that are in use right now
                if (m_particles[i].update(elapsedTimeMillis, mRand, ref m_settings))
                {
                    m_LiveParticles++;
                    // Shifts live particles with a moving emitter after their own motion. A zero
                    // move is skipped, and particles freed this frame are not shifted.
                    if (amountToMove != vectorZero)
                    {
                        Vector3.Add(ref m_particles[i].m_position, ref amountToMove, out  m_particles[i].m_position);
                    }
                }
            }
        }

        /// <summary>
        /// Processes the draw functions and sets the shader/shared resource function parameters.
        /// </summary>
        public void Draw(GraphicsDevice gd, Matrix mMatView, Matrix mMatProj)
        {
            if (Shared.mBypassParticles)
            {
                return;
            }

            //WE DONT MOVE THE SPRITE AROUND THE SCREEN SO USE THIS WORLD MATRIX
            Matrix mWorld = Matrix.Identity;

            // Loop through the particles...
            for (int i = 0; i < m_particles.Length; i++)
            {
                // We only need to worry about
                // particles that are in use right now
                if (m_particles[i].m_ParticleState == Particle3D.ParticleState.Active)
                {
                    // Row-vector order: world, then the particle's translation, then view and
                    // projection.
                    mfxPtSptWVP.SetValue(mWorld * Matrix.CreateTranslation(m_particles[i].m_position) * mMatView * mMatProj);
                    mfxPtSptFade.SetValue(m_particles[i].m_lifeRemaining);
                    mfxPtSptColor.SetValue(m_particles[i].m_color);
                    mfxPtSptSize.SetValue(m_particles[i].m_scale);

                    // Apply must follow the SetValue calls so this particle's values reach the
                    // device before its draw. Each particle is a separate draw call.
                    mfxPtSpt.Techniques[0].Passes[0].Apply();

                    // Draw the sprite
                    gd.SetVertexBuffer(mVB);
                    // One point primitive: the single vertex in mVB.
                    gd.DrawPrimitives(PrimitiveType.PointList, 0, 1);
                }
            }
        }
        #endregion
    }

    #region Custom Vertex for designating points
    // Defines a Vertex for the point sprite we're trying to draw
    // Usually includes a PositionXYZ, and a Color float
    internal struct tCustomVertex : IVertexType
    {
        // Stores the Position
        private Vector3 m_Position;

        // Stores the Color
        private Vector4 m_Color;

        // Size
        private float m_Size;

        // Stride
        public const int SizeInBytes = 12 + 16 + 4;

        // VertexElements
        public static readonly VertexElement[] VertexElements =
        {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                new VertexElement(12, VertexElementFormat.Vector4, VertexElementUsage.Color, 0 ),
                new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.PointSize, 0 )
        };

        /// <summary>
        /// Offsets 0, 12 and 28 follow the field order with no padding. 12 bytes of position, 16 of
        /// color and 4 of size make the 32-byte stride. A new declaration is built on every access.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration { get { return new VertexDeclaration(VertexElements); } }

        // Constructor for CustomVertex
        public tCustomVertex(Vector3 v3pos, Vector4 v4color, float fSize)
        {
            m_Position = v3pos;
            m_Color = v4color;
            m_Size = fSize;
        }
    }
    #endregion
}
