/*
 * Simulates one firework rocket on screen and its particle effects. Launch schedules a flight and
 * picks its velocity, burst height and sound. Update, called each frame, starts the flight once
 * game time reaches the launch time, moves the rocket under gravity and drops trail flames behind
 * it. When the rocket reaches its burst height or stops rising, Burst returns it to Idle and fires
 * sparks, a 3D blast and a sound. The emitters keep updating in every state, so particles already
 * alive play out after the burst.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using EZFX.EZFX2D;
using EZFX.EZFX3D;
using NORBETRO.Particles;
using SharedCode;

namespace NORBETRO
{
	/// <summary>
	/// A firework rocket: launched after a delay from the bottom of the screen, it rises with a trail of flames
	/// and bursts in sparks (2D) and in a blast of point sprites (3D, FireworkBlastEmitter)
	/// </summary>
	public class Fireworks
	{
		public enum ExplosionSounds
		{
			small,
			large
		}

		private enum FireworkState
		{
			Idle,
			Waiting,
			Flying
		}

		/// <summary>
		/// Screen Y grows downward, so this pull, in pixels per second squared, shrinks the
		/// rocket's negative upward speed.
		/// </summary>
		private const float GRAVITY = 250f;
		private const float BURST_RADIUS = 40f;
		private const float BLAST_LIFETIME = 0.5f;

		public ParticleEmitter2D m_trailParticles;
		public ParticleEmitter2D m_burstParticles;
		public FireworkBlastEmitter m_blast;

		private FireworkState m_state = FireworkState.Idle;
		private TimeSpan m_launchTime;
		private Vector2 m_position;
		private Vector2 m_velocity;
		private float m_burstHeight;
		private ExplosionSounds m_sound;
		private int m_burstSparks;

		public Fireworks(int trailInstances, int burstInstances, int burstSparks)
		{
			m_burstSparks = burstSparks;
			try
			{
				m_trailParticles = new ParticleEmitter2D(@".\ParticleSettings\SmallFlames", trailInstances, Shared.Content);
				// Each burst adds m_burstSparks particles, so this capacity holds burstInstances
				// bursts at once.
				m_burstParticles = new ParticleEmitter2D(@".\ParticleSettings\Embers", burstInstances * burstSparks, Shared.Content);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			// This is a separate try, so a failure loading the 3D blast still leaves the 2D
			// emitters usable; m_blast then stays null, which Update, Burst and Draw3DEffects
			// check.
			try
			{
				m_blast = new FireworkBlastEmitter(Shared.Content.Load<ParticleSettings3D>(@"ParticleSettings\FireworkBlast"), Shared.Content, Shared.GraphicsDevice);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// launches the rocket from position once interval milliseconds have passed
		/// </summary>
		public void Launch(GameTime gameTime, Vector2 position, Vector2 velocityScale, Random random, int interval, ExplosionSounds sound)
		{
			m_launchTime = gameTime.TotalGameTime.Add(TimeSpan.FromMilliseconds(interval));
			m_position = position;
			// Upward speed is 450 to 650 and sideways speed -60 to 60, since Next excludes its
			// upper bound; both are then scaled by velocityScale.
			m_velocity = new Vector2(random.Next(-60, 61), -random.Next(450, 651)) * velocityScale;
			// The burst line lies between 15% and 45% of the screen height from the top; on a
			// 720-pixel screen that is 108 to 324.
			m_burstHeight = Shared.mBounds2D_Screen.Height * (0.15f + (float)random.NextDouble() * 0.3f);
			m_sound = sound;
			m_state = FireworkState.Waiting;
		}

		public void Update(GameTime gameTime)
		{
			try
			{
				if (m_state == FireworkState.Waiting && gameTime.TotalGameTime >= m_launchTime)
				{
					m_state = FireworkState.Flying;
				}

				if (m_state == FireworkState.Flying)
				{
					float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
					m_position += m_velocity * elapsed;
					m_velocity.Y += GRAVITY * elapsed;
					m_trailParticles.AddParticles(m_position);

					// The rocket bursts on reaching the line or at the top of its arc; at scale 1
					// with upward speed 450, velocity reaches zero after 450 / 250 = 1.8 s.
					if (m_position.Y <= m_burstHeight || m_velocity.Y >= 0)
					{
						Burst();
					}
				}

				m_trailParticles.Update(gameTime);
				m_burstParticles.Update(gameTime);

				if (m_blast != null)
				{
					m_blast.Update(gameTime);
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		private void Burst()
		{
			m_state = FireworkState.Idle;
			m_burstParticles.AddParticlesAboutCircle(BURST_RADIUS, m_position, m_burstSparks);

			if (m_blast != null)
			{
				m_blast.Start(Shared.Calculate3DCoordinates(m_position), Vector3.Zero, BLAST_LIFETIME);
			}

			Main._sound.Play(m_sound == ExplosionSounds.large ? "Explosion1" : "SmallExp");
		}

		public void Draw2DEffects()
		{
			m_trailParticles.Draw(ref Shared.mSpriteBatch);
			m_burstParticles.Draw(ref Shared.mSpriteBatch);
		}

		public void Draw3DEffects()
		{
			if (m_blast != null)
			{
				m_blast.Draw(Shared.GraphicsDevice);
			}
		}
	}
}
