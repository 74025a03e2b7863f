/*
 * Tests the 2D and 3D particle emitters without a running game. Each test builds an emitter, adds
 * particles, steps Update with GameTime values from Frame, and checks positions, colour and live
 * or free counts. A 2D emitter must have Initialize called before it takes particles. A 3D emitter
 * must have ReAllocateParticles called before any particles are added.
 */
using System;
using System.Linq;
using EZFX.EZFX2D;
using EZFX.EZFX3D;
using EZFX.SharedCode;
using Microsoft.Xna.Framework;
using Xunit;

namespace NYN.Tests
{
    public class EZFXTests
    {
        /// <summary>
        /// Only the elapsed time is set and the total stays zero, so each call is one step of the
        /// given length with no running clock.
        /// </summary>
        static GameTime Frame(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        static ParticleEmitter2D NewEmitter2D(int instances)
        {
            ParticleEmitter2D emitter = new ParticleEmitter2D(new ParticleSettings(), instances);
            emitter.Initialize();
            return emitter;
        }

        [Fact]
        public void Emitter2D_AddsParticlesInItsShapes()
        {
            Vector2 origin = new Vector2(100, 100);
            Rectangle rect = new Rectangle(10, 20, 30, 40);
            Vector2 p1 = new Vector2(0, 0), p2 = new Vector2(50, 0), p3 = new Vector2(0, 50);

            // Runs one add call on a new emitter of 20 instances. The whole pool must be used, so
            // zero are free, and every particle's position must pass the shape test, whose failure
            // message prints that position.
            Action<Action<ParticleEmitter2D>, Func<Vector2, bool>> check = (add, onShape) =>
            {
                ParticleEmitter2D emitter = NewEmitter2D(20);
                add(emitter);
                Assert.Equal(20, emitter.ActiveParticles.Count);
                Assert.Equal(0, emitter.FreeParticleCount);
                Assert.All(emitter.ActiveParticles, p => Assert.True(onShape(p.m_position), p.m_position.ToString()));
            };

            check(e => e.AddParticles(origin, 20), p => p == origin);
            check(e => e.AddParticlesAboutCircle(10, origin, 20), p => Math.Abs(Vector2.Distance(p, origin) - 10) < 0.01f);
            check(e => e.AddParticlesFillCircle(10, origin, 20), p => Vector2.Distance(p, origin) <= 10.01f);
            // For the half circle, a particle must be on the radius-10 circle and have X no less
            // than the origin's X.
            check(e => e.AddParticlesInHalfCircle(10, origin, 20), p => Math.Abs(Vector2.Distance(p, origin) - 10) < 0.01f && p.X >= origin.X - 0.01f);
            check(e => e.AddParticlesAboutRectangle(rect, 20), p => (p.X == rect.Left || p.X == rect.Right || p.Y == rect.Top || p.Y == rect.Bottom) && p.X >= rect.Left && p.X <= rect.Right);
            check(e => e.AddParticlesFillRectangle(rect, 20), p => rect.Contains((int)p.X, (int)p.Y));
            check(e => e.AddParticlesInLine(p1, p2, 20), p => p.Y == 0 && p.X >= 0 && p.X <= 50);
            // The triangle (0,0), (50,0), (0,50) has its sides on X = 0, Y = 0 and X + Y = 50.
            check(e => e.AddParticlesAboutTriangle(p1, p2, p3, 20), p => p.X == 0 || p.Y == 0 || Math.Abs(p.X + p.Y - 50) < 0.01f);
            check(e => e.AddParticlesFillTriangle(p1, p2, p3, 0f, 20), p => p.X >= -0.01f && p.Y >= -0.01f && p.X + p.Y <= 50.01f);
            // This is called 20 times against a pool of 20, so the test requires each call to add
            // exactly one particle on the radius-10 circle.
            check(e => { for (int i = 0; i < 20; i++) e.AddParticlesAboutRotatingCircle(origin, 5f, 0f, 10f); }, p => Math.Abs(Vector2.Distance(p, origin) - 10) < 0.01f);
        }

        [Fact]
        public void Emitter2D_UpdateMovesFadesAndFreesParticlesOverTheirLifetime()
        {
            ParticleSettings settings = new ParticleSettings();
            // With a lifetime of exactly 1 s, the 0.1 + 0.4 = 0.5 s of updates below leave every
            // particle at half its life.
            settings.m_minLifetime = settings.m_maxLifetime = 1f;
            settings.m_GravityY = new Vector2[] { new Vector2(0f, 100f) };
            ParticleEmitter2D emitter = new ParticleEmitter2D(settings, 5);
            emitter.Initialize();

            emitter.AddParticles(Vector2.Zero, 5);
            emitter.Update(Frame(0.1));
            emitter.Update(Frame(0.4));

            Assert.Equal(0, emitter.FreeParticleCount);
            Assert.All(emitter.ActiveParticles, p =>
            {
                Assert.True(p.m_position.Y > 0);
                // An alpha between 100 and 160 brackets half of 255 at half the lifetime, so the
                // fade must be roughly linear.
                Assert.InRange(p.m_color.A, 100, 160);
            });

            // Total time is now 1.1 s, past the 1 s lifetime, so all five particles must be back
            // in the free pool.
            emitter.Update(Frame(0.6));

            Assert.Empty(emitter.ActiveParticles);
            Assert.Equal(5, emitter.FreeParticleCount);
        }

        [Fact]
        public void Emitter2D_RefusesParticlesBeforeInitialize()
        {
            ParticleEmitter2D emitter = new ParticleEmitter2D(new ParticleSettings(), 1);

            // xUnit's Throws matches exactly Exception, not a derived type.
            Assert.Throws<Exception>(() => emitter.AddParticles(Vector2.Zero));
        }

        [Fact]
        public void Emitter3D_ParticlesLiveMoveAndDie()
        {
            ParticleSettings3D settings = new ParticleSettings3D();
            settings.m_totalParticles = new MinMax(8);
            settings.m_lifetime = new MinMaxF(1f);
            settings.m_Velocity = new Vector3(0, 10, 0);
            settings.m_Offset = Vector3.Zero;
            ParticleEmitter3D emitter = new ParticleEmitter3D(settings);
            // Called before AddParticles. With m_totalParticles at 8, all 8 must be live after 0.5
            // s and none after a further 0.6 s, which is past the 1 s lifetime.
            emitter.ReAllocateParticles();

            emitter.AddParticles(Vector3.Zero);
            emitter.Update(Frame(0.5));

            Assert.Equal(8, emitter.m_LiveParticles);

            emitter.Update(Frame(0.6));

            Assert.Equal(0, emitter.m_LiveParticles);
        }
    }
}
