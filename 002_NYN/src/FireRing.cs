/*
 * Plays an expanding ring of fire. After Start, each Update grows the radius by one unit until it
 * reaches the maximum, emits fire and ember particles at random points on the circle, and from a
 * quarter of the maximum also emits smoke just inside the circle. A smoke plume is emitted once at
 * the centre on Start. Update keeps ticking all four emitters after the ring stops, but Draw shows
 * nothing once it has stopped.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using EZFX.EZFX2D;
using SharedCode;

namespace NORBETRO
{
	public class FireRing
	{
		private Random m_random;

		public ParticleEmitter2D m_fireParticles;
		public ParticleEmitter2D m_emberParticles;
		public ParticleEmitter2D m_smokeParticles;

		public ParticleEmitter2D m_smokePlume;

		private bool m_ringActive;
		private float m_ringRadius_Current;
		private float m_ringRadius_Max;

		private Vector2 m_position;

		public FireRing(ParticleEmitter2D fireParticles, ParticleEmitter2D emberParticles, ParticleEmitter2D smokeParticles, ParticleEmitter2D smokePlume)
		{
			m_fireParticles = fireParticles;
			m_emberParticles = emberParticles;
			m_smokeParticles = smokeParticles;
			m_smokePlume = smokePlume;
			m_random = new Random();

			m_ringActive = false;
		}

		/// <summary>
		/// Resets all four emitters so an earlier ring leaves nothing behind, and sets the
		/// per-frame rate for fire, smoke and embers; the plume keeps its own rate.
		/// </summary>
		public void Start(Vector2 position, float initialRadius, float maxRadius)
		{
			try
			{
				m_position = position;
				m_ringRadius_Current = initialRadius;
				m_ringRadius_Max = maxRadius;
				m_ringActive = true;

				m_fireParticles.ResetParticles();
				m_smokeParticles.ResetParticles();
				m_emberParticles.ResetParticles();
				m_smokePlume.ResetParticles();

				m_fireParticles.PercentagePerFrame = 0.02f;
				m_smokeParticles.PercentagePerFrame = 0.02f;
				m_emberParticles.PercentagePerFrame = 0.02f;

				m_smokePlume.AddParticles(position);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		public void Update()
		{
			try
			{
				m_fireParticles.Update(Shared.mGameTime);
				m_smokeParticles.Update(Shared.mGameTime);
				m_emberParticles.Update(Shared.mGameTime);
				m_smokePlume.Update(Shared.mGameTime);

				if (!m_ringActive)
					return;

				m_fireParticles.AddParticles(RandomPointOnCircle(m_position, m_ringRadius_Current));
				m_emberParticles.AddParticles(RandomPointOnCircle(m_position, m_ringRadius_Current));

				// Add some smoke randomly
				if (m_ringRadius_Current >= m_ringRadius_Max * 0.25)
				{
					m_smokeParticles.AddParticles(RandomPointOnCircle(m_position, (m_ringRadius_Current * 0.9f)));
				}

				// With an initial radius of 10 and a maximum of 100, the ring grows for 90
				// updates, and the update at 100 still emits and then stops it. An initial radius
				// at or above the maximum emits once.
				if (m_ringRadius_Current < m_ringRadius_Max)
				{
					m_ringRadius_Current++;
				}
				else
				{
					m_ringActive = false;
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		public void Draw()
		{
			try
			{
				if (!m_ringActive)
					return;

				// Ring particles show only from 15 percent of the maximum radius, which is 15 for
				// a maximum of 100; the plume is drawn from the start.
				if (m_ringRadius_Current >= m_ringRadius_Max * 0.15)
				{
					m_fireParticles.Draw(ref Shared.mSpriteBatch);
					m_smokeParticles.Draw(ref Shared.mSpriteBatch);
					m_emberParticles.Draw(ref Shared.mSpriteBatch);
				}
				m_smokePlume.Draw(ref Shared.mSpriteBatch);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Picks a uniform angle in [0, 2π) and returns the point at radius from position in that
		/// direction.
		/// </summary>
		private Vector2 RandomPointOnCircle(Vector2 position, float radius)
		{
			try
			{
				double angle = m_random.NextDouble() * Math.PI * 2;
				float x = (float)Math.Cos(angle);
				float y = (float)Math.Sin(angle);
				return new Vector2(position.X + x * radius, position.Y + y * radius);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return Vector2.Zero;
		}
	}
}
