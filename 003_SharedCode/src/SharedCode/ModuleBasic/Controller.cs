/*
 * Tracks gamepad input for four players as two snapshots per pad, the current frame and the
 * previous one, so callers can tell a fresh press from a held input. Controllers owns one
 * ControllerState per PlayerIndex. Its SetState polls GamePad for each pad into that state's
 * current snapshot, and its EqualizeStates makes each last snapshot hold the current one.
 * IsButtonPressed and IsButtonChanged compare current against last, so the order poll, query,
 * equalize is what makes press detection work. The SetState_Current_* helpers and SetButtonPressed
 * write snapshots directly instead of polling, and failures are logged through Error.Write_Ex
 * rather than thrown.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

#endregion

namespace SharedCode
{
    /// <summary>
    /// Holds the per-player input states in a public dictionary, so callers look a player up
    /// directly, e.g. mKeyValuePairs[PlayerIndex.Two].IsButtonPressed(Buttons.A).
    /// </summary>
    public class Controllers
    {

        #region Members
        public Dictionary<PlayerIndex, ControllerState> mKeyValuePairs;
        #endregion Members

        #region Constructor
        public Controllers()
        {
            mKeyValuePairs = new Dictionary<PlayerIndex, ControllerState>();

            //Initialize the dictionary with a controller state for each
            //available PlayerIndex.
            mKeyValuePairs.Add(PlayerIndex.One, new ControllerState(PlayerIndex.One) );
            mKeyValuePairs.Add(PlayerIndex.Two, new ControllerState(PlayerIndex.Two) );
            mKeyValuePairs.Add(PlayerIndex.Three, new ControllerState(PlayerIndex.Three) );
            mKeyValuePairs.Add(PlayerIndex.Four, new ControllerState(PlayerIndex.Four) );
        }
        #endregion Constructor

        #region Methods
       
        /// <summary>
        /// Reads the live pad state for each of the four entries and stores it as that entry's
        /// current snapshot, leaving last alone. If one read throws, the loop stops there and the
        /// error is logged. Entries after it keep their earlier current snapshot for this call.
        /// </summary>
        public void SetState()
        {
            try
            {
                foreach (KeyValuePair<PlayerIndex, ControllerState> kvp in mKeyValuePairs)
                {
                    kvp.Value.SetState_Current(GamePad.GetState(kvp.Key));
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Run after the frame's input queries. Right after it, IsButtonPressed without auto
        /// returns false for every input, because current and last hold the same values.
        /// </summary>
        public void EqualizeStates()
        {
            try
            {
                foreach (KeyValuePair<PlayerIndex, ControllerState> kvp in mKeyValuePairs)
                {
                    kvp.Value.EqualizeStates();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        #endregion Methods
    }

    /// <summary>
    /// Snapshot pair for one pad. Polling fills only m_current; m_last changes only through
    /// EqualizeStates, SetState_Last or the SetState_Current_* helpers.
    /// </summary>
    public class ControllerState
    {

        #region Members
        /// <summary>
        /// Which pad SetState_Current() polls. It is read at call time, so setting PlayerIndex
        /// retargets the next poll.
        /// </summary>
        private PlayerIndex m_playerIndex;
        private CState m_current;
        private CState m_last;

        #endregion Members

        #region Constructors
        
        public ControllerState()
        {
            //Default constructor, Set to player one controller.
            this.m_playerIndex = PlayerIndex.One;
        }

        public ControllerState(PlayerIndex playerIndex)
        {
            //Set the PlayerIndex on construction.
            this.m_playerIndex = playerIndex;
        }

        #endregion Constructors
        
        #region Properties
        
        /// <summary>
        /// Read-only access to the two snapshots for callers that need raw values such as stick
        /// positions.
        /// </summary>
        public CState CurrentState { get { return this.m_current; } }
        public CState LastState { get { return this.m_last; } }

        public PlayerIndex PlayerIndex
        {
            get { return this.m_playerIndex; }
            set { this.m_playerIndex = value; }
        }

        #endregion Properties
        
        #region Methods

        /// <summary>
        /// Writes the given state into current and forces last to Released. With pressed true, the
        /// next IsButtonPressed(button) reports a fresh press. Only the fourteen digital buttons
        /// handled by SetState_Current_Buttons take effect.
        /// </summary>
        public void SetButtonPressed(Buttons button, bool pressed)
        {
            this.SetState_Current_Buttons(button, (pressed == true) ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released);
        }


        /// <summary>
        /// Integer overload: both values are cast straight to ButtonState without a range check,
        /// with 0 meaning Released and 1 meaning Pressed.
        /// </summary>
        public void SetState_Current_Buttons(Buttons button, short current, short last)
        {
            SetState_Current_Buttons(button, (ButtonState)current, (ButtonState)last);
        }

        /// <summary>
        /// Sets one button in both snapshots at once. The pair (Pressed, Released) makes a press
        /// edge, (Pressed, Pressed) a hold, and (Released, Pressed) a release.
        /// </summary>
        public void SetState_Current_Buttons(Buttons button, ButtonState current, ButtonState last)
        {
            try
            {
                // Only the fourteen digital buttons have cases here. Triggers and stick directions
                // fall through the switch and change nothing, with no error.
                switch (button)
                {
                    case Buttons.A:
                        this.m_current.A = current;
                        this.m_last.A = last;
                        break;
                    case Buttons.B:
                        this.m_current.B = current;
                        this.m_last.B = last;
                        break;
                    case Buttons.X:
                        this.m_current.X = current;
                        this.m_last.X = last;
                        break;
                    case Buttons.Y:
                        this.m_current.Y = current;
                        this.m_last.Y = last;
                        break;
                    case Buttons.Back:
                        this.m_current.Back = current;
                        this.m_last.Back = last;
                        break;
                    case Buttons.Start:
                        this.m_current.Start = current;
                        this.m_last.Start = last;
                        break;
                    case Buttons.DPadDown:
                        this.m_current.DPad_Down = current;
                        this.m_last.DPad_Down = last;
                        break;
                    case Buttons.DPadUp:
                        this.m_current.DPad_Up = current;
                        this.m_last.DPad_Up = last;
                        break;
                    case Buttons.DPadLeft:
                        this.m_current.DPad_Left = current;
                        this.m_last.DPad_Left = last;
                        break;
                    case Buttons.DPadRight:
                        this.m_current.DPad_Right = current;
                        this.m_last.DPad_Right = last;
                        break;
                    case Buttons.RightShoulder:
                        this.m_current.Shoulder_Right = current;
                        this.m_last.Shoulder_Right = last;
                        break;
                    case Buttons.LeftShoulder:
                        this.m_current.Shoulder_Left = current;
                        this.m_last.Shoulder_Left = last;
                        break;
                    case Buttons.LeftStick:
                        this.m_current.ThumbSticks_LeftButton = current;
                        this.m_last.ThumbSticks_LeftButton = last;
                        break;
                    case Buttons.RightStick:
                        this.m_current.ThumbSticks_RightButton = current;
                        this.m_last.ThumbSticks_RightButton = last;
                        break;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }//SetState_Current_Buttons


        /// <summary>
        /// Overwrites both trigger axes in both snapshots, using GamePadTriggers values in the
        /// range 0 to 1.
        /// </summary>
        public void SetState_Current_Triggers(GamePadTriggers current, GamePadTriggers last)
        {
            try
            {
                this.m_current.Triggers_Left = current.Left;
                this.m_current.Triggers_Right = current.Right;
                this.m_last.Triggers_Left = last.Left;
                this.m_last.Triggers_Right = last.Right;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }//SetState_Current_Triggers


        /// <summary>
        /// Same as the trigger version, for both sticks; each Vector2 axis is in the range -1 to 1,
        /// as GamePadThumbSticks reports it.
        /// </summary>
        public void SetState_Current_Thumbsticks(GamePadThumbSticks current, GamePadThumbSticks last)
        {
            try
            {
                this.m_current.ThumbSticks_Left = current.Left;
                this.m_current.ThumbSticks_Right = current.Right;
                this.m_last.ThumbSticks_Left = last.Left;
                this.m_last.ThumbSticks_Right = last.Right;                
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }//SetState_Current_Thumbstick


        /// <summary>
        /// Polls the pad named by m_playerIndex and stores the result as current. Last is not
        /// touched, so EqualizeStates must run between polls for IsButtonPressed to see the
        /// previous frame.
        /// </summary>
        public void SetState_Current()
        {

            SetState_Current(GamePad.GetState(this.m_playerIndex));
        }

        /// <summary>
        /// Copies every button, d-pad direction, trigger and stick value into m_current. Keep it
        /// field-for-field in step with SetState_Last and with the cases in IsButtonPressed and
        /// IsButtonChanged, which read these same fields.
        /// </summary>
        public void SetState_Current(GamePadState state)
        {
            try
            {
                this.m_current.A = state.Buttons.A;
                this.m_current.B = state.Buttons.B;
                this.m_current.X = state.Buttons.X;
                this.m_current.Y = state.Buttons.Y;
                this.m_current.Back = state.Buttons.Back;
                this.m_current.Start = state.Buttons.Start;
                this.m_current.DPad_Down = state.DPad.Down;
                this.m_current.DPad_Up = state.DPad.Up;
                this.m_current.DPad_Left = state.DPad.Left;
                this.m_current.DPad_Right = state.DPad.Right;
                this.m_current.Triggers_Left = state.Triggers.Left;
                this.m_current.Triggers_Right = state.Triggers.Right;
                this.m_current.ThumbSticks_Left = state.ThumbSticks.Left;
                this.m_current.ThumbSticks_Right = state.ThumbSticks.Right;
                this.m_current.Shoulder_Right = state.Buttons.RightShoulder;
                this.m_current.Shoulder_Left = state.Buttons.LeftShoulder;
                this.m_current.ThumbSticks_LeftButton = state.Buttons.LeftStick;
                this.m_current.ThumbSticks_RightButton = state.Buttons.RightStick;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }


        /// <summary>
        /// Mirror of SetState_Current(GamePadState) that writes into m_last. It lets a caller set
        /// the previous snapshot from any GamePadState instead of through EqualizeStates.
        /// </summary>
        public void SetState_Last(GamePadState state)
        {
            try
            {
                this.m_last.A = state.Buttons.A;
                this.m_last.B = state.Buttons.B;
                this.m_last.X = state.Buttons.X;
                this.m_last.Y = state.Buttons.Y;
                this.m_last.Back = state.Buttons.Back;
                this.m_last.Start = state.Buttons.Start;
                this.m_last.DPad_Down = state.DPad.Down;
                this.m_last.DPad_Up = state.DPad.Up;
                this.m_last.DPad_Left = state.DPad.Left;
                this.m_last.DPad_Right = state.DPad.Right;
                this.m_last.Triggers_Left = state.Triggers.Left;
                this.m_last.Triggers_Right = state.Triggers.Right;
                this.m_last.ThumbSticks_Left = state.ThumbSticks.Left;
                this.m_last.ThumbSticks_Right = state.ThumbSticks.Right;
                this.m_last.Shoulder_Right = state.Buttons.RightShoulder;
                this.m_last.Shoulder_Left = state.Buttons.LeftShoulder;
                this.m_last.ThumbSticks_LeftButton = state.Buttons.LeftStick;
                this.m_last.ThumbSticks_RightButton = state.Buttons.RightStick;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// After this, IsButtonChanged returns false for every input until current is written
        /// again.
        /// </summary>
        public void EqualizeStates()
        {
            try { this.m_last = this.m_current; }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Press-edge check only: true just when the input is pressed now and was released in the
        /// last snapshot.
        /// </summary>
        public bool IsButtonPressed(Buttons button)
        {
            return IsButtonPressed(button, false);
        }

        /// <summary>
        /// Returns true when the input is active now and, unless auto is true, was inactive in the
        /// last snapshot; with auto it is true on every frame the input is held. Digital buttons
        /// compare ButtonState, triggers count as active at 0.5 or above, and stick directions
        /// count beyond 0.5 on one axis. Inputs with no case here, or an exception, give false.
        /// </summary>
        public bool IsButtonPressed(Buttons button, bool auto)
        {
            try
            {
                switch (button)
                {
                    case Buttons.A:
                        return (this.m_current.A == ButtonState.Pressed && ((this.m_last.A == ButtonState.Released) ? true : auto));
                    case Buttons.B:
                        return (this.m_current.B == ButtonState.Pressed && ((this.m_last.B == ButtonState.Released) ? true : auto));
                    case Buttons.X:
                        return (this.m_current.X == ButtonState.Pressed && ((this.m_last.X == ButtonState.Released) ? true : auto));
                    case Buttons.Y:
                        return (this.m_current.Y == ButtonState.Pressed && ((this.m_last.Y == ButtonState.Released) ? true : auto));
                    case Buttons.Back:
                        return (this.m_current.Back == ButtonState.Pressed && ((this.m_last.Back == ButtonState.Released) ? true : auto));
                    case Buttons.Start:
                        return (this.m_current.Start == ButtonState.Pressed && ((this.m_last.Start == ButtonState.Released) ? true : auto));
                    case Buttons.DPadDown:
                        return (this.m_current.DPad_Down == ButtonState.Pressed && ((this.m_last.DPad_Down == ButtonState.Released) ? true : auto));
                    case Buttons.DPadUp:
                        return (this.m_current.DPad_Up == ButtonState.Pressed && ((this.m_last.DPad_Up == ButtonState.Released) ? true : auto));
                    case Buttons.DPadLeft:
                        return (this.m_current.DPad_Left == ButtonState.Pressed && ((this.m_last.DPad_Left == ButtonState.Released) ? true : auto));
                    case Buttons.DPadRight:
                        return (this.m_current.DPad_Right == ButtonState.Pressed && ((this.m_last.DPad_Right == ButtonState.Released) ? true : auto));
                    case Buttons.LeftShoulder:
                        return (this.m_current.Shoulder_Left == ButtonState.Pressed && ((this.m_last.Shoulder_Left == ButtonState.Released) ? true : auto));
                    case Buttons.RightShoulder:
                        return (this.m_current.Shoulder_Right == ButtonState.Pressed && ((this.m_last.Shoulder_Right == ButtonState.Released) ? true : auto));
                    case Buttons.LeftStick:
                        return (this.m_current.ThumbSticks_LeftButton == ButtonState.Pressed && ((this.m_last.ThumbSticks_LeftButton == ButtonState.Released) ? true : auto));
                    case Buttons.RightStick:
                        return (this.m_current.ThumbSticks_RightButton == ButtonState.Pressed && ((this.m_last.ThumbSticks_RightButton == ButtonState.Released) ? true : auto));
                    case Buttons.LeftTrigger:
                        // Example: a current trigger of 0.7 with a last value of 0.3 gives true;
                        // 0.7 with a last value of 0.6 gives false unless auto is set. A value of
                        // exactly 0.5 counts as pressed now and also as released before.
                        return (this.m_current.Triggers_Left >= 0.5f && ((this.m_last.Triggers_Left <= 0.5f) ? true : auto));
                    case Buttons.RightTrigger:
                        return (this.m_current.Triggers_Right >= 0.5f && ((this.m_last.Triggers_Right <= 0.5f) ? true : auto));
                    case Buttons.LeftThumbstickLeft:
                        // Stick directions use strict comparisons. A left stick X of -0.8 with a
                        // last X of 0.0 reports LeftThumbstickLeft, while a current X of exactly
                        // -0.5 does not count as pushed.
                        return (this.m_current.ThumbSticks_Left.X < -0.5f && ((this.m_last.ThumbSticks_Left.X > -0.5f) ? true : auto));
                    case Buttons.LeftThumbstickRight:
                        return (this.m_current.ThumbSticks_Left.X > 0.5f && ((this.m_last.ThumbSticks_Left.X < 0.5f) ? true : auto));
                    case Buttons.LeftThumbstickDown:
                        return (this.m_current.ThumbSticks_Left.Y < -0.5f && ((this.m_last.ThumbSticks_Left.Y > -0.5f) ? true : auto));
                    case Buttons.LeftThumbstickUp:
                        return (this.m_current.ThumbSticks_Left.Y > 0.5f && ((this.m_last.ThumbSticks_Left.Y < 0.5f) ? true : auto));
                    case Buttons.RightThumbstickLeft:
                        return (this.m_current.ThumbSticks_Right.X < -0.5f && ((this.m_last.ThumbSticks_Right.X > -0.5f) ? true : auto));
                    case Buttons.RightThumbstickRight:
                        return (this.m_current.ThumbSticks_Right.X > 0.5f && ((this.m_last.ThumbSticks_Right.X < 0.5f) ? true : auto));
                    case Buttons.RightThumbstickDown:
                        return (this.m_current.ThumbSticks_Right.Y < -0.5f && ((this.m_last.ThumbSticks_Right.Y > -0.5f) ? true : auto));
                    case Buttons.RightThumbstickUp:
                        return (this.m_current.ThumbSticks_Right.Y > 0.5f && ((this.m_last.ThumbSticks_Right.Y < 0.5f) ? true : auto));
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return false;
        }

        /// <summary>
        /// True when the input's raw value differs between the two snapshots, in either direction.
        /// For analog inputs any float change counts, even one below the 0.5 press threshold.
        /// </summary>
        public bool IsButtonChanged(Buttons button)
        {
            try
            {
                switch (button)
                {
                    case Buttons.A:
                        return (this.m_current.A != this.m_last.A);
                    case Buttons.B:
                        return (this.m_current.B != this.m_last.B);
                    case Buttons.X:
                        return (this.m_current.X != this.m_last.X);
                    case Buttons.Y:
                        return (this.m_current.Y != this.m_last.Y);
                    case Buttons.Back:
                        return (this.m_current.Back != this.m_last.Back);
                    case Buttons.Start:
                        return (this.m_current.Start != this.m_last.Start);
                    case Buttons.DPadDown:
                        return (this.m_current.DPad_Down != this.m_last.DPad_Down);
                    case Buttons.DPadUp:
                        return (this.m_current.DPad_Up != this.m_last.DPad_Up);
                    case Buttons.DPadLeft:
                        return (this.m_current.DPad_Left != this.m_last.DPad_Left);
                    case Buttons.DPadRight:
                        return (this.m_current.DPad_Right != this.m_last.DPad_Right);
                    case Buttons.LeftShoulder:
                        return (this.m_current.Shoulder_Left != this.m_last.Shoulder_Left);
                    case Buttons.RightShoulder:
                        return (this.m_current.Shoulder_Right != this.m_last.Shoulder_Right);
                    case Buttons.LeftStick:
                        return (this.m_current.ThumbSticks_LeftButton != this.m_last.ThumbSticks_LeftButton);
                    case Buttons.RightStick:
                        return (this.m_current.ThumbSticks_RightButton != this.m_last.ThumbSticks_RightButton);
                    case Buttons.LeftTrigger:
                        return (this.m_current.Triggers_Left != this.m_last.Triggers_Left);
                    case Buttons.RightTrigger:
                        return (this.m_current.Triggers_Right != this.m_last.Triggers_Right);
                    // Both directions on one stick axis test the same value, so LeftThumbstickLeft
                    // and LeftThumbstickRight always agree. The result says the axis moved, not
                    // which way.
                    case Buttons.LeftThumbstickLeft:
                        return (this.m_current.ThumbSticks_Left.X != this.m_last.ThumbSticks_Left.X);
                    case Buttons.LeftThumbstickRight:
                        return (this.m_current.ThumbSticks_Left.X != this.m_last.ThumbSticks_Left.X);
                    case Buttons.LeftThumbstickDown:
                        return (this.m_current.ThumbSticks_Left.Y != this.m_last.ThumbSticks_Left.Y);
                    case Buttons.LeftThumbstickUp:
                        return (this.m_current.ThumbSticks_Left.Y != this.m_last.ThumbSticks_Left.Y);
                    case Buttons.RightThumbstickLeft:
                        return (this.m_current.ThumbSticks_Right.X != this.m_last.ThumbSticks_Right.X);
                    case Buttons.RightThumbstickRight:
                        return (this.m_current.ThumbSticks_Right.X != this.m_last.ThumbSticks_Right.X);
                    case Buttons.RightThumbstickDown:
                        return (this.m_current.ThumbSticks_Right.Y != this.m_last.ThumbSticks_Right.Y);
                    case Buttons.RightThumbstickUp:
                        return (this.m_current.ThumbSticks_Right.Y != this.m_last.ThumbSticks_Right.Y);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return false;
        }


        public bool IsKeyPressed(Keys key, bool auto)
        {
            return false;
        }

        #endregion Methods
    }

}
