/*
 * Holds one seat's state for a card game and the logic around it: score, last-card button entry,
 * network and record flags, per-round and per-match tallies, and profile statistics.
 * UpdateCurrentScore drains pending points into several running totals one point per call. The
 * layout getters all start from GetIconFramePosition and add fixed offsets, either as screen
 * fractions or as pixels. LastCardButton_Add checks presses against the shared pattern in
 * Main._LastCardButtons, and LastCardButton_GenerateAI times and chooses presses for computer
 * seats. Profile statistics go to one XML file per name, under
 * stats/CPU|USER/GameType/MatchType/Difficulty, with an older per-folder serialized file as a load
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using EZFX;
using SharedCode;
using System.IO;
using ImageRectangles;
using System.Xml;
using System.Xml.Serialization;

namespace NORBETRO
{
    /// <summary>
    /// Most fields are public or internal and have no guards. ResetFields puts an instance back to
    /// defaults, but it does not touch every field.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// IsButtonPressed reads this. ResetFields replaces it with a new instance.
        /// </summary>
        public ControllerState m_controllerState = new ControllerState();
        public bool m_isComputer;
        public bool m_isPlaying;
        public bool m_showCardHints = true;
        /// <summary>
        /// Seat index. It drives every position lookup in Globals, is matched against
        /// NetworkGamer.Tag in GetNetworkGamer, and goes into LastCard_Button network messages.
        /// </summary>
        public int m_index;
        public Texture2D m_picture;
        public Cards m_selectedCard;
        public int m_deckSeed;
        public string m_name;
        public int m_score;
        /// <summary>
        /// Set equal to m_score at the moment UpdateCurrentScore drains m_pointsEarned to zero.
        /// </summary>
        public int m_finalMatchScore;
        /// <summary>
        /// Points awarded but not yet shown. UpdateCurrentScore moves them into m_score one per
        /// call.
        /// </summary>
        public int m_pointsEarned;
        public int m_numCards;
        public int m_roundsWon;
        /// <summary>
        /// Set only by LastCardButton_Add, once this player's full pattern matches the target.
        /// </summary>
        public bool m_lastCard_Called;
        /// <summary>
        /// Buttons this player has entered so far, compared position by position against
        /// Main._LastCardButtons. A wrong entry stays in the list and blocks further input until
        /// the list is cleared.
        /// </summary>
        public List<Buttons> m_lastCard_Pattern = new List<Buttons>();
        public int m_BonusBlocks;
        public Team m_team;
        /// <summary>
        /// Static, so every player draws AI delays and skill rolls from one shared random sequence.
        /// </summary>
        static Random m_lastCard_RandNum = new Random();
        /// <summary>
        /// TimeSpan.Zero means no AI wait is in progress. LastCardButton_GenerateAI starts a new
        /// wait when it sees Zero and sets Zero again after each press.
        /// </summary>
        public TimeSpan m_lastCard_StartTime = TimeSpan.Zero;
        internal TimeSpan m_wildModeStarted = new TimeSpan(0, 0, 0);
        public int m_lastCardCallSpeed;

        /// <summary>
        /// Milliseconds the AI waits before its next press. The 750 start value is replaced
        /// whenever a wait begins, and ResetFields sets it to 0.
        /// </summary>
        private int m_lastCard_TotalDelay = 750;
        public Main.FirePlume m_firePlume;
        internal bool m_clientConsoleReady;
        internal bool m_recordsReceived;
        internal bool m_teamChatOn;
        internal bool m_dropped = false;
        internal bool m_notResponding;
        internal int m_matchScoreLastRound = 0;
        public PlayerStats m_roundStats = new PlayerStats();
        public PlayerStats m_matchStats = new PlayerStats();
        internal SaveGameData m_profileStats = new SaveGameData();
        internal NewRecord m_newRecord = new NewRecord();
        /// <summary>
        /// One entry per round, indexed by Main._RoundNumber - 1. UpdateCurrentScore expects the
        /// current round's entry to exist already.
        /// </summary>
        internal List<int> m_roundScores = new List<int>();
        internal List<int> m_roundLastCardWins = new List<int>();
        internal List<int> m_roundLastCardLosses = new List<int>();
        /// <summary>
        /// Counts UpdateCurrentScore calls before points start to tick. It goes back to 0 once
        /// pending points reach zero.
        /// </summary>
        internal int m_summaryIncrementDelay;
        /// <summary>
        /// Both load paths set this as soon as they run, even when no file is found.
        /// </summary>
        internal bool m_statsLoaded = false;
        internal bool m_synchronizing;
        internal bool m_eliminated;
        /// <summary>
        /// m_newRecord.Reset also clears the static Match.m_fastestLastCard_Player, so building any
        /// Player clears that shared value. Exceptions are logged, not rethrown.
        /// </summary>
        public Player(bool isComputer, int index)
        {
            try
            {
                m_index = index;
                m_isComputer = isComputer;
                this.m_newRecord.Reset();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// After this runs, m_index is 0 and m_isComputer is false, so the caller must set them
        /// again. m_name, m_picture, m_isPlaying and m_firePlume are left as they were. m_newRecord
        /// becomes a default struct without calling NewRecord.Reset, so its color is the default
        /// Color and Match.m_fastestLastCard_Player is not cleared.
        /// </summary>
        public void ResetFields()
        {
            try
            {
                m_BonusBlocks = 0;
                m_index = -1;
                m_clientConsoleReady = false;
                m_controllerState = new ControllerState();
                m_deckSeed = 0;
                m_index = 0;
                m_isComputer = false;
                m_lastCard_Called = false;
                // These lists are cleared in place rather than replaced, so the same list
                // instances are kept.
                m_lastCard_Pattern.Clear();
                m_lastCard_StartTime = new TimeSpan();
                m_lastCard_TotalDelay = 0;
                m_lastCardCallSpeed = 0;
                m_matchStats = new PlayerStats();
                m_newRecord = new NewRecord();
                m_numCards = 0;
                m_pointsEarned = 0;
                m_profileStats = new SaveGameData();
                m_recordsReceived = false;
                m_roundStats = new PlayerStats();
                m_roundsWon = 0;
                m_score = 0;
                m_selectedCard = null;
                m_showCardHints = true;
                m_team = Player.Team.None;

                m_dropped = false;
                m_teamChatOn = false;
                m_wildModeStarted = new TimeSpan(0, 0, 0);

                m_notResponding = false;
                m_roundScores.Clear();
                m_roundLastCardWins.Clear();
                m_roundLastCardLosses.Clear();
                m_matchScoreLastRound = 0;
                m_finalMatchScore = 0;
                m_summaryIncrementDelay = 0;
                m_statsLoaded = false;
                m_synchronizing = false;
                m_eliminated = false;

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public int GetCurrentScore()
        {
            try
            {
                return m_score;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return m_score;
        }
        /// <summary>
        /// Runs once per call, typically per frame. It first counts m_summaryIncrementDelay up past
        /// incrementInitialDelay, then moves one point per call. With incrementInitialDelay 3 and 2
        /// points pending, calls 1–3 raise the delay to 3, call 4 raises it to 4 and moves the
        /// first point, and call 5 moves the second. The delay then goes back to 0. If nothing is
        /// pending, the delay sits at 4, so a later award ticks on its first call. incrementSpeed
        /// is not read.
        /// </summary>
        public int UpdateCurrentScore(int incrementSpeed, int incrementInitialDelay)
        {
            try
            {
                // Every step adds this same amount to the seat score, round and match stats, the
                // profile total and the current round's entry.
                int scorePoints = 1;
                if (m_summaryIncrementDelay <= incrementInitialDelay)
                    m_summaryIncrementDelay += 1;
                if (m_pointsEarned > 0 && m_summaryIncrementDelay > incrementInitialDelay)
                {
                    m_score += scorePoints;
                    m_roundStats.Score += scorePoints;
                    m_matchStats.Score += scorePoints;
                    m_profileStats.Total_Points += scorePoints;

                    // Main._RoundNumber is one-based. Round 1 writes index 0.
                    m_roundScores[Main._RoundNumber - 1] = (m_roundScores[Main._RoundNumber - 1] + scorePoints);

                    m_pointsEarned -= scorePoints;

                    // Draining to zero fixes the final match score and re-arms the initial delay
                    // for the next award.
                    if (m_pointsEarned == 0)
                    {
                        m_finalMatchScore = m_score;
                        m_summaryIncrementDelay = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return m_score;
        }
        /// <summary>
        /// Scans every gamer in the session for a Tag that is a Player with the same m_index. It
        /// returns null when none match, or when the scan throws (for example with no session) and
        /// the error is logged.
        /// </summary>
        public NetworkGamer GetNetworkGamer()
        {
            try
            {
                foreach (NetworkGamer gamer in Main._networkHelper.NetworkSession.AllGamers)
                {
                    if (gamer.Tag is Player && ((Player)gamer.Tag).m_index == m_index)
                        return gamer;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return null;
        }
        public Globals.Location GetLocation()
        {
            return Globals.GetLocationForIndex(m_index);
        }
        public Vector2 GetCenterHandPosition()
        {
            return Globals.GetPlayerPosition(m_index);
        }
        public Vector2 GetIconFramePosition()
        {
            return GetIconFramePosition(false);
        }
        /// <summary>
        /// Positions are screen fractions by default. The frame's pixel width times
        /// Main.iconFrameScale, divided by the screen width, gives its width as a fraction. For
        /// example, 128 px on a 1280 px screen is 0.1. X moves left by half that, so the frame is
        /// centered on the seat, and Y moves up 0.15 of the screen.
        /// </summary>
        public Vector2 GetIconFramePosition(bool pixels)
        {
            Vector2 result = Globals.GetIndexCenterPosition(m_index);

            float width = (float)(1d / Shared.mBounds2D_Screen.Width) * (NYN_Images.IconFrame.Width * Main.iconFrameScale);
            result.X -= (width / 2.0f);
            result.Y -= 0.15f;
            if (pixels) result = Shared.Coordinates_ScreenToPixels_Vector2(result);
            return result;
        }
        /// <summary>
        /// Works in pixels: 35 px in from the frame's right edge. The result is always pixels.
        /// </summary>
        public Vector2 GetWinsIconPosition()
        {
            Vector2 result = Shared.Coordinates_ScreenToPixels_Vector2(GetIconFramePosition());
            result.X += NYN_Images.IconFrame.Width * Main.iconFrameScale;
            result.X -= 35;
            return result;
        }
        /// <summary>
        /// Small fractional inset from the frame's top-left corner.
        /// </summary>
        public Vector2 GetIconPosition()
        {
            Vector2 result = GetIconFramePosition();
            result.X += 0.005f;
            result.Y += 0.008f;
            return result;
        }
        public Vector2 GetScorePosition()
        {
            return GetScorePosition(false);
        }
        /// <summary>
        /// Same X offset as the name. The score sits 0.029 of the screen height below the name.
        /// </summary>
        public Vector2 GetScorePosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition();
            result.X += 0.045f;
            result.Y += 0.033f;
            if (pixels) result = Shared.Coordinates_ScreenToPixels_Vector2(result);
            return result;
        }
        public Vector2 GetNamePosition()
        {
            return GetNamePosition(false);
        }
        public Vector2 GetNamePosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition();
            result.X += 0.045f;
            result.Y += 0.004f;
            if (pixels) result = Shared.Coordinates_ScreenToPixels_Vector2(result);
            return result;
        }
        /// <summary>
        /// Placed above the frame's top edge, because Y decreases.
        /// </summary>
        public Vector2 GetChatIconPosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition();
            result.X += 0.03f;
            result.Y -= 0.02f;
            if (pixels) return Shared.Coordinates_ScreenToPixels_Vector2(result);
            return result;
        }
        /// <summary>
        /// Slightly right of and below the chat icon, so the caption overlaps it.
        /// </summary>
        public Vector2 GetChatIconCaptionPosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition();
            result.X += 0.034f;
            result.Y -= 0.017f;
            if (pixels) return Shared.Coordinates_ScreenToPixels_Vector2(result);
            return result;
        }
        public Vector2 GetButtonsPosition()
        {
            return GetButtonsPosition(false);
        }
        /// <summary>
        /// Mixes units. It moves 10 pixels down, converts back to a fraction, then moves 0.03 of
        /// the screen width right.
        /// </summary>
        public Vector2 GetButtonsPosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition(true);
            result.Y += 10;
            result = Shared.Coordinates_PixelsToScreen_Vector2(result);
            result.X += 0.03f;

            if (pixels)
                result = Shared.Coordinates_ScreenToPixels_Vector2(result);
            return result;
        }
        public Vector2 GetCaptionPosition()
        {
            return GetCaptionPosition(false);
        }
        /// <summary>
        /// Center of the frame, computed in pixels. It converts back to a fraction unless pixels is
        /// requested.
        /// </summary>
        public Vector2 GetCaptionPosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition();
            result = Shared.Coordinates_ScreenToPixels_Vector2(result);
            result.X += (NYN_Images.IconFrame.Width * Main.iconFrameScale) / 2.0f;
            result.Y += (NYN_Images.IconFrame.Height * Main.iconFrameScale) / 2.0f;
            if (pixels) return result;
            return Shared.Coordinates_PixelsToScreen_Vector2(result);
        }
        /// <summary>
        /// Horizontally centered on the frame and 1.4 frame heights below its top, which puts it
        /// under the frame.
        /// </summary>
        public Vector2 GetNewRecordPosition(bool pixels)
        {
            Vector2 result = GetIconFramePosition();
            result = Shared.Coordinates_ScreenToPixels_Vector2(result);
            result.X += (NYN_Images.IconFrame.Width * Main.iconFrameScale) / 2.0f;
            result.Y += (NYN_Images.IconFrame.Height * Main.iconFrameScale) * 1.4f;
            
            if (pixels) return result;
            return Shared.Coordinates_PixelsToScreen_Vector2(result);
        }
        /// <summary>
        /// Fraction offset to the right of the score. There is no pixel option.
        /// </summary>
        public Vector2 GetBonusPosition()
        {
            Vector2 result = GetScorePosition();
            result.X += 0.13f;
            return result;
        }
        /// <summary>
        /// Entry is refused once anyone has called (the static Server._LastCardCalled) or before
        /// the target pattern is fully known. The new button is appended without being checked. The
        /// check happens on the next call through the prefix loop, or right away in the final
        /// comparison. With target A,B,X and entries A,B, pressing Y gives A,B,Y. That fails the
        /// final compare, and every later press then fails the prefix check.
        /// </summary>
        public void LastCardButton_Add(Buttons button)
        {
            try
            {
                if (Server._LastCardCalled)
                    return;
                if (Main._LastCardButtons.Count < Main._NumLastCardPatternButtons)
                    return;

                // Stops accepting input if any earlier entry differs from the target at the same
                // position.
                for (int i = 0; i < m_lastCard_Pattern.Count && i < Main._LastCardButtons.Count; i += 1)
                    if (m_lastCard_Pattern[i] != Main._LastCardButtons[i])
                        return;

                // Presses after the list is full are ignored. On the host, each accepted press is
                // queued for the other machines with this seat's index and the button value.
                if (m_lastCard_Pattern.Count < Main._NumLastCardPatternButtons)
                {
                    m_lastCard_Pattern.Add(button);
                    if (Main._networkHelper.NetworkSession.IsHost)
                        Main._networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.LastCard_Button, 0, SendDataOptions.ReliableInOrder, m_index, (int)button));
                }

                // Both lists must be full length before the full comparison decides the call.
                if (m_lastCard_Pattern.Count == Main._NumLastCardPatternButtons &&
                    Main._LastCardButtons.Count == Main._NumLastCardPatternButtons)
                {
                    for (int i = 0; i < Main._NumLastCardPatternButtons; i += 1)
                        if (m_lastCard_Pattern[i] != Main._LastCardButtons[i])
                            return;

                    // A successful call marks this player, sets the global flag so no one else can
                    // call, and sets Server._AIDelay to -1.
                    m_lastCard_Called = true;
                    Server._LastCardCalled = true;
                    Server._AIDelay = -1;
                }

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Works in two phases across calls. A call that finds m_lastCard_StartTime at Zero records
        /// the time and picks a random delay. Later calls do nothing until that delay has passed,
        /// then press one button and re-arm. Each press therefore needs its own delay.
        /// lastCardPattern is the target the AI reads from.
        /// </summary>
        public void LastCardButton_GenerateAI(List<Buttons> lastCardPattern, TimeSpan currentTime, int offset, int roundNumber)
        {
            try
            {
                // Local, so the per-round bonus below is recomputed on each press and does not
                // build up.
                float lastCardSkill = 8.5f;
                int expertDelay = 300;
                // Base delay in ms by difficulty. Off gives 0, and any value not listed keeps 300.
                switch (Main._enum_LastCardDifficulty)
                {
                    case Main.LastCardDifficulty.Expert:
                    case Main.LastCardDifficulty.Insane:
                        expertDelay = 325;
                        break;
                    case Main.LastCardDifficulty.Hard:
                        expertDelay = 400;
                        break;
                    case Main.LastCardDifficulty.Normal:
                        expertDelay = 500;
                        break;
                    case Main.LastCardDifficulty.Easy:
                        expertDelay = 700;
                        break;
                    case Main.LastCardDifficulty.Newbie:
                        expertDelay = 900;
                        break;
                    case Main.LastCardDifficulty.Off:
                        expertDelay = 0;
                        break;
                }

                if (m_lastCard_StartTime == TimeSpan.Zero)
                {
                    m_lastCard_StartTime = currentTime;
                    
                    // The player who played the last card reacts 75 ms faster.
                    if(m_index == Server._lastCardPlayedBy)
                        expertDelay -= 75;

                    // Random.Next excludes its upper bound, so the delay is in [base,
                    // base+offset-1]. With Normal and offset 200 that is 500–699, or 425–624 for
                    // the player who played the last card. An offset of 0 gives exactly base, and
                    // a negative offset throws and is logged.
                    m_lastCard_TotalDelay = m_lastCard_RandNum.Next(expertDelay, expertDelay + offset);
                }
                else 
                {
                    // The elapsed value is built only from the Seconds and Milliseconds parts of
                    // the difference.
                    if (((currentTime.Subtract(m_lastCard_StartTime).Seconds * 1000 + currentTime.Subtract(m_lastCard_StartTime).Milliseconds) > m_lastCard_TotalDelay))
                    {
                        // Skill is 8.5 + 0.1 × round, against a roll of 0–9, and the correct
                        // button is pressed when roll < skill. In rounds 1–5 (8.6 up to 9.0) a
                        // roll of 9 gives a wrong press, one time in ten. From round 6 (9.1) every
                        // roll gives the correct button.
                        lastCardSkill += (roundNumber * .1f);
                        int number = m_lastCard_RandNum.Next(0, 10);
                        // Play correct button
                        int count = m_lastCard_Pattern.Count;
                        int counter = 0;
                        foreach (Buttons button in lastCardPattern)
                        {
                            // The correct branch presses the pattern button at the index equal to
                            // this player's entry count. If the count has reached the pattern
                            // length, nothing is pressed.
                            if (number < lastCardSkill)
                            {
                                if (count == counter)
                                {
                                    LastCardButton_Add(button);
                                    break;
                                }
                            }
                            else
                            {
                                // The wrong branch presses the first button whose index differs
                                // from the count: index 0, or index 1 when nothing has been
                                // entered yet. If the pattern repeats a button, this can still be
                                // the right one.
                                if (count != counter)
                                {
                                    LastCardButton_Add(button);
                                    break;
                                }
                            }
                            counter += 1;
                        }
                        // Clearing the start time makes the next call begin a fresh random wait.
                        m_lastCard_StartTime = TimeSpan.Zero;
                        m_lastCard_TotalDelay = 0;
                    }
                }

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Always in pixels. The right arrow sits 20 px past the frame's right edge, and the left
        /// arrow 50 px left of its left edge.
        /// </summary>
        public Vector2 GetArrowPosition(bool right)
        {
            Vector2 result = GetIconFramePosition(true);
            if (right)
            {
                result.X += NYN_Images.IconFrame.Width * Main.iconFrameScale;
                result.X += 20;
            }
            else
                result.X -= 50;
            return result;
        }
        public bool IsButtonPressed(Buttons button)
        {
            return IsButtonPressed(button, false);
        }
        /// <summary>
        /// While the system Guide overlay is visible, presses from local seats read as false.
        /// Remote seats are still read from their controller state.
        /// </summary>
        public bool IsButtonPressed(Buttons button, bool auto)
        {
            try
            {
                if (Guide.IsVisible)
                    if (Globals.IsIndexLocal(m_index))
                        return false;

                return m_controllerState.IsButtonPressed(button, auto);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// Builds the nested element path stats/CPU|USER/GameType/MatchType/Difficulty by hand from
        /// enum names, with one element per statistic inside. ProfileStats_SaveToXML and
        /// ProfileStats_Load use the same path to find the node. The elements are written in
        /// alphabetical order.
        /// </summary>
        public static string ProfileStats_GetXML(SaveGameData stats, bool isComputer)
        {
            string result = "";
            try
            {
                result += "<stats>";
                result += "<" + (isComputer ? "CPU" : "USER") + ">";
                result += "<" + Main._enum_GameType.ToString() + ">";
                result += "<" + Main._enum_MatchType.ToString() + ">";
                result += "<" + Main._enum_LastCardDifficulty.ToString() + ">";
                result += "<LastCard_FastestCall>";
                result += stats.LastCard_FastestCall.ToString();
                result += "</LastCard_FastestCall>";
                result += "<LastCard_Played>";
                result += stats.LastCard_Played.ToString();
                result += "</LastCard_Played>";
                result += "<LastCard_Won>";
                result += stats.LastCard_Won.ToString();
                result += "</LastCard_Won>";
                result += "<Matches_FastestWin>";
                result += stats.Matches_FastestWin.ToString();
                result += "</Matches_FastestWin>";
                result += "<Matches_Played>";
                result += stats.Matches_Played.ToString();
                result += "</Matches_Played>";
                result += "<Matches_Won>";
                result += stats.Matches_Won.ToString();
                result += "</Matches_Won>";
                result += "<Rounds_FastestWin>";
                result += stats.Rounds_FastestWin.ToString();
                result += "</Rounds_FastestWin>";
                result += "<Rounds_Played>";
                result += stats.Rounds_Played.ToString();
                result += "</Rounds_Played>";
                result += "<Rounds_Won>";
                result += stats.Rounds_Won.ToString();
                result += "</Rounds_Won>";
                result += "<Total_Aces>";
                result += stats.Total_Aces.ToString();
                result += "</Total_Aces>";
                result += "<Total_CardsDumped>";
                result += stats.Total_CardsDumped.ToString();
                result += "</Total_CardsDumped>";
                result += "<Total_Fours>";
                result += stats.Total_Fours.ToString();
                result += "</Total_Fours>";
                result += "<Total_Jacks>";
                result += stats.Total_Jacks.ToString();
                result += "</Total_Jacks>";
                result += "<Total_Jokers>";
                result += stats.Total_Jokers.ToString();
                result += "</Total_Jokers>";
                result += "<Total_NukedByOthers>";
                result += stats.Total_NukedByOthers.ToString();
                result += "</Total_NukedByOthers>";
                result += "<Total_PlayersNuked>";
                result += stats.Total_PlayersNuked.ToString();
                result += "</Total_PlayersNuked>";
                result += "<Total_Points>";
                result += stats.Total_Points.ToString();
                result += "</Total_Points>";
                result += "<Total_Sevens>";
                result += stats.Total_Sevens.ToString();
                result += "</Total_Sevens>";
                result += "<Total_Twos>";
                result += stats.Total_Twos.ToString();
                result += "</Total_Twos>";
                result += "</" + Main._enum_LastCardDifficulty.ToString() + ">";
                result += "</" + Main._enum_MatchType.ToString() + ">";
                result += "</" + Main._enum_GameType.ToString() + ">";
                result += "</" + (isComputer ? "CPU" : "USER") + ">";
                result += "</stats>";
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return result;
        }
        internal void ProfileStats_Save(StorageDevice device)
        {
            ProfileStats_SaveToXML(device, this.m_profileStats, this.m_isComputer, this.m_name);
        }
        /// <summary>
        /// Does nothing in trial mode. Each profile name gets one file in the container, and play
        /// types in it are merged as sibling subtrees. If a node for the current play type exists,
        /// its contents are replaced. Otherwise the missing part of the path is grafted under the
        /// deepest ancestor that already exists.
        /// </summary>
        public static void ProfileStats_SaveToXML(StorageDevice device, SaveGameData stats, bool isComputer, string username)
        {
            if (Guide.IsTrialMode) return;
            FileStream fs = null;
            StorageContainer container = null;
            try
            {
                container = device.OpenContainer("NukeYourNeighbor");
                // Spaces in the name become underscores, so "Player One" becomes "Player_One.sav".
                // ProfileStats_Load builds the name the same way.
                string filename = container.Path + Path.DirectorySeparatorChar + username.Replace(" ", "_") + ".sav";
                string statsXML = Player.ProfileStats_GetXML(stats, isComputer);
                string playType = "stats/" + (isComputer ? "CPU" : "USER")
                    + "/" + Main._enum_GameType.ToString()
                    + "/" + Main._enum_MatchType.ToString()
                    + "/" + Main._enum_LastCardDifficulty.ToString();

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // Holds just the current play type's stats, used as the source for replacement or
                // grafting.
                XmlDocument docStats = new XmlDocument();
                docStats.LoadXml(statsXML);

                if (File.Exists(filename))
                {
                    fs = File.Open(filename, FileMode.Open, FileAccess.Read);
                    doc.Load(fs);
                    fs.Close();
                    // FileMode.OpenOrCreate does not truncate, so deleting first keeps a shorter
                    // save from leaving stale trailing bytes from a longer old file.
                    File.Delete(filename);

                    fs = File.Open(filename, FileMode.OpenOrCreate);

                    if (doc != null && doc.SelectNodes("stats") != null)
                    {
                        if (doc.SelectSingleNode(playType) != null) // if this type of play type already exists
                        {
                            // Replaces only the inner content, so the element itself and the other
                            // play types in the file are kept.
                            doc.SelectSingleNode(playType).InnerXml = docStats.SelectSingleNode(playType).InnerXml;
                        }
                        else
                        {
                            // append this type of play to the xml document
                            string deepestPath = "stats";
                            string searchPath = "stats";
                            // Follows docStats down its single-child chain for as long as the same
                            // path exists in doc. If doc has stats/USER/G but not M, deepestPath
                            // ends at stats/USER/G and searchPath at stats/USER/G/M, and that
                            // subtree is appended. The loop depends on the full play-type path
                            // being absent. With it present, the difficulty node has many children
                            // and searchPath would stop changing.
                            while (doc.SelectSingleNode(searchPath) != null)
                            {
                                deepestPath = searchPath;
                                if (docStats.SelectSingleNode(searchPath).ChildNodes.Count == 1)
                                    searchPath += "/" + docStats.SelectSingleNode(searchPath).ChildNodes[0].Name;
                            }

                            AppendNode_Document(doc, docStats.SelectSingleNode(searchPath).OuterXml, deepestPath);
                        }
                    }
                }
                else
                {
                    fs = File.Open(filename, FileMode.OpenOrCreate);

                    // A new file gets an XML declaration in front of the freshly built stats.
                    doc.LoadXml("<?xml version=\"1.0\"?>" + statsXML);
                }

                if (doc != null && doc.SelectNodes("stats") != null)
                    doc.Save(fs);


            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            finally
            {
                // Runs on every path, so the stream and container are released even after a logged
                // exception.
                if (fs != null)
                    fs.Close();
                if (container != null)
                    container.Dispose();
            }
        }
        /// <summary>
        /// Works through string copies. It takes the target node's OuterXml and, if the node is
        /// self-closing, rewrites "&lt;G /&gt;" to "&lt;G &gt;&lt;/G&gt;". It inserts the new XML
        /// right after the first '&gt;', so it becomes the first child, and parses the result. That
        /// child is then imported into a fresh copy of the document and appended at targetPath.
        /// targetDocument is reloaded only if the appended element can be found there afterwards.
        /// On any exception it stays unchanged.
        /// </summary>
        private static void AppendNode_Document(XmlDocument targetDocument, string xmlToAppend, string targetPath)
        {
            try
            {
                XmlDocument docAppend = new XmlDocument();
                docAppend.LoadXml(targetDocument.OuterXml);
                string temp = docAppend.SelectSingleNode(targetPath).OuterXml;
                if (temp.EndsWith("/>"))
                {
                    // Takes the text up to the first space, such as "<G". That relies on the
                    // serialized form "<G />" having a space before "/>".
                    string name = temp.Substring(0, temp.IndexOf(" ")).Replace("/>", ">");
                    temp = temp.Replace("/>", ">") + name.Insert(1, "/") + ">";
                }
                temp = temp.Insert(temp.IndexOf(">") + 1, xmlToAppend);

                docAppend = new XmlDocument();
                docAppend.LoadXml(temp);
                XmlDocument docNew = new XmlDocument();
                docNew.LoadXml(targetDocument.OuterXml);
                XmlNode newNode = docNew.ImportNode(docAppend.DocumentElement.FirstChild, true);
                docNew.SelectSingleNode(targetPath).AppendChild(newNode);
                if (docNew.SelectSingleNode(targetPath).SelectSingleNode(docAppend.DocumentElement.FirstChild.Name) != null)
                    targetDocument.LoadXml(docNew.OuterXml);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Breadth-first walk that collects every descendant directory of path, shallowest level
        /// first, but not path itself. It stops when a level has no subdirectories. Any exception,
        /// such as a missing path, gives an empty array.
        /// </summary>
        public static string[] GetAllFoldersInDirectory(string path)
        {
            string[] result = new string[0];
            List<string> folders = new List<string>();
            try
            {
                List<string> searchFolders = new List<string>();
                List<string> searchFoldersNew = new List<string>();
                string[] tempFolders = Directory.GetDirectories(path);
                folders.AddRange(tempFolders);
                searchFolders.AddRange(tempFolders);

                while (searchFolders.Count > 0)
                {
                    foreach (string searchPath in searchFolders)
                    {
                        searchFoldersNew.AddRange(Directory.GetDirectories(searchPath));
                    }
                    searchFolders.Clear();
                    searchFolders.AddRange(searchFoldersNew);
                    searchFoldersNew.Clear();

                    folders.AddRange(searchFolders);
                }
                result = new string[folders.Count];
                folders.CopyTo(result);

                folders.Clear();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                result = new string[0];
            }
            return result;
        }
        public static string[] GetAllFilesInDirectory(string path)
        {
            return GetAllFilesInDirectory(path, "*");
        }
        /// <summary>
        /// Files from every descendant folder come first, then the root's own files last. Errors
        /// give an empty array.
        /// </summary>
        public static string[] GetAllFilesInDirectory(string path, string searchPattern)
        {
            string[] result = new string[0];
            List<string> files = new List<string>();
            try
            {
                string[] folders = GetAllFoldersInDirectory(path);

                foreach (string folder in folders)
                {
                    files.AddRange(Directory.GetFiles(folder, searchPattern));
                }
                files.AddRange(Directory.GetFiles(path, searchPattern));

                result = new string[files.Count];
                files.CopyTo(result);
                files.Clear();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                result = new string[0];
            }
            return result;
        }
        /// <summary>
        /// Folders come parents first, and each is deleted only if it has no files and no
        /// subfolders at that moment. With root/a/b both empty, a is kept because b still exists,
        /// and then b is deleted. A second call would remove a. An exception ends the whole pass.
        /// </summary>
        public static void DeleteEmptyDirectories(string rootPath)
        {
            try
            {
                if (Directory.Exists(rootPath))
                {
                    string[] folders = GetAllFoldersInDirectory(rootPath);
                    for (int i = 0; i < folders.Length; i += 1)
                    {
                        if (GetAllFilesInDirectory(folders[i]).Length <= 0 && GetAllFoldersInDirectory(folders[i]).Length <= 0)
                        {
                            Directory.Delete(folders[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Older layout: a folder tree CPU|USER/GameType/MatchType/Difficulty next to the
        /// container's folder, holding "&lt;name&gt;_savegame.sav" serialized by XmlSerializer as
        /// SaveGameData. It returns true only when that file is read. Otherwise m_profileStats is
        /// reset to defaults and it returns false.
        /// </summary>
        private bool ProfileStats_LoadOldFile(StorageDevice device)
        {
            FileStream fs = null;
            StorageContainer container = null;
            string filename = "";
            try
            {
                string playType = Main._enum_GameType.ToString() + Path.DirectorySeparatorChar +
                    Main._enum_MatchType.ToString() + Path.DirectorySeparatorChar +
                    Main._enum_LastCardDifficulty.ToString();
                container = device.OpenContainer("NukeYourNeighbor");
                // Strips the last segment of the container path, giving its parent folder, which
                // is where the old tree lives.
                string oldRoot = container.Path.Substring(0, container.Path.LastIndexOf(Path.DirectorySeparatorChar));
                container.Dispose();
                container = null;
                if (!Directory.Exists(oldRoot + Path.DirectorySeparatorChar + (this.m_isComputer ? "CPU" : "USER") + Path.DirectorySeparatorChar + playType))
                {
                    m_profileStats = new SaveGameData();
                    return false;
                }
                // Opens the play-type subfolder as a container of its own, so the file path comes
                // from that container's Path.
                container = device.OpenContainer("NukeYourNeighbor" + Path.DirectorySeparatorChar + (this.m_isComputer ? "CPU" : "USER") + Path.DirectorySeparatorChar + playType);

                filename = Path.Combine(container.Path, this.m_name + "_savegame.sav");

                this.m_statsLoaded = true;

                if (!File.Exists(filename))
                {
                    this.m_profileStats = new SaveGameData();
                    return false;
                }

                fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                XmlSerializer xmlSerial = new XmlSerializer(typeof(Player.SaveGameData));
                SaveGameData stats = (SaveGameData)xmlSerial.Deserialize(fs);
                this.m_profileStats = stats;

                if (fs != null)
                    fs.Close();
                if (container != null)
                    container.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);

                if (fs != null)
                    fs.Close();
            }
            finally
            {
                if (container != null)
                    container.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Tries the current format first, a node for the current play type in "&lt;name&gt;.sav",
        /// and fills each statistic from it. If the file or node is missing, it falls back to
        /// ProfileStats_LoadOldFile, and failing that resets to defaults. m_statsLoaded is set
        /// before any of this, so it is true whatever is found.
        /// </summary>
        public void ProfileStats_Load(StorageDevice device)
        {
            FileStream fs = null;
            StorageContainer container = null;
            string filename = "";
            try
            {
                this.m_statsLoaded = true;

                container = device.OpenContainer("NukeYourNeighbor");
                string oldPath = container.Path.Substring(0, container.Path.LastIndexOf(Path.DirectorySeparatorChar));
                filename = Path.Combine(oldPath + Path.DirectorySeparatorChar + (this.m_isComputer ? "CPU" : "USER") + 
                    Path.DirectorySeparatorChar + Main._enum_GameType.ToString() + 
                    Path.DirectorySeparatorChar + Main._enum_MatchType.ToString() + 
                    Path.DirectorySeparatorChar + Main._enum_LastCardDifficulty.ToString() +
                    container.Path.Substring(container.Path.LastIndexOf(Path.DirectorySeparatorChar)), this.m_name + "_savegame.sav");
                // This is the filename that is used, and it matches the one ProfileStats_SaveToXML
                // writes.
                filename = container.Path + Path.DirectorySeparatorChar + this.m_name.Replace(" ", "_") + ".sav";

                string playType = "stats/" + (this.m_isComputer ? "CPU" : "USER")
                    + "/" + Main._enum_GameType.ToString()
                    + "/" + Main._enum_MatchType.ToString()
                    + "/" + Main._enum_LastCardDifficulty.ToString();

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                if (File.Exists(filename))
                {
                    fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                    doc.Load(fs);
                    if (doc != null && doc.SelectSingleNode(playType) != null)
                    {
                        // Each statistic's element must exist and hold an integer. A missing node
                        // or bad text throws here, and all statistics go back to defaults,
                        // including ones already parsed.
                        try
                        {
                            m_profileStats.LastCard_FastestCall = int.Parse(doc.SelectSingleNode(playType + "/LastCard_FastestCall").InnerText);
                            m_profileStats.LastCard_Played = int.Parse(doc.SelectSingleNode(playType + "/LastCard_Played").InnerText);
                            m_profileStats.LastCard_Won = int.Parse(doc.SelectSingleNode(playType + "/LastCard_Won").InnerText);
                            m_profileStats.Matches_FastestWin = int.Parse(doc.SelectSingleNode(playType + "/Matches_FastestWin").InnerText);
                            m_profileStats.Matches_Played = int.Parse(doc.SelectSingleNode(playType + "/Matches_Played").InnerText);
                            m_profileStats.Matches_Won = int.Parse(doc.SelectSingleNode(playType + "/Matches_Won").InnerText);
                            m_profileStats.Rounds_FastestWin = int.Parse(doc.SelectSingleNode(playType + "/Rounds_FastestWin").InnerText);
                            m_profileStats.Rounds_Played = int.Parse(doc.SelectSingleNode(playType + "/Rounds_Played").InnerText);
                            m_profileStats.Rounds_Won = int.Parse(doc.SelectSingleNode(playType + "/Rounds_Won").InnerText);
                            m_profileStats.Total_Aces = int.Parse(doc.SelectSingleNode(playType + "/Total_Aces").InnerText);
                            m_profileStats.Total_CardsDumped = int.Parse(doc.SelectSingleNode(playType + "/Total_CardsDumped").InnerText);
                            m_profileStats.Total_Fours = int.Parse(doc.SelectSingleNode(playType + "/Total_Fours").InnerText);
                            m_profileStats.Total_Jacks = int.Parse(doc.SelectSingleNode(playType + "/Total_Jacks").InnerText);
                            m_profileStats.Total_Jokers = int.Parse(doc.SelectSingleNode(playType + "/Total_Jokers").InnerText);
                            m_profileStats.Total_NukedByOthers = int.Parse(doc.SelectSingleNode(playType + "/Total_NukedByOthers").InnerText);
                            m_profileStats.Total_PlayersNuked = int.Parse(doc.SelectSingleNode(playType + "/Total_PlayersNuked").InnerText);
                            m_profileStats.Total_Points = int.Parse(doc.SelectSingleNode(playType + "/Total_Points").InnerText);
                            m_profileStats.Total_Sevens = int.Parse(doc.SelectSingleNode(playType + "/Total_Sevens").InnerText);
                            m_profileStats.Total_Twos = int.Parse(doc.SelectSingleNode(playType + "/Total_Twos").InnerText);
                        }
                        catch (Exception ex)
                        {
                            Error.Write_Ex(ex);

                            m_profileStats = new SaveGameData();
                        }
                        // Returning still runs the finally block, which closes the stream and
                        // container.
                        return;
                    }
                    else 
                    {
                        // The stream and container are released before the fallback, because the
                        // fallback opens the container again.
                        if (fs != null)
                            fs.Close();
                        if (container != null)
                            container.Dispose();
                        if (ProfileStats_LoadOldFile(device))
                            return;
                        m_profileStats = new SaveGameData();
                        return;
                    }
                }
                else
                {
                    if (fs != null)
                        fs.Close();
                    if (container != null)
                        container.Dispose();
                    if (ProfileStats_LoadOldFile(device))
                        return;
                    m_profileStats = new SaveGameData();
                    return;
                }
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
            finally 
            {
                if (fs != null) fs.Close();
                if (container != null)
                    container.Dispose();
            }
        
        }

        /// <summary>
        /// Splits a millisecond count into minutes, seconds and milliseconds. 125250 gives 250 ms,
        /// then 125 s, which is 2 min and 5 s, so 00:02:05.250. Zero or negative input gives
        /// TimeSpan.Zero. Minutes above 59 are carried into hours by the TimeSpan constructor.
        /// </summary>
        public static TimeSpan MillisecondsToTimeSpan(int milliseconds)
        {
            int sec = 0;
            int min = 0;
            int msec = 0;
            try
            {
                if (milliseconds > 0)
                {
                    msec = milliseconds % 1000;
                    milliseconds -= msec;

                    sec = (int)(milliseconds * .001);
                    if (sec > 0)
                        min = sec / 60;
                    sec -= min * 60;
                }
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return new TimeSpan(0, 0, min, sec, msec);
        }
        /// <summary>
        /// Adds only the Minutes, Seconds and Milliseconds parts, so hours and days are dropped. 1
        /// h 2 min 3.004 s gives 123004. It reverses MillisecondsToTimeSpan for spans under one
        /// hour.
        /// </summary>
        public static int TimeSpanToMilliseconds(TimeSpan timespan)
        {
            try
            {
                return (timespan.Milliseconds) + (timespan.Seconds * 1000) + (timespan.Minutes * 60000);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return 0;
        }

        /// <summary>
        /// A mutable struct held in fields, so statements like m_roundStats.Score += n change the
        /// stored copy directly.
        /// </summary>
        public struct PlayerStats
        {
            public int RoundsWon;
            public int LastCard_Wins;
            public int LastCard_Losses;
            public int Score;
            public int Played_Jokers;
            public int Played_Twos;
            public int Played_Sevens;
            public int Played_Fours;
            public int Played_Aces;
            public int Played_Jacks;
            public int RecordsBroken;
            public int CardsDumped;
            public int PlayersNuked;
            public int FastestLastCard;
            public int TimeOnFire;

            /// <summary>
            /// Zeros every counter except RoundsWon.
            /// </summary>
            public void Reset()
            {
                LastCard_Wins = 0;
                LastCard_Losses = 0;
                Score = 0;
                Played_Jokers = 0;
                Played_Twos = 0;
                Played_Sevens = 0;
                Played_Fours = 0;
                Played_Aces = 0;
                Played_Jacks = 0;
                RecordsBroken = 0;
                CardsDumped = 0;
                PlayersNuked = 0;
                FastestLastCard = 0;
                TimeOnFire = 0;
            }
        }
        internal enum NewRecordType
        {
            None,
            LastCard,
            LastCard_NoRecord,
            LastCard_MatchRecord,
            RoundWon,
            MatchWon
        }
        /// <summary>
        /// Tracks which record notice is showing, when it started and its color.
        /// </summary>
        internal struct NewRecord
        {
            public NewRecordType type;
            public TimeSpan started;
            public Color color;

            /// <summary>
            /// Also clears the static Match.m_fastestLastCard_Player, which affects every player.
            /// </summary>
            public void Reset()
            {
                this.started = TimeSpan.Zero;
                this.type = NewRecordType.None;
                this.color = Color.White;
                Match.m_fastestLastCard_Player = null;
            }
        }

        /// <summary>
        /// ProfileStats_LoadOldFile deserializes this with XmlSerializer, and the current format
        /// reads and writes elements named after these fields. Renaming a field breaks both
        /// formats.
        /// </summary>
        [System.Serializable]
        public struct SaveGameData
        {
            public int Rounds_Played;
            public int Rounds_Won;
            public int Rounds_FastestWin;

            public int Matches_Played;
            public int Matches_Won;
            public int Matches_FastestWin;

            public int LastCard_Won;
            public int LastCard_Played;
            public int LastCard_FastestCall;

            public int Total_Points;
            public int Total_Jokers;
            public int Total_Aces;
            public int Total_Jacks;
            public int Total_Sevens;
            public int Total_Fours;
            public int Total_Twos;
            public int Total_CardsDumped;
            public int Total_PlayersNuked;
            public int Total_NukedByOthers;
        }
        public enum Team
        {
            None,
            Red,
            Blue
        }
    }
}
