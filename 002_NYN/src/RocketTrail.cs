/*
 * Pairs a flame emitter with a smoke emitter that follow a card. The caller adds particles at the
 * card's position, updates both each frame and draws them, smoke first; Reset clears both.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using EZFX.EZFX2D;
using SharedCode;

namespace NORBETRO
{
	/// <summary>
	/// A trail of flame and smoke left behind a moving card (m_card)
	/// </summary>
	public class RocketTrail
	{
		public Cards m_card;

		public ParticleEmitter2D m_flameParticles;
		public ParticleEmitter2D m_smokeParticles;

		public RocketTrail(int flameInstances, int smokeInstances)
		{
			try
			{
				// If loading the flame settings throws, the smoke emitter is not created either,
				// and the error is only logged.
				m_flameParticles = new ParticleEmitter2D(@".\ParticleSettings\Flame", flameInstances, Shared.Content);
				m_smokeParticles = new ParticleEmitter2D(@".\ParticleSettings\Smoke", smokeInstances, Shared.Content);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		public void Reset()
		{
			m_flameParticles.ResetParticles();
			m_smokeParticles.ResetParticles();
		}

		public void AddParticles(Vector2 position)
		{
			m_flameParticles.AddParticles(position);
			m_smokeParticles.AddParticles(position);
		}

		public void Update(GameTime gameTime)
		{
			m_flameParticles.Update(gameTime);
			m_smokeParticles.Update(gameTime);
		}

		public void Draw()
		{
			m_smokeParticles.Draw(ref Shared.mSpriteBatch);
			m_flameParticles.Draw(ref Shared.mSpriteBatch);
		}
	}
}
