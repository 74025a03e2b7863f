// Stand-in for the Xbox 360 controller, which these machines do not have: when no controller is connected,
// it attaches an SDL virtual game controller for PlayerIndex.One (MonoGame sees it as a connected pad from the
// next frame) and sets its buttons, sticks and triggers from the held keys each Update. A real controller keeps working.
// Keys: arrows = DPad, Enter = A, Escape = B, X = X, Y = Y, Space = Start, Tab = Back, Home = Guide, Q / E = shoulders,
// Z / C = triggers, W A S D = left thumbstick.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.Input
{
    public class KeyboardGamePad : GameComponent
    {
        const string SDL = "libSDL2-2.0.so.0";
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
        const short AXIS_MIN = -32768, AXIS_MAX = 32767;

        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL game controller buttons, in the order SDL gives a virtual controller
        static readonly Keys[] s_buttonKeys =
        {
            Keys.Enter,  // 0 A
            Keys.Escape, // 1 B
            Keys.X,      // 2 X
            Keys.Y,      // 3 Y
            Keys.Tab,    // 4 Back
            Keys.Home,   // 5 Guide
            Keys.Space,  // 6 Start
            Keys.None,   // 7 left stick
            Keys.None,   // 8 right stick
            Keys.Q,      // 9 left shoulder
            Keys.E,      // 10 right shoulder
            Keys.Up,     // 11 DPad up
            Keys.Down,   // 12 DPad down
            Keys.Left,   // 13 DPad left
            Keys.Right,  // 14 DPad right
        };

        IntPtr m_joystick = IntPtr.Zero;

        public KeyboardGamePad(Game game) : base(game) { }

        public override void Initialize()
        {
            try
            {
                if (!GamePad.GetState(PlayerIndex.One).IsConnected)
                {
                    int index = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, s_buttonKeys.Length, 0);
                    if (index >= 0)
                        m_joystick = SDL_JoystickOpen(index);
                }
            }
            catch (Exception)
            {
                // no SDL virtual joystick here: the game reads only a real controller
                m_joystick = IntPtr.Zero;
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (m_joystick != IntPtr.Zero)
            {
                KeyboardState keys = Keyboard.GetState();
                for (int button = 0; button < s_buttonKeys.Length; button++)
                    SDL_JoystickSetVirtualButton(m_joystick, button, (byte)(s_buttonKeys[button] != Keys.None && keys.IsKeyDown(s_buttonKeys[button]) ? 1 : 0));

                SDL_JoystickSetVirtualAxis(m_joystick, 0, Axis(keys, Keys.A, Keys.D));
                SDL_JoystickSetVirtualAxis(m_joystick, 1, Axis(keys, Keys.W, Keys.S));
                SDL_JoystickSetVirtualAxis(m_joystick, 4, keys.IsKeyDown(Keys.Z) ? AXIS_MAX : AXIS_MIN);
                SDL_JoystickSetVirtualAxis(m_joystick, 5, keys.IsKeyDown(Keys.C) ? AXIS_MAX : AXIS_MIN);
            }
            base.Update(gameTime);
        }

        static short Axis(KeyboardState keys, Keys negative, Keys positive)
        {
            return keys.IsKeyDown(negative) ? AXIS_MIN : keys.IsKeyDown(positive) ? AXIS_MAX : (short)0;
        }
    }
}
