/*
 * Holds the per-object state for a game sprite that may use a 3D model, 2D animations, particle
 * emitters, thrust, a laser and waypoints, and drives it frame by frame. Position and velocity are
 * kept in a cartesian space and converted to screen ("polar") coordinates through Shared helpers;
 * rotation is kept both as a quaternion and as a running Euler sum. A sprite is built through
 * ConstructorHelper, which assigns a handle and creates its timers, animations, laser and
 * waypoints. LoadContent then measures the model and creates emitters, after which Update runs
 * once per frame: state and activation timer, seek behaviour, world matrix, rotation, movement,
 * waypoints and effects. Activation and deactivation raise ActiveChanged and notify the shared
 * collision manager, which also supplies the list of sprites that seeking searches.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using EZFX;
using EZFX.EZFX2D;
using EZFX.EZFX3D;

using SharedCode.Waypoints;

namespace SharedCode
{
    #region SpriteBase

    /// <summary>
    /// Most fields are public and are read and written directly by other sprites, for example in
    /// PushSprite and Deflect. They are also read by the collision and effects managers reached
    /// through Shared.
    /// </summary>
    public class SpriteBase
    {
        /// <summary>
        /// Raised with true at the start of ActivateSpriteBase and with false at the start of
        /// DeactivateSpriteBase. The index passed is m_AllSpritesIndex_owner, which stays -1 unless
        /// the owner constructor set it.
        /// </summary>
        public delegate void ActiveChanged_EventHandler(SpriteBase sender, int AllSpritesIndex_owner, bool active);

        /// <summary>
        /// One effect shared by all sprites, used by EffectBegin and Draw3DAxis. It must be
        /// assigned from outside this class before either of them draws anything.
        /// </summary>
        public static BasicEffect mBasicEffect;

        /// <summary>
        /// Set from the static counter in ConstructorHelper, so the first sprite built that way
        /// gets 1. The parameterless constructor leaves it at 0.
        /// </summary>
        public int m_handle;
        /// <summary>
        /// An index of -1 means "not assigned". The manager index is checked against -1 before the
        /// SeekType.None acceleration lookup.
        /// </summary>
        public int m_AllSpritesIndex = -1;
        public int m_AllSpritesIndex_owner = -1;
        /// <summary>
        /// Copied from the manager passed to the constructor. It is used to address that manager in
        /// collision-manager calls for activation, deactivation and impact sounds.
        /// </summary>
        public int m_AllSpriteManagerBaseIndex = -1;
        public int m_ManagerCollectionIndex;

        /// <summary>
        /// This field, together with health, damage and mass, is copied from the settings in
        /// Initialize. Health is also restored to its default on every activation.
        /// </summary>
        public int m_velocityValue;
        public int m_health;
        public int m_damage;
        public float m_mass;
        public int m_score;

        //collision
        public SpriteBase m_LastCollider = null;
        /// <summary>
        /// Stays TimeSpan.Zero until the first collision; HandleCollision sets it to the total game
        /// time of the hit.
        /// </summary>
        public TimeSpan m_LastCollision = TimeSpan.Zero;
        /// <summary>
        /// Latched to true by IsSpriteInBounds3D the first time the position is inside the tested
        /// bounds, and cleared on deactivation.
        /// </summary>
        public bool m_HasEnteredScreen;

        /// <summary>
        /// A one-shot switch. If it is set when the sprite activates, the collision manager's
        /// OnSpriteActivate call is skipped once and the flag is cleared.
        /// </summary>
        public bool m_bypass_OnSpriteActivate;

        /// <summary>
        /// Must be set before Initialize runs, because Initialize and almost every other method
        /// read from it.
        /// </summary>
        public SpriteSettings m_SpriteSettings;
        //matrices for x model
        public Matrix[] m_matrices;

        /// <summary>
        /// Each animation exists only when its settings are marked Initialized; otherwise it is
        /// null and every use checks for that.
        /// </summary>
        public Animation m_Animation_Update;
        public Animation m_Animation_Activate;
        public Animation m_Animation_Deactivate;

        //scale, rotation and position
        public Vector3 m_position_cartesian;
        /// <summary>
        /// Saved by UpdateCartesianPosition just before it moves the sprite.
        /// </summary>
        public Vector3 m_position_cartesian_last;
        public Vector3 m_velocity_cartesian;
        /// <summary>
        /// Saved only by the Velocity_Polar setter. Direct writes to m_velocity_cartesian, such as
        /// those made by seek behaviours, leave it as it was.
        /// </summary>
        public Vector3 m_velocity_cartesian_last;

        /// <summary>
        /// Starts at 1 on every axis and is replaced by the settings' scale in Initialize. It is
        /// used for the world matrix and to scale measured model dimensions.
        /// </summary>
        public Vector3 m_scale = new Vector3(1.0f);

        /// <summary>
        /// Rotation built up from Rotate and SetRotation calls. The Rotation property combines it
        /// with the settings' base orientation.
        /// </summary>
        private Quaternion m_rotation = Quaternion.Identity;
        public Quaternion m_rotation_last = Quaternion.Identity;
        /// <summary>
        /// Set to identity in Initialize and restored into m_rotation on each activation.
        /// </summary>
        private Quaternion m_rotation_initial = Quaternion.Identity;

        /// <summary>
        /// Running sum of the Euler increments passed to Rotate, used by the tilt and equalize
        /// methods. It matches the quaternion exactly only while rotation happens about a single
        /// axis.
        /// </summary>
        private Vector3 m_rotation_Euler = Vector3.Zero;
        private Vector3 m_rotation_Euler_initial = Vector3.Zero;


        /// <summary>
        /// Added through Rotate once per Update call, not scaled by elapsed time, so the turn rate
        /// depends on the frame rate.
        /// </summary>
        public Vector3 m_rotationSpeed;

        public SpriteState m_SpriteState;

        public TimeSpan m_lastFire = TimeSpan.Zero;

        public TimeSpan m_displayRedFlashStarted = TimeSpan.Zero;
        private Vector3 m_HitDiffuseColor = new Vector3(1.0f, 0.0f, 0.0f);
        /// <summary>
        /// Copied from the settings in ConstructorHelper and again on each activation.
        /// </summary>
        public Vector3 m_diffuseColor;

        /// <summary>
        /// UpdateSpriteState calls Activate whenever this timer's Update returns true while the
        /// sprite is not Active.
        /// </summary>
        public SpriteTimer m_activateTimer = null;

        /// <summary>
        /// Updated every frame by UpdateSpriteState, whatever the sprite's state.
        /// </summary>
        public SpriteRange m_SpriteRange;

        /// <summary>
        /// The target held by the Locked_Horizontal, Locked_Both and Follow seek types. It is
        /// cleared when that target stops being Active and when this sprite deactivates.
        /// </summary>
        protected SpriteBase m_seekTarget = null;
        /// <summary>
        /// Seeking starts searching only when the sprite's center is farther than the activate
        /// distance from the center derived from this point.
        /// </summary>
        public Vector3 m_seekOrigin = new Vector3();

        /// <summary>
        /// Filled lazily by the Dimensions property. While it is empty, PositionRect_Polar and
        /// Radius use zero width and height.
        /// </summary>
        private Rectangle m_dimensions;
        /// <summary>
        /// Two fixed offsets, 25 units above and below, set in Initialize.
        /// </summary>
        protected Vector3[] m_extendedExtent;
        public Thrust3D m_Thrust3D = null;
        public Thrust2D m_Thrust2D = null;

        public ParticleEmitter2D m_XMLEmitter_Activate = null;
        public ParticleEmitter2D m_XMLEmitter_Update = null;
        public ParticleEmitter2D m_XMLEmitter_Impact = null;
        public ParticleEmitter2D m_XMLEmitter_Deactivate = null;

        public SharedCode.LightningEffects.Laser m_Laser = null;

        /// <summary>
        /// Rebuilt by UpdateMatWorld every Update. The Follow seek type reads the rotation part's
        /// direction vectors.
        /// </summary>
        public Matrix m_matWorld;
        public Matrix m_matRotation;

        public SharedCode.Waypoints.WaypointManager m_WaypointManager;

        /// <summary>
        /// Set by MeasureModel and SetCollisionDimensions(Model). The radius also sets the length
        /// of the debug axis lines.
        /// </summary>
        public Vector3 m_modelCenter;
        public float m_modelRadius;

        public event ActiveChanged_EventHandler ActiveChanged;

        public SoundEffectInstance m_ActiveSound = null;

        /// <summary>
        /// Follow-mode speed. It starts at 0 and changes by at most half the seek speed per second.
        /// </summary>
        private float m_currentMoveSpeed;
        /// <summary>
        /// Vertex buffer for the debug axis lines. Its 22 vertices make 11 line segments, built by
        /// Create3DAxis.
        /// </summary>
        private VertexBuffer vertexBuffer;
        private int vertexCount = 22;
        #region gets/sets

        public int Handle
        {
            get { return m_handle; }
        }

        public Vector3[] ExtendedExtent
        {
            get { return m_extendedExtent; }
        }

        /// <summary>
        /// returns the latest position value in polar coordinates (aka screen coordinates to the rendering device)
        /// </summary>
        public Vector2 Position_Polar
        {
            // Recomputed on every read from the cartesian position through Shared. The setter
            // converts back the other way and overwrites only the position.
            get { return Shared.Calculate2DCoordinates(m_position_cartesian); }
            set { m_position_cartesian = Shared.Calculate3DCoordinates(value); }
        }

        /// <summary>
        /// returns the latest velocity value from polar coordinates (aka screen coordinates to the rendering device)
        /// </summary>
        public Vector2 Velocity_Polar
        {
            // The Y component is negated in both directions. For example, a cartesian velocity of
            // (3, 4) reads as (3, -4) on screen.
            get { return new Vector2(m_velocity_cartesian.X, -m_velocity_cartesian.Y); }
            set
            {
                // Saves the old velocity first, so Velocity_Polar_Last returns the value from
                // before the latest assignment made through this property.
                m_velocity_cartesian_last = m_velocity_cartesian;

                m_velocity_cartesian.X = value.X;
                m_velocity_cartesian.Y = -value.Y;

            }
        }

        /// <summary>
        /// returns the latest velocity value from polar coordinates (aka screen coordinates to the rendering device)
        /// </summary>
        public Vector2 Velocity_Polar_Last
        {
            get { return new Vector2(m_velocity_cartesian_last.X, -m_velocity_cartesian_last.Y); }
        }

        /// <summary>
        /// gets the Cartesian coordinates of the latest calculated position. 
        /// Cartesian is the X/Y 3D plane
        /// </summary>
        public Vector3 Position_Cartesian
        {
            get { return m_position_cartesian; }
        }

        /// <summary>
        /// returns a rect with the basic dimensions and current polar position.
        /// does not take rotation into consideration
        /// </summary>
        public Rectangle PositionRect_Polar
        {
            // The top-left corner is the polar position cut down to whole pixels. Width and height
            // come straight from m_dimensions, not from the Dimensions property.
            get { return new Rectangle((int)Position_Polar.X, (int)Position_Polar.Y, m_dimensions.Width, m_dimensions.Height); }
        }

        /// <summary>
        /// returns the cartesian position based on the current polar position
        /// </summary>
        public Shared.CartesianRectangle PositionRect_Cartesian
        {
            // Same size as the polar rectangle, but anchored at the cartesian position with its
            // coordinates cut down to integers.
            get { return new Shared.CartesianRectangle((int)m_position_cartesian.X, (int)m_position_cartesian.Y, m_dimensions.Width, m_dimensions.Height); }
        }

        /// <summary>        
        /// returns the position_cartesian based on the next calculated position and speed
        /// </summary>
        public Vector3 NextPosition_Cartesian(float speed)
        {
            // Only predicts; the sprite's position is not changed. If an exception is logged, the
            // current position is returned instead.
            Vector3 nextPosition_cartesian = m_position_cartesian;
            try
            {

                Vector3 temp;
                Vector3.Multiply(ref m_velocity_cartesian, speed, out temp);
                Vector3.Multiply(ref temp, (float)Shared.mGameTime.ElapsedGameTime.TotalSeconds, out temp);
                // The result is position + velocity × speed × elapsed seconds of the current
                // frame. For example, velocity (100, 0, 0), speed 2 and 1/60 s add about 3.33 to
                // X.
                Vector3.Add(ref nextPosition_cartesian, ref temp, out nextPosition_cartesian);

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

            return nextPosition_cartesian;
        }

        /// <summary>        
        /// returns Position_Polar based on the position_cartesian
        /// </summary>
        public Vector2 GetNextPosition_Polar(float speed)
        {
            // Converts the predicted cartesian position to screen coordinates.
            return Shared.Calculate2DCoordinates(NextPosition_Cartesian(speed));
        }

        /// <summary>        
        /// returns PositionRect_Polar
        /// </summary>
        public Rectangle GetNextPositionRect_Polar(float speed)
        {
            // Starts from the current rectangle so its size is kept. If prediction fails, the
            // current rectangle is returned.
            Rectangle nextPositionRect_Polar = PositionRect_Polar;
            try
            {
                Vector2 nextPosition_Polar = GetNextPosition_Polar(speed);
                nextPositionRect_Polar.X = (int)nextPosition_Polar.X;
                nextPositionRect_Polar.Y = (int)nextPosition_Polar.Y;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return nextPositionRect_Polar;
        }

        /// <summary>
        /// returns the class level activation timer
        /// </summary>
        protected SpriteTimer Timer
        {
            get { return m_activateTimer; }
        }

        /// <summary>
        /// returns the center coordinates based on Polar coordinates. 
        /// Should use this for all 2D Sprite intersections
        /// </summary>
        public Vector2 Center_Polar
        {
            get
            {
                Rectangle rect = PositionRect_Polar;
                // Rectangle.Center uses integer division. For example, a 25×15 rectangle at (10,
                // 20) gives (22, 27).
                return new Vector2(rect.Center.X, PositionRect_Polar.Center.Y);
            }
        }

        /// <summary>
        /// returns the center of the sprite on the 
        /// Cartesian 3D plane using m_CartesianPosition2D vector 
        /// as the source
        /// </summary>
        public Vector3 Center_Cartesian
        {
            // Half the height is subtracted because cartesian Y points up from the top-left
            // anchor. For example, position (100, 50, 0) with a 40×20 size gives (120, 40, 0).
            get { return new Vector3(m_position_cartesian.X + (m_dimensions.Width * 0.5f), m_position_cartesian.Y - (m_dimensions.Height * 0.5f), m_position_cartesian.Z); }
        }

        /// <summary>
        /// returns the center of the sprite on the 
        /// Cartesian 2D plane using m_CartesianPosition2D vector 
        /// as the source
        /// </summary>
        public Vector2 Center_Cartesian2D
        {
            get { return new Vector2(m_position_cartesian.X + (m_dimensions.Width * 0.5f), m_position_cartesian.Y - (m_dimensions.Height * 0.5f)); }
        }

        /// <summary>
        /// returns the center of the sprite on the 
        /// Cartesian 3D plane using m_CartesianOrigin vector 
        /// as the source
        /// </summary>
        public Vector3 Center_Cartesian_SeekOrigin
        {
            // Same offset as Center_Cartesian, but taken from m_seekOrigin and with Z forced to 0.
            get { return new Vector3(m_seekOrigin.X + (m_dimensions.Width * 0.5f), m_seekOrigin.Y - (m_dimensions.Height * 0.5f), 0); }
        }

        /// <summary>
        /// returns the radius of the rendered bounding circle
        /// </summary>
        public float Radius
        {
            // Uses only the width, so for tall or wide rectangles the circle does not match the
            // height.
            get { return m_dimensions.Width * 0.5f; }
        }
        #endregion

        /// <summary>
        /// Leaves the settings null and assigns no handle. Callers must set everything up
        /// themselves before using the sprite.
        /// </summary>
        public SpriteBase() { }

        /// <summary>
        /// base class for sprites
        /// </summary>
        public SpriteBase(SpriteSettings SpriteSettings, SpriteManagerBase manager)
        {
            try
            {
                // A manager is optional; without one the manager index stays -1.
                if (manager != null)
                {
                    m_AllSpriteManagerBaseIndex = manager.m_AllSpriteManagersIndex;
                }

                ConstructorHelper(SpriteSettings);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// base class for sprites
        /// </summary>
        public SpriteBase(SpriteSettings SpriteSettings, SpriteManagerBase manager, ref SpriteBase owner)
        {
            try
            {

                if (manager != null)
                {
                    m_AllSpriteManagerBaseIndex = manager.m_AllSpriteManagersIndex;
                }

                // If owner is null, the exception is logged and ConstructorHelper never runs, so
                // the sprite has no settings.
                m_AllSpritesIndex_owner = owner.m_AllSpritesIndex;

                ConstructorHelper(SpriteSettings);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// private constructor helper
        /// </summary>
        /// <param name="SpriteSettings"></param>
        public virtual void ConstructorHelper(SpriteSettings SpriteSettings)
        {
            try
            {
                // Handles increase by one for each sprite built through this helper. They are
                // never reused.
                mLastSpriteHandleAssigned++;
                m_handle = mLastSpriteHandleAssigned;

                //only add once
                if (Shared.mCollisionManager != null && SpriteSettings.m_CollidesWith != SpriteType.None)
                {
                    // Registration happens only when a collision manager exists and the sprite
                    // collides with at least one type.
                    Shared.mCollisionManager.AddSpriteBase(this);
                }

                m_SpriteSettings = SpriteSettings;

                // The timer and the range object are handed this sprite, and both are driven from
                // UpdateSpriteState.
                m_activateTimer = new SpriteTimer(this);
                m_SpriteRange = new SpriteRange(this);

                m_diffuseColor = SpriteSettings.m_diffuseColor;
                // Has to come after m_SpriteSettings is assigned, because Initialize reads every
                // default from it.
                Initialize();

                if (m_SpriteSettings.m_AnimationSettings_Update.Initialized)
                {
                    m_Animation_Update = new Animation(m_SpriteSettings.m_AnimationSettings_Update);
                }

                if (m_SpriteSettings.m_AnimationSettings_Activate.Initialized)
                {
                    m_Animation_Activate = new Animation(m_SpriteSettings.m_AnimationSettings_Activate);
                }

                if (m_SpriteSettings.m_AnimationSettings_Deactivate.Initialized)
                {
                    m_Animation_Deactivate = new Animation(m_SpriteSettings.m_AnimationSettings_Deactivate);
                }

                // A laser is created only when its settings exist; Collide then uses the
                // rotated-rectangle test for this sprite.
                if (m_SpriteSettings.m_LaserSettings != null)
                {
                    m_Laser = new SharedCode.LightningEffects.Laser(m_SpriteSettings.m_LaserSettings);
                }

                if (SpriteSettings.m_WaypointListSettings != null)
                {
                    // The manager holds its own queue of waypoints, filled later by
                    // LoadContent_Universal.
                    m_WaypointManager = new WaypointManager(SpriteSettings.m_WaypointListSettings, this);
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        //set some pre-defined constants here.
        private void Initialize()
        {
            try
            {
                // The array is created fresh on each call, so any earlier contents are replaced.
                m_extendedExtent = new Vector3[2];
                this.ExtendedExtent[0] = new Vector3(0, 25, 0);
                this.ExtendedExtent[1] = new Vector3(0, -25, 0);


                m_health = m_SpriteSettings.m_DefaultHealth;
                m_damage = m_SpriteSettings.m_Damage;
                m_rotationSpeed = m_SpriteSettings.m_rotationSpeed;
                m_scale = m_SpriteSettings.m_Scale;

                // Velocity starts from the settings. Seek behaviours and waypoints may overwrite
                // it every frame.
                m_velocity_cartesian = m_SpriteSettings.m_velocity;
                m_velocityValue = m_SpriteSettings.m_velocityValue;

                m_mass = m_SpriteSettings.m_mass;

                m_rotation = Quaternion.Identity;
                // The initial rotation is always identity, so every activation resets the sprite
                // to no rotation. Its X, Y and Z components are 0 in the heading methods below.
                m_rotation_initial = m_rotation;

                m_rotation_Euler = Vector3.Zero;
                m_rotation_Euler_initial = Vector3.Zero;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
       
        public void Rotate(Vector3 rotation)
        {
            // The Euler sum and the quaternion are both updated, and the old quaternion is kept in
            // m_rotation_last. Y feeds yaw, X feeds pitch and Z feeds roll.
            m_rotation_Euler = m_rotation_Euler + rotation;
            m_rotation_last = m_rotation;
            m_rotation = m_rotation * Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
        }

        /// <summary>
        /// Applies the angle to only the chosen axis; the other two components are 0.
        /// </summary>
        public void Rotate(Axis axis, float rotation)
        {
            switch (axis)
            {
                case Axis.Y:
                    Rotate(new Vector3(0, rotation, 0));
                    break;
                case Axis.X:
                    Rotate(new Vector3(rotation, 0, 0));
                    break;
                case Axis.Z:
                    Rotate(new Vector3(0, 0, rotation));
                    break;

            }
        }

        /// <summary>
        /// Replaces the whole rotation rather than adding to it. The Euler sum is set to the given
        /// vector.
        /// </summary>
        public void SetRotation(Vector3 rotation)
        {
            m_rotation_Euler = rotation;
            m_rotation_last = m_rotation;
            m_rotation = Quaternion.Identity * Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
        }

        /// <summary>
        /// Because SetRotation replaces everything, setting one axis also clears any rotation on
        /// the other two.
        /// </summary>
        public void SetRotation(Axis axis, float rotation)
        {
            switch (axis)
            {
                case Axis.Y:
                    SetRotation(new Vector3(0, rotation, 0));
                    break;
                case Axis.X:
                    SetRotation(new Vector3(rotation, 0, 0));
                    break;
                case Axis.Z:
                    SetRotation(new Vector3(0, 0, rotation));
                    break;

            }
        }

        /// <summary>
        /// The previous quaternion is still saved in m_rotation_last.
        /// </summary>
        public void RotationReset()
        {
            m_rotation_Euler = Vector3.Zero;
            m_rotation_last = m_rotation;
            m_rotation = Quaternion.Identity;
        }

        public Vector3 Rotation_Euler
        {
            get
            {
                // Each component is wrapped into the range -π to π. For example, 3π/2 is reported
                // as -π/2.
                return new Vector3(MathHelper.WrapAngle(m_rotation_Euler.X), MathHelper.WrapAngle(m_rotation_Euler.Y), MathHelper.WrapAngle(m_rotation_Euler.Z));
            }
        }
       
        public Quaternion Rotation
        {
            get
            {
                // The settings' base orientation is combined with the accumulated rotation.
                // UpdateMatWorld builds m_matRotation from this value.
                Quaternion rotation = this.m_SpriteSettings.m_rotationIdentity * m_rotation;

                return rotation;
            }
        }

        public Vector3 QuaternionToEuler(Quaternion q)
        {
            // Multiplies each of the X, Y and Z components by π and ignores W. For example, (0,
            // 0.5, 0, w) gives (0, π/2, 0).
            return new Vector3(q.X * MathHelper.Pi, q.Y * MathHelper.Pi, q.Z * MathHelper.Pi);
        }

        #region load content

        public virtual void LoadContent(Model model)
        {
            // The shorter overloads pass null for every texture not supplied.
            LoadContent(model, null, null, null);
        }

        public virtual void LoadContent(Model model, Texture2D textureAnimationUpdate)
        {
            LoadContent(model, textureAnimationUpdate, null, null);
        }

        public virtual void LoadContent(Model model, Texture2D textureAnimationUpdate, Texture2D textureAnimationActivate)
        {
            LoadContent(model, textureAnimationUpdate, textureAnimationActivate, null);
        }

        /// <summary>
        /// Loads the 3D and 2D content of the sprite.
        /// </summary>
        public virtual void LoadContent(Model model, Texture2D textureAnimationUpdate, Texture2D textureAnimationActivate, Texture2D textureAnimationDeactivate)
        {
            try
            {

                if (model != null)
                {

                    // One absolute transform per bone. The mesh loops below look up each mesh's
                    // parent bone by index.
                    m_matrices = new Matrix[model.Bones.Count];
                    model.CopyAbsoluteBoneTransformsTo(m_matrices);

                    // Collision size is measured from the model only when the settings supply no
                    // collision rectangle.
                    if (m_SpriteSettings.m_CollisionRectangle.IsEmpty)
                        SetCollisionDimensions(model);

                    // Stores the model center and radius and builds the debug axis buffer.
                    MeasureModel(model);
                }
                // Runs even without a model, so purely 2D sprites still get their animations,
                // emitters and waypoints.
                LoadContent_Universal(textureAnimationUpdate, textureAnimationActivate, textureAnimationDeactivate);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        private void LoadContent_Universal(Texture2D textureAnimationUpdate, Texture2D textureAnimationActivate, Texture2D textureAnimationDeactivate)
        {
            try
            {

                //3D animations - currently only one animation set
                {
                    // Each animation loads the texture meant for it, which may be null when a
                    // shorter overload was used.
                    if (m_Animation_Activate != null)
                    {
                        m_Animation_Activate.LoadContent(textureAnimationActivate);
                    }
                }
                //3D animations - currently only one animation set
                {
                    if (m_Animation_Update != null)
                    {
                        m_Animation_Update.LoadContent(textureAnimationUpdate);
                    }
                }
                //3D animations - currently only one animation set
                {
                    if (m_Animation_Deactivate != null)
                    {
                        m_Animation_Deactivate.LoadContent(textureAnimationDeactivate);
                    }
                }

                {

                    // With an effects manager, the activate, impact and deactivate emitters are
                    // registered centrally under their settings. Without one, each sprite builds
                    // its own.
                    if (Shared.mEffectsManager != null)
                    {

                        Shared.mEffectsManager.AddEffect2D(m_SpriteSettings.m_XMLParticles_Activate, Shared.Content);
                        Shared.mEffectsManager.AddEffect2D(m_SpriteSettings.m_XMLParticles_Impact, Shared.Content);
                        Shared.mEffectsManager.AddEffect2D(m_SpriteSettings.m_XMLParticles_Deactivate, Shared.Content);

                    }
                    else
                    {

                        if (m_SpriteSettings.m_XMLParticles_Activate.HasValue)
                        {
                            m_XMLEmitter_Activate = new ParticleEmitter2D(m_SpriteSettings.m_XMLParticles_Activate.Value.m_ParticleSettingsFile, m_SpriteSettings.m_XMLParticles_Activate.Value.m_EffectCount, Shared.Content);
                        }

                        if (m_SpriteSettings.m_XMLParticles_Impact.HasValue)
                        {
                            m_XMLEmitter_Impact = new ParticleEmitter2D(m_SpriteSettings.m_XMLParticles_Impact.Value.m_ParticleSettingsFile, m_SpriteSettings.m_XMLParticles_Impact.Value.m_EffectCount, Shared.Content);
                        }

                        if (m_SpriteSettings.m_XMLParticles_Deactivate.HasValue)
                        {
                            m_XMLEmitter_Deactivate = new ParticleEmitter2D(m_SpriteSettings.m_XMLParticles_Deactivate.Value.m_ParticleSettingsFile, m_SpriteSettings.m_XMLParticles_Deactivate.Value.m_EffectCount, Shared.Content);
                        }

                    }

                }

                {

                    // The update emitter is always built per sprite, because its particles can
                    // follow this sprite's movement.
                    if (m_SpriteSettings.m_XMLParticles_Update.HasValue)
                    {
                        m_XMLEmitter_Update = new ParticleEmitter2D(m_SpriteSettings.m_XMLParticles_Update.Value.m_ParticleSettingsFile, m_SpriteSettings.m_XMLParticles_Update.Value.m_EffectCount, Shared.Content);
                    }

                }

                if (m_Laser != null)
                {
                    m_Laser.LoadContent();
                }

                if (m_Thrust3D != null)
                {
                    m_Thrust3D.LoadContent();
                }

                if (m_Thrust2D != null)
                {
                    m_Thrust2D.LoadContent();
                }

                {

                    // Reading Dimensions fills m_dimensions here, before PositionRect_Polar and
                    // Radius read the field directly.
                    Rectangle dimensions = this.Dimensions;
                }

                if (m_WaypointManager != null)
                {
                    // Refills the waypoint queue from the settings, so calling LoadContent again
                    // restarts the route.
                    m_WaypointManager.waypointList.LoadContent();
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion

        //can safely be called anywhere as long as not rendered to other than the back buffer
        public static void EffectBegin()
        {
            try
            {

                if (mBasicEffect != null)
                {
                    // Applies only the first pass of the first technique.
                    mBasicEffect.Techniques[0].Passes[0].Apply();
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        //can safely be called anywhere as long as not rendered to other than the back buffer
        public static void EffectEnd()
        {
            try
            {
                if (mBasicEffect != null)
                {
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// activates the object 
        /// </summary>
        public virtual void Activate()
        {
            // Overrides can add behaviour around ActivateSpriteBase. UpdateSpriteState calls this
            // virtual method when the activation timer fires.
            ActivateSpriteBase();

        }

        /// <summary>
        /// activates the sprite
        /// </summary>
        protected void ActivateSpriteBase()
        {
            try
            {

                // Raised before anything changes, so handlers still see the old state, health and
                // rotation.
                if (ActiveChanged != null)
                {
                    ActiveChanged(this, this.m_AllSpritesIndex_owner, true);
                }

                m_health = m_SpriteSettings.m_DefaultHealth;
                m_diffuseColor = m_SpriteSettings.m_diffuseColor;
                this.m_SpriteState = SpriteState.Active;

                //rotations reset on activate
                m_rotation = m_rotation_initial;
                // The Euler sum is reset along with the quaternion, so the tilt limits are
                // measured from the initial pose again.
                m_rotation_Euler = m_rotation_Euler_initial;

                if (m_bypass_OnSpriteActivate)
                {
                    m_bypass_OnSpriteActivate = false;
                }
                else
                {
                    // This call has no null check, so activation needs a collision manager.
                    // Without one, the exception is logged and the remaining steps (animation
                    // reset, thrust and particles) are skipped.
                    Shared.mCollisionManager.Call_OnSpriteActivate(m_AllSpriteManagerBaseIndex);
                }

                if (m_Animation_Update != null)
                {
                    // Animations restart from their first frame on each activation.
                    m_Animation_Update.Reset();
                }
                if (m_Animation_Activate != null)
                {
                    m_Animation_Activate.Reset();

                }
                if (m_Thrust2D != null)
                {
                    // Thrust receives the center in screen coordinates.
                    m_Thrust2D.OnActivate(this.Center_Polar);
                }

                if (Shared.mEffectsManager != null &&
                    Shared.mEffectsManager.ContainsKey2D(m_SpriteSettings.m_XMLParticles_Activate))
                {

                    // The central emitter is looked up by the same settings key used in
                    // LoadContent_Universal.
                    Shared.mEffectsManager.GetEmitter2D(this.m_SpriteSettings.m_XMLParticles_Activate).AddParticles(this.Center_Polar);

                }

                //add a burst of "clouds" when we spawn
                if (m_XMLEmitter_Activate != null)
                {
                    m_XMLEmitter_Activate.AddParticles(Center_Polar);
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

        }

        /// <summary>
        /// deactivates the object and makes it available for other uses
        /// </summary>
        protected virtual void DeactivateSpriteBase(bool bypassDeactivateSound)
        {
            try
            {

                if (ActiveChanged != null)
                {
                    // Raised before the emitters fire and before the state changes.
                    ActiveChanged(this, this.m_AllSpritesIndex_owner, false);
                }

                if (Shared.mEffectsManager != null &&
                    Shared.mEffectsManager.ContainsKey2D(m_SpriteSettings.m_XMLParticles_Deactivate))
                {

                    Shared.mEffectsManager.GetEmitter2D(this.m_SpriteSettings.m_XMLParticles_Deactivate).AddParticles(Center_Polar);

                }

                if (m_XMLEmitter_Deactivate != null)
                {
                    m_XMLEmitter_Deactivate.AddParticles(Center_Polar);
                }

                // The state passes through Dead, but Free at the end sets it to Available unless
                // an override of Free does otherwise.
                m_SpriteState = SpriteState.Dead;
                m_seekTarget = null;

                // Despite the parameter name, the only effect of the flag is to skip the collision
                // manager's OnSpriteDeactivate call.
                if (!bypassDeactivateSound)
                {
                    Shared.mCollisionManager.Call_OnSpriteDeactivate(m_AllSpriteManagerBaseIndex);
                }

                // Cleared so that the next activation has to enter the screen again before the
                // flag is set.
                m_HasEnteredScreen = false;

                Free();

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

        }

        /// <summary>
        /// put SpriteState in SpriteManager queue
        /// </summary>
        public virtual void Free()
        {
            try
            {
                // Available means the sprite can be handed out again. UpdateSpriteState treats any
                // state other than Active as not running.
                m_SpriteState = SpriteState.Available;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Called for this sprite when it is hit. The other sprite gets its own call separately, if
        /// at all.
        /// </summary>
        public virtual void HandleCollision(SpriteBase collidedSprite, SpriteType collidesWith)
        {
            try
            {

                if (m_SpriteSettings.m_Invulnerable)
                {
                    // An invulnerable sprite only plays its own impact sound, keyed by this
                    // sprite's manager and the hitter's weapon flag. It takes no damage, spawns no
                    // particles and does not record the collision.
                    Shared.mCollisionManager.Call_PlayImpact(m_AllSpriteManagerBaseIndex, collidedSprite.m_SpriteSettings.m_isWeapon);
                    return;
                }

                if (Shared.mEffectsManager != null &&
                    Shared.mEffectsManager.ContainsKey2D(m_SpriteSettings.m_XMLParticles_Impact))
                {

                    Shared.mEffectsManager.GetEmitter2D(this.m_SpriteSettings.m_XMLParticles_Impact).AddParticles(Center_Polar);

                }

                if (m_XMLEmitter_Impact != null)
                {
                    m_XMLEmitter_Impact.AddParticles(Center_Polar);
                }

                // The impact sound goes to the other sprite's manager, with this sprite's weapon
                // flag.
                Shared.mCollisionManager.Call_PlayImpact(collidedSprite.m_AllSpriteManagerBaseIndex, m_SpriteSettings.m_isWeapon);

                //set the last collided sprite
                this.m_LastCollision = Shared.mGameTime.TotalGameTime;
                this.m_LastCollider = collidedSprite;

                //sibling hit...
                if (this.GetType().Name == collidedSprite.GetType().Name)
                {
                    // Sprites whose runtime types share a name deal no damage to each other; the
                    // virtual sibling handler decides what happens.
                    this.HandleCollision_Sibling(ref collidedSprite);
                }
                else
                {

                    // Damage applies only when it is positive and health is still above 0. For
                    // example, health 10 hit by damage 4 goes 10, 6, 2, -2, and the third hit
                    // deactivates.
                    if (collidedSprite.m_damage > 0 && this.m_health > 0)
                    {
                        this.m_health -= collidedSprite.m_damage;
                    }

                    if (this.m_health <= 0)
                    {
                        // Deactivated with the deactivation notification sent, which passes false
                        // for the bypass flag.
                        this.DeactivateSpriteBase(false);
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        //override as necessary
        public virtual void HandleCollision_Sibling(ref SpriteBase collidedSprite) { }



        /// <summary>
        /// deflets the sprite in the opposite direction - bounce
        /// </summary>
        public void Deflect(SpriteBase collidedSprite, ref Vector2? pointOfCollision)
        {
            // pointOfCollision must have a value. The normalized result becomes the reflection
            // normal.
            Vector2 direction = Shared.CalculateVelocityToDestination(pointOfCollision.Value, this.Position_Polar);
            direction.Normalize();

            // Reflection computes v - 2(v·n)n and changes the other sprite's velocity, not this
            // one's. For example, (3, -4) reflected on (0, 1) becomes (3, 4).
            collidedSprite.Velocity_Polar = Vector2.Reflect(collidedSprite.Velocity_Polar, direction);

            // Moves the other sprite one frame along its new velocity at speed 1.
            collidedSprite.UpdateCartesianPosition(Shared.mGameTime.ElapsedGameTime, 1.0f);

        }

        public Vector3 CalculateDeflection(Vector3 CurrentVelocity, float Elasticity, Vector3 CollisionNormal)
        {

            // CollisionNormal must be unit length. For example, velocity (0, -10, 0), normal (0,
            // 1, 0) and elasticity 0.5 give (0, 5, 0).
            Vector3 NewVelocity = Elasticity * ((-2 * Vector3.Dot(CurrentVelocity, CollisionNormal) * CollisionNormal) + CurrentVelocity);
            return NewVelocity;

        }

        /// <summary>
        /// pushes the sprite back away from the collided sprite
        /// </summary>
        /// <param name="collidedSprite"></param>
        public void PushSprite(ref SpriteBase collidedSprite)
        {

            // The direction runs from this sprite to the other. If both positions are equal, its
            // length is 0 and the unit vector below is not finite.
            Vector3 collisionVector = collidedSprite.m_position_cartesian - this.m_position_cartesian;
            float sumRadii = this.Radius + collidedSprite.Radius;
            float lengthOfCollisionVector = collisionVector.Length();
            Vector3 collisionUnitVector = collisionVector * (1.0f / lengthOfCollisionVector); // unit is a vector with length = 1
            // Overlap = sum of radii minus distance. For example, radii 10 and 10 at distance 15
            // give a correction of 5 along the unit vector.
            Vector3 correctionVector = collisionUnitVector * (sumRadii - lengthOfCollisionVector);

            float mysMass = this.m_mass;
            float otherMass = collidedSprite.m_mass;
            float invTotalMass = 1.0f / (mysMass + otherMass);
            float myPercentCorrection = mysMass * invTotalMass;
            // Each sprite moves by the other's share of the total mass. With masses 1 and 3, this
            // sprite moves 3.75 and the other moves 1.25, so the heavier one moves less.
            float comparisonPercentCorrection = otherMass * invTotalMass;

            // Move each sprite away from each other. The amount each one moves is inversly
            // proportional to each one's relative mass
            this.m_position_cartesian -= comparisonPercentCorrection * correctionVector;
            collidedSprite.m_position_cartesian += myPercentCorrection * correctionVector;

            Vector3 myVelocity = this.m_velocity_cartesian;
            Vector3 otherVelocity = collidedSprite.m_velocity_cartesian;

            // First work out the velocity we're both moving at
            Vector3 velocity = myVelocity * myPercentCorrection + otherVelocity * comparisonPercentCorrection;

            // The velocity used below is the mass-weighted average of the two velocities. This
            // line takes the other sprite's momentum relative to that average.
            Vector3 velocitydifference = (otherVelocity - velocity) * otherMass;
            float num = Vector3.Dot(velocitydifference, collisionUnitVector);

            // A negative dot product means the other sprite is moving back toward this one along
            // the collision line. Only then are the velocities changed.
            if (num < 0)
            {
                Vector3 a = Vector3.Dot(velocitydifference, collisionUnitVector) * collisionUnitVector;
                // Subtracting 1.75 times the normal part leaves -0.75 of it. The normal component
                // reverses at three quarters of its strength, while the sideways part stays.
                velocitydifference = velocitydifference - 1.75f * a;

                // Equal and opposite momentum changes around the shared velocity keep the total
                // momentum the same.
                m_velocity_cartesian = -velocitydifference / mysMass + velocity;
                collidedSprite.m_velocity_cartesian = velocitydifference / otherMass + velocity;

            }

            // Both sprites then move one frame along their new velocities.
            this.UpdateCartesianPosition(Shared.mGameTime.ElapsedGameTime, 1.0f);
            collidedSprite.UpdateCartesianPosition(Shared.mGameTime.ElapsedGameTime, 1.0f);
        }

        /// <summary>
        /// Builds an orientation whose third row points along O - P, using U as the up hint. If U
        /// is parallel to O - P, the cross products are zero and normalizing them gives non-finite
        /// values.
        /// </summary>
        private Matrix RotateToFace(Vector3 O, Vector3 P, Vector3 U)
        {


            Vector3 D = O - P;
            Vector3 S = Vector3.Cross(U, D);
            Vector3.Normalize(ref S, out S);

            Vector3 L = Vector3.Cross(S, U);
            Vector3.Normalize(ref L, out L);

            Vector3 u = Vector3.Cross(L, S);

            Matrix M = new Matrix(
                S.X, S.Y, S.Z, 0,
                u.X, u.Y, u.Z, 0,
                L.X, L.Y, L.Z, 0,
                0, 0, 0, 1);

            return M;
        }



        /// <summary>
        /// returns the sprite dimensions
        /// </summary>
        public Rectangle Dimensions
        {
            get
            {
                // Rectangle.IsEmpty is true only when all four fields are 0. A derived 0×0 result
                // is recomputed on every read.
                if (m_dimensions.IsEmpty)
                {
                    try
                    {

                        //priority to the sprite settings fields
                        if (!m_SpriteSettings.m_CollisionRectangle.IsEmpty)
                        {
                            // Order of preference: the settings rectangle, then the update
                            // animation's scaled size, then the laser, then a square built from
                            // the settings radius.
                            m_dimensions = m_SpriteSettings.m_CollisionRectangle;
                        }
                        //the the animation
                        else if (m_Animation_Update != null)
                        {
                            m_dimensions = m_Animation_Update.Dimensions_Scaled;
                        }
                        else if (this.m_Laser != null)
                        {
                            m_dimensions = this.m_Laser.Dimensions;
                        }
                        else
                        {
                            // The radius is used as the side length. For example, a radius of 32.7
                            // gives a 32×32 rectangle, and the Radius property then returns 16.
                            m_dimensions = new Rectangle(0, 0, (int)m_SpriteSettings.m_Radius, (int)m_SpriteSettings.m_Radius);
                        }
                    }
                    catch (Exception e)
                    {
                        Error.Write_Ex(e);
                    }
                }

                return m_dimensions;
            }
        }

        public void ResetDimensions()
        {
            // The next read of Dimensions derives the size again.
            m_dimensions = new Rectangle();
        }
        /// <summary>
        /// Sets the collision dimensions.
        /// </summary>
        /// <param name="dimensions">the dimensions to use</param>
        public void SetCollisionDimensions(Rectangle dimensions)
        {
            try
            {
                // Passing an empty rectangle has the same effect as ResetDimensions.
                m_dimensions = dimensions;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Calcuates the collision dimensions. Uses a bounding sphere around the mesh when a model is used.
        /// </summary>
        /// <param name="model">the model to measure</param>
        public void SetCollisionDimensions(Model model)
        {
            try
            {

                if (model != null)
                {
                    // The center is the average of all mesh bounding-sphere centers after bone
                    // transforms. A model with no meshes divides by zero here.
                    m_modelCenter = Vector3.Zero;

                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        BoundingSphere meshBounding = mesh.BoundingSphere;
                        Matrix transformationOfThisMesh = m_matrices[mesh.ParentBone.Index];
                        Vector3 centerInModelSpace = Vector3.Transform(meshBounding.Center, transformationOfThisMesh);
                        m_modelCenter += centerInModelSpace;

                    }
                    m_modelCenter /= model.Meshes.Count;

                    m_modelRadius = 0;

                    foreach (ModelMesh mesh in model.Meshes)
                    {

                        BoundingSphere meshBounding = mesh.BoundingSphere;
                        Matrix transformationOfThisMesh = m_matrices[mesh.ParentBone.Index];
                        Vector3 centerInModelSpace = Vector3.Transform(meshBounding.Center, transformationOfThisMesh);

                        //Make sure it handles all scales equally since we will do a 
                        //symmetric scale later.
                        float scaleLength = transformationOfThisMesh.Forward.Length();

                        // We want the smallest model-space sphere that contains all the transformed 
                        // mesh spheres. This one might not be it, but it is big enough.
                        float dist = (centerInModelSpace - m_modelCenter).Length() + meshBounding.Radius * scaleLength;

                        //Make sure we keep the biggest one
                        m_modelRadius = Math.Max(m_modelRadius, dist);

                    }

                    // The model radius times the sprite's X and Y scale, doubled and cut down to
                    // whole units. For example, radius 1.5 at scale 10 gives 30×30.
                    this.SetCollisionDimensions(new Rectangle(0, 0, (int)(m_modelRadius * this.m_scale.X * 2), (int)(m_modelRadius * this.m_scale.Y * 2)));
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// sets only the X rotation value to the velocity heading
        /// </summary>
        public void SetXRotationToPolarVelocity()
        {
            // With the initial rotation at identity, the angle is the negated screen heading; a
            // screen velocity of (0, 1) gives -π/2. SetRotation clears the other two axes.
            SetRotation(Axis.X, m_rotation_initial.X - (float)Math.Atan2(Velocity_Polar.Y, Velocity_Polar.X));
        }

        /// <summary>
        /// sets only the Y rotation value to the velocity heading
        /// </summary>
        public void SetYRotationToPolarVelocity()
        {
            SetRotation(Axis.Y, m_rotation_initial.Y - (float)Math.Atan2(Velocity_Polar.Y, Velocity_Polar.X));
        }

        /// <summary>
        /// sets only the Z rotation value to the velocity heading
        /// </summary>
        public void SetZRotationToPolarVelocity()
        {

            SetRotation(Axis.Z, m_rotation_initial.Z - (float)Math.Atan2(Velocity_Polar.Y, Velocity_Polar.X));
        }

        public void SetXRotationToVelocity_Cartesian()
        {
            // Uses the cartesian velocity. Its Y is opposite to the screen Y, so these headings
            // have the opposite sign to the polar versions.
            SetRotation(Axis.X, m_rotation_initial.X - (float)Math.Atan2(m_velocity_cartesian.Y, m_velocity_cartesian.X));
        }

        public void SetYRotationToVelocity_Cartesian()
        {
            SetRotation(Axis.Y, m_rotation_initial.Y - (float)Math.Atan2(m_velocity_cartesian.Y, m_velocity_cartesian.X));
        }

        public void SetZRotationToVelocity_Cartesian()
        {
            SetRotation(Axis.Z, m_rotation_initial.Z - (float)Math.Atan2(m_velocity_cartesian.Y, m_velocity_cartesian.X));
        }

        #region rotation

        public void EqualizeRotationX(float rotationCorrectionSpeed)
        {
            // Steps the X angle back toward its initial value by a fixed amount. Once it is within
            // one step, it snaps there with SetRotation, which also clears Y and Z. For example,
            // 0.25 at step 0.1 goes to 0.15, then 0.05, then snaps to 0.
            if (m_rotation_Euler.X <= m_rotation_Euler_initial.X - rotationCorrectionSpeed)
            {
                Rotate(Axis.X, rotationCorrectionSpeed);
            }
            else if (m_rotation_Euler.X >= m_rotation_Euler_initial.X + rotationCorrectionSpeed)
            {
                Rotate(Axis.X, -rotationCorrectionSpeed);
            }
            else
            {
                this.SetRotation(new Vector3(m_rotation_Euler_initial.X, 0, 0));
            }
        }

        public void TiltRotationX(bool tiltUp, float maxXRotation, float rotationSpeed)
        {
            // The limit is checked before stepping, so the angle can pass the limit by less than
            // one step. For example, a limit of 0.3 at step 0.25 ends at -0.5.
            if (tiltUp)
            {
                if (m_rotation_Euler.X > m_rotation_Euler_initial.X - maxXRotation)
                {
                    Rotate(Axis.X, -rotationSpeed);
                }
            }
            else
            {
                if (m_rotation_Euler.X < m_rotation_Euler_initial.X + maxXRotation)
                {
                    Rotate(Axis.X, rotationSpeed);
                }
            }
        }

        public void EqualizeRotationY(float rotationCorrectionSpeed)
        {
            // Works the same as the X version on the Y angle, and likewise clears X and Z when it
            // snaps.
            if (m_rotation_Euler.Y <= m_rotation_Euler_initial.Y - rotationCorrectionSpeed)
            {
                Rotate(Axis.Y, rotationCorrectionSpeed);
            }
            else if (m_rotation_Euler.Y >= m_rotation_Euler_initial.Y + rotationCorrectionSpeed)
            {
                Rotate(Axis.Y, -rotationCorrectionSpeed);
            }
            else
            {
                this.SetRotation(new Vector3(0, m_rotation_Euler_initial.Y, 0));
            }
        }

        public void TiltRotationY(bool tiltUp, float maxYRotation, float rotationSpeed)
        {
            // Same rule as TiltRotationX: the Y limit is checked before each step, so it can be
            // passed by less than one step.
            if (tiltUp)
            {
                if (m_rotation_Euler.Y > m_rotation_Euler_initial.Y - maxYRotation)
                {
                    Rotate(Axis.Y, -rotationSpeed);
                }
            }
            else
            {
                if (m_rotation_Euler.Y < m_rotation_Euler_initial.Y + maxYRotation)
                {
                    Rotate(Axis.Y, rotationSpeed);
                }
            }
        }

        public void EqualizeRotationZ(float rotationCorrectionSpeed)
        {
            // Works the same as the X version on the Z angle, and likewise clears X and Y when it
            // snaps.
            if (m_rotation_Euler.Z <= m_rotation_Euler_initial.Z - rotationCorrectionSpeed)
            {
                Rotate(Axis.Z, rotationCorrectionSpeed);
            }
            else if (m_rotation_Euler.Z >= m_rotation_Euler_initial.Z + rotationCorrectionSpeed)
            {
                Rotate(Axis.Z, -rotationCorrectionSpeed);
            }
            else
            {
                this.SetRotation(new Vector3(0, 0, m_rotation_Euler_initial.Z));
            }
        }

        public void TiltRotationZ(bool tiltUp, float maxZRotation, float rotationSpeed)
        {
            // Same rule as TiltRotationX, applied to the Z angle.
            if (tiltUp)
            {
                if (m_rotation_Euler.Z > m_rotation_Euler_initial.Z - maxZRotation)
                {
                    Rotate(Axis.Z, -rotationSpeed);
                }
            }
            else
            {
                if (m_rotation_Euler.Z < m_rotation_Euler_initial.Z + maxZRotation)
                {
                    Rotate(Axis.Z, rotationSpeed);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns false if the state is inactive i.e. dead.
        /// </summary>
        public bool UpdateSpriteState()
        {

            try
            {

                if (m_activateTimer != null)
                {
                    // The timer is polled only while the sprite is not Active, and activation goes
                    // through the virtual Activate.
                    if (m_SpriteState != SpriteState.Active && m_activateTimer.Update())
                    {
                        Activate();
                    }
                }

                if (m_SpriteRange != null)
                {
                    m_SpriteRange.Update();
                }

                // Returns true only when the sprite is Active after the timer check. An exception
                // is logged and gives false.
                if (m_SpriteState == SpriteState.Active)
                {
                    return true;
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

            return false;
        }

        /// <summary>
        /// ensures sprites are locked within the play area bounds
        /// </summary>
        public void EnforceSafeAreaBounds()
        {
            // Keeps the center inside the safe area by shifting the anchor position. Cartesian Top
            // is above Bottom, so Y is compared the opposite way to X. For example, a left edge of
            // -400 and a center X of -410 move X by +10.
            try
            {
                // Check for left/right bounds
                if (Center_Cartesian.X < Shared.mBounds3D_SafeArea_Cartesian.Left)
                {
                    m_position_cartesian.X += Shared.mBounds3D_SafeArea_Cartesian.Left - Center_Cartesian.X;

                }
                else if (Center_Cartesian.X > Shared.mBounds3D_SafeArea_Cartesian.Right)
                {
                    m_position_cartesian.X -= Center_Cartesian.X - Shared.mBounds3D_SafeArea_Cartesian.Right;
                }

                // Check for vertical bounds
                if (Center_Cartesian.Y > Shared.mBounds3D_SafeArea_Cartesian.Top)
                {
                    m_position_cartesian.Y -= Center_Cartesian.Y - Shared.mBounds3D_SafeArea_Cartesian.Top;

                }
                else if (Center_Cartesian.Y < Shared.mBounds3D_SafeArea_Cartesian.Bottom)
                {
                    m_position_cartesian.Y += Shared.mBounds3D_SafeArea_Cartesian.Bottom - Center_Cartesian.Y;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public virtual void UpdateXMLEmitters()
        {
            try
            {

                //update the emitter (should be done anyway in the game)
                if (m_XMLEmitter_Update != null)
                {
                    // While active with clamping on, UpdateCartesianPosition updates this emitter
                    // together with the movement offset, so it is skipped here to avoid a second
                    // update.
                    if (this.m_SpriteState == SpriteState.Active && this.m_SpriteSettings.m_XMLParticles_Update.Value.m_clampToOwner)
                    {
                        //don't call it because we only want to update the emitter seperately 
                        //so that the particles are clamped to the owners location
                    }
                    else
                    {
                        m_XMLEmitter_Update.Update(Shared.mGameTime);
                    }

                }


                // The other emitters are updated in every state, so their particles keep moving
                // after the sprite dies.
                if (m_XMLEmitter_Deactivate != null)
                {
                    m_XMLEmitter_Deactivate.Update(Shared.mGameTime);
                }

                if (m_XMLEmitter_Activate != null)
                {
                    m_XMLEmitter_Activate.Update(Shared.mGameTime);
                }

                if (m_XMLEmitter_Impact != null)
                {
                    m_XMLEmitter_Impact.Update(Shared.mGameTime);
                }


            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Update with no speed parameter; uses a speed of 1.
        /// </summary>
        /// <param name="elapsedTime"></param>
        public virtual bool Update(TimeSpan elapsedTime)
        {
            return Update(elapsedTime, 1.0f);
        }

        /// <summary>
        /// Update with speed parameter passed.  This also passes false for bypassUpdateCartesianPosition.
        /// </summary>
        /// <param name="elapsedTime"></param>
        public bool Update(TimeSpan elapsedTime, float speed)
        {
            return Update(elapsedTime, speed, false);
        }

        /// <summary>
        /// Speed is a factor to speed up the object. Returns false if the sprite is not active.
        /// </summary>
        public bool Update(TimeSpan elapsedTime, float speed, bool bypassUpdateCartesianPosition)
        {

            try
            {
                // Runs before the active check so the deactivation animation keeps playing while
                // the sprite is dead.
                if (m_Animation_Deactivate != null)
                {
                    m_Animation_Deactivate.Update();
                }

                this.UpdateXMLEmitters();

                // Inactive sprites stop here, so nothing below runs for them.
                if (!UpdateSpriteState())
                {
                    return false;
                }

                UpdateScreenFlash();



                // Seek behaviours may rewrite the velocity before the movement below uses it.
                UpdateActions();

                // Built before this frame's rotation and movement, so the matrix reflects the
                // rotation and position from the previous Update.
                UpdateMatWorld();

                //2D rotation                
                UpdateCartesianRotation();

                //position is updated after seek is calculated
                if (!bypassUpdateCartesianPosition)
                {
                    // The bypass lets a caller move the sprite in its own way while everything
                    // else still updates.
                    UpdateCartesianPosition(elapsedTime, speed);
                }

                if (this.m_WaypointManager != null)
                {
                    // Waypoints see the moved position and set the velocity that the next frame's
                    // movement will use.
                    this.m_WaypointManager.Update();
                }

                //thrust
                if (m_Thrust3D != null)
                {
                    m_Thrust3D.Update(Center_Cartesian);
                }

                if (m_Thrust2D != null)
                {
                    m_Thrust2D.Update(Center_Polar);
                }

                if (m_Animation_Update != null)
                {
                    m_Animation_Update.Update();
                }

                if (m_Animation_Activate != null)
                {
                    m_Animation_Activate.Update();
                }

                if (m_XMLEmitter_Update != null)
                {
                    // Adds update particles at the screen center every frame while the sprite is
                    // active.
                    m_XMLEmitter_Update.AddParticles(this.Center_Polar);

                }

                if (m_Laser != null)
                {
                    m_Laser.Update(this.m_position_cartesian);
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

            // Also returns true when an exception was logged partway through the update.
            return true;
        }

        public void UpdateMatWorld()
        {
            try
            {

                Matrix modelTransformation = Matrix.Identity;

                Matrix temp;
                Matrix temp2;

                Vector3 temp3 = Vector3.Zero;

                // With CenterModel set, the model is placed at the rectangle's center instead of
                // at its top-left anchor.
                if (m_SpriteSettings.m_CenterModel)
                {
                    temp3 = Center_Cartesian;
                }
                else
                {
                    temp3 = m_position_cartesian;
                }

                //SCALE
                Matrix.CreateScale(ref m_scale, out temp);

                //TRANSLATE
                //there will be a negative value to translation when calculating the position since the Z axis goes into where the camera is
                Matrix.CreateTranslation(temp3.X, temp3.Y, temp3.Z + Shared.mZTranslation, out temp2);

                //ROTATION
                m_matRotation = Matrix.CreateFromQuaternion(this.Rotation);

                // XNA multiplies row vectors from the left, so vertices are scaled, then rotated,
                // then moved to the position offset by Shared.mZTranslation on Z.
                m_matWorld = modelTransformation * temp * m_matRotation * temp2;

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// updates the screen flash if flash applies to the object
        /// </summary>
        public virtual void UpdateScreenFlash()
        {
        }

        /// <summary>
        /// updates _cartesianPosition based on items
        /// </summary>
        public void UpdateCartesianPosition(TimeSpan elapsedTime, float speed)
        {
            try
            {
                // Saved before the move, so m_position_cartesian_last always holds the position
                // from the previous call.
                m_position_cartesian_last = m_position_cartesian;



                Vector3 temp2;
                Vector3.Multiply(ref m_velocity_cartesian, speed, out temp2);

                Vector3.Multiply(ref temp2, (float)elapsedTime.TotalSeconds, out temp2);

                // Same formula as NextPosition_Cartesian: position += velocity × speed × elapsed
                // seconds.
                Vector3.Add(ref m_position_cartesian, ref temp2, out m_position_cartesian);

                if (this.m_XMLEmitter_Update != null &&
                    this.m_SpriteSettings.m_XMLParticles_Update.Value.m_clampToOwner)
                {

                    // A clamped update emitter is moved by the same displacement, with Y negated
                    // for screen space, so its particles follow the sprite.
                    this.m_XMLEmitter_Update.Update(Shared.mGameTime, new Vector2(temp2.X, -temp2.Y));
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public void UpdateCartesianRotation()
        {
            try
            {
                // Applies the full rotation speed once per call.
                Rotate(m_rotationSpeed);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// applies the seek behaviour set in the sprite settings,
        /// or the manager's acceleration when the sprite doesn't seek
        /// </summary>
        private void UpdateActions()
        {
            try
            {


                Vector3 seekTarget = Vector3.Zero;
                Vector3 center = this.Center_Cartesian;
                Vector3 seekOrigin = this.Center_Cartesian_SeekOrigin;

                // Each seek type either steers toward a target found among the collision manager's
                // active sprites, or (None) applies the manager's horizontal acceleration.
                SeekType seekType = this.m_SpriteSettings.m_SeekSettings.m_SeekType;

                switch (seekType)
                {

                    case SeekType.Nearest_Horizontal:
                        {

                            float distance;
                            // The nearest search runs only while the sprite's center is farther
                            // than the activate distance from the seek-origin center.
                            Vector3.Distance(ref center, ref seekOrigin, out distance);

                            //proximity check
                            if (distance > this.m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {

                                float nextDistance = 0;
                                SpriteBase temp = null;

                                List<SpriteBase> spriteBaseList = Shared.mCollisionManager.ActiveSprites;
                                //only do for seeking type
                                foreach (SpriteBase sprite2 in spriteBaseList)
                                {

                                    // Candidates must be active, not weapons, of a different type,
                                    // and have all bits of their type inside this sprite's
                                    // CollidesWith mask. They must also be inside the screen
                                    // bounds, and that bounds check also latches the candidate's
                                    // HasEnteredScreen.
                                    if (sprite2.m_SpriteState == SpriteState.Active &&
                                        sprite2.m_SpriteSettings.m_isWeapon == false &&
                                        sprite2.m_SpriteSettings.m_SpriteType != this.m_SpriteSettings.m_SpriteType &&
                                        (this.m_SpriteSettings.m_CollidesWith & sprite2.m_SpriteSettings.m_SpriteType) == sprite2.m_SpriteSettings.m_SpriteType &&
                                        sprite2.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian))
                                    {

                                        seekTarget = sprite2.Center_Cartesian;

                                        Vector3 seekResult = Vector3.Subtract(seekTarget, center);

                                        //negatives cancel and add rather than subtract
                                        if (seekResult.Y < 0)
                                        {
                                            // Both gaps are made positive so they can be compared
                                            // as distances.
                                            seekResult.Y = seekResult.Y * (-1);
                                        }
                                        if (seekResult.X < 0)
                                        {
                                            seekResult.X = seekResult.X * (-1);
                                        }

                                        //going right
                                        if (m_velocity_cartesian.X > 0 && seekTarget.X > center.X)
                                        {

                                            // Only targets ahead in the direction of horizontal
                                            // travel count, so an X velocity of 0 finds none. With
                                            // proximity 0 each candidate replaces the last;
                                            // otherwise the smallest vertical gap within the
                                            // horizontal proximity wins. A gap of exactly 0 counts
                                            // as no choice yet.
                                            if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                                (seekResult.X < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity && (
                                                    nextDistance == 0 || nextDistance > seekResult.Y)))
                                            {
                                                nextDistance = seekResult.Y;
                                                temp = sprite2;
                                            }

                                        }
                                        else if (m_velocity_cartesian.X < 0 && seekTarget.X < center.X) //going left - we know we are to the left of the cursor because Z is advancing ever closer to camera
                                        {
                                            if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                                (seekResult.X < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity &&
                                                (nextDistance == 0 || nextDistance > seekResult.Y)))
                                            {
                                                nextDistance = seekResult.Y;
                                                temp = sprite2;
                                            }
                                        }
                                    }
                                }

                                if (temp != null && temp.m_SpriteState == SpriteState.Active)
                                {
                                    Vector3 seekResult = Vector3.Subtract(temp.Center_Cartesian, center);
                                    Vector3.Multiply(ref seekResult, this.m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out seekResult);
                                    // Only the vertical velocity changes, in proportion to the
                                    // signed offset. For example, a target 40 units above at seek
                                    // speed 2 gives a Y velocity of 80.
                                    m_velocity_cartesian.Y = seekResult.Y;

                                }

                            }
                            break;

                        }
                    case SeekType.Locked_Horizontal:                        
                        {

                            // Once locked, the sprite steers toward the target every frame until
                            // the target stops being Active, then searches again on the next
                            // frame.
                            if (m_seekTarget != null)
                            {

                                if (m_seekTarget.m_SpriteState == SpriteState.Active)
                                {
                                    Vector3 seekResult = Vector3.Subtract(m_seekTarget.Center_Cartesian, center);
                                    Vector3.Multiply(ref seekResult, this.m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out seekResult);
                                    m_velocity_cartesian.Y = seekResult.Y;
                                }
                                else
                                {
                                    m_seekTarget = null;
                                }

                                break;

                            }

                            float distance;
                            Vector3.Distance(ref center, ref seekOrigin, out distance);

                            //proximity check
                            if (distance > this.m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {

                                float nextDistance = 0;
                                SpriteBase temp = null;

                                List<SpriteBase> spriteBaseList = Shared.mCollisionManager.ActiveSprites;
                                //only do for seeking type
                                foreach (SpriteBase sprite2 in spriteBaseList)
                                {

                                    if (sprite2.m_SpriteState == SpriteState.Active &&
                                        sprite2.m_SpriteSettings.m_isWeapon == false &&
                                        sprite2.m_SpriteSettings.m_SpriteType != this.m_SpriteSettings.m_SpriteType &&
                                        (this.m_SpriteSettings.m_CollidesWith & sprite2.m_SpriteSettings.m_SpriteType) == sprite2.m_SpriteSettings.m_SpriteType &&
                                        sprite2.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian))
                                    {

                                        seekTarget = sprite2.Center_Cartesian;

                                        Vector3 seekResult = Vector3.Subtract(seekTarget, center);

                                        //negatives cancel and add rather than subtract
                                        if (seekResult.Y < 0)
                                        {
                                            seekResult.Y = seekResult.Y * (-1);
                                        }
                                        if (seekResult.X < 0)
                                        {
                                            seekResult.X = seekResult.X * (-1);
                                        }

                                        //going right
                                        if (m_velocity_cartesian.X > 0 && seekTarget.X > center.X)
                                        {

                                            if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                                (seekResult.X < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity && (
                                                    nextDistance == 0 || nextDistance > seekResult.Y)))
                                            {
                                                nextDistance = seekResult.Y;
                                                temp = sprite2;
                                            }

                                        }
                                        else if (m_velocity_cartesian.X < 0 && seekTarget.X < center.X) //going left - we know we are to the left of the cursor because Z is advancing ever closer to camera
                                        {
                                            if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                                (seekResult.X < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity &&
                                                (nextDistance == 0 || nextDistance > seekResult.Y)))
                                            {
                                                nextDistance = seekResult.Y;
                                                temp = sprite2;
                                            }
                                        }
                                    }
                                }

                                if (temp != null && temp.m_SpriteState == SpriteState.Active)
                                {
                                    // Locking happens here, but steering starts only on the next
                                    // frame.
                                    m_seekTarget = temp;
                                }
                                else
                                {
                                    // Finding no target stops vertical motion.
                                    m_velocity_cartesian.Y = 0;
                                }

                            }
                            break;

                        }
                    case SeekType.Nearest_Both:
                        {

                            float distance;
                            Vector3.Distance(ref center, ref seekOrigin, out distance);

                            //proximity check
                            if (distance > this.m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {

                                float nextDistance = 0;
                                float temp3 = 0;
                                SpriteBase temp = null;

                                List<SpriteBase> spriteBaseList = Shared.mCollisionManager.ActiveSprites;
                                //only do for seeking type
                                foreach (SpriteBase sprite2 in spriteBaseList)
                                {

                                    if (sprite2.m_SpriteState == SpriteState.Active &&
                                        sprite2.m_SpriteSettings.m_isWeapon == false &&
                                        sprite2.m_SpriteSettings.m_SpriteType != this.m_SpriteSettings.m_SpriteType &&
                                        (this.m_SpriteSettings.m_CollidesWith & sprite2.m_SpriteSettings.m_SpriteType) == sprite2.m_SpriteSettings.m_SpriteType &&
                                        sprite2.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian))
                                    {

                                        seekTarget = sprite2.Center_Cartesian;

                                        temp3 = Vector3.Distance(center, seekTarget);

                                        // Picks the smallest full 3D distance within the
                                        // proximity. A proximity of 0 accepts each candidate in
                                        // turn, so the last one in the list wins.
                                        if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                            (temp3 < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity &&
                                            (nextDistance == 0 || nextDistance > temp3)))
                                        {
                                            nextDistance = temp3;
                                            temp = sprite2;
                                        }

                                    }
                                }

                                if (temp != null && temp.m_SpriteState == SpriteState.Active)
                                {
                                    // The whole velocity points at the target, and its speed comes
                                    // from the seek speed through Shared.ApplySpeedToVelocity3.
                                    m_velocity_cartesian = Shared.CalculateVelocityToDestination(temp.Center_Cartesian, center);
                                    Shared.ApplySpeedToVelocity3(ref m_velocity_cartesian, this.m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out m_velocity_cartesian);
                                }
                            }
                            break;
                        }
                    case SeekType.Locked_Both:
                        {

                            if (m_seekTarget != null)
                            {

                                if (m_seekTarget.m_SpriteState == SpriteState.Active)
                                {
                                    // Steers the whole velocity toward the locked target every
                                    // frame while that target stays active.
                                    m_velocity_cartesian = Shared.CalculateVelocityToDestination(m_seekTarget.Center_Cartesian, center);
                                    Shared.ApplySpeedToVelocity3(ref m_velocity_cartesian, this.m_SpriteSettings.m_SeekSettings.m_SeekSpeed, out m_velocity_cartesian);

                                }
                                else
                                {
                                    m_seekTarget = null;
                                }

                                break;
                            }

                            float distance;
                            Vector3.Distance(ref center, ref seekOrigin, out distance);

                            //proximity check
                            if (distance > this.m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {

                                float nextDistance = 0;
                                float nextProximity = 0;
                                SpriteBase temp = null;

                                List<SpriteBase> spriteBaseList = Shared.mCollisionManager.ActiveSprites;
                                //only do for seeking type
                                foreach (SpriteBase sprite2 in spriteBaseList)
                                {
                                    
                                    if (sprite2.m_SpriteState == SpriteState.Active &&
                                        sprite2.m_SpriteSettings.m_isWeapon == false &&
                                        sprite2.m_SpriteSettings.m_SpriteType != this.m_SpriteSettings.m_SpriteType &&
                                        (this.m_SpriteSettings.m_CollidesWith & sprite2.m_SpriteSettings.m_SpriteType) == sprite2.m_SpriteSettings.m_SpriteType &&
                                        sprite2.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian))
                                    {

                                        seekTarget = sprite2.Center_Cartesian;

                                        nextProximity = Vector3.Distance(center, seekTarget);

                                        if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                            (nextProximity < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity &&
                                            (nextDistance == 0 || nextDistance > nextProximity)))
                                        {
                                            nextDistance = nextProximity;
                                            temp = sprite2;
                                        }

                                    }
                                }

                                if (temp != null && temp.m_SpriteState == SpriteState.Active)
                                {
                                    // The chosen target is only stored; the Locked_Both branch
                                    // above steers toward it from the next frame on.
                                    m_seekTarget = temp;
                                }
                            }
                            break;
                        }

                    case SeekType.Follow:

                        {
                            if (m_seekTarget != null)
                            {

                                if (m_seekTarget.m_SpriteState == SpriteState.Active)
                                {
                                    float elapsedSeconds = (float)Shared.mGameTime.ElapsedGameTime.TotalSeconds;

                                    //my move direction
                                    float moveDirection = (float)Math.Atan2(Velocity_Polar.Y, Velocity_Polar.X);

                                    //rotate to face target
                                    moveDirection = Waypoints.SteeringBehavior.TurnToFace(Position_Polar, m_seekTarget.Position_Polar, moveDirection, m_SpriteSettings.m_SeekSettings.m_TurnSpeed * elapsedSeconds);

                                    // The speed may change by at most half the seek speed per
                                    // second. For example, a seek speed of 200 at 1/60 s allows
                                    // about 1.67 per frame.
                                    float acceleration = (m_SpriteSettings.m_SeekSettings.m_SeekSpeed / 2);
                                    float oldMoveSpeed = m_currentMoveSpeed;

                                    float maxMoveSpeed = FindMaxMoveSpeed(m_seekTarget.Position_Polar, m_SpriteSettings.m_SeekSettings.m_SeekSpeed, m_SpriteSettings.m_SeekSettings.m_TurnSpeed);
                                    //move forward, speeding up or slowing down as necessary
                                    m_currentMoveSpeed = MathHelper.Clamp(maxMoveSpeed, oldMoveSpeed - (acceleration * elapsedSeconds), oldMoveSpeed + (acceleration * elapsedSeconds));

                                    // A unit vector along the new heading, scaled by the eased
                                    // speed.
                                    Velocity_Polar = new Vector2((float)Math.Cos(moveDirection), (float)Math.Sin(moveDirection)) * m_currentMoveSpeed;

                                    SetYRotationToPolarVelocity();

                                    //Hacky...
                                    float distance = Vector3.Distance(this.m_matRotation.Left, m_seekTarget.m_position_cartesian);
                                    float distance2 = Vector3.Distance(this.m_matRotation.Right, m_seekTarget.m_position_cartesian);

                                    float distance3 = Vector3.Distance(this.m_matRotation.Forward, m_seekTarget.m_position_cartesian);
                                    float distance4 = Vector3.Distance(this.m_matRotation.Backward, m_seekTarget.m_position_cartesian);

                                    // Compares the target's position with the tips of the
                                    // rotation's left, right, forward and backward unit vectors.
                                    // The result chooses the tilt direction, 0.25 per frame up to
                                    // 270 degrees; when left and right are equal, X is eased back
                                    // at 0.0275 per step.
                                    if (distance > distance2)
                                    {
                                        TiltRotationX(distance3 > distance4, MathHelper.ToRadians(270), 0.25f);
                                    }
                                    else if (distance < distance2)
                                    {
                                        TiltRotationX(distance3 < distance4, MathHelper.ToRadians(270), 0.25f);
                                    }
                                    else
                                    {                                        
                                        EqualizeRotationX(0.0275f);
                                    }

                                }
                                else
                                {
                                    // A lost target is dropped, and the search below runs on the
                                    // next frame.
                                    m_seekTarget = null;
                                }

                                break;
                            }

                            float originDistance;
                            Vector3.Distance(ref center, ref seekOrigin, out originDistance);

                            //proximity check
                            if (originDistance > this.m_SpriteSettings.m_SeekSettings.m_ActivateDistance)
                            {

                                // Same search as Nearest_Both, but the result is stored as the
                                // followed target.
                                float nextDistance = 0;
                                float temp3 = 0;
                                SpriteBase temp = null;

                                List<SpriteBase> spriteBaseList = Shared.mCollisionManager.ActiveSprites;
                                //only do for seeking type
                                foreach (SpriteBase sprite2 in spriteBaseList)
                                {
                                    if (sprite2.m_SpriteState == SpriteState.Active &&
                                        sprite2.m_SpriteSettings.m_isWeapon == false &&
                                        sprite2.m_SpriteSettings.m_SpriteType != this.m_SpriteSettings.m_SpriteType &&
                                        (this.m_SpriteSettings.m_CollidesWith & sprite2.m_SpriteSettings.m_SpriteType) == sprite2.m_SpriteSettings.m_SpriteType &&
                                        sprite2.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian))
                                    {

                                        seekTarget = sprite2.Center_Cartesian;

                                        temp3 = Vector3.Distance(center, seekTarget);

                                        if (this.m_SpriteSettings.m_SeekSettings.m_SeekProximity == 0 ||
                                            (temp3 < this.m_SpriteSettings.m_SeekSettings.m_SeekProximity &&
                                            (nextDistance == 0 || nextDistance > temp3)))
                                        {
                                            nextDistance = temp3;
                                            temp = sprite2;
                                        }

                                    }
                                }

                                if (temp != null && temp.m_SpriteState == SpriteState.Active)
                                {
                                    m_seekTarget = temp;
                                }
                            }
                            break;

                        }

                    default:
                        // Unlisted seek types throw; the catch below logs the exception and the
                        // sprite keeps its velocity.
                        throw new Exception("SeekType not implimented");

                    case SeekType.None:
                        {
                            // Only sprites built with a manager get its acceleration.
                            if (m_AllSpriteManagerBaseIndex > -1)
                            {

                                SpriteManagerBase specialSprites;

                                Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex, out specialSprites);

                                if (specialSprites.m_Acceleration.m_increment > 0)
                                {
                                    // Speeds up horizontal motion in its current direction while
                                    // its magnitude is below the maximum. An X velocity of 0 is
                                    // left alone, and the last step can pass the maximum by less
                                    // than one increment. For example, an increment of 0.5 takes
                                    // -3 to -3.5.
                                    if (this.m_velocity_cartesian.X < 0 && this.m_velocity_cartesian.X > -specialSprites.m_Acceleration.m_max)
                                    {
                                        m_velocity_cartesian.X -= specialSprites.m_Acceleration.m_increment;
                                    }
                                    else if (this.m_velocity_cartesian.X > 0 && this.m_velocity_cartesian.X < specialSprites.m_Acceleration.m_max)
                                    {

                                        m_velocity_cartesian.X += specialSprites.m_Acceleration.m_increment;
                                    }
                                }
                            }

                            break;
                        }


                }


            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

        }

        /// <summary>
        /// finds the highest speed that still lets the sprite turn onto the target
        /// </summary>
        /// <param name="targetPosition">The position of the target</param>
        /// <param name="maxMoveSpeed">The maximum move speed</param>
        /// <param name="maxAngularVelocity">The maximum change in heading in radians per second</param>
        private float FindMaxMoveSpeed(Vector2 targetPosition, float maxMoveSpeed, float maxAngularVelocity)
        {
            float maxSpeed = maxMoveSpeed;
            // The turning radius at full speed is speed divided by the maximum turn rate.
            float radius = maxMoveSpeed / maxAngularVelocity;
            //where we would be going on a circular flight path
            Vector2 defaultPath = new Vector2(Velocity_Polar.Y, -Velocity_Polar.X);
            defaultPath.Normalize();
            // The two turning circles sit on either side of the current velocity. A target inside
            // either circle cannot be reached while turning at full speed.
            float centerDistance = Math.Min(Vector2.Distance(targetPosition, Position_Polar + (defaultPath * radius)), Vector2.Distance(targetPosition, Position_Polar - (defaultPath * radius)));

            if (centerDistance < radius)
            {
                //we need to go in a straight line
                float distanceFromTarget = Vector2.Distance(Position_Polar, targetPosition) / 2;
                // The speed drops to the turn rate times half the distance. For example, a turn
                // rate of π and a target 40 units away give about 62.8.
                maxSpeed = maxAngularVelocity * distanceFromTarget;
            }

            return maxSpeed;
        }


        private void Create3DAxis()
        {

            Color xcolor = Color.Red;
            Color ycolor = Color.Green;
            Color zcolor = Color.Blue;
            float vectorLength = 2;
            // Axis lines reach just past the model's measured radius.
            float length = 1 + m_modelRadius;

            // Render the three axis in 3D
            VertexPositionColor[] vertices = new VertexPositionColor[vertexCount];

            // Vertices 0 to 5 form the three axis lines through the origin, red for X, green for Y
            // and blue for Z.
            vertices[0] = new VertexPositionColor(new Vector3(-length, 0, 0), xcolor);

            vertices[1] = new VertexPositionColor(new Vector3(length, 0, 0), xcolor);

            vertices[2] = new VertexPositionColor(new Vector3(0, -length, 0), ycolor);

            vertices[3] = new VertexPositionColor(new Vector3(0, length, 0), ycolor);

            vertices[4] = new VertexPositionColor(new Vector3(0, 0, -length), zcolor);

            vertices[5] = new VertexPositionColor(new Vector3(0, 0, length), zcolor);

            // Vertices 6 to 21 are pairs forming short marker lines beyond each axis end, coloured
            // like their axes.
            vertices[6] = new VertexPositionColor(new Vector3(length + vectorLength + 3, 0.05f, 0), xcolor);

            vertices[7] = new VertexPositionColor(new Vector3(length + vectorLength, 5f, 0), xcolor);

            vertices[8] = new VertexPositionColor(new Vector3(length + vectorLength, 0.05f, 0), xcolor);

            vertices[9] = new VertexPositionColor(new Vector3(length + vectorLength + 3, 5f, 0), xcolor);


            vertices[10] = new VertexPositionColor(new Vector3(0, length + vectorLength, 0), ycolor);

            vertices[11] = new VertexPositionColor(new Vector3(2.075f, length + vectorLength, 0), ycolor);

            vertices[12] = new VertexPositionColor(new Vector3(2.075f, length + vectorLength, 0), ycolor);

            vertices[13] = new VertexPositionColor(new Vector3(4.075f, length + vectorLength - 2.05f, 0), ycolor);

            vertices[14] = new VertexPositionColor(new Vector3(2.075f, length + vectorLength, 0), ycolor);

            vertices[15] = new VertexPositionColor(new Vector3(4.075f, length + vectorLength + 2.05f, 0), ycolor);


            vertices[16] = new VertexPositionColor(new Vector3(0, 0, length + vectorLength), zcolor);

            vertices[17] = new VertexPositionColor(new Vector3(0, 0, length + vectorLength + 2.05f), zcolor);

            vertices[18] = new VertexPositionColor(new Vector3(0, 0, length + vectorLength + 2.05f), zcolor);

            vertices[19] = new VertexPositionColor(new Vector3(0, 2, length + vectorLength), zcolor);

            vertices[20] = new VertexPositionColor(new Vector3(0, 2, length + vectorLength), zcolor);

            vertices[21] = new VertexPositionColor(new Vector3(0, 2, length + vectorLength + 2.05f), zcolor);

            // Needs Shared.GraphicsDevice to be ready when MeasureModel runs. The buffer is
            // write-only.
            vertexBuffer = new VertexBuffer(Shared.GraphicsDevice, VertexPositionColor.VertexDeclaration, vertexCount, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);

        }

        private void Draw3DAxis(Matrix world, Matrix view, Matrix projection)
        {
            try
            {

                //set matrix manually
                mBasicEffect.World = world;
                mBasicEffect.View = view;
                mBasicEffect.Projection = projection;

                Shared.GraphicsDevice.SetVertexBuffer(vertexBuffer);

                foreach (EffectPass pass in mBasicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // LineList uses two vertices per segment, so 22 vertices draw 11 lines.
                    Shared.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, 0, vertexCount / 2);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        private void MeasureModel(Model model)
        {
            try
            {

                // Same center and radius calculation as SetCollisionDimensions(Model), but it does
                // not change the collision size.
                if (model == null)
                {
                    return;
                }

                m_modelCenter = Vector3.Zero;

                foreach (ModelMesh mesh in model.Meshes)
                {
                    BoundingSphere meshBounding = mesh.BoundingSphere;
                    Matrix transformationOfThisMesh = m_matrices[mesh.ParentBone.Index];
                    Vector3 centerInModelSpace = Vector3.Transform(meshBounding.Center, transformationOfThisMesh);
                    m_modelCenter += centerInModelSpace;

                }
                m_modelCenter /= model.Meshes.Count;

                m_modelRadius = 0;

                foreach (ModelMesh mesh in model.Meshes)
                {

                    BoundingSphere meshBounding = mesh.BoundingSphere;
                    Matrix transformationOfThisMesh = m_matrices[mesh.ParentBone.Index];
                    Vector3 centerInModelSpace = Vector3.Transform(meshBounding.Center, transformationOfThisMesh);

                    //Make sure it handles all scales equally since we will do a 
                    //symmetric scale later.
                    float scaleLength = transformationOfThisMesh.Forward.Length();

                    // We want the smallest model-space sphere that contains all the transformed 
                    // mesh spheres. This one might not be it, but it is big enough.
                    float dist = (centerInModelSpace - m_modelCenter).Length() + meshBounding.Radius * scaleLength;

                    //Make sure we keep the biggest one
                    m_modelRadius = Math.Max(m_modelRadius, dist);

                }

                // The axis buffer is rebuilt each time a model is measured.
                Create3DAxis();
                
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }


        /// <summary>
        /// This draws the debug information
        /// </summary>
        internal void Draw2DDebugContent()
        {
        }

        internal void Draw3DDebugContent()
        {
        }

        public void Draw2DContent()
        {
            try
            {
                Vector2 position = Position_Polar;

                // Drawn in every state, so the deactivation animation stays visible after the
                // sprite dies. The raw Euler Z angle is used as the 2D rotation.
                if (m_Animation_Deactivate != null)
                {
                    m_Animation_Deactivate.Draw2DContent(position, this.m_rotation_Euler.Z, 0f);
                }

                // The update and activate animations appear only while the sprite is active.
                if (m_SpriteState == SpriteState.Active)
                {
                    if (m_Animation_Update != null)
                    {
                        m_Animation_Update.Draw2DContent(position, this.m_rotation_Euler.Z, 0f);
                    }

                    if (m_Animation_Activate != null)
                    {
                        m_Animation_Activate.Draw2DContent(position, this.m_rotation_Euler.Z, 0f);
                    }
                }

                if (this.m_WaypointManager != null)
                {
                    // Waypoint markers are drawn whether or not the sprite is active.
                    this.m_WaypointManager.Draw2DContent();
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

        }

        /// <summary>
        /// these can be drawn sepecifically from the other items in case of some overlap issues.
        /// this is needed to avoid depth render problems...must be called before Shared.mSpriteBatch.Begin
        /// </summary>
        public virtual void Draw2DEffects()
        {

            try
            {

                // Each emitter draws in every state, so leftover particles stay visible after the
                // sprite dies.
                if (m_XMLEmitter_Update != null)
                {
                    m_XMLEmitter_Update.Draw(ref Shared.mSpriteBatch);
                }

                if (m_XMLEmitter_Deactivate != null)
                {
                    m_XMLEmitter_Deactivate.Draw(ref Shared.mSpriteBatch);
                }

                if (m_XMLEmitter_Activate != null)
                {
                    m_XMLEmitter_Activate.Draw(ref Shared.mSpriteBatch);
                }

                if (m_XMLEmitter_Impact != null)
                {
                    m_XMLEmitter_Impact.Draw(ref Shared.mSpriteBatch);
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public virtual void Draw2DThrustEffects()
        {
            try
            {
                //trails thrust
                if (m_SpriteState == SpriteState.Active && m_Thrust2D != null)
                {
                    // Thrust trails appear only while the sprite is active.
                    m_Thrust2D.Draw2DContent(ref Shared.mSpriteBatch);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// draws the laser when the sprite is active
        /// </summary>
        public virtual void Draw3DContentWithInternalShader()
        {
            try
            {

                if (m_SpriteState == SpriteState.Active && this.m_Laser != null)
                {
                    // The laser draws with the shared view and orthographic projection.
                    this.m_Laser.Draw3DContentWithInternalShader(Shared.mMatView, Shared.mMatProj_Orthographic);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        public virtual void Draw3DEffects()
        {
            try
            {
                //draws the thrust when sprite is active
                if (m_SpriteState == SpriteState.Active)
                {
                    if (m_Thrust3D != null)
                    {
                        // 3D thrust appears only while the sprite is active.
                        m_Thrust3D.Draw3DContent();
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// checks that a sprite is in bounds using its
        /// m_CartesianPosition2D as the source and NOT
        /// using Center which is usually more accurate
        /// </summary>
        /// <param name="bounds">the bounds to check against</param>
        public bool IsSpriteInBounds2D(Rectangle bounds)
        {
            //go off of its coordinates directly for this.
            
            return Shared.IsVectorInRectangle(m_position_cartesian, bounds);
        }

        public bool IsSpriteInBounds3D(Shared.CartesianRectangle bounds)
        {

            // Uses the anchor position, not the center, with strict comparisons; cartesian Top is
            // above Bottom. The first time the result is true, HasEnteredScreen is latched.
            bool isinbounds = m_position_cartesian.X > bounds.Left && m_position_cartesian.X < bounds.Right && m_position_cartesian.Y < bounds.Top && m_position_cartesian.Y > bounds.Bottom;
            if (!this.m_HasEnteredScreen)
            {
                if (isinbounds)
                {
                    m_HasEnteredScreen = true;
                }
            }
            return isinbounds;
        }

        public bool Collide(SpriteBase targetSprite)
        {
            Vector2? temp;
            // Discards the collision point.
            return Collide(targetSprite, out temp);
        }

        public bool Collide(SpriteBase targetSprite, out Vector2? pointOfCollision)
        {

            try
            {

                //don't check collision with self 
                if (this.Equals(targetSprite))
                {
                    // Comparing a sprite with itself never counts as a collision.
                    pointOfCollision = null;
                    return false;
                }

                //since we handle the head diferently than all, we need to do the collision a little differently
                if (this.m_Laser != null)
                {
                    // A laser sprite uses a rotated-rectangle test at the negated laser angle.
                    // When only the target has a laser, the roles are swapped below.
                    bool result = Shared.CheckCollisionRotatedRectangles(this.PositionRect_Polar, -this.m_SpriteSettings.m_LaserSettings.m_angle, targetSprite.PositionRect_Polar, 0, out pointOfCollision);
                    return result;
                }
                else if (targetSprite.m_Laser != null)
                {
                    bool result = Shared.CheckCollisionRotatedRectangles(targetSprite.PositionRect_Polar, -targetSprite.m_SpriteSettings.m_LaserSettings.m_angle, this.PositionRect_Polar, 0, out pointOfCollision);
                    return result;
                }


                // Otherwise the test treats both sprites as circles of half their width, centered
                // on their screen centers.
                float distance = (Center_Polar - targetSprite.Center_Polar).Length();

                //the longer side of the player, the weakest zone
                float realSeekDistance = this.Radius + targetSprite.Radius;

                // if they are touching
                if (distance < realSeekDistance)
                {

                    //How deep is the overlap
                    float overlapDepth = realSeekDistance - distance;

                    //Move the sprite away based on how much overlap 
                    float childOfDepth = this.Radius - overlapDepth;


                    Vector2 pointStartToEnd = Vector2.Subtract(targetSprite.Center_Polar, this.Center_Polar);

                    //Normalize - A normal is a Vector with a magnitude of 1
                    pointStartToEnd.Normalize();

                    // The point lies on the line between the centers, at this sprite's radius
                    // minus the overlap. For example, radii 10 and 10 with centers 15 apart give 5
                    // units from this center. Equal centers cannot be normalized, so the point is
                    // not finite.
                    pointOfCollision = this.Center_Polar + pointStartToEnd * childOfDepth;

                    return true;

                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }

            // Reached when the circles do not overlap (touching exactly does not count) or after a
            // logged exception.
            pointOfCollision = null;
            return false;

        }

        #region static classes

        /// <summary>
        /// makes a copy of the list but as an array - doesn't effect the list if it's edited
        /// </summary>        
        public static void ConvertSpriteBaseListToArray(ref List<SpriteBase> list, out SpriteBase[] array)
        {
            // Copies references into a new array; the sprites themselves are shared and the list
            // is left unchanged.
            array = new SpriteBase[list.Count];

            for (int i = 0; i < list.Count; i++)
            {
                array[i] = list[i];
            }

            return;
        }

        #endregion

        public enum Axis
        {
            X,
            Y,
            Z
        }

        /// <summary>
        /// Shared by all sprites and advanced only by ConstructorHelper.
        /// </summary>
        private static int mLastSpriteHandleAssigned = 0;
    }
    #endregion

}
