/*
 * Two particle trails that follow a moving sprite. Thrust2D builds a 2D emitter from a settings
 * file and lays particles along the line the sprite moved since the last update; Thrust3D adds
 * particles at the 3D position on each update. Calls go construct, then LoadContent, then Update
 * and Draw each frame, and Thrust2D also wants OnActivate whenever the sprite appears again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.EZFX2D;
using EZFX.EZFX3D;

namespace SharedCode
{
    /// <summary>
    /// A 2D particle trail emitted from a moving sprite
    /// </summary>
    public class Thrust2D
    {
        Thrust2DSettings m_settings;
        ParticleEmitter2D m_emitter;
        Vector2 m_lastPosition;

        public Thrust2D(Thrust2DSettings settings)
        {
            m_settings = settings;
        }

        public void LoadContent()
        {
            try
            {
                // a thrust with no settings file has no trail to load
                if (String.IsNullOrEmpty(m_settings.m_ParticleSettingsFile))
                    return;

                // An effect count of zero or less becomes 1.
                m_emitter = new ParticleEmitter2D(m_settings.m_ParticleSettingsFile, Math.Max(1, m_settings.m_EffectCount), Shared.Content);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void OnActivate(Vector2 position)
        {
            // Without this, the first Update after activation would lay particles from where the
            // sprite last was to its new position.
            m_lastPosition = position;
            if (m_emitter != null)
                m_emitter.ResetParticles();
        }

        public void Update(Vector2 position)
        {
            if (m_emitter == null)
                return;

            m_emitter.AddParticlesInLine(m_lastPosition, position);
            m_emitter.Update(Shared.mGameTime);
            // Stored after emitting, so the next Update starts its line where this one ended.
            m_lastPosition = position;
        }

        public void Draw2DContent(ref SpriteBatch spriteBatch)
        {
            if (m_emitter != null)
                m_emitter.Draw(ref spriteBatch);
        }
    }

    /// <summary>
    /// A 3D particle trail emitted from a moving sprite
    /// </summary>
    public class Thrust3D
    {
        ParticleEmitter3D m_emitter;

        public Thrust3D(ParticleSettings3D settings)
        {
            m_emitter = new ParticleEmitter3D(settings);
        }

        public void LoadContent()
        {
            try
            {
                m_emitter.Initalize(Shared.GraphicsDevice, new Vector2(Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height));
                m_emitter.LoadContent(Shared.Content);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Update(Vector3 position)
        {
            m_emitter.AddParticles(position);
            m_emitter.Update(Shared.mGameTime);
        }

        public void Draw3DContent()
        {
            m_emitter.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj);
        }
    }
}
