/*
 * Wraps XACT audio. Initialize loads the audio engine, sound bank and wave bank from fixed content
 * paths, Play and GetCue look up cues by name in the sound bank, and Update pumps the engine.
 * Initialize must run first: until the sound bank loads, Play does nothing and GetCue returns
 * null. Errors are caught and passed to SharedCode.Error.Write_Ex instead of being thrown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace NORBETRO
{
    public class Sound
    { 
        AudioEngine engine;
        public SoundBank soundBank;
        WaveBank waveBank;
        /// <summary>
        /// Eight cue slots, each null until something assigns it.
        /// </summary>
        public Cue[] m_cueFire = new Cue[8];
        public Cue m_cueIntroMusic = null;


        public Sound()
        {
        }

        public void Initialize()
        {
            try
            {
                engine = new AudioEngine(@"Content/Audio/norbetroBank.xgs");
                soundBank = new SoundBank(engine, @"Content/Audio/Sound Bank.xsb");
                waveBank = new WaveBank(engine, @"Content/Audio/Wave Bank.xwb");
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }
        public void LoadContent(ContentManager content)
        {
        }

        public void Play(string cueName)
        {
            try
            {
                if (null != soundBank && !soundBank.IsDisposed)
                {
                    soundBank.PlayCue(cueName);
                }
            }
            catch(Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }
        public Cue GetCue(string cueName)
        {
            try
            {
                if (null != soundBank && !soundBank.IsDisposed)
                {
                    return soundBank.GetCue(cueName);
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            return null;
        }
        
        public void Update()
        {
            // XACT expects AudioEngine.Update to be called regularly, such as once per frame; the
            // call is skipped if no engine was created.
            if(!(null==engine))
            engine.Update();
        }
    }
}
