/*
 * Moves a particle source along a straight line after Start, emitting particles each Update at its
 * current position until the time since Start exceeds the given lifetime, and draws them with the
 * shared view and projection matrices.
 */
using System;
using EZFX.EZFX3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SharedCode;

namespace NORBETRO.Particles
{
	public class FireworkBlastEmitter
	{
		public Vector3 m_velocity;
		public Vector3 m_position;

		public ParticleEmitter3D m_emitter;
		public bool m_enabled;

		private float m_lifetime;
		/// <summary>
		/// Game time recorded by Start; Update compares the time elapsed since it against
		/// m_lifetime.
		/// </summary>
		private TimeSpan m_life = TimeSpan.Zero;

		public FireworkBlastEmitter(ParticleSettings3D settings,ContentManager content,GraphicsDevice gd)
		{
			m_emitter = new ParticleEmitter3D(settings);
			m_emitter.Initalize(gd, new Vector2(Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height));
			m_emitter.LoadContent(content);

			m_enabled = false;
		}

		public void Start(Vector3 position,Vector3 velocity,float lifetime)
		{
			m_velocity=velocity;
			m_position=position;
			m_enabled=true;
			m_lifetime=lifetime;
			m_life=Shared.mGameTime.TotalGameTime;

			m_emitter.Update(Shared.mGameTime);
		}

		public void Update(GameTime gameTime)
		{
			if(m_enabled==true)
			{
				// Particles are added before the move, so the first ones appear at the start
				// position.
				m_emitter.AddParticles(m_position);
				// For example, velocity (10,0,0) over a 0.016 s frame moves the source 0.16 units
				// along X.
				m_position+=(m_velocity)*(float)gameTime.ElapsedGameTime.TotalSeconds;

				if(Shared.SubtractTime(m_life)>m_lifetime)
				{
					m_enabled=false;
				}
			}

			// Runs even when disabled, so particles already emitted keep being simulated.
			m_emitter.Update(gameTime);
		}

		public void Draw(GraphicsDevice gd)
		{
			if (m_enabled == true)
			{
				m_emitter.Draw(gd, Shared.mMatView, Shared.mMatProj);
			}
		}
	}
}
