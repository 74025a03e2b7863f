/*
 * Game subclass that sets up the shared rendering, audio and effects state. The constructor takes
 * the given settings or the defaults and stores them in the static mGameSettings. It then fills
 * the static Shared fields: screen bounds, back buffer size, view, perspective and orthographic
 * projections, and the collision, effects and audio managers, with the audio listener placed at
 * the camera. Initialize creates the shared SpriteBatch, Update records the frame time and
 * advances effects, and Draw renders 2D effects additively before 3D ones. Errors in most steps go
 * to Error.Write_Ex instead of stopping the game.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace SharedCode
{
    public class GameBase : Microsoft.Xna.Framework.Game
    {
        public struct GameSettings
        {
            public float         m_FarPlane;
            public float         m_NearPlane;
            public Vector3       m_CameraPosition;
            public int           m_FixedDrawingWidth;
            public int           m_FixedDrawingHeight;
            public float         m_zTranslation;
            
            public string         m_LightRig;
            public string         m_SceneSceneEnvironment;


            /// <summary>
            /// Fills fixed defaults: near and far planes of 1 and 10000, camera at (0, 0, 1000), a
            /// 1024 by 768 drawing size, a z translation of 130, and empty light rig and
            /// environment paths.
            /// </summary>
            public GameSettings(  bool useDefault )
            {
                m_FarPlane = 10000.0f;
                m_NearPlane = 1.0f;
                m_CameraPosition = new Vector3(0, 0, 1000);

                m_FixedDrawingWidth = 1024;
                m_FixedDrawingHeight = 768;
                m_zTranslation = 130f;
                m_LightRig = "";
                m_SceneSceneEnvironment = "";
            }

            public GameSettings(float NearPlane, float FarPlane, Vector3 CameraPosition, int FixedDrawingWidth, int FixedDrawingHeight,
                float zTranslation, string LightRigPath, string SceneSceneEnvironmentPath )
            {
                m_FarPlane = FarPlane;
                m_NearPlane = NearPlane;
                m_CameraPosition = CameraPosition;
                m_FixedDrawingWidth = FixedDrawingWidth;
                m_FixedDrawingHeight = FixedDrawingHeight;
                m_zTranslation = zTranslation;
                m_LightRig = LightRigPath;
                m_SceneSceneEnvironment = SceneSceneEnvironmentPath;
            }
        }

        public GraphicsDeviceManager graphics;

        /// <summary>
        /// Static, so all code sees the settings through GameBase.mGameSettings, and each GameBase
        /// constructed overwrites them.
        /// </summary>
        public static GameSettings mGameSettings;
        TimeSpan m_DebugModeLastSwitched = TimeSpan.Zero;


        
        /// <summary>
        /// A null argument selects the defaults from GameSettings(true).
        /// </summary>
        public GameBase( GameSettings? gameSettings )
        {
            if( gameSettings != null )
            {
                mGameSettings = gameSettings.Value;
            }
            else
            {
                mGameSettings = new GameSettings( true );
            }
            
            ConstructorHelper();
        }

        private void ConstructorHelper()
        {
            try
            {
                graphics = new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";

                float FOV = MathHelper.PiOver4;

                // Aspect ratio comes from the fixed drawing size, e.g. 1024 / 768 = 1.333, not
                // from the window.
                float aspectRatio = (float)mGameSettings.m_FixedDrawingWidth/(float)mGameSettings.m_FixedDrawingHeight;
                
                // The back buffer size is read back from Shared.mBounds2D_Screen after Bounds_Set
                // rather than taken from the settings directly.
                Shared.Bounds_Set(mGameSettings.m_FixedDrawingWidth, mGameSettings.m_FixedDrawingHeight);
                graphics.PreferredBackBufferWidth  = Shared.mBounds2D_Screen.Width;
                graphics.PreferredBackBufferHeight = Shared.mBounds2D_Screen.Height;

                Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

                graphics.GraphicsProfile = GraphicsProfile.HiDef;

                // PreserveContents keeps a render target's contents when it is set again, instead
                // of leaving them undefined.
                graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
                graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
                
                // Shared globals are filled here, before Initialize and Update read them. The
                // audio manager is also added to Components so the framework updates it.
                Shared.mGame = this;
                Shared.mCollisionManager = new CollisionManager();
                Shared.mEffectsManager   = new EffectsManager();
                Shared.mAudioManager     = new SharedCode.Audio.AudioManager(this);
                Components.Add(Shared.mAudioManager);


                Shared.mZTranslation = mGameSettings.m_zTranslation; //default
                // The camera looks from the settings position toward the origin with Y up; with
                // the defaults that is 1000 units out along +Z.
                Shared.mMatView = Matrix.CreateLookAt(mGameSettings.m_CameraPosition,  Vector3.Zero, Vector3.Up);
                // Uses a 45 degree field of view. The orthographic projection below spans the
                // screen bounds in world units with the same near and far planes.
                Shared.mMatProj = Matrix.CreatePerspectiveFieldOfView(FOV, aspectRatio, mGameSettings.m_NearPlane, mGameSettings.m_FarPlane);
                Shared.mMatProj_Orthographic = Matrix.CreateOrthographic((float)Shared.mBounds2D_Screen.Width, (float)Shared.mBounds2D_Screen.Height, mGameSettings.m_NearPlane, mGameSettings.m_FarPlane);

                // The listener takes the camera's position and facing, so 3D sound lines up with
                // the view.
                Shared.mAudioManager.Listener.Position = mGameSettings.m_CameraPosition;
                Shared.mAudioManager.Listener.Forward   = Vector3.Forward;
                Shared.mAudioManager.Listener.Up        = Vector3.Up;
                Shared.mAudioManager.Listener.Velocity  = Vector3.Zero;
                

                graphics.IsFullScreen = false;

            }
            catch (Exception ex) { Error.Write_Ex(ex); }   
        }

        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
        }

        protected override void Initialize()
        {
            // Created here because GraphicsDevice exists by this point, and before
            // base.Initialize, which calls LoadContent.
            Shared.mSpriteBatch = new SpriteBatch(GraphicsDevice);
            
            base.Initialize();
        }

        protected override void LoadContent()
        {
            try
            {
                Debugging.LoadContent(Content);
                base.LoadContent();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        protected override void UnloadContent()
        {
            try
            {
                // Set to null after disposal so a later UnloadContent does not dispose it twice.
                if (Shared.mSpriteBatch != null)
                {
                    Shared.mSpriteBatch.Dispose();
                    Shared.mSpriteBatch = null;
                }

                if (Shared.Content != null)
                {
                    Shared.Content.Dispose();
                }

                base.UnloadContent();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        protected override void Update(GameTime gameTime)
        {
            try
            {
                // Stored so code without a GameTime parameter can read this frame's time.
                Shared.mGameTime = gameTime;

                if (Shared.mEffectsManager != null)
                { Shared.mEffectsManager.Update(gameTime); }

                base.Update(gameTime);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        protected override void Draw(GameTime gameTime)
        {
            // 2D effects draw in one deferred, additive SpriteBatch pass, then 3D effects draw.
            // base.Draw then draws the registered components after them.
            if (Shared.mEffectsManager != null)
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                Shared.mEffectsManager.Draw2DEffects(ref Shared.mSpriteBatch);
                Shared.mSpriteBatch.End();

                Shared.mEffectsManager.Draw3DEffects();
            }

            base.Draw(gameTime);

        }

    }
}
