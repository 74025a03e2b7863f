/*
 * Builds and draws the end-of-match statistics screen and steps the round-summary scores.
 * MatchStats_LoadPlayers turns one player's counters into three-column rows (label, value with
 * unit, player name) and appends them to Match.m_matchStatistics at the player's index plus one.
 * DrawScreen_MatchStats draws the list chosen by _selectedStatIndex, adding a name column only for
 * slot 0. GetMatchStats scans all players for the leader of one statistic and returns the value
 * with the player. Update_RoundSummary is throttled by a stored timestamp and moves one player's
 * score a step on each call that gets through.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

#region Using Project Statements
using SharedCode;
#endregion

namespace NORBETRO
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : GameBase
    {
        #region METHODs (MULTIPLAYER)
        /// <summary>
        /// Appends eleven rows for one player to an existing list. Match.m_matchStatistics must
        /// already hold an entry at the player's index plus one; otherwise the first Add throws,
        /// the catch logs it, and no rows are added.
        /// </summary>
        private void MatchStats_LoadPlayers(Player player)
        {
            try
            {
                #region Process

                #region V1
                // The shift by one means player index 0 fills slot 1, so slot 0 never receives
                // per-player rows from here.
                int playerIndex = (int)player.m_index + 1;

                // FastestLastCard is split by 1000 into a whole part and a three-digit fraction,
                // for example 2345 becomes "2.345" and 45 becomes "0.045".
                string fastestLastCardTime = "";
                if (player.m_matchStats.FastestLastCard >= 1000)
                    fastestLastCardTime = (player.m_matchStats.FastestLastCard / 1000) + "." + (player.m_matchStats.FastestLastCard % 1000).ToString("000");
                else if (player.m_matchStats.FastestLastCard > 0)
                    fastestLastCardTime = "0." + (player.m_matchStats.FastestLastCard % 1000).ToString("000");

                // A zero or negative value matches neither branch above and leaves the string
                // empty, so it is shown as "0".
                if (fastestLastCardTime == "")
                    fastestLastCardTime = "0";

                // Every row has exactly three strings, because the draw code skips rows of any
                // other length.
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Fastest Last Card", fastestLastCardTime + "  seconds", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Total Time On Fire", player.m_matchStats.TimeOnFire + "  seconds", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Last Card Calls", player.m_matchStats.LastCard_Wins + "  calls", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Last Card Records", player.m_matchStats.RecordsBroken + "  records", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Cards Distributed", player.m_matchStats.CardsDumped + "  cards", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Jokers Played", player.m_matchStats.Played_Jokers + "  jokers", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Aces Played", player.m_matchStats.Played_Aces + "  aces", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Jacks Played", player.m_matchStats.Played_Jacks  + "  jacks", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Sevens Played", player.m_matchStats.Played_Sevens  + "  sevens", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Fours Played", player.m_matchStats.Played_Fours  + "  fours", player.m_name});
                Match.m_matchStatistics[playerIndex].Add(new string[]
                { "Twos Played", player.m_matchStats.Played_Twos  + "  twos", player.m_name});
                #endregion
                #endregion
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Draws a centered panel with a title, a header naming the selected list, one line per row
        /// and two button prompts, all inside a single SpriteBatch Begin/End pair.
        /// </summary>
        private void DrawScreen_MatchStats()
        {
            // The early return comes before Begin, so the End in the finally block never runs
            // without a matching Begin.
            if (!_ShowMatchStats)
                return;

            try
            {
                #region Init
                Shared.mSpriteBatch.Begin();
                DrawBackground_Scrolling(true);
                #endregion
                #region Process
                #region Setup
                // The panel sits at 10% of the screen from the top-left and covers 80% of each
                // dimension; on a 1280x720 screen that is the rectangle 128,72,1024,576.
                Shared.mSpriteBatch.Draw(
                    _textures.m_Backgrounds,
                    new Rectangle(
                        (int)((float)Shared.mBounds2D_Screen.Width * 0.10F),
                        (int)((float)Shared.mBounds2D_Screen.Height * 0.10F),
                        (int)((float)Shared.mBounds2D_Screen.Width * 0.8F),
                        (int)((float)Shared.mBounds2D_Screen.Height * 0.8F)),
                    ImageRectangles.Backgrounds.RoundSummary,
                    new Color(255, 255, 255, 255),
                    0.0f,
                    Vector2.Zero,
                    SpriteEffects.None,
                    1.0f);
                #endregion
                #region Header Stuff
                // The Y of 90 set below is overwritten before any use, so only the centered X,
                // which centers MenuBox scaled by 2.30, matters.
                float scale = 2.30f;
                Vector2 vecDrawBox = new Vector2(
                    Shared.mBounds2D_Screen.Width / 2 - ImageRectangles.NYN_Images.MenuBox.Width * scale / 2,
                    90);

                Vector2 vecDrawPos = new Vector2(
                                    Shared.mBounds2D_Screen.Width * 0.20F,
                                    Shared.mBounds2D_Screen.Height * 0.12F);

				// The title is centered horizontally at 15 pixels below 12% of the screen height,
				// drawn at 1.5 times size.
				_font_Shortcut_20.DrawText(
					"MATCH STATISTICS",
					new Vector2(Shared.mBounds2D_Screen.Width / 2, vecDrawPos.Y + 15),
					Fonts.Shortcut_20.FontStyle.Regular, 
					Color.Black, 
					FontShared.Align.Center, 
					new Vector2(1.5f, 1.5f), 0, 0.01f);
				#endregion
				#region Get Stats

				// Stats start 60 pixels below the title anchor, and the first text sits 10 pixels
				// lower still.
				vecDrawBox.Y = vecDrawPos.Y + 60;
                int ySpacing = 22;

                Vector2 statPos = new Vector2();
                float statScale = 1.00f;
                Color colorMatte = Color.Black;
                Color matte = Color.Black;

                statPos.X = vecDrawBox.X;
                statPos.Y = vecDrawBox.Y + 10;

                string playerName = "";
                // Slots 0 and 1 get fixed header text. Any other slot takes its header from the
                // third column of its first row, and draws no header if that list is missing,
                // empty or malformed.
                if (_selectedStatIndex == 0)
                {
                    playerName = "TOP PLAYERS";
                    _font_Shortcut_20.DrawText(
						"(" + playerName + ")",
						new Vector2(Shared.mBounds2D_Screen.Width * 0.50F, statPos.Y),
						Fonts.Shortcut_20.FontStyle.Regular,
						Color.Black,
						FontShared.Align.Center,
						new Vector2(0.90f), 0, 0.01f);
                }
                else if (_selectedStatIndex == 1)
                {
                    playerName = "ALL PLAYERS";
					_font_Shortcut_20.DrawText(
						"(" + playerName + ")",
						new Vector2(Shared.mBounds2D_Screen.Width * 0.50F, statPos.Y),
						Fonts.Shortcut_20.FontStyle.Regular,
						Color.Black,
						FontShared.Align.Center,
						new Vector2(0.90f), 0, 0.01f);
                }
                else if (Match.m_matchStatistics.Count > _selectedStatIndex
                    && Match.m_matchStatistics[_selectedStatIndex].Count > 0
                    && Match.m_matchStatistics[_selectedStatIndex][0].Length == 3
                    )
                {
                    playerName = Match.m_matchStatistics[_selectedStatIndex][0][2];
					_font_Shortcut_20.DrawText(
						"(" + playerName + ")",
						new Vector2(Shared.mBounds2D_Screen.Width * 0.50F, statPos.Y),
						Fonts.Shortcut_20.FontStyle.Regular,
						Color.Black,
						FontShared.Align.Center,
						new Vector2(0.90f), 0, 0.01f);
                }

                // After this 20-pixel gap each row adds 22 before drawing, so the first row lands
                // 42 pixels below the header.
                statPos.Y += 20;
                // An out-of-range selection draws no rows instead of indexing past the list.
                if (Match.m_matchStatistics.Count > _selectedStatIndex)
                    for (int i = 0; i < Match.m_matchStatistics[_selectedStatIndex].Count; i++)
                    {
                        string[] row = Match.m_matchStatistics[_selectedStatIndex][i];
                        // Rows without three columns are skipped entirely and do not advance the Y
                        // position.
                        if (row.Length == 3)
                        {

                            statPos.Y += ySpacing;

                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, row[0], statPos, matte, 0.0f, Vector2.Zero,
                                    statScale, SpriteEffects.None, 0.1f);

                            // Setting the origin to the measured width right-aligns the value so
                            // it ends at 660 pixels right of the label column. This holds because
                            // the scale is 1.
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, row[1], new Vector2(statPos.X + 660, statPos.Y), colorMatte,
                                    0.0f, new Vector2(_spriteFont_lucidaConsole.MeasureString(row[1]).X * 1.0f, 1f),
                                    statScale, SpriteEffects.None, 0.1f);


                            // Only slot 0 shows the name column, centered on the screen by an
                            // origin at half the text width.
                            if (_selectedStatIndex == 0)
                            {
                                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, row[2],
                                    new Vector2(Shared.mBounds2D_Screen.Width * 0.50F, statPos.Y), colorMatte,
                                        0.0f, new Vector2(_spriteFont_lucidaConsole.MeasureString(row[2]).X * 0.5f,
                                            0),
                                        statScale, SpriteEffects.None, 0.1f);
                            }
                        }
                    }
                #endregion
                #region MENU Buttons
                // The two prompts stack upward from just above the menu position: "CONTINUE" is
                // drawn 25 pixels higher than "SWITCH STATS".
                float y1 = GetMenuPosition().Y - 20;
                float x1 = GetMenuPosition().X + 20;
                Draw_Button(Buttons.LeftStick, new Vector2(x1, y1), "SWITCH STATS", matte);
                y1 -= 25;

                Draw_Button(Buttons.A, new Vector2(x1, y1), "CONTINUE", matte);
                #endregion
                #endregion
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally
            {
                // End runs even when drawing throws, so the next frame's Begin is not rejected by
                // an open batch.
                Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Returns a two-element array holding the winning value and the Player. If no player
        /// qualifies, it returns {0, null}. If the enum value has no case here, or if an exception
        /// is logged, it returns null. Because the comparisons are strict, a tie keeps the first
        /// player in GetAllPlayers order.
        /// </summary>
        private object[] GetMatchStats(MatchStats matchStats)
        {
            object[] result = null;
            try
            {
                #region MATCH STATS
                switch (matchStats)
                {
                    case MatchStats.MostLastCardWins://Most Last Card Wins
                        {
                            // Seeding with 0 means a player must have at least one to win. When
                            // every player has zero, the player slot stays null.
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.LastCard_Wins > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.LastCard_Wins;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostRecordsBroken://Most Records Broken
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.RecordsBroken > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.RecordsBroken;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostJokersPlayed://Most Jokers Played
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.Played_Jokers > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.Played_Jokers;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostAcesPlayed://Most Aces Played
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.Played_Aces > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.Played_Aces;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostJacksPlayed://Most Jacks Played
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.Played_Jacks > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.Played_Jacks;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostSevensPlayed://Most Sevens Played
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.Played_Sevens > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.Played_Sevens;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostFoursPlayed://Most Fours Played
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.Played_Fours > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.Played_Fours;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostTwosPlayed://Most Twos Played
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.Played_Twos > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.Played_Twos;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.MostCardsDumped://Most Cards Dumped
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.CardsDumped > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.CardsDumped;
                                    result[1] = player;
                                }
                            break;
                        }
                    case MatchStats.FastestLastCard://Fastest Last Card
                        {
                            // For the fastest time the smallest positive value wins, so the seed
                            // of 10000 acts as a ceiling. For example, times of 3200, 0 and 2900
                            // give 2900, and a time of 10000 or more never counts.
                            result = new object[] { 10000, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.FastestLastCard > 0 && player.m_matchStats.FastestLastCard < (int)result[0])
                                {
                                    result[0] = player.m_matchStats.FastestLastCard;
                                    result[1] = player;
                                }
                            // If the seed survived, no player qualified, and the result is reset
                            // to {0, null} to match the shape the other cases return.
                            if ((int)result[0] == 10000)
                            {
                                result[0] = 0;
                                result[1] = null;
                            }
                            break;
                        }
                    case MatchStats.MostTimeOnFire://Most Time On Fire
                        {
                            result = new object[] { 0, null };
                            foreach (Player player in GetAllPlayers())
                                if (player.m_matchStats.TimeOnFire > (int)result[0])
                                {
                                    result[0] = player.m_matchStats.TimeOnFire;
                                    result[1] = player;
                                }
                            break;
                        }
                }
                #endregion
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            return result;
        }

        #region METHODs (OVERRIDES)
        /// <summary>
        /// Ranks all players and then advances the score of the first player in sorted order who
        /// still has earned points, unless the server is halted.
        /// </summary>
        private void Update_RoundSummary(GameTime gameTime)
        {
            try
            {
                #region Update Timer
                // A zero timestamp lets the first call through. After that, the call returns only
                // when both the seconds and milliseconds components of the elapsed time are zero.
                // These are components, not totals, so 0.4 ms returns early while 1 ms proceeds.
                if (_lastRoundSummary_ScoreUpdate != new TimeSpan(0))
                    if (gameTime.TotalGameTime.Subtract(_lastRoundSummary_ScoreUpdate).Seconds + gameTime.TotalGameTime.Subtract(_lastRoundSummary_ScoreUpdate).Milliseconds < 1)
                        return;
                // The timestamp is stored before the work below, so the next call measures from
                // here even if that work throws.
                _lastRoundSummary_ScoreUpdate = gameTime.TotalGameTime;
                #endregion
                #region Update Cutoffs
                // Each entry holds the player index, round score, match score, round last-card
                // wins, a rank placeholder, the final match score, and pending plus current score.
                List<int[]> matchScores = new List<int[]>();
                foreach (Player player in GetAllPlayers())
                    matchScores.Add(new int[]{ player.m_index,
                        player.m_roundStats.Score,//List Index: #1
                        player.m_matchStats.Score,
                        player.m_roundStats.LastCard_Wins,
                        0,//List Index: #4
                        player.m_finalMatchScore,//List Index: #5
                        player.m_pointsEarned + player.m_score//List Index: #6
                 });
                // After sorting, column 4 records each entry's position in the sorted list.
                matchScores.Sort(SORT_MatchScores_Final_ASC);
                for (int i = 0; i < matchScores.Count; i++)
                    matchScores[i][4] = i;
                // The break stops after the first eligible player, so at most one player's score
                // moves per call that passes the throttle. GetPlayerForIndex maps the stored index
                // back to the Player.
                for (int i = 0; i < matchScores.Count; i++)
                {
                    Player player = GetPlayerForIndex(matchScores[i][0]);
                    if (player.m_pointsEarned > 0 && !Server.GameHalted)
                    {
                        player.UpdateCurrentScore(1, 1);
                        break;
                    }
                }
                #endregion
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        #endregion
        #endregion
    }
}
