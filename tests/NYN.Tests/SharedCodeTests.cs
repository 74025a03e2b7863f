/*
 * Checks SharedCode's parts one at a time or in small groups, using the shared graphics device and
 * Shared.mGameTime. It covers screen fades, timers, coordinate conversion, rotated-rectangle
 * collision, waypoint routes, the collision manager, sprite pools, weapons, particle bursts,
 * lasers and scrolling backgrounds. Time is driven by hand: Tick adds to the test's own clock and
 * writes it into Shared.mGameTime before each update, so timers and fades see exactly the steps
 * the test chooses. Drawing is checked by rendering onto a black target and reading the pixels
 * back, and most tests end by requiring that no unexpected error was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using SharedCode.Particles2D;
using SharedCode.Waypoints;
using SharedCode.Weapons;
using Xunit;

namespace NYN.Tests
{
    /// <summary>
    /// The jobs of the SharedCode library, through its own classes as the game's GameBase joins them
    /// </summary>
    [Collection("Game")]
    public class SharedCodeTests
    {
        readonly GameDriver m_game;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test's clock starts at 100 seconds
        /// and only Tick moves it.
        /// </summary>
        TimeSpan m_time = TimeSpan.FromSeconds(100);

        public SharedCodeTests(GameDriver game)
        {
            SharedCode.Error._XBOXErrorLog.Clear(); // each test looks at the errors of its own run
            m_game = game;
        }

        /// <summary>
        /// Advances the clock by the given milliseconds and publishes it as Shared.mGameTime, with
        /// that same span as the elapsed time. Tick(0) sets the time without moving it.
        /// </summary>
        GameTime Tick(double milliseconds)
        {
            m_time += TimeSpan.FromMilliseconds(milliseconds);
            Shared.mGameTime = new GameTime(m_time, TimeSpan.FromMilliseconds(milliseconds));
            return Shared.mGameTime;
        }

        [Fact]
        public void ScreenFade_FadesOutAndInRaisingItsStateChanges()
        {
            RenderTarget2D target = new RenderTarget2D(Shared.GraphicsDevice, 64, 64);
            ScreenFade fade = new ScreenFade(target, 255);
            List<ScreenFade.FadeState> states = new List<ScreenFade.FadeState>();
            // Only the new state is kept, to check the order of changes at the end.
            fade.FadeStateChanged += (sender, newState, lastState, time) => states.Add(newState);

            // The test expects 255 to reach 0 and the Ended state within eight updates of 10 ms;
            // at 51 a step, that is five steps.
            fade.StartFadeOut(Tick(0), 10, 255, 0, 51);
            for (int i = 0; i < 8; i++)
                fade.Update(Tick(10));
            Assert.Equal(0, fade.CurrentAlpha);
            Assert.Equal(ScreenFade.FadeState.Ended, fade.CurrentState);

            // Fading in from 0 to 200 by 100: the first 10 ms gives 100, a 5 ms update is too
            // short for the next step, and later updates reach 200 without passing it.
            fade.StartFadeIn(Tick(0), 10, 0, 200, 100);
            fade.Update(Tick(10));
            Assert.Equal(100, fade.CurrentAlpha);
            fade.Update(Tick(5));
            Assert.Equal(100, fade.CurrentAlpha); // not yet time for the next step
            for (int i = 0; i < 3; i++)
                fade.Update(Tick(10));
            Assert.Equal(200, fade.CurrentAlpha);
            Assert.Equal(new[] { ScreenFade.FadeState.FadingOut, ScreenFade.FadeState.Ended, ScreenFade.FadeState.FadingIn, ScreenFade.FadeState.Ended }, states);

            // Drawing through the fade's target must log no error.
            fade.BeginDraw(Shared.GraphicsDevice);
            fade.EndDraw(Shared.GraphicsDevice);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void Timer_RaisesItsEventWhenTheFuseHasBurnt()
        {
            Tick(0);
            SharedCode.Timer once = new SharedCode.Timer();
            // true makes the timer continuous, so the test expects it to fire again after its
            // first fuse while the plain one disables itself.
            SharedCode.Timer continuous = new SharedCode.Timer(true);
            int ended = 0;
            once.TimerEnded += sender => ended++;
            // The handlers add 1 and 10, so the total shows which timers fired: 11 means both, and
            // 21 means one more from the continuous timer.
            continuous.TimerEnded += sender => ended += 10;
            once.Start(100);
            continuous.Start(100);

            // At 60 ms the 100 ms fuse has not burnt; at 120 ms both timers fire.
            Tick(60);
            Assert.False(once.Update());
            Assert.False(continuous.Update());
            Tick(60);
            Assert.True(once.Update());
            Assert.True(continuous.Update());
            Assert.Equal(11, ended);
            Assert.False(once.m_Enabled);

            // By 240 ms the continuous timer has burnt again while the disabled one stays silent.
            Tick(120);
            Assert.False(once.Update());
            Assert.True(continuous.Update());
            Assert.Equal(21, ended);
            Tick(60);
            Assert.False(continuous.Update()); // once a fuse, not every frame after the first

            SharedCode.Timer thrice = new SharedCode.Timer();
            // A 100 ms fuse set to fire three times. Five updates of 120 ms give five chances, and
            // exactly three may fire before the timer disables itself.
            thrice.Start(m_time, 100, 3);
            int fired = 0;
            for (int i = 0; i < 5; i++)
            {
                Tick(120);
                if (thrice.Update())
                    fired++;
            }
            Assert.Equal(3, fired);
            Assert.False(thrice.m_Enabled);
        }

        [Fact]
        public void Coordinates_ConvertBetweenScreenPixelsAndTheWorld()
        {
            Rectangle screen = Shared.mBounds2D_Screen;

            // Screen coordinates run from 0 to 1 across the screen's pixel size, so (0.5, 0.25) is
            // half the width and a quarter of the height. The screen's centre is the 3D origin,
            // and a pixel converted to 3D and back must return unchanged.
            Assert.Equal(new Vector2(screen.Width / 2f, screen.Height / 4f), Shared.Coordinates_ScreenToPixels_Vector2(new Vector2(0.5f, 0.25f)));
            Assert.Equal(new Vector2(0.5f, 0.25f), Shared.Coordinates_PixelsToScreen_Vector2(new Vector2(screen.Width / 2f, screen.Height / 4f)));
            Assert.Equal(Vector3.Zero, Shared.Calculate3DCoordinates(new Vector2(screen.Width / 2f, screen.Height / 2f)));
            Vector2 pixel = new Vector2(10, 20);
            Assert.Equal(pixel, Shared.Calculate2DCoordinates(Shared.Calculate3DCoordinates(pixel)));
        }

        [Fact]
        public void RotatedRectangles_IntersectOnlyWhenTheyOverlap()
        {
            Vector2? point;
            Rectangle a = new Rectangle(0, 0, 100, 20);

            // A 100 × 20 bar at the origin: a square at (50, 10) overlaps its lower half, while
            // one at (50, 60) lies below it.
            Assert.True(Shared.CheckCollisionRotatedRectangles(a, 0f, new Rectangle(50, 10, 20, 20), 0f, out point));
            Assert.False(Shared.CheckCollisionRotatedRectangles(a, 0f, new Rectangle(50, 60, 20, 20), 0f, out point));
            // turned a quarter about its corner, the bar points down across the second rectangle
            // turned a quarter clockwise about its corner, the bar hangs down from it, across the second rectangle's edge
            Assert.True(Shared.CheckCollisionRotatedRectangles(a, MathHelper.PiOver2, new Rectangle(-5, 50, 20, 10), 0f, out point));
            // The unturned bar would cover (50, 5), so this miss shows that the rotation is
            // applied.
            Assert.False(Shared.CheckCollisionRotatedRectangles(a, MathHelper.PiOver2, new Rectangle(50, 5, 20, 10), 0f, out point));
        }

        [Fact]
        public void Waypoints_MoveTheSpriteThroughThemInOrder()
        {
            WaypointListSettings route = new WaypointListSettings();
            route.m_behaviorType = BehaviorType.Linear;
            // A linear route through two points, starting from (100, 100). The list is loaded
            // before the loop reads it.
            route.m_waypoints.AddRange(new[] { new Vector2(200, 100), new Vector2(200, 300) });
            SpriteSettings settings = new SpriteSettings(true);
            settings.m_WaypointListSettings = route;
            SpriteBase sprite = new SpriteBase(settings, null);
            sprite.Position_Polar = new Vector2(100, 100);
            sprite.m_SpriteState = SpriteState.Active;
            sprite.m_WaypointManager.waypointList.LoadContent();

            List<Vector2> reached = new List<Vector2>();
            // Runs at most ten seconds of 1/60 s frames, stopping early once every waypoint is
            // reached.
            for (int i = 0; i < 60 * 10 && sprite.m_WaypointManager.waypointList.Count > 0; i++)
            {
                int before = sprite.m_WaypointManager.waypointList.Count;
                Vector2 next = sprite.m_WaypointManager.waypointList.Peek();
                sprite.Update(Tick(1000.0 / 60).ElapsedGameTime);
                // A waypoint counts as reached when the list shrinks during an update; the point
                // peeked before that update is the one removed.
                if (sprite.m_WaypointManager.waypointList.Count < before)
                    reached.Add(next);
            }

            Assert.Equal(route.m_waypoints, reached);
            // The sprite must end within the route's AtDestinationLimit of the last point, with 5
            // pixels to spare.
            Assert.True(Vector2.Distance(sprite.Position_Polar, new Vector2(200, 300)) < route.AtDestinationLimit + 5);
        }
    
        // a sprite whose body is a one-frame 40x40 animation that does not loop
        static SpriteSettings BoxSettings(SpriteType type, SpriteType collidesWith)
        {
            SpriteSettings settings = new SpriteSettings(true);
            settings.m_SpriteType = type;
            settings.m_CollidesWith = collidesWith;
            settings.m_AnimationSettings_Update.m_texturePath = "WhiteBox";
            settings.m_AnimationSettings_Update.m_frameWidth = 40;
            settings.m_AnimationSettings_Update.m_frameHeight = 40;
            settings.m_AnimationSettings_Update.m_frameCount = 1;
            return settings;
        }

        /// <summary>
        /// Makes an active sprite that counts as already on screen and registers it with the shared
        /// collision manager. Callers mark it Dead afterwards.
        /// </summary>
        SpriteBase NewSprite(SpriteType type, SpriteType collidesWith, Vector2 position)
        {
            SpriteBase sprite = new SpriteBase(BoxSettings(type, collidesWith), null);
            sprite.Position_Polar = position;
            sprite.m_SpriteState = SpriteState.Active;
            sprite.m_HasEnteredScreen = true;
            Shared.mCollisionManager.AddSpriteBase(sprite);
            return sprite;
        }

        [Fact]
        public void CollisionManager_ReportsACollisionBetweenTwoActiveSprites()
        {
            Tick(1000);
            // Boxes 40 pixels wide: player and enemy are 20 and 10 pixels apart on each axis, so
            // they overlap, while the sprite at x 700 is 400 pixels away.
            SpriteBase player = NewSprite(SpriteType.Player, SpriteType.Enemy, new Vector2(300, 300));
            SpriteBase enemy = NewSprite(SpriteType.Enemy, SpriteType.Player, new Vector2(320, 310));
            SpriteBase farAway = NewSprite(SpriteType.Enemy, SpriteType.Player, new Vector2(700, 300));
            try
            {
                Assert.Equal(new Rectangle(0, 0, 40, 40), player.Dimensions); // the size of its animation's frames

                Shared.mCollisionManager.Update();

                // Each sprite of the pair must record the other as its last collider, and the
                // distant one must have none.
                Assert.Same(enemy, player.m_LastCollider);
                Assert.Same(player, enemy.m_LastCollider);
                Assert.Null(farAway.m_LastCollider);
            }
            finally
            {
                // The sprites stay registered with the shared manager, so they are marked Dead for
                // the tests that follow.
                player.m_SpriteState = enemy.m_SpriteState = farAway.m_SpriteState = SpriteState.Dead;
            }
        }
    
        // the sprites of a caller's pool
        class PooledSprite : SpriteBase, ISpriteBase
        {
            public PooledSprite(SpriteSettings settings, SpriteManagerBase manager) : base(settings, manager) { }
            /// <summary>
            /// Forwards to DeactivateSpriteBase. The pool test expects this to return the sprite to
            /// Available.
            /// </summary>
            public void Deactivate(bool bypassDeactivateSound) { DeactivateSpriteBase(bypassDeactivateSound); }
            public void ResetWeapons() { }
        }

        /// <summary>
        /// Advances the clock one 1/60 s frame at a time and updates every sprite with that frame's
        /// elapsed time.
        /// </summary>
        void UpdateFrames(int frames, IEnumerable<SpriteBase> sprites)
        {
            for (int i = 0; i < frames; i++)
            {
                TimeSpan elapsed = Tick(1000.0 / 60).ElapsedGameTime;
                foreach (SpriteBase sprite in sprites)
                    sprite.Update(elapsed);
            }
        }

        // draws on a black screen as the caller's Draw does, and reads the screen back
        static Color[] DrawOnBlack(Action draw)
        {
            Rectangle screen = Shared.mBounds2D_Screen;
            // The target matches the screen's size so that pixel indices line up with screen
            // positions.
            using (RenderTarget2D target = new RenderTarget2D(Shared.GraphicsDevice, screen.Width, screen.Height))
            {
                Shared.GraphicsDevice.SetRenderTarget(target);
                Shared.GraphicsDevice.Clear(Color.Black);
                draw();
                // The render target is reset to the back buffer before its pixels are read.
                Shared.GraphicsDevice.SetRenderTarget(null);
                Color[] pixels = new Color[screen.Width * screen.Height];
                target.GetData(pixels);
                return pixels;
            }
        }

        static bool Lit(Color[] pixels, Vector2 at)
        {
            // Uses a row-major index, y times the screen width plus x. A pixel is lit if anything
            // other than black was drawn there.
            return pixels[(int)at.Y * Shared.mBounds2D_Screen.Width + (int)at.X] != Color.Black;
        }

        [Fact]
        public void SpritePool_ActivatesTwoSpritesThatAreDrawnThenRecyclesThem()
        {
            Tick(1000);
            SpriteSettings settings = BoxSettings(SpriteType.Enemy, SpriteType.Player);
            settings.m_AnimationSettings_Update.m_frameMilliseconds = 50; // its one frame has played after 50 ms
            SpriteManagerBase pool = new SpriteManagerBase(settings);
            // One pool and its texture; each sprite loads the pool's texture.
            pool.LoadContent();
            PooledSprite[] sprites = new PooledSprite[3];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = new PooledSprite(settings, pool);
                sprites[i].LoadContent(null, pool.m_animationTexture_Update);
                // The sprites sit at x 200, 400 and 600 on row 300, each further from the next
                // than a 40-pixel box is wide.
                sprites[i].Position_Polar = new Vector2(200 + 200 * i, 300);
            }
            Action draw = () =>
            {
                Shared.mSpriteBatch.Begin();
                foreach (PooledSprite sprite in sprites)
                    sprite.Draw2DContent();
                Shared.mSpriteBatch.End();
            };

            // two come alive on their fuse and are drawn as long as they are active
            sprites[0].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, 20);
            sprites[1].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, 20);
            // Twenty frames, about 333 ms, outlast the 20 ms fuse. The third sprite's timer is
            // never started, so it stays Available.
            UpdateFrames(20, sprites);
            Assert.Equal(new[] { SpriteState.Active, SpriteState.Active, SpriteState.Available }, sprites.Select(s => s.m_SpriteState));
            Color[] screen = DrawOnBlack(draw);
            // The pixel at each sprite's position is lit only for the two active ones.
            Assert.Equal(new[] { true, true, false }, sprites.Select(s => Lit(screen, s.Position_Polar)));

            // recycled, they are not drawn, and the pool activates one again
            sprites[0].Deactivate(false);
            sprites[1].Deactivate(false);
            // After deactivation all three are Available and nothing is drawn at their positions.
            Assert.All(sprites, s => Assert.Equal(SpriteState.Available, s.m_SpriteState));
            screen = DrawOnBlack(draw);
            Assert.DoesNotContain(true, sprites.Select(s => Lit(screen, s.Position_Polar)));
            // Restarting one timer brings that sprite back to be drawn again.
            sprites[1].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, 20);
            UpdateFrames(20, sprites);
            Assert.True(Lit(DrawOnBlack(draw), sprites[1].Position_Polar));
            sprites[1].Deactivate(true);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void Weapon_FiresTwoShotsThatFlyTheirRangeAndAreRecycled()
        {
            Tick(1000);
            SpriteBase gunner = new SpriteBase(BoxSettings(SpriteType.Player, SpriteType.Enemy), null);
            gunner.Position_Polar = new Vector2(300, 600);
            SpriteSettings bullet = BoxSettings(SpriteType.Player, SpriteType.Enemy);
            bullet.m_isWeapon = true;
            // Bullets are 40-pixel boxes with a fire delay of 500 ms.
            bullet.m_fireDelay = 500;
            WeaponManagerBase gun = new WeaponManagerBase(gunner, new WeaponManagerSettings(3, Vector3.Zero, bullet, null, 0));
            gun.LoadContent();
            Dictionary<SpriteBase, float> flown = new Dictionary<SpriteBase, float>();
            foreach (SpriteBase shot in gun.m_sprites)
            {
                shot.LoadContent(null, gun.m_animationTexture_Update);
                // Records how far from the gunner's centre each shot was when it hit its range,
                // then recycles the shot.
                shot.m_SpriteRange.SpriteRangeHit += (SpriteRange sender, ref SpriteBase owner, Vector3 position) =>
                {
                    flown[owner] = Vector2.Distance(owner.Center_Polar, gunner.Center_Polar);
                    ((WeaponBase)owner).Deactivate(true);
                };
            }

            // two shots, then none while the fire delay runs
            gun.Fire(new Vector3(0, 300, 0), 2, Vector3.Zero, 0, 0, 100);
            gun.Fire(new Vector3(0, 300, 0), 2, Vector3.Zero, 0, 0, 100);
            // The second call comes within the 500 ms delay, so only two shots are queued.
            Assert.Equal(2, gun.m_sprites.Count(s => s.m_SpriteState == SpriteState.Queued));

            // Sixty frames, one second, in which both shots must reach their range.
            UpdateFrames(60, gun.m_sprites);
            Assert.Equal(2, flown.Count);
            // Each shot must stop between 100 and 130 pixels from the gunner.
            Assert.All(flown.Values, distance => Assert.InRange(distance, 100f, 130f)); // its range, from where it was launched
            // Both recycled shots, and the third that was never fired, must be Available.
            Assert.All(gun.m_sprites, s => Assert.Equal(SpriteState.Available, s.m_SpriteState));
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void ParticleBurst_IsAddedWhileThePoolHasFreeParticles()
        {
            PS2DSettings settings = new PS2DSettings();
            settings.m_NumParticles = new EZFX.SharedCode.MinMax(20);
            settings.m_Lifetime = new EZFX.SharedCode.MinMaxF(1f);
            // Twenty particles a burst with a lifetime of 1. The system is built with 2, and the
            // test expects room for exactly two bursts, 40 particles.
            ParticleSystem2D burst = new ParticleSystem2D(settings, 2);
            burst.Initialize();
            // Counts the active particles by reading the private particles array through
            // reflection.
            Func<int> alive = () => ((Particle[])typeof(ParticleSystem2D)
                .GetField("particles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(burst)).Count(p => p.m_active);

            Assert.True(burst.AddParticles(new Vector2(100, 100)));
            Assert.True(burst.AddParticles(new Vector2(200, 100)));
            Assert.Equal(40, alive());
            Assert.False(burst.AddParticles(new Vector2(300, 100))); // the pool is used up
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void Laser_HitsATargetOnItsDrawnBeamAndNotOneOffIt()
        {
            Tick(1000);
            SpriteSettings settings = new SpriteSettings(true);
            settings.m_SpriteType = SpriteType.Player;
            // A 300-pixel beam at a quarter of π, or 45 degrees.
            settings.m_LaserSettings = new SharedCode.LightningEffects.LaserSettings { m_angle = MathHelper.PiOver4, m_length = 300 };
            SpriteBase gunner = new SpriteBase(settings, null);
            gunner.LoadContent(null);
            gunner.Position_Polar = new Vector2(200, Shared.mBounds2D_Screen.Height / 2);
            gunner.m_SpriteState = SpriteState.Active;
            // One update before the beam is drawn.
            gunner.Update(Tick(1000.0 / 60).ElapsedGameTime);

            // a point 200 pixels along the beam at 45 degrees, up-right on screen, and its mirror down-right
            Vector2 upRight = gunner.Position_Polar + new Vector2(141, -141);
            Vector2 downRight = gunner.Position_Polar + new Vector2(141, 141);
            // The beam is drawn with the sprite's own shader onto black and sampled at both
            // points.
            Color[] screen = DrawOnBlack(gunner.Draw3DContentWithInternalShader);
            Assert.True(Lit(screen, upRight));
            Assert.False(Lit(screen, downRight));

            SpriteSettings targetSettings = new SpriteSettings(true);
            targetSettings.m_CollisionRectangle = new Rectangle(0, 0, 20, 20);
            SpriteBase onBeam = new SpriteBase(targetSettings, null);
            onBeam.LoadContent(null);
            // Targets of 20 × 20 placed 10 pixels up and to the left of each point, so each point
            // lies at a target's centre.
            onBeam.Position_Polar = upRight - new Vector2(10, 10);
            SpriteBase offBeam = new SpriteBase(targetSettings, null);
            offBeam.LoadContent(null);
            offBeam.Position_Polar = downRight - new Vector2(10, 10);
            // Collide must follow the beam: the target on it is hit and its mirror is not.
            Assert.True(gunner.Collide(onBeam));
            Assert.False(gunner.Collide(offBeam));
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        ScrollingBackgroundLayer NewLayer(ScrollingBackgroundLayer.LastFrameAction lastFrameAction)
        {
            BackgroundFrameSettings frame = new BackgroundFrameSettings("WhiteBox", SpriteEffects.None);
            // Three copies of the same 100 × 100 frame scrolling right to left. Only the
            // last-frame action differs between the layers a test builds.
            ScrollingBackgroundLayer layer = new ScrollingBackgroundLayer(new[] { frame, frame, frame }, new Rectangle(0, 0, 100, 100),
                new Rectangle(0, 0, 100, 100), Vector2.Zero, ScrollingBackgroundLayer.ScrollDirection.RightToLeft, lastFrameAction, 10);
            layer.LoadContent();
            return layer;
        }

        [Fact]
        public void ScrollingBackground_ScrollsItsFramesAndWrapsOrStopsAtTheLast()
        {
            Tick(0);
            ScrollingBackgroundLayer looping = NewLayer(ScrollingBackgroundLayer.LastFrameAction.Loop);
            ScrollingBackgroundLayer stopping = NewLayer(ScrollingBackgroundLayer.LastFrameAction.Stop);
            List<int> reached = new List<int>();
            int ended = 0;
            // The looping layer records each frame index it starts, and the stopping layer counts
            // how often its last frame ends.
            looping.FrameStarted += (sender, index) => reached.Add(index);
            stopping.LastFrameEnded += sender => ended++;

            // Runs 400 updates of 10 ms at a speed of 5.
            for (int i = 0; i < 400; i++)
            {
                GameTime time = Tick(10);
                looping.Update(time.ElapsedGameTime, 5f);
                stopping.Update(time.ElapsedGameTime, 5f);
            }

            // 400 steps of 5 pixels cross twenty frames of 100: the looping layer wraps its three frames round and goes on
            Assert.True(looping.m_ScrollingEnabled);
            // Only the start of frames 1 and 2 is reported, once each.
            Assert.Equal(new[] { 1, 2 }, reached);
            // Reads the private frame array by reflection. After wrapping, every frame's X must
            // stay between -100 and 300.
            BackgroundFrame[] frames = (BackgroundFrame[])typeof(ScrollingBackgroundLayer)
                .GetField("m_BackgroundFrames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(looping);
            Assert.All(frames, f => Assert.InRange(f.m_currentPosition.X, -100f, 300f));
            // The stopping layer must turn its scrolling off and raise LastFrameEnded exactly
            // once.
            Assert.False(stopping.m_ScrollingEnabled);
            Assert.Equal(1, ended);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }
    }
}
