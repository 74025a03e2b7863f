using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SharedCode.Audio
{
    /// <summary>
    /// Loads each sound effect once per settings key and keeps a list of playing 3D instances. Each
    /// Update repositions those instances from their sprites.
    /// </summary>
    public class AudioManager : GameComponent
    {
        AudioListener listener = new AudioListener();
        AudioEmitter emitter = new AudioEmitter();

        Dictionary<SoundEffectSettings, SoundEffect> soundEffects = new Dictionary<SoundEffectSettings, SoundEffect>();
        List<ActiveSound> activeSounds = new List<ActiveSound>();

        /// <summary>
        /// Pairs an instance with its sprite so the sprite's position and velocity can be read
        /// again every Update.
        /// </summary>
        public class ActiveSound { public SoundEffectInstance Instance; public SpriteBase Emitter; }

        public AudioListener Listener { get { return listener; } }

        public AudioManager(Game game) : base(game) { }

        /// <summary>
        /// Registers a new sound effect.
        /// </summary>
        public void LoadSound(SoundEffectSettings soundSettings)
        {
            // The settings object is the key, so a second call with the same object reuses the
            // effect that is already loaded.
            if (!soundEffects.ContainsKey(soundSettings)) { soundEffects.Add(soundSettings, this.Game.Content.Load<SoundEffect>(soundSettings.FilePath)); }
        }

        public override void Initialize()
        {
            // 1.0 = 1m
            SoundEffect.DistanceScale = 2000.0f;

            //Make doppler etc.. a bit more pronounced            
            SoundEffect.DopplerScale = 0.1f;
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) //Dispose all loaded sound effects.
                {
                    // Only effects loaded through LoadSound are disposed here. Playing instances
                    // are disposed in Update once they stop.
                    foreach (SoundEffect soundEffect in soundEffects.Values) { soundEffect.Dispose(); }
                    soundEffects.Clear();
                }
            }
            finally { base.Dispose(disposing); }
        }

        public override void Update(GameTime gameTime)
        {
            //For each currently playing sound..
            //If that sound is stopped, dispose of it and remove it from the list of active sounds.
            //Otherwise apply 3D to it.
            int i = 0;
            // The index advances only when nothing is removed, so RemoveAt never skips the sound
            // that moves into slot i.
            while (i < activeSounds.Count)
            {
                ActiveSound activeSound = activeSounds[i];

                if (activeSound.Instance.State == SoundState.Stopped)
                {
                    //Finished playing so clean up.
                    activeSound.Instance.Dispose();
                    activeSounds.RemoveAt(i);
                }
                else
                {
                    //Not finished so update position information.
                    Apply3D(activeSound);
                    i++;
                }
            }

            base.Update(gameTime);
        }

        public SoundEffectInstance Play3DSound(SoundEffectSettings soundSettings, bool isLooped, SpriteBase emitter)
        {
            ActiveSound activeSound = null;
            try
            {
                //Check if the emitter has already played sfx, probably a collision sound, change return value.
                if ((object)emitter.m_ActiveSound != null && !emitter.m_ActiveSound.IsDisposed) { emitter.m_ActiveSound.Play(); return emitter.m_ActiveSound; }

                // A sprite holds one instance. A replayed instance returns above without being
                // added to activeSounds again, so it is never tracked twice.
                activeSound = new ActiveSound();
                // The settings must have been registered with LoadSound first, because the lookup
                // needs the same key.
                activeSound.Instance = soundEffects[soundSettings].CreateInstance();
                activeSound.Instance.IsLooped = isLooped;
                activeSound.Instance.Volume = soundSettings.m_volume;
                activeSound.Emitter = emitter;
                emitter.m_ActiveSound = activeSound.Instance; //store a reference to the soundeffect in the emitter so that
                                                              //we can check for an existing reference before adding another sfx to the list of currently playing sounds.
                Apply3D(activeSound);
                // Apply3D runs before Play so the sound is already positioned when it becomes
                // audible.
                activeSound.Instance.Play();

                activeSounds.Add(activeSound);
            }
            catch (Exception e) { Error.Write_Ex(e); }
            return activeSound.Instance;
        }

        void Apply3D(ActiveSound activeSound)
        {
            // One shared AudioEmitter serves every sound. Each call overwrites all its fields
            // before applying them.
            emitter.Position = activeSound.Emitter.m_position_cartesian;
            // Normalizing a zero vector would not give a direction, so a stationary sprite faces
            // Vector3.Forward.
            emitter.Forward = activeSound.Emitter.m_velocity_cartesian == Vector3.Zero ? Vector3.Forward : Vector3.Normalize(activeSound.Emitter.m_velocity_cartesian);
            emitter.Up = Vector3.Up;
            emitter.Velocity = activeSound.Emitter.m_velocity_cartesian;

            activeSound.Instance.Apply3D(listener, emitter);
        }
    }
}
