/*
 * Holds one snapshot of a gamepad's controls as plain fields: each face button, shoulder, stick
 * click, Back, Start and D-pad direction as a ButtonState, each trigger as a float and each
 * thumbstick as a Vector2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SharedCode
{
    //region CState
    public struct CState
    {
        public ButtonState A;
        public ButtonState B;
        public ButtonState X;
        public ButtonState Y;
        public ButtonState Back;
        public ButtonState Start;
        public ButtonState DPad_Down;
        public ButtonState DPad_Up;
        public ButtonState DPad_Left;
        public ButtonState DPad_Right;
        public ButtonState Shoulder_Left;
        public ButtonState Shoulder_Right;
        public float Triggers_Left;
        public float Triggers_Right;
        public Vector2 ThumbSticks_Left;
        public Vector2 ThumbSticks_Right;
        public ButtonState ThumbSticks_LeftButton;
        public ButtonState ThumbSticks_RightButton;
    }
    //endregion CState
}
