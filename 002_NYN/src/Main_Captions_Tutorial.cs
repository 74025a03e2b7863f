/*
 * Draws the card game's in-game captions, information dialogs and tutorial tips over the table,
 * and handles the tutorial's buttons. Each caption goes through DrawCaption_BlackBar, which
 * measures the text to size a translucent bar framed by rules. The other draw methods open and
 * close their own sprite batch and log any error. SetTutorial_Tip opens a tip and halts the game,
 * HandleInput_Tutorial steps through its pages and resumes play, and DrawDialog_Tutorial shows the
 * part of the current page revealed so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using Fonts;
using FontShared;

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        #region Constants
        private const int DEFAULT_CARD_FLIP_FRAMES = 60;
        #endregion

        #region Captions

        /// <summary>
        /// Draws a caption on the black bar across the screen (the bar of the sudden death caption)
        /// </summary>
        private void DrawCaption_BlackBar(string text)
        {
            // End sits in the finally block, so an error after Begin still closes the batch.
            try
            {
                // This is a copy of the struct, so moving it down for the text below does not
                // shift the stored bar position.
                Vector2 blackBarPosition = _blackBarPosition;
                // Bar height follows the text height at scale 2 plus 20 pixels of padding, so a
                // taller caption gets a taller bar.
                int iHeight = (int)_font_Shortcut_20.MeasureText(text, new Vector2(2, 2), Fonts.Shortcut_20.FontStyle.Regular).Y + 20;

                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                // The bar is iHeight + 10 tall, spans the full width and is tinted only in alpha
                // by _blackBarAlpha; one 10-pixel rule is drawn at its top and another iHeight
                // below that, framing the text.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)blackBarPosition.Y, Shared.mBounds2D_Screen.Width, iHeight + 10),
                    ImageRectangles.NYN_Images.BlackBar, new Color((byte)255, (byte)255, (byte)255, (byte)_blackBarAlpha), 0, Vector2.Zero, SpriteEffects.None, 0.1f);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)blackBarPosition.Y, Shared.mBounds2D_Screen.Width, 10),
                    ImageRectangles.NYN_Images.horizontalRule, Color.White);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)blackBarPosition.Y + iHeight, Shared.mBounds2D_Screen.Width, 10),
                    ImageRectangles.NYN_Images.horizontalRule, Color.White);

                // The text starts 15 pixels below the bar's top, under the top rule and its
                // padding.
                blackBarPosition.Y = blackBarPosition.Y + 15;
                _font_Shortcut_20.DrawText(text, blackBarPosition, Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0f, 0f);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        private void DrawCaption_RoundNumber()
        {
            DrawCaption_BlackBar("ROUND " + _RoundNumber);
        }

        private void DrawCaption_Highcarding()
        {
            DrawCaption_BlackBar("HIGH CARD DEALS");
        }

        private void DrawDialog_CenteredMessage(string message)
        {
            DrawCaption_BlackBar(message);
        }

        /// <summary>
        /// The time left in the round, at the top of the table
        /// </summary>
        private void DrawCaption_RoundTimeLimit()
        {
            // Zero minutes means the round has no time limit; returning before the try also skips
            // the finally, so End is not called without a Begin.
            if (_RoundMinutes == 0)
                return;

            try
            {
                // Seconds left are shown as minutes and two-digit seconds: 125 gives "2:05" and 9
                // gives "0:09", drawn in red once 10 or fewer seconds remain.
                string text = (_RoundTimeLeft / 60) + ":" + (_RoundTimeLeft % 60).ToString("00");
                // Only the X of the centred position is used; the Y is fixed at 10 pixels below
                // the safe area's top.
                Vector2 position = Globals.CenterSpriteFont(new Vector2(Shared.mBounds2D_Screen.Width / 2f, Shared.mBounds2D_SafeArea.Top + 10), text, _spriteFont_lucidaConsole, false, 1f);

                Shared.mSpriteBatch.Begin();
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text, new Vector2(position.X, Shared.mBounds2D_SafeArea.Top + 10),
                    _RoundTimeLeft <= 10 ? Color.Red : Color.White);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        /// <summary>
        /// Host side: the game waits for a console that stopped answering
        /// </summary>
        private void DrawCaption_WaitingForPlayer(NetworkGamer delayedGamer, int secondsDelayed)
        {
            DrawCaption_BlackBar("Waiting for " + delayedGamer.Gamertag + " (" + secondsDelayed + ")");
        }

        /// <summary>
        /// Client side: the host told us which players are not responding
        /// </summary>
        private void DrawCaption_WaitingForPlayer_ClientSide()
        {
            try
            {
                List<string> names = new List<string>();
                // The host's list is comma-separated player indexes; empty entries are dropped and
                // indexes with no player are skipped, so "1,,3" names at most two players. A
                // non-numeric entry throws in int.Parse, and the catch then drops the whole
                // caption for that frame.
                foreach (string index in Server._indexesNotResponding.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Player player = GetPlayerForIndex(int.Parse(index));
                    if (player != null)
                        names.Add(player.m_name);
                }
                DrawCaption_BlackBar("Waiting for " + String.Join(", ", names.ToArray()));
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// The red and blue team totals in a team match
        /// </summary>
        private void DrawDialog_TeamScores()
        {
            try
            {
                Vector2 position = new Vector2(Shared.mBounds2D_SafeArea.Left + 10, Shared.mBounds2D_SafeArea.Top + 10);

                Shared.mSpriteBatch.Begin();
                // Team totals are formatted by InsertCommasInScore; the blue line sits one font
                // line below the red.
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "RED  " + InsertCommasInScore(GetScoreForTeam(Player.Team.Red)), position, _teamcolor_red);
                position.Y += _spriteFont_lucidaConsole.LineSpacing;
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "BLUE " + InsertCommasInScore(GetScoreForTeam(Player.Team.Blue)), position, _teamcolor_blue);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        /// <summary>
        /// A player's new record (or the speed of the last card call) beside the player for a few seconds
        /// </summary>
        private void DrawDialog_NewRecord(GameTime gameTime)
        {
            try
            {
                Shared.mSpriteBatch.Begin();
                foreach (Player player in GetAllPlayers())
                {
                    if (player.m_newRecord.type == Player.NewRecordType.None)
                        continue;

                    // A record stays on screen for three seconds from its start time; after that
                    // Reset clears it, so later frames skip the player at the type check.
                    if (gameTime.TotalGameTime.Subtract(player.m_newRecord.started).TotalSeconds > 3)
                    {
                        player.m_newRecord.Reset();
                        continue;
                    }

                    string text;
                    switch (player.m_newRecord.type)
                    {
                        case Player.NewRecordType.LastCard:
                            // Times are kept in milliseconds: 1234 is shown as "1.23s".
                            text = "NEW RECORD! Last Card in " + (player.m_profileStats.LastCard_FastestCall / 1000f).ToString("0.00") + "s";
                            break;
                        case Player.NewRecordType.LastCard_MatchRecord:
                            text = "MATCH RECORD! Last Card in " + (Match.m_fastestLastCard / 1000f).ToString("0.00") + "s";
                            break;
                        case Player.NewRecordType.RoundWon:
                            text = "NEW RECORD! Fastest round";
                            break;
                        case Player.NewRecordType.MatchWon:
                            text = "NEW RECORD! Fastest match";
                            break;
                        // Any other type, such as a plain last-card call, shows that player's last
                        // call speed.
                        default:
                            text = "Last Card in " + (player.m_lastCardCallSpeed / 1000f).ToString("0.00") + "s";
                            break;
                    }

                    // The caption position is in screen coordinates, so it is converted to pixels
                    // and then centred for text at 0.8 scale, the same scale the DrawString below
                    // uses.
                    Vector2 position = Globals.CenterSpriteFont(Shared.Coordinates_ScreenToPixels_Vector2(player.GetCaptionPosition()), text, _spriteFont_lucidaConsole, true, 0.8f);
                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text, position, Color.Gold, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        /// <summary>
        /// The game log slides up from the bottom (left trigger, or paused): the page of lines that ends at _gameLogLineIndex
        /// </summary>
        private void DrawDialog_GameLog()
        {
            // The log is drawn only while the HUD has slid above _hudYPosition_Min and at least
            // one line exists.
            if (_hudYPosition_Current >= _hudYPosition_Min || _LogTextLines.Count() == 0)
                return;

            try
            {
                int recordsPerPage = 6;
                // The box's top follows the HUD's sliding position, and its height fits the six
                // lines plus one more line height of margin.
                Rectangle box = new Rectangle(Shared.mBounds2D_SafeArea.Left, (int)(Shared.mBounds2D_Screen.Height * _hudYPosition_Current),
                    Shared.mBounds2D_SafeArea.Width, (recordsPerPage + 1) * _spriteFont_lucidaConsole.LineSpacing);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                Shared.mSpriteBatch.Draw(_textures.m_Images, box, ImageRectangles.NYN_Images.BlackBar, new Color((byte)255, (byte)255, (byte)255, (byte)_blackBarAlpha));
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(box.Right - 30, box.Top + 5), ImageRectangles.NYN_Images.ArrowUp, _GameLog_UpArrowColor);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(box.Right - 30, box.Bottom - 31), ImageRectangles.NYN_Images.ArrowDown, _GameLog_DownArrowColor);

                int lastLine = Math.Min(Math.Max(_gameLogLineIndex, 0), _LogTextLines.Count() - 1);
                Vector2 position = new Vector2(box.Left + 10, box.Top + 5);
                for (int i = Math.Max(0, lastLine - recordsPerPage + 1); i <= lastLine; i++)
                {
                    position.X = box.Left + 10;
                    // A line is a run of coloured text pieces drawn side by side, each starting
                    // where the measured width of the previous one ends.
                    foreach (LogTextPair pair in _LogTextLines._lines[i].pairs)
                    {
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, pair.text, position, pair.color);
                        position.X += _spriteFont_lucidaConsole.MeasureString(pair.text).X;
                    }
                    position.Y += _spriteFont_lucidaConsole.LineSpacing;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        #endregion

        #region Tutorial

        // the pages of each tutorial tip, by TutorialTips
        private static readonly string[][] _tutorialTipPages = new string[][]
        {
            new string[] { "" },
            new string[] { "Welcome to New York Negotiations!", "Get rid of all your cards before anybody else." },
            new string[] { "Everybody draws a card.", "The highest card deals and plays first." },
            new string[] { "The dealer deals the cards.", "The top card of the deck starts the pile." },
            new string[] { "Play a card that matches the suit or the rank of the card on the pile.", "The first player out of cards wins the round." },
            new string[] { "When the round ends, the cards left in your hand count against you.", "The lowest score wins the match." },
            new string[] { "It is your turn: pick a card with the DPad and play it with A." },
            new string[] { "You have no card that fits: press X to draw a card." },
            new string[] { "A player is down to the last card!", "Press the buttons of the pattern in order before time runs out." },
            new string[] { "Three bonus blocks: wild mode! Any card may be played." },
            new string[] { "A two makes the next player draw two cards,", "unless that player plays another two." },
            new string[] { "A four makes every other player draw." },
            new string[] { "A seven skips the next player." },
            new string[] { "A jack reverses the direction of play." },
            new string[] { "An ace may be played on any card." },
            new string[] { "A joker is wild: choose the suit that the next player must follow." },
        };

        /// <summary>
        /// Shows a tutorial tip once per round; returns true when it is shown now (the game waits for the player to read it)
        /// </summary>
        public static bool SetTutorial_Tip(TutorialTips tip)
        {
            // A tip opens only in a tutorial game, only when no other tip is on screen, and only
            // if _tutorialTipsShown has no mark for it; otherwise the call returns false and
            // changes nothing.
            if (_enum_GameType != GameType.Tutorial || _enum_TutorialTips != TutorialTips.None || _tutorialTipsShown[(int)tip])
                return false;

            _tutorialTipsShown[(int)tip] = true;
            _enum_TutorialTips = tip;
            _tutorialTip_CurrentPage = 0;
            // _tutorialTipPages is indexed by the tip's numeric value, so its rows must follow the
            // order of TutorialTips; the page count and the first page's length come from that
            // row.
            _tutorialTip_TotalPages = _tutorialTipPages[(int)tip].Length;
            _tutorial_DisplayedChars = 0;
            _tutorial_DisplayedCharsTotalLength = _tutorialTipPages[(int)tip][0].Length;
            // Clearing the character count and the last-character time starts the first page
            // scrolling from its beginning.
            _tutorial_LastCharAdded = TimeSpan.Zero;

            // Halting the server stops play while the tip is read, and _pauseTime records when the
            // halt began.
            Server.GameHalted = true;
            _pauseTime = _gameTime.TotalGameTime;
            return true;
        }

        /// <summary>
        /// A shows the whole page, then the next page; after the last page (or with B) the tip closes and the game goes on
        /// </summary>
        private void HandleInput_Tutorial(GameTime gameTime)
        {
            try
            {
                // Only player one's A and B are read; any other input leaves the tip as it is.
                bool next = _State_PlayerOne.IsButtonPressed(Buttons.A);
                if (!next && !_State_PlayerOne.IsButtonPressed(Buttons.B))
                    return;

                _sound.Play("PageTurn");
                // A first completes a page that is still scrolling in, and only a second press
                // turns to the next page.
                if (next && _tutorial_DisplayedChars < _tutorial_DisplayedCharsTotalLength)
                {
                    _tutorial_DisplayedChars = _tutorial_DisplayedCharsTotalLength;
                }
                else if (next && _tutorialTip_CurrentPage + 1 < _tutorialTip_TotalPages)
                {
                    _tutorialTip_CurrentPage++;
                    _tutorial_DisplayedChars = 0;
                    _tutorial_DisplayedCharsTotalLength = _tutorialTipPages[(int)_enum_TutorialTips][_tutorialTip_CurrentPage].Length;
                }
                else
                {
                    // A on the last page, or B at any time, closes the tip; GameHalted goes back
                    // to the pause flag, so a game paused underneath stays halted.
                    _enum_TutorialTips = TutorialTips.None;
                    Server.GameHalted = _GamePaused;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// The tip's current page, written out as it scrolls in
        /// </summary>
        private void DrawDialog_Tutorial(GameTime gameTime)
        {
            try
            {
                string page = _tutorialTipPages[(int)_enum_TutorialTips][_tutorialTip_CurrentPage];
                // Only the characters revealed so far are shown; Math.Min keeps Substring inside
                // the page when the count runs past its length.
                string text = page.Substring(0, Math.Min(_tutorial_DisplayedChars, page.Length));
                // The box is 600 by 110, centred horizontally, with its top at 70% of the screen
                // height.
                Rectangle box = new Rectangle(Shared.mBounds2D_Screen.Width / 2 - 300, (int)(Shared.mBounds2D_Screen.Height * 0.7f), 600, 110);

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                Shared.mSpriteBatch.Draw(_textures.m_Images, box, ImageRectangles.NYN_Images.InfoBox, Color.White);
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, Shared.FormatParagraph(text, 45), new Vector2(box.Left + 20, box.Top + 15), Color.White);
                // The footer reads, for example, "1/2  (A) next  (B) close", drawn at 0.7 scale
                // near the bottom of the box.
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (_tutorialTip_CurrentPage + 1) + "/" + _tutorialTip_TotalPages + "  (A) next  (B) close",
                    new Vector2(box.Left + 20, box.Bottom - 25), Color.Gray, 0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0f);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        #endregion
    }
}
