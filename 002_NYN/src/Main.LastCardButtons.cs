/*
 * Draws the control hints for the player whose turn it is, and runs the "last card" button-pattern
 * minigame for the Main game class. GenerateLastCard_Pattern fills Server._lastCardPattern with
 * random codes and queues a network message carrying a number of them set by difficulty;
 * GenerateLastCard_Buttons turns those codes into gamepad Buttons. DrawDialog_LastCard shows the
 * pattern held in _LastCardButtons as a blinking dialog. DrawSprite_LastCardPatterns draws each
 * player's entered buttons under their caption and crosses out any that IsLastCardButtonCorrect
 * rejects for their position. The blink counters _lastCardDialogSwitch and _lastCardPatternSwitch
 * advance inside these draw calls, so blink speed follows the draw rate. The two dialog drawers
 * begin and end their own SpriteBatch, while DrawSprite_ControlButtons draws into a batch its
 * caller must already have begun.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using Fonts;

namespace NORBETRO
{
	public partial class Main : SharedCode.GameBase
	{
		#region FrameWork.Static Functions
        /// <summary>
        /// Draws either the turn player's time-limit box or the PLAY/DRAW/HOLD gamepad hints beside
        /// the turn player's icon frame. It draws with Shared.mSpriteBatch but never calls Begin or
        /// End, so the caller must have begun the batch. Positions come from
        /// GetPlayerForIndex(Server._turn), which is the slot whose index matched the player passed
        /// in.
        /// </summary>
        private void DrawSprite_ControlButtons(TimeSpan time, Player player)
        {
            try
            {
                // Nothing is drawn unless every nested guard holds: a deck exists, the given
                // player holds the turn, a card lies on the pile, no card is moving,
                // Server._lastCardPlayedBy is zero and _PlayerOfJoker is null.
                if (_deck != null)
                {
                    if (player.m_index == Server._turn)
                    {
                        if (_deck._cardOnPile != null)
                        {
                            if (_deck._cardMoving == null)
                            {
                                if (Server._lastCardPlayedBy == 0)
                                {
                                    if (_PlayerOfJoker == null)
                                    {
                                        // maxLength is a pixel width: the CPU icon's width scaled
                                        // by _iconScale, plus an 8-pixel margin. For example, a
                                        // 64-pixel icon at scale 0.5 gives 32 + 8 = 40. It is
                                        // added to X positions and taken off the info box width,
                                        // so the panel starts to the right of the icon.
                                        int maxLength = (int)(ImageRectangles.NYN_Images.CPUIcon.Width * _iconScale) + 8;

                                        // Centres the icon frame on the turn player's caption
                                        // point by subtracting half of the frame's scaled width
                                        // and height.
                                        Vector2 framePosition = new Vector2(
                                            GetPlayerForIndex(Server._turn).GetCaptionPosition(true).X - ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale / 2,
                                            GetPlayerForIndex(Server._turn).GetCaptionPosition(true).Y - ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale / 2);

                                        // Moves the frame's left edge past the icon, so the info
                                        // box drawn from here covers only the part of the frame to
                                        // the right of the icon.
                                        framePosition.X = framePosition.X + maxLength;

                                        // The time-limit box replaces the button hints only on
                                        // frames where this ends up true.
                                        bool displayTimeLimit = false;

                                        // The countdown blink runs only while play is live: the
                                        // game is not halted, the server is not waiting for a
                                        // console, and no joining console is synchronizing.
                                        if (!Server.GameHalted && !Server._waitingForConsole && !JoiningGamers.IsConsoleSynchronizing)
                                        {
                                            // TimeSpan.Seconds is the whole-seconds component (0
                                            // to 59) of the time since
                                            // _TimeLimit_Player_StartTime, not the total. The
                                            // window therefore covers components 10 through 15
                                            // inclusive.
                                            if (time.Subtract(_TimeLimit_Player_StartTime).Seconds >= 10)
                                            {
                                                if (time.Subtract(_TimeLimit_Player_StartTime).Seconds <= 15)
                                                {
                                                    // The switch flips only on frames whose millisecond
                                                    // component is exactly 0 or 500. Any other frame
                                                    // leaves it as it was, so the box stays in whichever
                                                    // state the last exact hit left it.
                                                    if (time.Subtract(_TimeLimit_Player_StartTime).Milliseconds == 0
                                                        || time.Subtract(_TimeLimit_Player_StartTime).Milliseconds == 500)
                                                    {
                                                        _PlayerTimeLimit_frameSwitch = !_PlayerTimeLimit_frameSwitch;
                                                    }

                                                    // While the switch is on inside the window, the
                                                    // timer box is drawn and the button hints below are
                                                    // skipped for that frame.
                                                    if (_PlayerTimeLimit_frameSwitch)
                                                    {
                                                        displayTimeLimit = true;
                                                    }
                                                }
                                            }
                                        }

                                        // The timer box uses the same rectangle and layer depth
                                        // (0.89) as the hint panel. It is then labelled by
                                        // DrawCaption_PlayerTimeLimit, which receives the same
                                        // maxLength offset. Timer and hints are therefore never
                                        // drawn in the same frame.
                                        if (displayTimeLimit)
                                        {
                                            Shared.mSpriteBatch.Draw(_textures.m_Images,
                                                new Rectangle((int)framePosition.X, (int)framePosition.Y,
                                                    (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale) - maxLength,
                                                    (int)(ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale)),
                                                ImageRectangles.NYN_Images.InfoBox,
                                                Color.White,
                                                0.0f,
                                                Vector2.Zero,
                                                SpriteEffects.None,
                                                0.89f);

                                            // Passes maxLength so the caption can line up with the
                                            // box that was just drawn to the right of the icon.
                                            DrawCaption_PlayerTimeLimit(time, maxLength);
                                        }
                                        else
                                        {
                                            // Hints are shown only if the turn index is a local
                                            // gamer or belongs to the local team. The Team.None
                                            // check stops two unteamed players from matching each
                                            // other just because both have None.
                                            if ((Globals.IsIndexLocal(Server._turn))
                                            || ((GetPlayerForIndex(Server._turn).m_team != Player.Team.None)
                                                && (GetPlayerForIndex(Server._turn).m_team == Globals.localTeam)))
                                            {
                                                // GetButtonsPosition returns screen coordinates that
                                                // Coordinates_ScreenToPixels_Vector2 turns into
                                                // pixels. The small offsets used below, such as
                                                // 0.025, 0.005 and 0.035, are in those screen units.
                                                Vector2 controlPosition = GetPlayerForIndex(Server._turn).GetButtonsPosition();

                                                // Same panel as the timer box: the scaled icon-frame
                                                // height, with its width cut by maxLength so it sits
                                                // right of the icon at layer 0.89.
                                                Shared.mSpriteBatch.Draw(_textures.m_Images,
                                                    new Rectangle((int)framePosition.X, (int)framePosition.Y,
                                                        (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale) - maxLength,
                                                        (int)(ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale)),
                                                    ImageRectangles.NYN_Images.InfoBox,
                                                    Color.White,
                                                    0.0f,
                                                    Vector2.Zero,
                                                    SpriteEffects.None,
                                                    0.89f);

                                                // Horizontal gap, in screen units, from a button
                                                // icon to its text label.
                                                float ButtonSeparation = 0.025f;

                                                // PLAY hints need at least one playable card for the
                                                // turn index and a turn that is not held by
                                                // _HaltSwitchTurn.
                                                if ((GetPlayableCards(Server._turn).Count > 0) && (!_HaltSwitchTurn))
                                                {
                                                    // With more than one card in hand, only A / PLAY is
                                                    // shown. With one card or fewer, the else branch
                                                    // shows PLAY and DRAW side by side.
                                                    if (_deck.GetCardCounts(Server._turn) > 1)
                                                    {
                                                        // maxLength is in pixels, so the position goes to
                                                        // pixels, gets the offset, and goes back to screen
                                                        // units. The later offsets stay in screen units.
                                                        controlPosition = Shared.Coordinates_ScreenToPixels_Vector2(controlPosition);
                                                        controlPosition.X = controlPosition.X + maxLength;
                                                        controlPosition = Shared.Coordinates_PixelsToScreen_Vector2(controlPosition);

                                                        // Icons are drawn at scale 0.3 with layer depth 0,
                                                        // in front of the 0.89 panel.
                                                        Shared.mSpriteBatch.Draw(_textures.m_CTRL_A,
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            new Rectangle(0, 0, _textures.m_CTRL_A.Width, _textures.m_CTRL_A.Height),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.30f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        // The label sits one ButtonSeparation right of its
                                                        // icon and 0.005 lower, which lines the text up with
                                                        // the icon.
                                                        controlPosition.X = controlPosition.X + ButtonSeparation;

                                                        controlPosition.Y = controlPosition.Y + 0.005f;

                                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                                                            "PLAY",
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.80f,
                                                            SpriteEffects.None,
                                                            0.0f);
                                                    }
                                                    else
                                                    {
                                                        // Recomputes the base position and starts 0.02
                                                        // further left so two pairs fit. For base b: A at
                                                        // b-0.02, PLAY at b+0.005, X at b+0.04, DRAW at
                                                        // b+0.065.
                                                        controlPosition = GetPlayerForIndex(Server._turn).GetButtonsPosition();
                                                        controlPosition = Shared.Coordinates_ScreenToPixels_Vector2(controlPosition);
                                                        controlPosition.X = controlPosition.X + maxLength;
                                                        controlPosition = Shared.Coordinates_PixelsToScreen_Vector2(controlPosition);
                                                        controlPosition.X = controlPosition.X - 0.02f;

                                                        Shared.mSpriteBatch.Draw(_textures.m_CTRL_A,
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            new Rectangle(0, 0, _textures.m_CTRL_A.Width, _textures.m_CTRL_A.Height),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.30f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        controlPosition.X = controlPosition.X + ButtonSeparation;

                                                        controlPosition.Y = controlPosition.Y + 0.005f;

                                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                                                            "PLAY",
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.80f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        // Undoes the label's 0.005 vertical nudge so the
                                                        // next icon sits on the same row as the first.
                                                        controlPosition.Y = controlPosition.Y - 0.005f;

                                                        // 0.035 past the PLAY label, which is 0.06 past the
                                                        // A icon, is where the next icon goes.
                                                        controlPosition.X = controlPosition.X + 0.035f;

                                                        Shared.mSpriteBatch.Draw(_textures.m_CTRL_X,
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            new Rectangle(0, 0, _textures.m_CTRL_X.Width, _textures.m_CTRL_X.Height),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.30f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        controlPosition.X = controlPosition.X + ButtonSeparation;

                                                        controlPosition.Y = controlPosition.Y + 0.005f;

                                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                                                            "DRAW",
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.80f,
                                                            SpriteEffects.None,
                                                            0.0f);
                                                    }
                                                }

                                                // This second group is checked after the PLAY group,
                                                // and only while no twos are active. If the PLAY
                                                // group drew, _HaltSwitchTurn is false and there are
                                                // playable cards, so neither branch here can match.
                                                // At most one group is drawn per frame.
                                                if (_deck._numActiveTwos == 0)
                                                {
                                                    // A held turn shows A / PLAY and Y / HOLD, spaced
                                                    // the same way as the one-card PLAY/DRAW pair.
                                                    if (_HaltSwitchTurn)
                                                    {
                                                        controlPosition = GetPlayerForIndex(Server._turn).GetButtonsPosition();
                                                        controlPosition = Shared.Coordinates_ScreenToPixels_Vector2(controlPosition);
                                                        controlPosition.X = controlPosition.X + maxLength;
                                                        controlPosition = Shared.Coordinates_PixelsToScreen_Vector2(controlPosition);
                                                        controlPosition.X = controlPosition.X - 0.02f;

                                                        Shared.mSpriteBatch.Draw(_textures.m_CTRL_A,
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            new Rectangle(0, 0, _textures.m_CTRL_A.Width, _textures.m_CTRL_A.Height),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.30f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        controlPosition.X = controlPosition.X + ButtonSeparation;

                                                        controlPosition.Y = controlPosition.Y + 0.005f;

                                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                                                            "PLAY",
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.80f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        controlPosition.Y = controlPosition.Y - 0.005f;

                                                        controlPosition.X = controlPosition.X + 0.035f;

                                                        Shared.mSpriteBatch.Draw(_textures.m_CTRL_Y,
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            new Rectangle(0, 0, _textures.m_CTRL_Y.Width, _textures.m_CTRL_Y.Height),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.30f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        controlPosition.X = controlPosition.X + ButtonSeparation;

                                                        controlPosition.Y = controlPosition.Y + 0.005f;

                                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                                                            "HOLD",
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.80f,
                                                            SpriteEffects.None,
                                                            0.0f);
                                                    }
                                                    else if (GetPlayableCards(Server._turn).Count == 0)
                                                    {
                                                        // With no playable card, only X / DRAW is shown,
                                                        // starting at the base position plus maxLength with
                                                        // no 0.02 shift to the left.
                                                        controlPosition = GetPlayerForIndex(Server._turn).GetButtonsPosition();
                                                        controlPosition = Shared.Coordinates_ScreenToPixels_Vector2(controlPosition);
                                                        controlPosition.X = controlPosition.X + maxLength;
                                                        controlPosition = Shared.Coordinates_PixelsToScreen_Vector2(controlPosition);

                                                        Shared.mSpriteBatch.Draw(_textures.m_CTRL_X,
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            new Rectangle(0, 0, _textures.m_CTRL_X.Width, _textures.m_CTRL_X.Height),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.30f,
                                                            SpriteEffects.None,
                                                            0.0f);

                                                        controlPosition.X = controlPosition.X + ButtonSeparation;

                                                        controlPosition.Y = controlPosition.Y + 0.005f;

                                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                                                            "DRAW",
                                                            Shared.Coordinates_ScreenToPixels_Vector2(controlPosition),
                                                            Color.White,
                                                            0.0f,
                                                            Vector2.Zero,
                                                            0.80f,
                                                            SpriteEffects.None,
                                                            0.0f);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the frame carries on without the rest of the hints.
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Builds a new random last-card pattern in Server._lastCardPattern and queues a
        /// LastCard_Pattern server message carrying the leading entries for the current difficulty.
        /// Codes 1 to 8 match the mapping in GenerateLastCard_Buttons.
        /// </summary>
        private void GenerateLastCard_Pattern()
        {
            try
            {
                // The parameterless Random constructor seeds from the system clock, and a new
                // instance is made on each call.
                Random rand = new Random();

                // Clearing first makes the list hold exactly _NumLastCardPatternButtons fresh
                // entries rather than adding them to a previous pattern.
                Server._lastCardPattern.Clear();

                for (int i = 0; i < _NumLastCardPatternButtons; i++)
                {
                    // Random.Next excludes its upper bound. At Newbie or any difficulty ordered
                    // below it, codes are 1 to 4 (A, B, X, Y). Above Newbie they are 1 to 8, which
                    // adds the four D-pad directions.
                    Server._lastCardPattern.Add((short)rand.Next(1, _enum_LastCardDifficulty > LastCardDifficulty.Newbie ? 9 : 5));
                }

                // Difficulty picks how many leading entries go into the message: Expert and Insane
                // send 6, Hard 5, Normal 4, Easy 3, Newbie 2, and Off sends nothing. If the list
                // holds fewer entries than a case indexes, the indexer throws, the catch below
                // logs it, and no message is queued.
                switch (_enum_LastCardDifficulty)
                {
                    case LastCardDifficulty.Expert:
                    case LastCardDifficulty.Insane:
                        // Queued on the network helper's server message list with reliable
                        // in-order delivery. The second argument 0 is passed through unchanged.
                        _networkHelper.ServerMessages.Add(
                            new ServerMessage(
                                NetworkMessage.MessageType.LastCard_Pattern,
                                0,
                                SendDataOptions.InOrder | SendDataOptions.ReliableInOrder,
                                Server._lastCardPattern[0],
                                Server._lastCardPattern[1],
                                Server._lastCardPattern[2],
                                Server._lastCardPattern[3],
                                Server._lastCardPattern[4],
                                Server._lastCardPattern[5]));
                        break;
                    case LastCardDifficulty.Hard:
                        _networkHelper.ServerMessages.Add(
                            new ServerMessage(
                                NetworkMessage.MessageType.LastCard_Pattern,
                                0,
                                SendDataOptions.InOrder | SendDataOptions.ReliableInOrder,
                                Server._lastCardPattern[0],
                                Server._lastCardPattern[1],
                                Server._lastCardPattern[2],
                                Server._lastCardPattern[3],
                                Server._lastCardPattern[4]));
                        break;
                    case LastCardDifficulty.Normal:
                        _networkHelper.ServerMessages.Add(
                            new ServerMessage(
                                NetworkMessage.MessageType.LastCard_Pattern,
                                0,
                                SendDataOptions.InOrder | SendDataOptions.ReliableInOrder,
                                Server._lastCardPattern[0],
                                Server._lastCardPattern[1],
                                Server._lastCardPattern[2],
                                Server._lastCardPattern[3]));
                        break;
                    case LastCardDifficulty.Easy:
                        _networkHelper.ServerMessages.Add(
                            new ServerMessage(
                                NetworkMessage.MessageType.LastCard_Pattern,
                                0,
                                SendDataOptions.InOrder | SendDataOptions.ReliableInOrder,
                                Server._lastCardPattern[0],
                                Server._lastCardPattern[1],
                                Server._lastCardPattern[2]));
                        break;
                    case LastCardDifficulty.Newbie:
                        _networkHelper.ServerMessages.Add(
                            new ServerMessage(
                                NetworkMessage.MessageType.LastCard_Pattern,
                                0,
                                SendDataOptions.InOrder | SendDataOptions.ReliableInOrder,
                                Server._lastCardPattern[0],
                                Server._lastCardPattern[1]));
                        break;
                    case LastCardDifficulty.Off:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception; whatever pattern entries were already added stay in
                // Server._lastCardPattern.
                Error.Write_Ex(ex);
            }
        }
		
        /// <summary>
        /// Converts each code in Server._lastCardPattern into a gamepad button: 1 A, 2 B, 3 X, 4 Y,
        /// 5 DPadDown, 6 DPadUp, 7 DPadLeft, 8 DPadRight.
        /// </summary>
        private List<Buttons> GenerateLastCard_Buttons()
        {
            List<Buttons> buttons = new List<Buttons>();

            try
            {
                // Codes outside 1 to 8 match no case and are skipped, so the result can be shorter
                // than the pattern. For example, [1, 9, 4] yields [A, Y].
                foreach (short b in Server._lastCardPattern)
                {
                    switch (b)
                    {
                        case 1:
                            buttons.Add(Buttons.A);
                            break;
                        case 2:
                            buttons.Add(Buttons.B);
                            break;
                        case 3:
                            buttons.Add(Buttons.X);
                            break;
                        case 4:
                            buttons.Add(Buttons.Y);
                            break;
                        case 5:
                            buttons.Add(Buttons.DPadDown);
                            break;
                        case 6:
                            buttons.Add(Buttons.DPadUp);
                            break;
                        case 7:
                            buttons.Add(Buttons.DPadLeft);
                            break;
                        case 8:
                            buttons.Add(Buttons.DPadRight);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the list is still returned, holding the buttons converted up to
                // that point.
                Error.Write_Ex(ex);
            }

            return buttons;
        }
		
        /// <summary>
        /// Draws the "LAST CARD!" dialog: a blinking menu box, a title, two lines of instructions,
        /// and the _LastCardButtons sequence as icons joined by gold "+" signs. It opens its own
        /// SpriteBatch here and closes it in the finally block.
        /// </summary>
        private void DrawDialog_LastCard()
        {
            try
            {
                // BackToFront draws higher layer depths first. The box at 1 therefore lies behind
                // the button icons at 0.2, which lie behind the text and "+" signs at 0.
                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

                Color infoColor = Color.White;
                String displayInfo = "";

                // Records that the button dialog has been shown. The flag is set on every call and
                // never cleared here.
                if (!_ShowLastCardButtons)
                {
                    _ShowLastCardButtons = true;
                }

                int numButtons = 0;

                // The dialog is centred horizontally on the screen with its top at a fixed pixel Y
                // of 260. The box is stretched 1.2 times in width.
                Vector2 position = new Vector2(Shared.mBounds2D_Screen.Width / 2, 260);
                Vector2 drawScale = new Vector2(1.2f, 1);

                // The colour is chosen before the counter moves. Values 0 to 19 give white and 20
                // to 40 give gold, so each 41-call cycle is about half white and half gold.
                if (_lastCardDialogSwitch < 20)
                {
                    infoColor = Color.White;
                }
                else
                {
                    infoColor = Color.Gold;
                }

                // Counts up to 40, then wraps to 0 on the next call, so the counter never leaves
                // the range 0 to 40.
                if (_lastCardDialogSwitch < 40)
                {
                    _lastCardDialogSwitch++;
                }
                else
                {
                    _lastCardDialogSwitch = 0;
                }

                // Subtracting half the box's scaled width centres it on position.X. The tint
                // applies infoColor, so the box blinks together with the title.
                Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Vector2(position.X - ImageRectangles.NYN_Images.MenuBox.Width * drawScale.X * 0.5f, position.Y),
                        ImageRectangles.NYN_Images.MenuBox,
                        infoColor,
                        0.0f,
                        Vector2.One,
                        drawScale,
                        SpriteEffects.None,
                        1f);

                displayInfo = "LAST CARD!";
                // Drawn with the custom Accidental_Presidency_20 font, centred on X at twice its
                // normal size, 15 pixels below the box top.
                _font_Accidental_Presidency_20.DrawText(displayInfo,
                    new Vector2(position.X, position.Y + 15),
                    Accidental_Presidency_20.FontStyle.Regular,
                    infoColor,
                    FontShared.Align.Center,
                    new Vector2(2f, 2f),
                    0, 0);

                displayInfo = "Enter the pattern below";
                // Using half the measured string size as the origin centres each instruction line
                // on the dialog's X at the given Y.
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                    displayInfo,
                    new Vector2(position.X, position.Y + 85),
                    Color.Yellow,
                    0.0f,
                    _spriteFont_lucidaConsole.MeasureString(displayInfo) * 0.5f,
                    0.8f,
                    SpriteEffects.None,
                    0.0f);

                displayInfo = "before anyone else!";
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                    displayInfo,
                    new Vector2(position.X, position.Y + 100),
                    Color.Yellow,
                    0.0f,
                    _spriteFont_lucidaConsole.MeasureString(displayInfo) * 0.5f,
                    0.8f,
                    SpriteEffects.None,
                    0.0f);

                float ButtonScale = 0.5f;
                float ButtonSeparation = 57.0f;

                // The row width is 57 pixels per button, minus 16. For example, four buttons give
                // 4 × 57 − 16 = 212, and the row starts 106 pixels left of centre.
                int buttonWidth = 0;

                foreach (Buttons b in _LastCardButtons)
                {
                    buttonWidth += (int)ButtonSeparation;
                }

                buttonWidth = buttonWidth - 16;

                // buttonWidth / 2 is integer division, so an odd width rounds down before it is
                // applied.
                position.X = position.X - buttonWidth / 2;

                // The button row sits at a fixed pixel Y of 385, whatever the dialog's Y.
                position.Y = 385;

                // Each matched button draws its icon at half scale and moves X on by 57 pixels. A
                // value that matches no case draws nothing and does not move X, but it is still
                // counted below.
                foreach (Buttons button in _LastCardButtons)
                {
                    switch (button)
                    {
                        case Buttons.A:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_A,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_A.Width, _textures.m_CTRL_A.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.B:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_B,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_B.Width, _textures.m_CTRL_B.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.X:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_X,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_X.Width, _textures.m_CTRL_X.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.Y:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_Y,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_Y.Width, _textures.m_CTRL_Y.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.DPadDown:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_DPad_Down,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_DPad_Down.Width, _textures.m_CTRL_DPad_Down.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.DPadUp:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_DPad_Up,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_DPad_Up.Width, _textures.m_CTRL_DPad_Up.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.DPadLeft:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_DPad_Left,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_DPad_Left.Width, _textures.m_CTRL_DPad_Left.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                        case Buttons.DPadRight:
                            Shared.mSpriteBatch.Draw(_textures.m_CTRL_DPad_Right,
                                position,
                                new Rectangle(0, 0, _textures.m_CTRL_DPad_Right.Width, _textures.m_CTRL_DPad_Right.Height),
                                Color.White,
                                0.0f,
                                Vector2.One,
                                ButtonScale,
                                SpriteEffects.None,
                                0.2f);

                            position.X = position.X + ButtonSeparation;

                            break;
                    }

                    // numButtons counts every entry drawn so far and sets where the "+" separators
                    // go.
                    numButtons++;

                    // A gold "+" follows each button whose running count is still below
                    // _NumLastCardPatternButtons. X has already advanced, so the sign lands 16
                    // pixels left of the next slot, between the two icons.
                    if (numButtons < _NumLastCardPatternButtons)
                    {
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole,
                            "+",
                            new Vector2(position.X - 16f, position.Y + 5.0f),
                            Color.Gold,
                            0.0f,
                            Vector2.One,
                            1.5f,
                            SpriteEffects.None,
                            0.0f);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            finally
            {
                // End runs even after an exception, so the Begin above is always matched and the
                // next Begin will not fail.
                Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Draws each player's last-card entry row under their caption: their pressed buttons at
        /// 0.3 scale, blinking for players who have called last card, and crossed out where they
        /// differ from _LastCardButtons at the same position.
        /// </summary>
        private void DrawSprite_LastCardPatterns()
        {
            try
            {
                // Parameterless Begin uses Deferred sorting, which draws in call order and ignores
                // layer depth. The backgrounds drawn first therefore lie beneath the buttons, and
                // each cross-out lies over its button.
                Shared.mSpriteBatch.Begin();

                // Caption backgrounds for all players go down before any pattern icons.
                foreach (Player player in GetAllPlayers())
                {
                    DrawCaption_LastCardBackground(player);
                }

                Vector2 position = Vector2.Zero;
                Texture2D texture = null;
                // The row spacing here is 28 pixels, about half of the 57 used in the dialog, to
                // match the smaller 0.3 icon scale.
                int spaceBetweenButtons = 28;

                // Full row width used for centring. For example, 4 buttons × 28 = 112, so each row
                // starts 56 pixels left of the caption point.
                int lastCardPositionAdjustment = _NumLastCardPatternButtons * spaceBetweenButtons;

                // This blink counter advances only while Server._LastCardCalled is set. Otherwise
                // it stays frozen at its last value.
                if (Server._LastCardCalled)
                {
                    if (_lastCardPatternSwitch < 40)
                    {
                        _lastCardPatternSwitch++;
                    }
                    else
                    {
                        _lastCardPatternSwitch = 0;
                    }
                }

                foreach (Player player in GetAllPlayers())
                {
                    if (player != null)
                    {
                        // The caption's screen position is converted to pixels, moved up 12 pixels
                        // and left by half the row width, so the row is centred above the caption
                        // point.
                        position = Shared.Coordinates_ScreenToPixels_Vector2(player.GetCaptionPosition());
                        position.Y = position.Y - 12;
                        position.X = position.X - lastCardPositionAdjustment / 2;
                        // j is the position of the button in the player's entry. It is compared
                        // with the same index in _LastCardButtons and advances only when a button
                        // is drawn.
                        int j = 0;
                        foreach (Buttons b in player.m_lastCard_Pattern)
                        {
                            switch (b)
                            {
                                case Buttons.A:
                                    texture = _textures.m_CTRL_A;
                                    break;
                                case Buttons.B:
                                    texture = _textures.m_CTRL_B;
                                    break;
                                case Buttons.X:
                                    texture = _textures.m_CTRL_X;
                                    break;
                                case Buttons.Y:
                                    texture = _textures.m_CTRL_Y;
                                    break;
                                case Buttons.DPadDown:
                                    texture = _textures.m_CTRL_DPad_Down;
                                    break;
                                case Buttons.DPadUp:
                                    texture = _textures.m_CTRL_DPad_Up;
                                    break;
                                case Buttons.DPadLeft:
                                    texture = _textures.m_CTRL_DPad_Left;
                                    break;
                                case Buttons.DPadRight:
                                    texture = _textures.m_CTRL_DPad_Right;
                                    break;
                            }

                            if (texture != null)
                            {
                                // A player who has called last card sees their row blink: it is
                                // drawn while the counter is 0 to 19 and hidden from 20 to 40.
                                if (player.m_lastCard_Called)
                                {
                                    if (_lastCardPatternSwitch < 20)
                                    {
                                        Shared.mSpriteBatch.Draw(texture,
                                            position,
                                            new Rectangle(0, 0, texture.Width, texture.Height),
                                            Color.White,
                                            0.0f,
                                            Vector2.Zero,
                                            0.3f,
                                            SpriteEffects.None,
                                            0.1f);
                                    }
                                }
                                else
                                {
                                    Shared.mSpriteBatch.Draw(texture,
                                        position,
                                        new Rectangle(0, 0, texture.Width, texture.Height),
                                        Color.White,
                                        0.0f,
                                        Vector2.Zero,
                                        0.3f,
                                        SpriteEffects.None,
                                        0.1f);
                                }

                                // A wrong button gets a CrossOut overlay at the same position and
                                // scale. The cross is drawn even on frames where the blinking icon
                                // under it is hidden.
                                if (!IsLastCardButtonCorrect(b, j))
                                {
                                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                                        position,
                                        ImageRectangles.NYN_Images.CrossOut,
                                        Color.White,
                                        0.0f,
                                        Vector2.Zero,
                                        0.3f,
                                        SpriteEffects.None,
                                        0.01f);
                                }

                                j++;

                                // Moves X along by 28 pixels only after a drawn button, so the
                                // icons stay evenly spaced.
                                position.X = position.X + spaceBetweenButtons;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            finally
            {
                Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Returns true only if _LastCardButtons holds the given button at index buttonIndex. For a
        /// reference of [A, X, Y], (X, 1) is true and (X, 0) is false. An index past the end of the
        /// list also gives false.
        /// </summary>
        private bool IsLastCardButtonCorrect(Buttons button, int buttonIndex)
        {
            int i;

            try
            {
                i = 0;

                // Walks the list with a manual counter and stops at the first match of both value
                // and index. This costs up to the list's length per call.
                foreach (Buttons b in _LastCardButtons)
                {
                    if (b == button && buttonIndex == i)
                    {
                        return true;
                    }

                    i++;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            // Reached when no element matched at that index, or after a logged exception, so any
            // failure counts as a wrong button.
            return false;
        }

        /// <summary>
        /// Maps the static _SelectedSuitToChoose to a suit: 0 Clubs, 1 Hearts, 2 Spades, 3
        /// Diamonds. Any other value, including negatives, gives NoSuit. The method is static, so
        /// that field must be static too.
        /// </summary>
        public static Globals.Suit GetSelectedSuit()
        {
            switch (_SelectedSuitToChoose)
            {
                case 0:
                    return Globals.Suit.Clubs;
                case 1:
                    return Globals.Suit.Hearts;
                case 2:
                    return Globals.Suit.Spades;
                case 3:
                    return Globals.Suit.Diamonds;
                default:
                    return Globals.Suit.NoSuit;
            }
        }
		#endregion
	}
}
