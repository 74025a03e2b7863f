using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using SharedCode.Waypoints;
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
        TimeSpan m_time = TimeSpan.FromSeconds(100);

        public SharedCodeTests(GameDriver game)
        {
            SharedCode.Error._XBOXErrorLog.Clear(); // each test looks at the errors of its own run
            m_game = game;
        }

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
            fade.FadeStateChanged += (sender, newState, lastState, time) => states.Add(newState);

            fade.StartFadeOut(Tick(0), 10, 255, 0, 51);
            for (int i = 0; i < 8; i++)
                fade.Update(Tick(10));
            Assert.Equal(0, fade.CurrentAlpha);
            Assert.Equal(ScreenFade.FadeState.Ended, fade.CurrentState);

            fade.StartFadeIn(Tick(0), 10, 0, 200, 100);
            fade.Update(Tick(10));
            Assert.Equal(100, fade.CurrentAlpha);
            fade.Update(Tick(5));
            Assert.Equal(100, fade.CurrentAlpha); // not yet time for the next step
            for (int i = 0; i < 3; i++)
                fade.Update(Tick(10));
            Assert.Equal(200, fade.CurrentAlpha);
            Assert.Equal(new[] { ScreenFade.FadeState.FadingOut, ScreenFade.FadeState.Ended, ScreenFade.FadeState.FadingIn, ScreenFade.FadeState.Ended }, states);

            fade.BeginDraw(Shared.GraphicsDevice);
            fade.EndDraw(Shared.GraphicsDevice);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void Timer_RaisesItsEventWhenTheFuseHasBurnt()
        {
            Tick(0);
            SharedCode.Timer once = new SharedCode.Timer();
            SharedCode.Timer continuous = new SharedCode.Timer(true);
            int ended = 0;
            once.TimerEnded += sender => ended++;
            continuous.TimerEnded += sender => ended += 10;
            once.Start(100);
            continuous.Start(100);

            Tick(60);
            Assert.False(once.Update());
            Assert.False(continuous.Update());
            Tick(60);
            Assert.True(once.Update());
            Assert.True(continuous.Update());
            Assert.Equal(11, ended);
            Assert.False(once.m_Enabled);

            Tick(120);
            Assert.False(once.Update());
            Assert.True(continuous.Update());
            Assert.Equal(21, ended);
        }

        [Fact]
        public void Coordinates_ConvertBetweenScreenPixelsAndTheWorld()
        {
            Rectangle screen = Shared.mBounds2D_Screen;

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

            Assert.True(Shared.CheckCollisionRotatedRectangles(a, 0f, new Rectangle(50, 10, 20, 20), 0f, out point));
            Assert.False(Shared.CheckCollisionRotatedRectangles(a, 0f, new Rectangle(50, 60, 20, 20), 0f, out point));
            // turned a quarter about its corner, the bar points down across the second rectangle
            // turned a quarter clockwise about its corner, the bar hangs down from it, across the second rectangle's edge
            Assert.True(Shared.CheckCollisionRotatedRectangles(a, MathHelper.PiOver2, new Rectangle(-5, 50, 20, 10), 0f, out point));
            Assert.False(Shared.CheckCollisionRotatedRectangles(a, MathHelper.PiOver2, new Rectangle(50, 5, 20, 10), 0f, out point));
        }

        [Fact]
        public void Waypoints_MoveTheSpriteThroughThemInOrder()
        {
            WaypointListSettings route = new WaypointListSettings();
            route.m_behaviorType = BehaviorType.Linear;
            route.m_waypoints.AddRange(new[] { new Vector2(200, 100), new Vector2(200, 300) });
            SpriteSettings settings = new SpriteSettings(true);
            settings.m_WaypointListSettings = route;
            SpriteBase sprite = new SpriteBase(settings, null);
            sprite.Position_Polar = new Vector2(100, 100);
            sprite.m_SpriteState = SpriteState.Active;
            sprite.m_WaypointManager.waypointList.LoadContent();

            List<Vector2> reached = new List<Vector2>();
            for (int i = 0; i < 60 * 10 && sprite.m_WaypointManager.waypointList.Count > 0; i++)
            {
                int before = sprite.m_WaypointManager.waypointList.Count;
                Vector2 next = sprite.m_WaypointManager.waypointList.Peek();
                sprite.Update(Tick(1000.0 / 60).ElapsedGameTime);
                if (sprite.m_WaypointManager.waypointList.Count < before)
                    reached.Add(next);
            }

            Assert.Equal(route.m_waypoints, reached);
            Assert.True(Vector2.Distance(sprite.Position_Polar, new Vector2(200, 300)) < route.AtDestinationLimit + 5);
        }
    
        SpriteBase NewSprite(SpriteType type, SpriteType collidesWith, Vector2 position)
        {
            SpriteSettings settings = new SpriteSettings(true);
            settings.m_SpriteType = type;
            settings.m_CollidesWith = collidesWith;
            settings.m_AnimationSettings_Update.m_texturePath = "WhiteBox";
            settings.m_AnimationSettings_Update.m_frameWidth = 40;
            settings.m_AnimationSettings_Update.m_frameHeight = 40;
            settings.m_AnimationSettings_Update.m_frameCount = 1;
            SpriteBase sprite = new SpriteBase(settings, null);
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
            SpriteBase player = NewSprite(SpriteType.Player, SpriteType.Enemy, new Vector2(300, 300));
            SpriteBase enemy = NewSprite(SpriteType.Enemy, SpriteType.Player, new Vector2(320, 310));
            SpriteBase farAway = NewSprite(SpriteType.Enemy, SpriteType.Player, new Vector2(700, 300));
            try
            {
                Assert.Equal(new Rectangle(0, 0, 40, 40), player.Dimensions); // the size of its animation's frames

                Shared.mCollisionManager.Update();

                Assert.Same(enemy, player.m_LastCollider);
                Assert.Same(player, enemy.m_LastCollider);
                Assert.Null(farAway.m_LastCollider);
            }
            finally
            {
                player.m_SpriteState = enemy.m_SpriteState = farAway.m_SpriteState = SpriteState.Dead;
            }
        }
    
        ScrollingBackgroundLayer NewLayer(ScrollingBackgroundLayer.LastFrameAction lastFrameAction)
        {
            BackgroundFrameSettings frame = new BackgroundFrameSettings("WhiteBox", SpriteEffects.None);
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
            looping.FrameStarted += (sender, index) => reached.Add(index);
            stopping.LastFrameEnded += sender => ended++;

            for (int i = 0; i < 400; i++)
            {
                GameTime time = Tick(10);
                looping.Update(time.ElapsedGameTime, 5f);
                stopping.Update(time.ElapsedGameTime, 5f);
            }

            // 400 steps of 5 pixels cross twenty frames of 100: the looping layer wraps its three frames round and goes on
            Assert.True(looping.m_ScrollingEnabled);
            Assert.Equal(new[] { 1, 2 }, reached);
            BackgroundFrame[] frames = (BackgroundFrame[])typeof(ScrollingBackgroundLayer)
                .GetField("m_BackgroundFrames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(looping);
            Assert.All(frames, f => Assert.InRange(f.m_currentPosition.X, -100f, 300f));
            Assert.False(stopping.m_ScrollingEnabled);
            Assert.Equal(1, ended);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }
    }
}
