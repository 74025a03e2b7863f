/*
 * Manages a fixed pool of projectile sprites for one owning sprite. The constructor creates the
 * WeaponBase instances from the settings and connects each one's activation timer to a single
 * handler. The Fire methods pick Available sprites, set their velocity, rotation and detonation
 * range, and start their timers with staggered fuse delays. When a timer ends, the handler moves
 * that sprite to the owner's centre plus offsets and starts its range tracking. Every volley needs
 * loaded content (a model or an update animation texture) and must wait m_fireDelay since the last
 * volley; missing content throws, and the exception is logged.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Weapons
{
    public class WeaponManagerBase : SpriteManagerBase
    {
        /// <summary>
        /// Minimum time between volleys, compared against elapsed milliseconds; 0 turns the wait
        /// off.
        /// </summary>
        public int m_fireDelay;
        /// <summary>
        /// TimeSpan.Zero means never fired, so the first volley skips the delay check.
        /// </summary>
        public TimeSpan m_lastFired = TimeSpan.Zero;

        public SpriteActions m_spriteActions;
        public SpriteBase m_WeaponOwner;
        public WeaponManagerSettings m_WeaponManagerSettings;

        /// <summary>
        /// Typed as SpriteBase, but the constructor fills every slot with a WeaponBase.
        /// </summary>
        public SpriteBase[] m_sprites;

        public WeaponManagerBase(SpriteBase owner, WeaponManagerSettings WeaponManagerSettings)
            : base(WeaponManagerSettings.m_SpriteSettings)
        {
            m_WeaponManagerSettings = WeaponManagerSettings;
            m_WeaponOwner = owner;
            m_fireDelay = WeaponManagerSettings.m_SpriteSettings.m_fireDelay;

            // The pool size comes from the settings and stays fixed for this manager's lifetime.
            m_sprites = new WeaponBase[WeaponManagerSettings.m_sprites];
            for (int ind = 0; ind < m_sprites.Length; ind++)
            {
                m_sprites[ind] = new WeaponBase(WeaponManagerSettings.m_SpriteSettings, this, owner, WeaponManagerSettings.m_Thrust2DSettings, WeaponManagerSettings.m_proximitySettings);
            }

            InitializeWeapons();
        }

        public override void Dispose()
        {
            try
            {
                m_sprites = null;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Requires m_sprites to be filled already, which is why the constructor calls it last;
        /// every pooled sprite's timer shares one handler.
        /// </summary>
        protected void InitializeWeapons()
        {
            try
            {
                for (int ind = 0; ind < m_sprites.Length; ind++)
                {
                    m_sprites[ind].m_activateTimer.TimerEnded += new SpriteTimer.TimerEnded_EventHandler(m_activateTimer_TimerEnded);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// The owner index passed with the event finds the fired sprite in the collision manager;
        /// inside this handler "owner" names that projectile, not m_WeaponOwner.
        /// </summary>
        void m_activateTimer_TimerEnded(SpriteTimer sender, int AllSpritesIndex_owner, Microsoft.Xna.Framework.Vector3 PositionOffset)
        {
            try
            {
                SpriteBase owner;
                Shared.mCollisionManager.GetSpriteBase(AllSpritesIndex_owner, out owner);

                Vector3 position = m_WeaponOwner.Center_Cartesian;

                // Placing the sprite at the owner's centre first lets the next line measure the
                // sprite's own centre offset. For example, if placing it at Y = 100 gives a centre
                // of 108, Y becomes 92, so the centre lands on 100.
                owner.m_position_cartesian = position;

                position.Y -= (owner.Center_Cartesian.Y - position.Y);
                position = Vector3.Add(position, PositionOffset);
                // The per-shot offset from Fire and the manager's launch offset are added after
                // centring.
                position = Vector3.Add(position, m_WeaponManagerSettings.m_launchOffset);

                owner.m_position_cartesian = position;
                // The seek origin and, when used, the range start both take the final launch
                // point.
                owner.m_seekOrigin = position;

                // The default detonation range from Fire is 0, which skips range tracking.
                if (owner.m_SpriteRange.Range > 0)
                {
                    owner.m_SpriteRange.Start(position);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #region Content

        public void LoadContent()
        {
            try
            {
                base.LoadContent();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// True when either a model or an update animation texture has loaded.
        /// </summary>
        public bool ContentLoaded
        {
            get
            {
                if (m_model != null)
                {
                    return true;
                }

                if (m_animationTexture_Update != null)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion Content

        /// <summary>
        /// The overloads fill in defaults step by step: 1 shot, zero offset, no fuse delay, no
        /// rotation and a detonation range of 0.
        /// </summary>
        public void Fire(Vector3 velocity)
        {
            Fire(velocity, 1);
        }

        public void Fire(Vector3 velocity, int shotsToFire)
        {
            Fire(velocity, shotsToFire, Vector3.Zero);
        }

        public void Fire(Vector3 velocity, int shotsToFire, Vector3 offset)
        {
            Fire(velocity, shotsToFire, offset, 0);
        }

        public void Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay)
        {
            Fire(velocity, shotsToFire, offset, fuseDelay, 0);

        }

        public void Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ)
        {
            Fire(velocity, shotsToFire, offset, fuseDelay, rotationZ, 0);
        }

        public void Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange)
        {
            try
            {
                if (!ContentLoaded)
                {
                    throw new Exception("No Content Loaded for this WeaponManager");
                }

                // Elapsed time is worked out as Seconds*1000 + Milliseconds of the difference.
                // Example: 1.25 s gives 1250, which passes a 1000 delay.
                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).Seconds * 1000 + Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).Milliseconds >= m_fireDelay)
                {
                    // Fuse delays build up per shot: with fuseDelay 100 and 3 shots the timers
                    // start with 0, 100 and 200.
                    int fuseDly = 0;
                    for (int ind = 0; ind < m_sprites.Length; ind++)
                    {
                        if (m_sprites[ind].m_SpriteState == SpriteState.Available)
                        {
                            m_sprites[ind].m_velocity_cartesian = velocity;
                            m_sprites[ind].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, fuseDly, offset);
                            m_sprites[ind].Rotate(SpriteBase.Axis.Z, rotationZ);
                            m_sprites[ind].m_SpriteRange.Range = detonationRange;

                            // The count is checked only after a launch, so shotsToFire of 0 still
                            // fires one sprite. With fewer Available sprites than requested, only
                            // those fire.
                            shotsToFire--;
                            fuseDly += fuseDelay;
                            if (shotsToFire <= 0)
                            {
                                break;
                            }
                        }
                    }
                    // Set even when no sprite was Available, so the delay restarts anyway.
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Fires up to shotsToFire sprites in random directions at speed 400, each with its own
        /// random fuse from Shared.mRandom.Next(200, 700) and a random range from Next(50, 65). The
        /// same content and delay rules as Fire apply.
        /// </summary>
        public void FireBloom(int shotsToFire)
        {
            try
            {
                float angle = 0.0f;
                if (!ContentLoaded)
                {
                    throw new Exception("No Content Loaded for this WeaponManager");
                }

                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).Seconds * 1000 + Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).Milliseconds >= m_fireDelay)
                {
                    for (int ind = 0; ind < m_sprites.Length; ind++)
                    {
                        //find the next available bullet
                        //check the state of the bullet
                        if (m_sprites[ind].m_SpriteState == SpriteState.Available)
                        {
                            angle = Shared.RandomF(0, (float)(2 * Math.PI));
                            m_sprites[ind].m_velocity_cartesian = (new Vector3(Shared.CalculateVelocityFromAngle(angle), 0)) * 400;
                            m_sprites[ind].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, Shared.mRandom.Next(200, 700), Vector3.Zero);
                            // The sprite is turned a quarter-π past its direction of travel.
                            m_sprites[ind].Rotate(SpriteBase.Axis.Z, angle + (float)(Math.PI / 4));
                            m_sprites[ind].m_SpriteRange.Range = Shared.mRandom.Next(50, 65);

                            shotsToFire--;
                            if (shotsToFire <= 0)
                            {
                                break;
                            }
                        }
                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Spreads shotsToFire shots evenly across spreadAngle, starting at the direction of the
        /// given velocity, with otherwise the same launch rules as Fire.
        /// </summary>
        public void FireSpread(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange, float spreadAngle)
        {
            try
            {
                if (!ContentLoaded)
                {
                    throw new Exception("No Content Loaded for this WeaponManager");
                }

                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).Seconds * 1000 + Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).Milliseconds >= m_fireDelay)
                {
                    double angle = Shared.CalculateAngleFromVelocity(new Vector2(velocity.X, velocity.Y));
                    // Example: spreadAngle 0.6 with 3 shots gives angleDelta 0.2 and angles a,
                    // a+0.2, a+0.4. The fan therefore opens to one side of the aimed direction
                    // rather than around it.
                    double angleDelta = spreadAngle / shotsToFire;//spreadAngle is the entire spread angle, and the angleDelta is what each shot within the spread will be covering
                    Vector2[] velocities = new Vector2[shotsToFire];
                    for (int i = 0; i < velocities.Length; i++)
                    {
                        // Speed comes from the full 3D length of velocity, while direction comes
                        // from X and Y only, and Z becomes 0 at launch.
                        velocities[i] = Shared.CalculateVelocityFromAngle(angle) * velocity.Length();
                        angle += angleDelta;
                    }

                    int fuseDly = 0;
                    // Stays below velocities.Length, because the loop stops once shotsToFire
                    // reaches zero.
                    int velCount2Use = 0;
                    for (int ind = 0; ind < m_sprites.Length; ind++)
                    {
                        if (m_sprites[ind].m_SpriteState == SpriteState.Available)
                        {
                            m_sprites[ind].m_velocity_cartesian = new Vector3(velocities[velCount2Use], 0);
                            m_sprites[ind].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, fuseDly, offset);
                            m_sprites[ind].Rotate(SpriteBase.Axis.Z, rotationZ);
                            m_sprites[ind].m_SpriteRange.Range = detonationRange;

                            shotsToFire--;
                            velCount2Use++;
                            fuseDly += fuseDelay;
                            if (shotsToFire <= 0)
                            {
                                break;
                            }
                        }

                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
    }
}
