/*
 * Each manager holds the content shared by every sprite of one kind (model, textures, sounds),
 * loaded from paths in its SpriteSettings. The constructor registers the manager with
 * Shared.mCollisionManager, which stores its list position in m_AllSpriteManagersIndex; sprites
 * then reach their manager by that index through the collision manager's Call_ methods.
 * CollisionManager.SpriteManagers_LoadContent calls LoadContent on every registered manager. Until
 * that runs, the sound fields are null and the play methods do nothing. So the order is: create
 * the collision manager, construct the managers, then load content before sprites activate.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EZFX;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace SharedCode
{
    /// <summary>
    /// Content Managers are responsible for loading and distributing content specific to a given SpriteBase derived class
    /// Managers are responsible for acting as an intermediate between SpriteBase and the ResourceManager.  
    /// All content referncing is done through the Manager instead of using the ResourceManager explicitly.
    /// </summary>
    public class SpriteManagerBase
    {
        /// <summary>
        /// Static, so it affects every manager: when true, LoadContent skips all sound loading,
        /// every sound field stays null, and neither the activate or deactivate sounds nor
        /// CollisionManager.Call_PlayImpact produce any sound.
        /// </summary>
        public static bool mBypassSound = false;

        #region Instances
        public Model m_model;
        public Texture2D m_modelTexture;
        public Texture2D m_animationTexture_Activate;
        public Texture2D m_animationTexture_Update;
        public Texture2D m_animationTexture_Deactivate;
        public SpriteSettings m_SpriteSettings;
        public SoundEffect m_ActivateSound;
        public SoundEffect m_DeActivateSound;
        public SoundEffect m_ImpactSound;
        /// <summary>
        /// One instance per manager. CollisionManager.Call_PlayImpact does not restart it while it
        /// is playing, so at most one impact sound per sprite kind plays at a time.
        /// </summary>
        public SoundEffectInstance m_ImpactSoundInstance;
        public Acceleration m_Acceleration;
        public InstanceRenderer m_InstanceRenderer;
        #endregion

        #region Fields
        /// <summary>
        /// Stays -1 until AddSpriteManager sets it; the collision manager's index lookups treat -1
        /// as not found.
        /// </summary>
        public int m_AllSpriteManagersIndex = -1;
        #endregion

        #region Methods

        public SpriteManagerBase(SpriteSettings spriteSettings)
        {
            try
            {
                m_SpriteSettings = spriteSettings;
                // If no collision manager exists yet, the manager is never registered and keeps
                // index -1. SpriteManagers_LoadContent then never reaches it, and the Call_
                // methods cannot find it.
                if (Shared.mCollisionManager != null)
                {
                    Shared.mCollisionManager.AddSpriteManager(this);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Free memory.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// This allows child instances of the SpriteManagerBase to initialize default settings.
        /// </summary>
        public virtual void ResetSpriteState()
        {
        }

        /// <summary>
        /// Loads all content for the given derived instance of SpriteBase
        /// </summary>
        public virtual void LoadContent()
        {
            try
            {
                // A renderer that has no model yet receives the model path, and m_model is left
                // unloaded. If there is no renderer, or the renderer already holds its model, the
                // else branch loads the path into m_model instead.
                if (m_InstanceRenderer != null && m_InstanceRenderer.InstancedModel == null)
                {
                    m_InstanceRenderer.LoadContent(m_SpriteSettings.m_ModelPath);
                }
                else if (!String.IsNullOrEmpty(m_SpriteSettings.m_ModelPath))
                {
                    m_model = LoadedModels.Load(Shared.Content, m_SpriteSettings.m_ModelPath);
                }

                // Loaded only while the field is still null, so a repeated LoadContent keeps the
                // first texture. The animation textures below are loaded again on each call,
                // through the ContentManager.
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_ModelTexturePath) && m_modelTexture == null)
                    m_modelTexture = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_ModelTexturePath);

                if (!String.IsNullOrEmpty(m_SpriteSettings.m_AnimationSettings_Activate.m_texturePath))
                    m_animationTexture_Activate = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_AnimationSettings_Activate.m_texturePath);
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_AnimationSettings_Update.m_texturePath))
                    m_animationTexture_Update = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_AnimationSettings_Update.m_texturePath);
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_AnimationSettings_Deactivate.m_texturePath))
                    m_animationTexture_Deactivate = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_AnimationSettings_Deactivate.m_texturePath);

                if(!mBypassSound)
                {

                    if (!String.IsNullOrEmpty(m_SpriteSettings.m_ActivateSoundEffect.FilePath))
                        m_ActivateSound = Shared.Content.Load<SoundEffect>(m_SpriteSettings.m_ActivateSoundEffect.FilePath);
                    if (!String.IsNullOrEmpty(m_SpriteSettings.m_DeActivateSoundEffect.FilePath))
                        m_DeActivateSound = Shared.Content.Load<SoundEffect>(m_SpriteSettings.m_DeActivateSoundEffect.FilePath);

                    // Unlike the activate and deactivate sounds, the impact sound is chosen by
                    // whether the nullable setting is present, not by checking its path. Volume,
                    // pitch and pan are set once here; Call_PlayImpact may later overwrite Pitch
                    // with a random value, and that value then stays on the instance.
                    if (m_SpriteSettings.m_ImpactSoundEffect != null)
                    {
                        m_ImpactSound = Shared.Content.Load<SoundEffect>(m_SpriteSettings.m_ImpactSoundEffect.Value.FilePath);
                        m_ImpactSoundInstance = m_ImpactSound.CreateInstance();
                        m_ImpactSoundInstance.Volume = m_SpriteSettings.m_ImpactSoundEffect.Value.m_volume;
                        m_ImpactSoundInstance.Pitch = m_SpriteSettings.m_ImpactSoundEffect.Value.m_pitch;
                        m_ImpactSoundInstance.Pan = m_SpriteSettings.m_ImpactSoundEffect.Value.m_pan;
                    }

                    if (m_SpriteSettings.m_3DSoundEffect != null)
                    {
                        // The 3D sound is handed to the shared audio manager; this manager keeps
                        // no field for it.
                        Shared.mAudioManager.LoadSound(m_SpriteSettings.m_3DSoundEffect.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Plays the sound designated for this sprite activate.
        /// </summary>
        public void OnSpriteActivate()
        {
            try
            {
                // Null when the path was empty, when mBypassSound was set, or when LoadContent has
                // not run; in each case nothing plays. Each call starts a separate playback using
                // the configured volume, pitch and pan.
                if (m_ActivateSound != null)
                {
                    m_ActivateSound.Play(m_SpriteSettings.m_ActivateSoundEffect.m_volume,
                   m_SpriteSettings.m_ActivateSoundEffect.m_pitch,
                   m_SpriteSettings.m_ActivateSoundEffect.m_pan);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

        }

        /// <summary>
        /// Plays the sound designated for this sprite deactivate.
        /// </summary>
        public void OnSpriteDeactivate()
        {
            try
            {
                if (m_DeActivateSound != null)
                {
                    m_DeActivateSound.Play(m_SpriteSettings.m_DeActivateSoundEffect.m_volume,
                    m_SpriteSettings.m_DeActivateSoundEffect.m_pitch,
                    m_SpriteSettings.m_DeActivateSoundEffect.m_pan);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion
    }
}
