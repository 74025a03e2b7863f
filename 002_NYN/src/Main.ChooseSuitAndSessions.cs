/*
 * Draws three in-game overlays: the suit picker for the player held in _PlayerOfJoker, a blinking
 * arrow beside the hand that plays next, and a round-over banner. It also answers two table
 * queries, cycling through the current turn's playable cards and ranking players by score, and it
 * creates or joins XNA network sessions. Each draw method opens its own SpriteBatch.Begin and
 * closes it in a finally block, so callers must not already have the shared batch open. The create
 * and join paths share one layout of NetworkSessionProperties slots: slot 0 is match type, 1 stats
 * type, 2 total players, 3 cards per player, 4 last-card difficulty and 5 round minutes. All three
 * session paths end by hooking the same session events and switching to lobby music, and caught
 * exceptions are logged through Error.Write_Ex rather than rethrown.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Fonts;
using SharedCode;
using EZFX.EZFX2D;

namespace NORBETRO
{
    public partial class Main : GameBase
    {
        #region Action

        #region DrawDialog_ChooseSuit
        /// <summary>
        /// Renders one frame of the suit-choice dialog; time is compared with
        /// _TimeLimit_Player_StartTime to show a countdown. Only the vertical part of the initial
        /// position is used, because every horizontal value is recomputed from the screen width
        /// before it is drawn.
        /// </summary>
        private void DrawDialog_ChooseSuit(TimeSpan time)
        {
            try
            {
                // BackToFront sorting lets the depth argument decide overlap whatever order the
                // Draw calls come in: the menu box at depth 1 sits behind the labels at 0.7, which
                // sit behind the arrow and cards at 0.1 and the name at 0.
                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

                Color color = Microsoft.Xna.Framework.Color.White;
                Vector2 pos = Shared.Coordinates_ScreenToPixels_Vector2(new Vector2(0.35f, 0.35f));
                float scale = 1.2f;

                // _lastCardDialogSwitch counts frames from 0 to 40 and then wraps to 0. The title
                // and box are white for counter values 0-19 and gold for 20-40, a 41-frame blink
                // cycle driven only by how often this method is called.
                if (_lastCardDialogSwitch < 20)
                {
                    color = Color.White;
                }
                else
                {
                    color = Color.Gold;
                }
                if (_lastCardDialogSwitch < 40)
                {
                    _lastCardDialogSwitch++;
                }
                else
                {
                    _lastCardDialogSwitch = 0;
                }

                // Centers the box horizontally. With a 300-pixel-wide MenuBox the scaled width is
                // 360, so on a 1280-wide screen the left edge lands at 640 - 180 = 460. The Draw
                // below passes the literal 1.2f, which has to stay equal to scale or the centering
                // drifts.
                pos.X = (Shared.mBounds2D_Screen.Width / 2) - (ImageRectangles.NYN_Images.MenuBox.Width * scale) / 2;

                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Images,
                    pos,
                    ImageRectangles.NYN_Images.MenuBox,
                    color,
                    0,
                    Vector2.One,
                    1.2f,
                    SpriteEffects.None,
                    1f
                );

                pos.X = Shared.mBounds2D_Screen.Width / 2;

                // The title and the player name both take their Y from pos, so they move with the
                // box, and the title uses the same blinking color as the box.
                _font_Accidental_Presidency_20.DrawText
                (
                    "CHOOSE THE SUIT",
                    new Vector2(Shared.mBounds2D_Screen.Width / 2, pos.Y + 20),
                    Accidental_Presidency_20.FontStyle.Regular,
                    color
                    , FontShared.Align.Center
                    , new Vector2(1.2f, 1.4f),
                    0,
                    0
                );

                // A null _PlayerOfJoker throws here; the catch below logs it and the rest of the
                // dialog is not drawn for that frame. The name is centered by passing half its
                // measured size as the origin.
                string PlayerName = _PlayerOfJoker.m_name;

                Shared.mSpriteBatch.DrawString
                (
                    _spriteFont_lucidaConsole,
                    PlayerName,
                    new Vector2(Shared.mBounds2D_Screen.Width / 2, pos.Y + 70),
                    Color.White,
                    0,
                    _spriteFont_lucidaConsole.MeasureString(PlayerName) * 0.5f,
                    1f,
                    SpriteEffects.None,
                    0
                );

                // The card row starts 40 pixels inside the left edge of the scaled box and 80
                // pixels below its top. The four cards are then laid out 70 pixels apart.
                pos.X = (Shared.mBounds2D_Screen.Width / 2) - (ImageRectangles.NYN_Images.MenuBox.Width * scale) / 2;
                pos.X += 40;
                pos.Y += 80;

                // The arrow offsets 18, 88, 158 and 228 differ by the same 70-pixel step as the
                // cards, so the arrow sits 18 pixels right of the selected card's left edge. If
                // GetSelectedSuit returns none of the four suits, the arrow stays at the first
                // card's left edge and an empty label is drawn.
                float arrowPosition = pos.X;
                string suitName = "";

                switch (GetSelectedSuit())
                {
                    case Globals.Suit.Clubs:
                        {
                            arrowPosition += 18;
                            suitName = "Clubs";
                            break;
                        }
                    case Globals.Suit.Hearts:
                        {
                            arrowPosition += 88;
                            suitName = "Hearts";
                            break;
                        }
                    case Globals.Suit.Spades:
                        {
                            arrowPosition += 158;
                            suitName = "Spades";
                            break;
                        }
                    case Globals.Suit.Diamonds:
                        {
                            arrowPosition += 228;
                            suitName = "Diamonds";
                            break;
                        }
                }

                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Images,
                    new Vector2(arrowPosition, pos.Y),
                    ImageRectangles.NYN_Images.ArrowDown,
                    Color.Yellow,
                    0, // Rotation
                    Vector2.One,// Origin
                    0.75f, // Scale
                    SpriteEffects.None,
                    0.1f
                );

                // The selected card is drawn about 4.5 percent larger (0.345 against 0.33). The
                // enlarged card follows _SelectedSuitToChoose (0 clubs, 1 hearts, 2 spades, 3
                // diamonds), while the arrow and label follow GetSelectedSuit, so the two must
                // agree for the dialog to stay consistent.
                float scale_Unselected = 0.33f;
                float scale_Selected = 0.345f;

                // Cards are drawn 20 pixels below the arrow row.
                pos.Y += 20;

                // Draw Club Suit
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Cards,
                    pos,// Position
                    ImageRectangles.Cards.Clubs,
                    Color.White, // Color
                    0, // Rotation
                    Vector2.One,// Origin
                    _SelectedSuitToChoose == 0 ? scale_Selected : scale_Unselected, // Scale
                    SpriteEffects.None,
                    0.1f
                );

                pos.X += 70;

                // Draw Heart Suit
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Cards,
                    pos,// Position
                    ImageRectangles.Cards.Hearts,
                    Color.White, // Color
                    0, // Rotation
                    Vector2.One,// Origin
                    _SelectedSuitToChoose == 1 ? scale_Selected : scale_Unselected, // Scale
                    SpriteEffects.None,
                    0.1f
                );

                pos.X += 70;

                // Draw Spade Suit
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Cards,
                    pos,// Position
                    ImageRectangles.Cards.Spades,
                    Color.White, // Color
                    0, // Rotation
                    Vector2.One,// Origin
                    _SelectedSuitToChoose == 2 ? scale_Selected : scale_Unselected, // Scale
                    SpriteEffects.None,
                    0.1f
                );

                pos.X += 70;

                // Draw Diamond Suit
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Cards,
                    pos,// Position
                    ImageRectangles.Cards.Diamonds,
                    Color.White, // Color
                    0, // Rotation
                    Vector2.One,// Origin
                    _SelectedSuitToChoose == 3 ? scale_Selected : scale_Unselected, // Scale
                    SpriteEffects.None,
                    0.1f
                );

                // The label anchor is arrowPosition - 17, about one pixel right of the selected
                // card's left edge, and 65 pixels below the card row. Globals.CenterSpriteFont
                // derives the final position from that anchor and the text.
                Shared.mSpriteBatch.DrawString
                (
                    _spriteFont_lucidaConsole,
                    suitName,
                    Globals.CenterSpriteFont(new Vector2(arrowPosition - 17, pos.Y + 65), suitName, _spriteFont_lucidaConsole),
                    Color.White,
                    0,
                    Vector2.Zero,
                    0.6f,
                    SpriteEffects.None,
                    0.7f
                );

                pos.X = Shared.mBounds2D_Screen.Width / 2;
                // TimeSpan.Seconds is only the whole-second component of the elapsed span. For
                // example, 4.7 seconds after _TimeLimit_Player_StartTime the label reads 15 - 4 =
                // 11.
                string time_String = (15 - time.Subtract(_TimeLimit_Player_StartTime).Seconds).ToString();

                Shared.mSpriteBatch.DrawString
                (
                    _spriteFont_lucidaConsole,
                    time_String,
                    new Vector2((int)(Shared.mBounds2D_Screen.Width / 2), pos.Y + 110),
                    Color.White,
                    0,
                    _spriteFont_lucidaConsole.MeasureString(time_String) * 0.5f,
                    0.9f,
                    SpriteEffects.None,
                    0.7f
                );
            }
            catch (Exception e)
            {
                // Exceptions are logged so one failed frame does not stop the game. End still runs
                // in finally, so the shared batch is not left open for the next Begin.
                Error.Write_Ex(e);
            }
            finally
            {
                Shared.mSpriteBatch.End();
            }
        }
        #endregion

        #region Spawn_ProcessingIcon
        /// <summary>
        /// Adds particles to _rotatingFlameEmitter around a point at half the screen width and 61
        /// percent of its height. Nothing is drawn here; the remaining arguments are passed to the
        /// emitter unchanged.
        /// </summary>
        private void Spawn_ProcessingIcon(GameTime gameTime)
        {
            try
            {
                Vector2 pos = new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, Shared.mBounds2D_Screen.Height * 0.61f);
                _rotatingFlameEmitter.AddParticlesAboutRotatingCircle(pos, 6f, 1, 30);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion

        #region DrawSprite_Arrows
        /// <summary>
        /// Draws the turn indicator next to the hand of the player who plays next, pointing toward
        /// the player after them. The early null-deck return comes before the try block, so no
        /// Begin was issued and the finally's End is not reached on that path.
        /// </summary>
        private void DrawSprite_Arrows()
        {
            if (_deck == null)
            {
                return;
            }

            try
            {
                Shared.mSpriteBatch.Begin();

                // The arrow normally marks Server._turn. When _PlayerOfJoker is set, it marks the
                // player after the joker player instead, following the direction in
                // _deck._clockwise.
                int PlayerIndex = Server._turn;
                if (_PlayerOfJoker != null)
                {
                    PlayerIndex = Globals.GetNextPlayerID(_PlayerOfJoker.m_index, _deck._clockwise, false);
                }
                // The arrow is drawn only during play, once a card is on the pile and none is
                // moving. Otherwise Begin and End run with nothing between them.
                if
                    (
                        _deck != null &&
                        _enum_gameState == GameState.Play &&
                        _deck._cardOnPile != null &&
                        _deck._cardMoving == null
                    )
                {
                    // _arrowSwitch makes the arrow blink. It is shown for counter values 1-30 and
                    // hidden for 31-59 by returning early, with the finally still ending the
                    // batch. At 60 the counter resets to 0 and the arrow shows again, giving a
                    // 60-frame cycle.
                    _arrowSwitch += 1;
                    if (_arrowSwitch > 30)
                    {
                        if (_arrowSwitch < 60)
                        {
                            return;
                        }
                        _arrowSwitch = 0;
                    }

                    // center_prev holds the hand of the player that GetNextPlayerID gives after
                    // PlayerIndex in the current direction, so the arrow points from the marked
                    // hand toward the hand that follows it.
                    Vector2 center = Globals.GetHandCenterPosition(PlayerIndex);
                    Vector2 center_prev = Globals.GetHandCenterPosition(Globals.GetNextPlayerID(PlayerIndex, _deck._clockwise, false));

                    // The X and Y comparisons combine into one of eight directions. With the
                    // marked hand at (800, 600) and the next at (400, 300), X gives Left and Y
                    // then turns it into Up_Left. If both centers coincide the direction stays
                    // None, no case matches and nothing is drawn.
                    ArrowDirection arrowDirection = ArrowDirection.None;

                    if (center.X > center_prev.X)
                    {
                        arrowDirection = ArrowDirection.Left;
                    }
                    else if (center.X < center_prev.X)
                    {
                        arrowDirection = ArrowDirection.Right;
                    }

                    if (center.Y > center_prev.Y)
                    {
                        if (arrowDirection == ArrowDirection.Left)
                        {
                            arrowDirection = ArrowDirection.Up_Left;
                        }
                        else if (arrowDirection == ArrowDirection.Right)
                        {
                            arrowDirection = ArrowDirection.Up_Right;
                        }
                        else
                        {
                            arrowDirection = ArrowDirection.Up;
                        }
                    }
                    else if (center.Y < center_prev.Y)
                    {
                        if (arrowDirection == ArrowDirection.Left)
                        {
                            arrowDirection = ArrowDirection.Down_Left;
                        }
                        else if (arrowDirection == ArrowDirection.Right)
                        {
                            arrowDirection = ArrowDirection.Down_Right;
                        }
                        else
                        {
                            arrowDirection = ArrowDirection.Down;
                        }
                    }

                    // Rotation stays 0 in every case. Direction is shown by choosing the
                    // ArrowDown, ArrowLeft, ArrowRight or ArrowUp image, so the diagonal cases
                    // reuse the vertical arrows and differ only in position. The default Begin
                    // uses deferred sorting, so the 0.2 depth does not change draw order.
                    Vector2 arrowPosition;
                    Vector2 arrowOrigin = new Vector2(0.5f, 0);
                    float arrowRotation = 0;

                    // GetArrowPosition(true) is used for the rightward cases and
                    // GetArrowPosition(false) for the leftward ones. The straight Up and Down
                    // cases pick a side from where the hand lies among the others.
                    switch (arrowDirection)
                    {
                        case ArrowDirection.Down:
                            // For a straight Down arrow, the hand that is farthest right takes the
                            // false side and any other hand takes the true side.
                            if (IsPlayerFarthestRight(PlayerIndex))
                            {
                                arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(false);
                            }
                            else
                            {
                                arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(true);
                            }

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowDown,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                        case ArrowDirection.Down_Left:
                            arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(false);

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowDown,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                        case ArrowDirection.Down_Right:
                            arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(true);

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowDown,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                        case ArrowDirection.Right:
                            arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(true);

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowRight,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f  // Depth
                            );
                            break;
                        case ArrowDirection.Left:
                            arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(false);

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowLeft,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                        case ArrowDirection.Up:
                            // The side for a straight Up arrow is chosen from Server._turn's
                            // position. That equals PlayerIndex unless _PlayerOfJoker is set: the
                            // farthest-left hand takes the true side and any other hand the false
                            // side.
                            if (IsPlayerFarthestLeft(Server._turn))
                            {
                                arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(true);
                            }
                            else
                            {
                                arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(false);
                            }

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowUp,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                        case ArrowDirection.Up_Left:
                            arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(false);

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowUp,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                        case ArrowDirection.Up_Right:
                            arrowPosition = GetPlayerForIndex(PlayerIndex).GetArrowPosition(true);

                            Shared.mSpriteBatch.Draw
                            (
                                _textures.m_Images,
                                arrowPosition,
                                ImageRectangles.NYN_Images.ArrowUp,
                                Color.Yellow,
                                arrowRotation,
                                arrowOrigin,
                                1.5f,
                                SpriteEffects.None,
                                0.2f
                            );
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. End in finally closes the batch on both
                // the drawing path and the blink return.
                Error.Write_Ex(e);
            }
            finally
            {
                Shared.mSpriteBatch.End();
            }
        }
        #endregion

        #region DrawCaption_RoundOver
        /// <summary>
        /// Draws a full-width black banner at _blackBarPosition, with a white rule along its top
        /// and bottom edges and a message centered inside it. Nothing is drawn unless
        /// _ShowTimesUpTexture or _ShowRoundOverTexture is set.
        /// </summary>
        private void DrawCaption_RoundOver()
        {
            if (_ShowTimesUpTexture == false &&
                _ShowRoundOverTexture == false)
            {
                return;
            }

            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

                string message = "Round Over";
                // Time's Up takes priority when both flags are set. Otherwise the player at
                // _winnerCCIndex decides the text: a team message for Red or Blue, the player's
                // own name for Team.None, and the default Round Over text for any other team
                // value.
                if (_ShowTimesUpTexture)
                {
                    message = "Time's Up";
                }
                else if (_ShowRoundOverTexture)
                {
                    switch (GetPlayerForIndex(_winnerCCIndex).m_team)
                    {
                        case Player.Team.Red:
                            message = "Red Team Wins";
                            break;
                        case Player.Team.Blue:
                            message = "Blue Team Wins";
                            break;
                        case Player.Team.None:
                            message = GetPlayerForIndex(_winnerCCIndex).m_name + " Wins";
                            break;
                    }
                }

                Vector2 pos = _blackBarPosition;

                // The banner height follows the text: the measured height at double scale plus 20
                // pixels. A 40-pixel-tall message gives a value of 60, and the black rectangle
                // itself is drawn 10 pixels taller than that.
                float blackBarHeight = _font_Shortcut_20.MeasureText(message, new Vector2(2), Shortcut_20.FontStyle.Regular).Y + 20;

                // _blackBarAlpha fades only the black bar; the rules and the text are drawn fully
                // opaque.
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Images,
                    new Rectangle
                    (
                        0,
                        (int)pos.Y,
                        (int)Shared.mBounds2D_Screen.Width,
                        (int)blackBarHeight + 10
                    ),
                    ImageRectangles.NYN_Images.BlackBar,
                    new Color(255, 255, 255, _blackBarAlpha),
                    0,
                    Vector2.Zero,
                    SpriteEffects.None,
                    0.1f
                );

                // The rules use the Draw overload without a depth argument, which means depth 0,
                // so under BackToFront they sit in front of the bar at 0.1.
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Images,
                    new Rectangle
                    (
                        0,
                        (int)pos.Y,
                        (int)Shared.mBounds2D_Screen.Width,
                        10
                    ),
                    ImageRectangles.NYN_Images.horizontalRule,
                    Color.White
                );

                // The bottom rule starts at blackBarHeight and is 10 pixels tall, covering exactly
                // the extra 10 pixels of the bar. For a value of 60, the bar spans 0-70 below
                // pos.Y and this rule spans 60-70.
                Shared.mSpriteBatch.Draw
                (
                    _textures.m_Images,
                    new Rectangle
                    (
                        0,
                        (int)pos.Y + (int)blackBarHeight,
                        (int)Shared.mBounds2D_Screen.Width,
                        10
                    ),
                    ImageRectangles.NYN_Images.horizontalRule,
                    Color.White
                );

                // The text starts 15 pixels below the top rule and is centered horizontally on
                // _blackBarPosition.X through Align.Center.
                pos.Y += 15;

                _font_Shortcut_20.DrawText
                (
                    message,
                    pos,
                    Shortcut_20.FontStyle.Regular,
                    Color.White
                    , FontShared.Align.Center
                    , new Vector2(2)
                    , 0
                    , 0
                );
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                Shared.mSpriteBatch.End();
            }
        }
        #endregion

        #region IsPlayerFarthestLeft
        /// <summary>
        /// Returns false as soon as any other player's hand center lies strictly left of
        /// Server._turn's hand. The index parameter only chooses which player to skip; the
        /// reference point is always the current turn's hand. Ties do not count, an empty player
        /// list gives true, and a logged exception also yields true.
        /// </summary>
        private bool IsPlayerFarthestLeft(int index)
        {
            try
            {
                Vector2 currentPos = Globals.GetHandCenterPosition(Server._turn);
                foreach (Player plr in GetAllPlayers())
                {
                    if (plr.m_index != index)
                    {
                        if (plr.GetCenterHandPosition().X < currentPos.X)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return true;
        }
        #endregion

        #region IsPlayerFarthestRight
        /// <summary>
        /// Mirror of IsPlayerFarthestLeft. It returns false as soon as another player's hand center
        /// lies strictly right of Server._turn's hand, and true otherwise, including after a logged
        /// exception.
        /// </summary>
        private bool IsPlayerFarthestRight(int index)
        {
            try
            {
                Vector2 currentPos = Globals.GetHandCenterPosition(Server._turn);
                foreach (Player plr in GetAllPlayers())
                {
                    if (plr.m_index != index)
                    {
                        if (plr.GetCenterHandPosition().X > currentPos.X)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return true;
        }
        #endregion

        #region GetNextPlayableCard
        /// <summary>
        /// Finds the playable card of Server._turn that sits next to orderIndex in the given
        /// direction, wrapping around at either end. With playable order indexes {2, 5, 9}, moving
        /// from 5 gives 2 on Left and 9 on Right, Left from 2 wraps to 9, and Right from 9 wraps to
        /// 2.
        /// </summary>
        private Cards GetNextPlayableCard(int orderIndex, SelectDirection direction)
        {
            try
            {
                // With fewer than two playable cards there is nothing to move to, so null is
                // returned.
                if (GetPlayableCards(Server._turn).Count < 2)
                {
                    return null;
                }

                #region Obtain the range

                // HighestOrderIndex starts at 0 and LowestOrderIndex starts at the highest, so
                // this range is only right when order indexes are not negative. GetPlayableCards
                // is queried again for each pass.
                int HighestOrderIndex = 0;
                foreach (Cards card in GetPlayableCards(Server._turn))
                {
                    if (card.orderIndex > HighestOrderIndex)
                    {
                        HighestOrderIndex = card.orderIndex;
                    }
                }

                int LowestOrderIndex = HighestOrderIndex;
                foreach (Cards card in GetPlayableCards(Server._turn))
                {
                    if (card.orderIndex < LowestOrderIndex)
                    {
                        LowestOrderIndex = card.orderIndex;
                    }
                }

                #endregion

                int IndexToSelect = 0;

                if (direction == SelectDirection.Left)
                {
                    #region Obtain the nearest one to the left
                    if (orderIndex == LowestOrderIndex)
                    {
                        IndexToSelect = HighestOrderIndex;
                    }
                    else
                    {
                        // Starts below any valid index and keeps the largest index under
                        // orderIndex. orderIndex need not belong to a playable card: from 7 with
                        // {2, 5, 9} this picks 5. If nothing lies below, as from 1 when the lowest
                        // is 2, IndexToSelect stays -1, no card matches and null is returned.
                        IndexToSelect = -1;

                        foreach (Cards card in GetPlayableCards(Server._turn))
                        {
                            if (card.orderIndex < orderIndex)
                            {
                                if (card.orderIndex > IndexToSelect)
                                {
                                    IndexToSelect = card.orderIndex;
                                }
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    #region Obtain the nearest one to the right
                    if (orderIndex == HighestOrderIndex)
                    {
                        IndexToSelect = LowestOrderIndex;
                    }
                    else
                    {
                        // Starts one past the highest index and keeps the smallest index above
                        // orderIndex; from 7 with {2, 5, 9} this picks 9. If nothing lies above,
                        // no card matches highest + 1 and null is returned.
                        IndexToSelect = HighestOrderIndex + 1;

                        foreach (Cards card in GetPlayableCards(Server._turn))
                        {
                            if (card.orderIndex > orderIndex)
                            {
                                if (card.orderIndex < IndexToSelect)
                                {
                                    IndexToSelect = card.orderIndex;
                                }
                            }
                        }
                    }
                    #endregion
                }

                // Maps the chosen order index back to its card. If several playable cards share
                // that index, the first in list order is returned.
                foreach (Cards card in GetPlayableCards(Server._turn))
                {
                    if (card.orderIndex == IndexToSelect)
                    {
                        return card;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return null;
        }
        #endregion

        #region GetGameLeadersInfo
        /// <summary>
        /// Returns the name or comma-formatted score of the player in first, second or third place,
        /// where places are distinct score levels above zero. With scores 500, 300, 300 and 100,
        /// place 1 is 500, place 2 is the first 300 player in GetAllPlayers order and place 3 is
        /// 100. Tied players share a place, so the second 300 player is never reported.
        /// </summary>
        private string GetGameLeadersInfo(int place, GameLeaderInfo info)
        {
            try
            {
                // Each level is the largest score strictly below the level before it. A level
                // stays 0 when no positive score qualifies, so zero and negative scores never
                // rank.
                int MostScore = 0;
                int SecondMost = 0;
                int ThirdMost = 0;

                foreach (Player plr in GetAllPlayers())
                {
                    if (plr.m_score > MostScore)
                    {
                        MostScore = plr.m_score;
                    }
                }

                foreach (Player plr in GetAllPlayers())
                {
                    if (plr.m_score > SecondMost && plr.m_score < MostScore)
                    {
                        SecondMost = plr.m_score;
                    }
                }

                foreach (Player plr in GetAllPlayers())
                {
                    if (plr.m_score > ThirdMost && plr.m_score < SecondMost)
                    {
                        ThirdMost = plr.m_score;
                    }
                }

                // A zero level means the place has no holder and yields an empty string. A place
                // outside 1-3 never matches any case and also yields an empty string after the
                // loop.
                foreach (Player plr in GetAllPlayers())
                {
                    switch (place)
                    {
                        case 1:
                            {
                                if (MostScore == 0)
                                {
                                    return "";
                                }
                                else if (MostScore == plr.m_score)
                                {
                                    // Any info value other than GLI_Name returns the score
                                    // formatted by InsertCommasInScore.
                                    switch (info)
                                    {
                                        case GameLeaderInfo.GLI_Name:
                                            return plr.m_name;
                                        default:
                                            return InsertCommasInScore(plr.m_score);
                                    }
                                }
                            }
                            break;

                        case 2:
                            {
                                if (SecondMost == 0)
                                {
                                    return "";
                                }
                                else if (SecondMost == plr.m_score)
                                {
                                    switch (info)
                                    {
                                        case GameLeaderInfo.GLI_Name:
                                            return plr.m_name;
                                        default:
                                            return InsertCommasInScore(plr.m_score);
                                    }
                                }
                            }
                            break;

                        case 3:
                            {
                                if (ThirdMost == 0)
                                {
                                    return "";
                                }
                                else if (ThirdMost == plr.m_score)
                                {
                                    switch (info)
                                    {
                                        case GameLeaderInfo.GLI_Name:
                                            return plr.m_name;
                                        default:
                                            return InsertCommasInScore(plr.m_score);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return "";
        }
        #endregion

        #region NetworkSession_JoinSelectedSession
        /// <summary>
        /// Joins the session at _selectedSessionIndex in _networkHelper.AvailableSessions. It first
        /// copies that session's published settings into the local fields, so this machine plays
        /// with the creator's rules.
        /// </summary>
        private void NetworkSession_JoinSelectedSession()
        {
            try
            {
                try
                {
                    // An empty list or an out-of-range index does nothing apart from the cleanup
                    // in finally.
                    if (_networkHelper.AvailableSessions.Count > 0 &&
                        _selectedSessionIndex < _networkHelper.AvailableSessions.Count)
                    {
                        try
                        {
                            // Without a playing local gamer, the local-player chooser is requested
                            // instead. The finally still disposes the session list, so it has to
                            // be searched again before the next join attempt.
                            if (!IsAnyLocalPlayersPlaying())
                            {
                                _showChooseLocalPlayers = true;
                                return;
                            }

                            // Slots 0-5 follow the layout written by
                            // NetworkSession_CreateXboxLive. Each slot is a nullable int, so
                            // reading Value on an unset slot throws InvalidOperationException,
                            // which the inner catch turns into the session-unavailable state.
                            NetworkSessionProperties sessionStatuses = _networkHelper.AvailableSessions[_selectedSessionIndex].SessionProperties;

                            _enum_MatchType = (MatchType)sessionStatuses[0].Value;
                            _enum_statsType = (StatsType)sessionStatuses[1].Value;

                            _TotalPlayers = sessionStatuses[2].Value;
                            _CardsPerPlayer = sessionStatuses[3].Value;
                            _enum_LastCardDifficulty = (LastCardDifficulty)sessionStatuses[4].Value;
                            _RoundMinutes = sessionStatuses[5].Value;

                            // Runs after _enum_LastCardDifficulty has been read from the session,
                            // so it works from the creator's difficulty rather than the local
                            // setting.
                            Initialize_LastCardDifficulty();

                            // NetworkSession.Join is synchronous; a failed join throws and lands
                            // in the inner catch, which cleans up the session state.
                            _networkHelper.NetworkSession = NetworkSession.Join(_networkHelper.AvailableSessions[_selectedSessionIndex]);

                            if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                            {
                                // Guest rules are checked only while the joined session is still
                                // in the lobby. Deathmatch and Elimination turn guests away: the
                                // error message is set and the new session disposed before
                                // returning.
                                _networkHelper.IsJoiningMachine = true;
                                if (IsGuestCountIllegal())
                                {
                                    if (_enum_MatchType == MatchType.DeathMatch || _enum_MatchType == MatchType.EliminationMatch)
                                    {
                                        _errorMessage = "Guests are not allowed in Deathmatch or Elimination.\nFind a Cooperative or Heads Up session instead.";

                                        if (_networkHelper.NetworkSession != null)
                                        {
                                            _networkHelper.NetworkSession.Dispose();
                                        }

                                        return;
                                    }
                                }
                            }

                            // These steps are shared with the two create paths: unpause, clear the
                            // server halt flag, empty the lobby activity list, subscribe to the
                            // session events and restart with lobby music.
                            _GamePaused = false;
                            Server.GameHalted = false;
                            _lobbyActivity.Clear();
                            NetworkSession_HookEvents();

                            Sound_StopMusic(AudioStopOptions.Immediate);
                            Sound_StartMusic(_music_lobbyFile);
                        }
                        catch (Exception e)
                        {
                            // Any failure between reading the properties and finishing the join
                            // resets the selection to the first session, disposes and drops the
                            // session, and raises the unavailable notice.
                            Error.Write_Ex(e);
                            if (_networkHelper.NetworkSession != null)
                            {
                                _networkHelper.NetworkSession.Dispose();
                            }

                            _selectedSessionIndex = 0;
                            _networkHelper.NetworkSession = null;
                            _ShowSessionUnavailable = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Error.Write_Ex(e);
                }
            }
            finally
            {
                // Runs on every path, including the early returns, so the session list is disposed
                // and cleared after each attempt and the joining indicator is hidden.
                _networkHelper.AvailableSessions.Dispose();
                _networkHelper.AvailableSessions = null;

                _ShowJoining = false;
            }
        }
        #endregion

        #region NetworkSession_CreateXboxLive
        /// <summary>
        /// Creates a System Link or Xbox Live player-match session with this machine's playing
        /// local gamers, up to 8 gamers and no private slots. It publishes the match settings in
        /// the session properties so that joining machines can copy them.
        /// </summary>
        private void NetworkSession_CreateXboxLive()
        {
            try
            {
                if (!IsAnyLocalPlayersPlaying())
                {
                    _showChooseLocalPlayers = true;
                    return;
                }

                #region Option Set
                // Ranked games reset settings to defaults before publishing, and more than one
                // local player forces a team match. Both changes happen before the properties are
                // filled in, so joiners see the adjusted values.
                if (_enum_statsType == StatsType.Ranked)
                {
                    ResetDefaultSettings();
                }
                if (CountLocalPlayersPlaying() > 1)
                {
                    _enum_MatchType = MatchType.TeamMatch;
                }
                NetworkSessionProperties sessionStatuses = new NetworkSessionProperties();
                #region Network Properties
                // Slot order must stay in step with NetworkSession_JoinSelectedSession, which
                // reads slots 0-5 by the same numbers. Slots 6 and 7 are fixed values that the
                // join path does not read.
                sessionStatuses[0] = (int)_enum_MatchType;
                sessionStatuses[1] = (int)_enum_statsType;
                sessionStatuses[2] = _TotalPlayers;
                sessionStatuses[3] = _CardsPerPlayer;
                sessionStatuses[4] = (int)_enum_LastCardDifficulty;
                sessionStatuses[5] = _RoundMinutes;
                sessionStatuses[6] = 9;
                sessionStatuses[7] = 0;
                #endregion
                Initialize_LastCardDifficulty();
                #region Choose if it is a System Link Session or an Xbox Live Session
                if (_enum_GameType == GameType.SystemLink)
                {
                    _networkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.SystemLink, GetLocalPlayersPlaying(), 8, 0, sessionStatuses);
                }
                else
                {
                    _networkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, GetLocalPlayersPlaying(), 8, 0, sessionStatuses);
                }
                // The host role may migrate if the host leaves, and no one may join once the game
                // has started.
                _networkHelper.NetworkSession.AllowHostMigration = true;
                _networkHelper.NetworkSession.AllowJoinInProgress = false;
                _selectedSessionIndex = 0;
                #endregion
                #endregion

                _GamePaused = false;
                Server.GameHalted = false;
                _lobbyActivity.Clear();
                NetworkSession_HookEvents();

                Sound_StopMusic(AudioStopOptions.Immediate);
                Sound_StartMusic(_music_lobbyFile);

                // Resets the live-match countdown and queues a HaltButtonInput entry timed from
                // the current total game time.
                _liveMatchCountDown_Started = TimeSpan.Zero;
                _GameQueues.Add(new GameQueue("HaltButtonInput", _gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
            }
            catch (Exception e)
            {
                // Create failures are logged. A signed-in profile without Xbox Live gets an
                // explanatory message, otherwise trial mode shows the trial notice, and any other
                // failure leaves no visible message.
                Error.Write_Ex(e);

                if (IsNonLiveProfileSignedIn())
                {
                    _errorMessage = "All signed in profiles must be Xbox Live enabled to play a live match.\n\nPlease sign out all non-live profiles and sign in either Xbox Live enabled\nprofiles or Guests of an Xbox Live enabled profile.";
                }
                else if (Guide.IsTrialMode)
                {
                    _ShowTrialFeatureDisabled = true;
                }
            }
        }
        #endregion

        #region NetworkSession_CreateLocalMatch
        /// <summary>
        /// Creates a session on this machine only. A tutorial is a one-gamer session that starts at
        /// once with _TotalPlayers set to 4, while other local matches allow up to four local
        /// gamers.
        /// </summary>
        private void NetworkSession_CreateLocalMatch()
        {
            try
            {
                if (!IsAnyLocalPlayersPlaying())
                {
                    _showChooseLocalPlayers = true;
                    return;
                }

                #region Option Set
                #region _enum_statsType
                if (_enum_statsType == StatsType.Ranked)
                {
                    ResetDefaultSettings();
                }
                #endregion
                #region If it is a Tutorial
                if (_enum_GameType == GameType.Tutorial)
                {
                    // The tutorial passes true to GetLocalPlayersPlaying and caps the session at
                    // one gamer, with host migration and late joining both off.
                    _networkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.Local, GetLocalPlayersPlaying(true), 1, 0, null);
                    _TotalPlayers = 4;
                    _networkHelper.NetworkSession.AllowHostMigration = false;
                    _networkHelper.NetworkSession.AllowJoinInProgress = false;
                } // If it is not a Tutorial match
                else
                {
                    // A normal local match allows up to four gamers and lets local players join
                    // after the start. As on the Live path, it switches to a team match when more
                    // than one local player is playing.
                    _networkHelper.NetworkSession = NetworkSession.Create(NetworkSessionType.Local, GetLocalPlayersPlaying(), 4, 0, null);

                    _networkHelper.NetworkSession.AllowHostMigration = true;
                    _networkHelper.NetworkSession.AllowJoinInProgress = true;

                    if (CountLocalPlayersPlaying() > 1)
                    {
                        _enum_MatchType = MatchType.TeamMatch;
                    }
                }
                #endregion
                #endregion

                _GamePaused = false;
                Server.GameHalted = false;
                NetworkSession_HookEvents();

                Sound_StopMusic(AudioStopOptions.Immediate);
                Sound_StartMusic(_music_lobbyFile);

                #region If it is a Tutorial
                // Tutorials skip the lobby: StartGame runs after the events are hooked, so the
                // GameStarted handler is already subscribed when the start is reported.
                if (_enum_GameType == GameType.Tutorial)
                {
                    if (_networkHelper.NetworkSession != null)
                    {
                        _networkHelper.NetworkSession.StartGame();
                    }
                }
                #endregion
                // Queues the same HaltButtonInput entry as the Live path, timed from the current
                // total game time.
                _GameQueues.Add(new GameQueue("HaltButtonInput", _gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion

        #region NetworkSession_HookEvents
        /// <summary>
        /// Subscribes this class's handlers to the current session's joined, left, started, ended
        /// and session-ended events. Each call adds a new set of subscriptions, so the callers here
        /// call it once, right after assigning a new _networkHelper.NetworkSession. With no session
        /// the access throws, and the exception is only logged.
        /// </summary>
        private void NetworkSession_HookEvents()
        {
            try
            {
                _networkHelper.NetworkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(NetworkSession_GamerJoined);
                _networkHelper.NetworkSession.GameStarted += new EventHandler<GameStartedEventArgs>(NetworkSession_GameStarted);
                _networkHelper.NetworkSession.GameEnded += new EventHandler<GameEndedEventArgs>(NetworkSession_GameEnded);
                _networkHelper.NetworkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(NetworkSession_SessionEnded);
                _networkHelper.NetworkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(NetworkSession_GamerLeft);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion

        #endregion
    }
}
