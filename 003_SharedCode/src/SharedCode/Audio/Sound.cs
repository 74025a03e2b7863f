/*
 * Static wrapper around one XACT audio engine and its fixed sound and wave banks. Initialize loads
 * them, Play and GetCue take cues from the sound bank, and Update advances the engine when one
 * exists. Errors are logged through Error.Write_Ex rather than thrown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SharedCode.Audio
{
    public class Sound
    {
        private static AudioEngine engine;
        public static SoundBank soundBank;
        private static WaveBank waveBank;
        public static Cue m_cueIntroMusic;

        /// <summary>
        /// Initialize this class.
        /// </summary>
        public static void Initialize(string xapPath)
        {
            try
            {
                // The engine has to exist before either bank, because both are built on it; if
                // this throws, both banks stay null.
                engine = new AudioEngine(xapPath);
                soundBank = new SoundBank(engine, "Content/Audio/Sound Bank.xsb");
                waveBank = new WaveBank(engine, "Content/Audio/Wave Bank.xwb");
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public static void Play(string cueName)
        {
            try
            {
                // Before Initialize succeeds, or after the bank is disposed, this does nothing;
                // GetCue returns null in the same cases.
                if (soundBank != null && !soundBank.IsDisposed)
                {
                    soundBank.PlayCue(cueName);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public static Cue GetCue(string cueName)
        {
            try
            {
                if (soundBank != null && !soundBank.IsDisposed)
                {
                    return soundBank.GetCue(cueName);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return null;
        }

        public static void Update()
        {
            if (engine != null)
                engine.Update();
        }
    }
}
