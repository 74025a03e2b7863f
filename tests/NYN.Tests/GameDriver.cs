using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NORBETRO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NYN.Tests
{
    /// <summary>
    /// Runs the game as Program.Main starts it, one frame at a time with its game clock advanced by 1/60 s a frame,
    /// and presses the buttons of a virtual controller on PlayerIndex.One
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern void SDL_JoystickUpdate();

        /// <summary>
        /// Update and Draw are protected on Game, so reflection lets the driver step frames itself
        /// instead of calling Run.
        /// </summary>
        static readonly MethodInfo s_update = typeof(Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo s_draw = typeof(Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// This is integer division: 10,000,000 / 60 = 166,666 ticks, about 16.67 ms.
        /// </summary>
        static readonly TimeSpan s_frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        public readonly Main Game;
        readonly IntPtr m_pad;
        TimeSpan m_total;
        int m_frame;

        // the game clock
        public TimeSpan Now { get { return m_total; } }

        // draw one frame in so many (long runs of the game draw less often)
        public int DrawEvery = 1;

        public GameDriver()
        {
            Game = new Main();
            Game.Components.Add(new KeyboardGamePad(Game));
            // The driver's own virtual pad has 6 axes and 15 buttons, the count s_buttons indexes.
            m_pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            // The triggers rest at short.MinValue, the same rest value Hold restores for axes 4
            // and 5.
            SDL_JoystickSetVirtualAxis(m_pad, 4, short.MinValue);
            SDL_JoystickSetVirtualAxis(m_pad, 5, short.MinValue);
            Game.RunOneFrame();
            Game.RunOneFrame();
            Frames(10);
            TitleScreenAtStart = !Get<bool>("_ShowTitleMenu") && Main._networkHelper.NetworkSession == null && Get<string>("_errorMessage") == "";
            // This is captured once, because MatchTests clear the static error log in each
            // constructor.
            ErrorsAtStart = UnexpectedErrors();
        }

        // what the game showed and reported right after it started
        public readonly bool TitleScreenAtStart;
        public readonly string[] ErrorsAtStart;

        /// <summary>
        /// Runs n frames: Update then Draw, as the game loop does
        /// </summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // This pumps SDL so values set since the last frame reach this frame's Update.
                SDL_JoystickUpdate();
                m_total += s_frame;
                GameTime time = new GameTime(m_total, s_frame);
                s_update.Invoke(Game, new object[] { time });
                // m_frame counts across calls, so with DrawEvery 10 every tenth frame overall is
                // drawn, not every tenth frame of this call.
                if (++m_frame % DrawEvery == 0)
                    s_draw.Invoke(Game, new object[] { time });
            }
        }

        public void Seconds(double seconds)
        {
            // The count is truncated: 1.1 s gives 66 frames, and less than 1/60 s gives none.
            Frames((int)(seconds * 60));
        }

        /// <summary>
        /// Runs frames until the condition holds; false when it did not within the time given
        /// </summary>
        public bool Until(Func<bool> condition, double seconds)
        {
            // The condition is checked before each frame and once after the last, so one already
            // true returns without running a frame.
            for (int i = 0; i < seconds * 60; i++)
            {
                if (condition())
                    return true;
                Frames(1);
            }
            return condition();
        }

        /// <summary>
        /// Holds the button for two frames, then lets it go for two
        /// </summary>
        public void Press(Buttons button)
        {
            // The position in s_buttons is the SDL button number; a button not listed gives -1.
            int sdlButton = Array.IndexOf(s_buttons, button);
            SDL_JoystickSetVirtualButton(m_pad, sdlButton, 1);
            Frames(2);
            SDL_JoystickSetVirtualButton(m_pad, sdlButton, 0);
            Frames(2);
        }

        /// <summary>
        /// Holds an axis (0/1 left stick, 4/5 triggers) at a value for the given frames, then lets it go
        /// </summary>
        public void Hold(int axis, short value, int frames)
        {
            // Sticks rest at 0, and triggers (axes 4 and 5) rest at short.MinValue.
            short rest = axis >= 4 ? short.MinValue : (short)0;
            SDL_JoystickSetVirtualAxis(m_pad, axis, value);
            Frames(frames);
            SDL_JoystickSetVirtualAxis(m_pad, axis, rest);
            Frames(2);
        }

        static readonly Buttons[] s_buttons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start, Buttons.LeftStick,
            Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        /// <summary>
        /// From wherever the game is: out of any session, signed in, on the title menu's main menu
        /// </summary>
        public void ToTitleMenu()
        {
            if (Main._networkHelper.NetworkSession != null)
            {
                Call("QuitGame", false);
                Frames(5);
            }
            if (Get<bool>("_ShowMatchStats"))
            {
                Seconds(1.1);
                Press(Buttons.A);
            }
            if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count == 0)
                Press(Buttons.BigButton);
            Until(() => Get<bool>("_SplashScreenShown"), 10);
            if (!Get<bool>("_ShowTitleMenu"))
                Press(Buttons.Start);
            // This is set directly, whatever menu the title screen was left on.
            Set("_enum_titleMenu", Main.TitleMenus.MainMenu);
            Seconds(1.1);
        }

        /// <summary>
        /// When the game asks who plays, player one joins (Start) and goes on (A)
        /// </summary>
        public void JoinIfAsked()
        {
            Seconds(1.1);
            if (Get<bool>("_showChooseLocalPlayers"))
            {
                Press(Buttons.Start);
                Press(Buttons.A);
            }
        }

        public T Get<T>(string field)
        {
            FieldInfo info = typeof(Main).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            // The cast unboxes, so T must be the exact field type for value types. An unknown name
            // leaves info null and throws.
            return (T)info.GetValue(info.IsStatic ? null : Game);
        }

        public void Set(string field, object value)
        {
            FieldInfo info = typeof(Main).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            info.SetValue(info.IsStatic ? null : Game, value);
        }

        public object Call(string method, params object[] args)
        {
            // This takes the first method with that name and parameter count; argument types are
            // not compared.
            return typeof(Main).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length)
                .Invoke(Game, args);
        }

        /// <summary>
        /// The errors the game reported, but the documented absent effects and audio
        /// </summary>
        public static string[] UnexpectedErrors()
        {
            string[] documented = { "shaders\\PointSprite", "Texture2DEffects\\refraction", "Shaders\\BasicShader", "norbetroBank.xgs", "Sound_StartMusic" };
            // Matching is by substring, so any message containing one of these names is left out.
            return SharedCode.Error._XBOXErrorLog.Where(e => !documented.Any(e.Contains)).ToArray();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    /// <summary>
    /// One GameDriver, and so one game, serves every class in the "Game" collection.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameDriver> { }
}
