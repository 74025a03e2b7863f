/*
 * Handles the XNA network session events and moves a running match from the host to a console that
 * joins it. Accepting an invite ends the current game and session, joins the invited session and
 * copies the match settings from session property slots 0 to 6. Those slots use the layout that
 * SessionProperties_ApplyFromConsole writes on the host and that SessionProperties_SaveBackup
 * mirrors into _savedSettings. The game-start, game-end, gamer-left and session-end handlers keep
 * _TotalPlayers, the slot 7 in-game flag, lobby activity lines and pending requests up to date.
 * For a joining gamer the host queues an InitializeJoiningConsole message and a
 * ConfigureJoiningConsole message built from '|'- and '^'-delimited strings, which
 * NetworkSession_ConfigureJoiningConsole parses back in the same field order to rebuild the deck,
 * players and match records.
 */
#region Using Statements
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using EZFX;
using FontShared;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Serialization;
#endregion

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        /// <summary>
        /// Runs when a local profile accepts a game invite. Every path, the early returns included,
        /// goes through the finally block, which clears _GamePaused and Server.GameHalted. Trial
        /// mode and a non-LIVE profile only set _ShowJoinFailed. Guests in DeathMatch or
        /// Elimination, a settings mismatch and any exception set _errorMessage instead.
        /// </summary>
        private void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            try
            {
                if (Guide.IsTrialMode)
                {
                    _ShowJoinFailed = true;
                    return;
                }

                // QuitGame runs before the profile check, so an invite rejected for a non-LIVE
                // profile still takes the player out of the game they were in.
                QuitGame(false);
                if (IsNonLiveProfileSignedIn())
                {
                    _ShowJoinFailed = true;
                    return;
                }
                _firstPlayerIndex = e.Gamer.PlayerIndex;

                _ShowTitleMenu = true;

                // Make sure we don't already have a session.
                if (_networkHelper.NetworkSession != null)
                {
                    _networkHelper.NetworkSession.Dispose();
                }
                _networkHelper.NetworkSession = null;

                // JoinInvited's argument is the maximum number of local gamers that join with this
                // console. The previous session is disposed and cleared first, so it is not left
                // open beside the new one.
                _networkHelper.NetworkSession = NetworkSession.JoinInvited(4);

                NetworkSessionProperties Properties = _networkHelper.NetworkSession.SessionProperties;

                // Slots 0 to 5 are read in the order ApplyFromConsole writes them: match type,
                // stats type, total players, cards per player, last-card difficulty and round
                // minutes.
                _enum_MatchType = (MatchType)Properties[0];
                _enum_statsType = (StatsType)Properties[1];
                _TotalPlayers = Properties[2].Value;
                _CardsPerPlayer = Properties[3].Value;
                _enum_LastCardDifficulty = (LastCardDifficulty)Properties[4];
                _RoundMinutes = Properties[5].Value;
                // More than one signed-in profile means local guests would come along. DeathMatch
                // and Elimination refuse them: the joined session is disposed and the text stays
                // in _errorMessage for display.
                if (Globals.SignedInGamers.Count > 1)
                {
                    if (_enum_MatchType == MatchType.DeathMatch)
                    {
                        _errorMessage = "Guests are not allowed in Deathmatch";

                        // Leave / Destroy the session.
                        if (_networkHelper.NetworkSession != null)
                        {
                            _networkHelper.NetworkSession.Dispose();
                        }

                        return;
                    }
                    else if (_enum_MatchType == MatchType.EliminationMatch)
                    {
                        _errorMessage = "Guests are not allowed in Elimination";

                        // Leave / Destroy the session.
                        if (_networkHelper.NetworkSession != null)
                        {
                            _networkHelper.NetworkSession.Dispose();
                        }

                        return;
                    }
                }

                // Slot 6 must exist and hold 9, the constant that ApplyFromConsole writes there. A
                // session with only six slots (Count 6, so Count-1 is 5) or any other value in
                // slot 6 fails the check, the update message is shown and the session is disposed.
                if (Properties.Count-1 < 6 || 9 != Properties[6].Value)
                {
                    _errorMessage = "The host you are joining is running a different version.\n" +
                        "Please delete this version and download the latest\n" +
                        "from the marketplace. Your account will NOT be charged.";

                    // Leave / Destroy the session.
                    if (_networkHelper.NetworkSession != null)
                    {
                        _networkHelper.NetworkSession.Dispose();
                    }

                    return;
                }

                // The last-card difficulty setup reads _enum_LastCardDifficulty, so it can only
                // run after slot 4 has been copied and the checks have passed.
                Initialize_LastCardDifficulty();

                _enum_sessionType = SessionType.network;
                _ShowJoining = true;
                // A session already in the Playing state means the match is under way.
                // IsJoiningMachine marks this console as joining during play, and
                // ConfigureJoiningConsole clears the flag once it enables input.
                if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                {
                    _networkHelper.IsJoiningMachine = true;
                }
                _lobbyActivity.Clear();
                // Event handlers are hooked only after every rejection check has passed. The lobby
                // music replaces whatever was playing, immediately.
                NetworkSession_HookEvents();
                Sound_StopMusic(AudioStopOptions.Immediate);
                Sound_StartMusic(_music_lobbyFile);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                // Each ". " in the exception text becomes a line break, so every sentence of the
                // message starts a new line.
                _errorMessage = ex.Message.Replace(". ", ".\n");

                // Make sure we don't have a partially created session.
                if (_networkHelper.NetworkSession != null)
                {
                    // The session may have been created before the failure, so it is disposed and
                    // cleared; later code that tests NetworkSession for null then sees no session.
                    _networkHelper.NetworkSession.Dispose();
                }
                _networkHelper.NetworkSession = null;
            }
            finally
            {
                _GamePaused = false;
                Server.GameHalted = false;
            }
        }

        /// <summary>
        /// Sends every console back to InitializeGame when a match ends. Only the host writes slot
        /// 7 back to 0 (GameStarted sets it to 1) and resets every gamer's ready state, so the
        /// lobby has to ready up again before the next match.
        /// </summary>
        private void NetworkSession_GameEnded(object sender, GameEndedEventArgs e)
        {
            try
            {
                _lobbyActivity.Clear();

                if (_networkHelper.NetworkSession.IsHost)
                {
                    _networkHelper.NetworkSession.SessionProperties[7] = 0;
                    _networkHelper.NetworkSession.ResetReady();
                }

                _enum_gameState = GameState.InitializeGame;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// When a gamer leaves during play and carries a Player tag, a fading caption goes up near
        /// that player's caption and a green log line is added. m_dropped decides between lost
        /// connection and leaving the match. Only the host records gamers who left on their own in
        /// Server.mGamersQuitThisSession. Outside play, the leave only adds a lobby activity line.
        /// </summary>
        private void NetworkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            try
            {
                if (_networkHelper.NetworkSession != null)
                {
                    if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                    {
                        if (e.Gamer.Tag != null)
                        {
                            // The player's state is passed to Clone_Gamer before the tag is used
                            // further. m_synchronizing is cleared for the leaving player.
                            Clone_Gamer(e.Gamer.Tag as Player);
                            Vector2 pos = (e.Gamer.Tag as Player).GetCaptionPosition();
                            (e.Gamer.Tag as Player).m_synchronizing = false;
                            // The fade text is placed 0.1 away on Y from the player's caption
                            // position, so it does not sit on top of that caption.
                            pos.Y += 0.1f;
                            if ((e.Gamer.Tag as Player).m_dropped)
                            {
                                _fadeTextQueue.Add(new FadeText(5, 0, 25, e.Gamer.Gamertag + "|Lost Connection!", Color.White, pos, _networkHelper.m_gameTime, _captionFontSize, Vector2.Zero, FadeText.Background.PlayerTransition, FontShared.Align.Center));
                                _LogTextLines.Add(new LogTextLine(new LogTextPair(e.Gamer.Gamertag + " lost connection to the host!", Color.Green)));
                            }
                            else
                            {
                                _fadeTextQueue.Add(new FadeText(5, 0, 25, e.Gamer.Gamertag + "|Left the Match!", Color.White, pos, _networkHelper.m_gameTime, _captionFontSize, Vector2.Zero, FadeText.Background.PlayerTransition, FontShared.Align.Center));
                                _LogTextLines.Add(new LogTextLine(new LogTextPair(e.Gamer.Gamertag + " left the Match!", Color.Green)));

                                if (_networkHelper.NetworkSession.IsHost)
                                {
                                    Server.mGamersQuitThisSession.Add(e.Gamer.Gamertag);
                                }
                            }
                        }
                    }
                    else
                    {
                        _lobbyActivity.Add(e.Gamer.Gamertag + " left the lobby");
                    }

                    // Every leave, in play or in the lobby, resets the live match countdown start
                    // to zero. The leaver's queued server requests are then removed before dead
                    // requests are purged.
                    _liveMatchCountDown_Started = TimeSpan.Zero;

                    _networkHelper.ServerMessages.Requests.RemoveGamerRequests(e.Gamer);
                    _networkHelper.ServerMessages.Requests.ClearDeadRequests();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Disposes the session and clears the helper's reference, so later null checks see that
        /// there is no session. If the reference is already null, the resulting exception is only
        /// logged.
        /// </summary>
        private void NetworkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            try
            {
                _networkHelper.NetworkSession.Dispose();
                _networkHelper.NetworkSession = null;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        private void NetworkSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            try
            {
                GenerateCurrentTip();

                // When more gamers are in the session than the configured total, the total grows
                // to match. Team modes then round an odd count up to an even one, for example 5
                // gamers make 6, so the two teams can hold the same number of seats.
                if (_networkHelper.NetworkSession.AllGamers.Count > _TotalPlayers)
                {
                    _TotalPlayers = _networkHelper.NetworkSession.AllGamers.Count;
                    if (_enum_MatchType == MatchType.TeamMatch ||
                        _enum_MatchType == MatchType.TeamEliminationMatch)
                    {
                        if (_TotalPlayers % 2 != 0)
                        {
                            _TotalPlayers += 1;
                        }
                    }
                }

                if (_networkHelper.NetworkSession.IsHost)
                {
                    // Slot 7 is 1 while a game runs and goes back to 0 in GameEnded. Only the host
                    // writes it.
                    _networkHelper.NetworkSession.SessionProperties[7] = 1;
                }

                // Resetting the countdown and showing the loading screen, rather than stats,
                // starts the new game from InitializeGame on every console.
                _enum_gameState = GameState.InitializeGame;
                _ShowMatchStats = false;
                _ShowLoading = true;
                _liveMatchCountDown_Started = TimeSpan.Zero;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Returns at once when every gamer already has a team. In team modes, machines with
        /// several local gamers are placed first, largest group first, and each group goes whole
        /// onto one team; single-gamer machines follow. A group or a single gamer joins Blue when
        /// Blue's count from GetAllPlayersForTeam is at most the group size, otherwise Red under
        /// the same test. If neither test passes, the exception is logged and the PlayerTeam
        /// messages are not sent. Otherwise every tagged gamer gets a PlayerTeam message, in any
        /// match type.
        /// </summary>
        public void ChooseDefaultTeams()
        {
            try
            {
                bool NotNull = true;
                // Every gamer's Tag is cast to Player here, so every gamer must already be tagged.
                foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                {
                    if ((gamer.Tag as Player).m_team == Player.Team.None)
                    {
                        NotNull = false;
                    }
                }
                if (NotNull)
                {
                    return;
                }
                if (_enum_MatchType == MatchType.TeamMatch ||
                    _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    List<NetworkGamer> Guests = new List<NetworkGamer>();
                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                    {
                        // Each machine is represented by its first gamer, and only machines with
                        // more than one local gamer count, so each guest group enters Guests
                        // exactly once.
                        if (gamer.Machine.Gamers[0] == gamer && gamer.Machine.Gamers.Count > 1)
                        {
                            Guests.Add(gamer);
                        }
                    }
                    // SortGamersByGuests orders by group size, largest first; a three-gamer
                    // machine comes before a two-gamer one, so bigger groups are placed while the
                    // team counts are lowest.
                    Guests.Sort(SortGamersByGuests);
                    Player.Team team = Player.Team.None;
                    foreach (NetworkGamer me in Guests)
                    {
                        if (GetAllPlayersForTeam(Player.Team.Blue).Count <=
                            me.Machine.Gamers.Count)
                        {
                            team = Player.Team.Blue;
                        }
                        else if (GetAllPlayersForTeam(Player.Team.Red).Count <=
                            me.Machine.Gamers.Count)
                        {
                            team = Player.Team.Red;
                        }
                        else
                        {
                            throw new Exception("Unable to assign teams");
                        }
                        // All gamers on the machine get the chosen team, so a machine's gamers are
                        // never split across teams.
                        foreach (NetworkGamer guest in me.Machine.Gamers)
                        {
                            (guest.Tag as Player).m_team = team;
                        }
                    }
                    Guests.Clear();
                    foreach (NetworkGamer single in _networkHelper.NetworkSession.AllGamers)
                    {
                        // Only machines with exactly one gamer are handled here, because the guest
                        // groups were already placed above, so the comparison uses a size of 1.
                        if (single.Machine.Gamers.Count == 1)
                        {
                            if (GetAllPlayersForTeam(Player.Team.Blue).Count <=
                                single.Machine.Gamers.Count)
                            {
                                (single.Tag as Player).m_team = Player.Team.Blue;
                            }
                            else if (GetAllPlayersForTeam(Player.Team.Red).Count <=
                                single.Machine.Gamers.Count)
                            {
                                (single.Tag as Player).m_team = Player.Team.Red;
                            }
                            else
                            {
                                throw new Exception("Unable to assign teams");
                            }
                        }
                    }
                }
                foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                {
                    if (gamer.Tag != null)
                    {
                        // One reliable PlayerTeam message is queued per tagged gamer, keyed by
                        // that gamer's id, with no extra payload.
                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayerTeam, (int)gamer.Id, SendDataOptions.Reliable, null));
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Comparison for List.Sort. Comparing second against first reverses the usual order, so
        /// gamers from machines with more local gamers come first.
        /// </summary>
        private static int SortGamersByGuests(NetworkGamer first, NetworkGamer second)
        {
            return second.Machine.Gamers.Count.CompareTo(first.Machine.Gamers.Count);
        }

        /// <summary>
        /// Uses the same reversal on the team enum value: the player whose team has the higher
        /// value sorts first.
        /// </summary>
        private static int SortGamersByTeam(NetworkGamer first, NetworkGamer second)
        {
            return (second.Tag as Player).m_team.CompareTo((first.Tag as Player).m_team);
        }

        /// <summary>
        /// Mirrors the current settings into _savedSettings in the same slot layout as the session
        /// properties, so RestoreBackup can read them back slot by slot. Slot 6 gets the same
        /// constant 9 that the check in InviteAccepted expects.
        /// </summary>
        private void SessionProperties_SaveBackup()
        {
            try
            {
                _savedSettings[0] = (int)_enum_MatchType;
                _savedSettings[1] = (int)_enum_statsType;
                _savedSettings[2] = _TotalPlayers;
                _savedSettings[3] = _CardsPerPlayer;
                _savedSettings[4] = (int)_enum_LastCardDifficulty;
                _savedSettings[5] = _RoundMinutes;
                _savedSettings[6] = 9;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Publishes this console's settings into session property slots 0 to 6, which joining
        /// consoles read back in InviteAccepted, then refreshes the backup and the last-card
        /// difficulty setup. Outside the two team modes every gamer's team is cleared to None. That
        /// loop casts each Tag to Player, so it needs a live session in which every gamer is
        /// tagged.
        /// </summary>
        private void SessionProperties_ApplyFromConsole()
        {
            try
            {
                _networkHelper.NetworkSession.SessionProperties[0] = (int)_enum_MatchType;
                _networkHelper.NetworkSession.SessionProperties[1] = (int)_enum_statsType;
                _networkHelper.NetworkSession.SessionProperties[2] = _TotalPlayers;
                _networkHelper.NetworkSession.SessionProperties[3] = _CardsPerPlayer;
                _networkHelper.NetworkSession.SessionProperties[4] = (int)_enum_LastCardDifficulty;
                _networkHelper.NetworkSession.SessionProperties[5] = _RoundMinutes;
                _networkHelper.NetworkSession.SessionProperties[6] = 9;

                SessionProperties_SaveBackup();

                Initialize_LastCardDifficulty();

                if (_enum_MatchType != MatchType.TeamMatch &&
                    _enum_MatchType != MatchType.TeamEliminationMatch)
                {
                    foreach (NetworkGamer Gamer in _networkHelper.NetworkSession.AllGamers)
                    {
                        (Gamer.Tag as Player).m_team = Player.Team.None;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Reverses SaveBackup slot by slot; slot 6 is not read back. It then reruns the difficulty
        /// setup, because that depends on the restored difficulty. The fallback in the catch also
        /// rewrites the backup, and it needs a live session.
        /// </summary>
        private void SessionProperties_RestoreBackup()
        {
            try
            {
                _enum_MatchType = (MatchType)_savedSettings[0].Value;
                _enum_statsType = (StatsType)_savedSettings[1].Value;
                _TotalPlayers = _savedSettings[2].Value;
                _CardsPerPlayer = _savedSettings[3].Value;
                _enum_LastCardDifficulty = (LastCardDifficulty)_savedSettings[4].Value;
                _RoundMinutes = _savedSettings[5].Value;
                Initialize_LastCardDifficulty();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                //retrieve was unsuccessful, so just configure from console
                SessionProperties_ApplyFromConsole();
            }
        }

        /// <summary>
        /// Sends the joining gamer the seats of everyone in the session and of the CPU players
        /// still in play. Each gamer is written as "id|index|team^" with the team as an integer, so
        /// id 5 at index 2 on team 1 gives "5|2|1^". Returns true once the message is queued, and
        /// false when anything threw, such as a gamer without a Player tag.
        /// </summary>
        public bool NetworkSession_InitializeJoiningConsole(NetworkGamer joiningGamer)
        {
            String GamerString = "";
            try
            {
                NetworkSession session = _networkHelper.NetworkSession;

                foreach (NetworkGamer gamer in session.AllGamers)
                {
                    GamerString += gamer.Id;
                    GamerString += "|";
                    GamerString += (gamer.Tag as Player).m_index;
                    GamerString += "|";
                    GamerString += (int)(gamer.Tag as Player).m_team;
                    GamerString += "^";

                    // For each human, the first _CPUPlayers entry that shares the human's seat
                    // index, or has an index of 0 or below, is removed, so no CPU entry is kept
                    // for a seat a human holds. At most one entry is removed per human.
                    int RemvIndex = -1;
                    for (int k = 0; k < _CPUPlayers.Count; k++)
                    {
                        if (_CPUPlayers[k].m_index == (gamer.Tag as Player).m_index || _CPUPlayers[k].m_index <= 0)
                        {
                            RemvIndex = k;
                            break;
                        }
                    }
                    if (RemvIndex > -1 && RemvIndex < _CPUPlayers.Count)
                    {
                        _CPUPlayers.RemoveAt(RemvIndex);
                    }
                }
            

                string CPUString = "";
                List<Player> CPUPlayers = GetCPUPlayers();
                foreach (Player player in CPUPlayers)
                {
                    // CPU players are sent as a name index from GetCPUNameIndexForName, not as
                    // name text, followed by the seat index and the team integer in the same
                    // "a|b|c^" shape.
                    CPUString += GetCPUNameIndexForName(player.m_name);
                    CPUString += "|";
                    CPUString += player.m_index;
                    CPUString += "|";
                    CPUString += (int)player.m_team;
                    CPUString += "^";
                }

                // The two strings are the whole payload, addressed by the joining gamer's id and
                // queued ReliableInOrder, the same option the later configure message uses.
                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.InitializeJoiningConsole, (int)joiningGamer.Id, SendDataOptions.ReliableInOrder, new object[] { GamerString, CPUString }));

                return true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return false;
        }

        /// <summary>
        /// Serializes the live match for one joining gamer into one ReliableInOrder message: every
        /// card, every player, the last-card pattern and the fastest-last-card records, plus turn,
        /// direction, pile card, round, joker player, active fours and twos, deck seed and pile
        /// suit. The order of the object array is the contract with the receiving side, so a field
        /// added or moved here must be matched there. enableInput is passed through unchanged.
        /// </summary>
        public void NetworkSession_SynchronizeJoiningConsole(NetworkGamer joiningGamer, bool enableInput)
        {
            try
            {
                string CardsInformation = "";
                foreach (Cards aCard in _deck._cards)
                {
                    // Each card record is identity|location|orderIndex|layerDepth|visible^, with
                    // the location as an integer and visible as 1 or 0. Card 12 in location 3 at
                    // order 0 with depth 0.5, visible, gives "12|3|0|0.5|1^".
                    CardsInformation += aCard.identity;        CardsInformation += "|";
                    CardsInformation += (int)aCard.location;   CardsInformation += "|";
                    CardsInformation += aCard.orderIndex;      CardsInformation += "|";
                    // The invariant culture keeps '.' as the decimal mark, matching the invariant
                    // float.Parse in ConfigureJoiningConsole. A culture that writes "0,5" would
                    // have the comma read as a group separator there, turning the depth into 5.
                    CardsInformation += aCard.layerDepth.ToString(CultureInfo.InvariantCulture);      CardsInformation += "|";
                    CardsInformation += aCard.visible ? 1 : 0; CardsInformation += "^";
                }

                string PlayerInformation = "";
                foreach (Player player in GetAllPlayers())
                {
                    PlayerInformation += player.m_index;       PlayerInformation += "|";
                    PlayerInformation += player.m_score;       PlayerInformation += "|";
                    PlayerInformation += player.m_roundsWon;   PlayerInformation += "|";
                    // Each round score is followed by '.', so scores 12 and 0 give "12.0." and no
                    // scores give an empty field. The receiver skips the empty piece after the
                    // last dot.
                    foreach (int roundScore in player.m_roundScores)
                    {
                        PlayerInformation += roundScore;
                        PlayerInformation += ".";
                    }
                    PlayerInformation += "|";
                    // The team is written as its enum name, not its integer, and m_eliminated as
                    // "True" or "False". The receiver matches this with a case-insensitive
                    // Enum.Parse and with Boolean.Parse.
                    PlayerInformation += player.m_team;        PlayerInformation += "|";
                    PlayerInformation += player.m_BonusBlocks; PlayerInformation += "|";
                    PlayerInformation += player.m_eliminated;  PlayerInformation += "|";
                    // -1 stands for no selected card, as it does for a missing pile card, joker
                    // player or record holder below.
                    PlayerInformation += player.m_selectedCard != null ? player.m_selectedCard.identity : -1;
                    PlayerInformation += "^";
                }

                String LastCardPattern = "";
                foreach (Int16 val in Server._lastCardPattern)
                {
                    LastCardPattern += val;
                    LastCardPattern += "|";
                }

                String MatchInformation = "";
                // Four '|'-separated fields: fastest time, its player's seat, previous fastest
                // time, its player's seat. A missing player is sent as seat -1.
                MatchInformation += Match.m_fastestLastCard;                          MatchInformation += "|";
                MatchInformation += Match.m_fastestLastCard_Player == null ? -1 : Match.m_fastestLastCard_Player.m_index;  MatchInformation += "|";
                MatchInformation += Match.m_fastestLastCard_Previous;                 MatchInformation += "|";
                MatchInformation += Match.m_fastestLastCard_Previous_Player == null ? -1 : Match.m_fastestLastCard_Previous_Player.m_index;

                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ConfigureJoiningConsole, (int)joiningGamer.Id, SendDataOptions.ReliableInOrder,
                    new object[] { CardsInformation,
                                    Server._turn,
                                    _deck._clockwise,
                                    _deck._cardOnPile == null ? -1 : _deck._cardOnPile.identity,
                                    _RoundNumber,
                                    PlayerInformation,
                                    _PlayerOfJoker == null ? -1 : _PlayerOfJoker.m_index,
                                    _deck._numActiveFours,
                                    _deck._numActiveTwos,
                                    Server._deckSeed,
                                    LastCardPattern,
                                    enableInput,
                                    MatchInformation,
                                    _deck._cardOnPile == null ? Globals.Suit.NoSuit : _deck._cardOnPile.suit
                    }));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Rebuilds the host's match on the joining console from SynchronizeJoiningConsole's
        /// strings: it resets the deck and game, recreates each card, restores player state,
        /// appends the last-card pattern and the fastest-last-card records, then enters Play with
        /// fresh timers. A parse failure at any point is logged and leaves the state partly
        /// applied. With enableInput, untagged local gamers are also seated, local users are set
        /// up, gameplay music starts and IsJoiningMachine is cleared.
        /// </summary>
        public void NetworkSession_ConfigureJoiningConsole(string cardsInformation, bool clockwise, int cardOnPileIdentity, int roundNumber, string playerInfo, int JokerPlayedBy, int numActiveFours, int numActiveTwos, int deckSeed, string lastCardPattern, bool enableInput, string matchInfo, Globals.Suit suitOnPile)
        {
            try
            {
                // Per-player card counts are cleared before the resets. They are rebuilt below
                // through UpdateCardCounts as each received card is added.
                _deck = Deck.GetNewDeck();
                Deck.PlayerCardCounts.Clear();
                Reset_NewGame();
                Reset_NewRound();

                Deck newDeck = Deck.GetNewDeck();
                newDeck._cards.Clear();
                // The sender ends every record with '^', so the last piece of the split is empty
                // and gets skipped.
                string[] cardEntries = cardsInformation.Split('^');

                foreach (string cardEntry in cardEntries)
                {
                    if (cardEntry != "")
                    {
                        string[] cardFields = cardEntry.Split('|');
                        // Fields are read by position: 0 identity, 1 location, 2 order index, 3
                        // layer depth, 4 visible flag. A record with fewer than five fields
                        // throws, which ends the whole configuration.
                        if (cardFields.Length > 0)
                        {
                            newDeck._cards.Add(GetCardForIdentity(Int32.Parse(cardFields[0])));
                            newDeck._cards[newDeck._cards.Count - 1].location = (Globals.Location)Enum.ToObject(typeof(Globals.Location), Int32.Parse(cardFields[1]));
                            newDeck._cards[newDeck._cards.Count - 1].orderIndex = Int32.Parse(cardFields[2]);
                            newDeck._cards[newDeck._cards.Count - 1].visible = Int32.Parse(cardFields[4]) == 1;
                            newDeck._cards[newDeck._cards.Count - 1].layerDepth = float.Parse(cardFields[3], CultureInfo.InvariantCulture);

                            // Cards on the pile or in a deck location are left out of
                            // UpdateCardCounts; every card in any other location is counted as it
                            // is added.
                            if (newDeck._cards[newDeck._cards.Count - 1].location != Globals.Location.Pile &&
                                !Globals.IsLocationInDeck(newDeck._cards[newDeck._cards.Count - 1].location))
                            {
                                newDeck.UpdateCardCounts(newDeck._cards[newDeck._cards.Count - 1], true);
                            }
                        }
                    }
                }

                // The rebuilt deck replaces _deck only after every card record has been parsed.
                _deck = newDeck;

                foreach (Cards card in _deck._cards)
                {
                    // Positions and rotations are not sent. They are recomputed from location and
                    // order index, and cards in local locations are turned face up.
                    card.position = Globals.GetLocationPosition(card.location, card.orderIndex);
                    card.rotation = Globals.GetLocationRotation(card.location, card.orderIndex);
                    if (Globals.IsLocationLocal(card.location))
                    {
                        card.faceUp = true;
                    }
                }

                string[] playerEntries = playerInfo.Split('^');

                foreach (string playerEntry in playerEntries)
                {
                    if (playerEntry != "")
                    {
                        string[] playerFields = playerEntry.Split('|');
                        // Player fields by position: 0 seat index, 1 score, 2 rounds won, 3
                        // dot-separated round scores, 4 team name, 5 bonus blocks, 6 eliminated
                        // flag, 7 selected card identity. A record whose seat gives no player is
                        // skipped.
                        Player player = GetPlayerForIndex(Int32.Parse(playerFields[0]));
                        if (player != null)
                        {
                            player.m_score = Int32.Parse(playerFields[1]);
                            player.m_roundsWon = Int32.Parse(playerFields[2]);
                            player.m_BonusBlocks = Int32.Parse(playerFields[5]);
                            player.m_team = (Player.Team)Enum.Parse(typeof(Player.Team), playerFields[4], true);
                            player.m_eliminated = Boolean.Parse(playerFields[6]);
                            player.m_selectedCard = GetCardForIdentity(Int32.Parse(playerFields[7]));
                            if (playerFields[3] != "")
                            {
                                string[] roundScoreEntries = playerFields[3].Split('.');
                                foreach (string roundScoreEntry in roundScoreEntries)
                                {
                                    if (roundScoreEntry != "")
                                    {
                                        player.m_roundScores.Add(Int32.Parse(roundScoreEntry));
                                    }
                                }
                            }
                        }
                    }
                }

                string[] patternEntries = lastCardPattern.Split('|');
                foreach (string patternEntry in patternEntries)
                {
                    if (patternEntry != "")
                        Server._lastCardPattern.Add(Int16.Parse(patternEntry));
                }

                string[] matchFields = matchInfo.Split('|');
                // The fastest-last-card records are applied only when all four fields arrived. A
                // seat of -1 goes through GetPlayerForIndex like any other index.
                if (matchFields.Length >= 4)
                {
                    Match.m_fastestLastCard = Int32.Parse(matchFields[0]);
                    Match.m_fastestLastCard_Player = GetPlayerForIndex(Int32.Parse(matchFields[1]));
                    Match.m_fastestLastCard_Previous = Int32.Parse(matchFields[2]);
                    Match.m_fastestLastCard_Previous_Player = GetPlayerForIndex(Int32.Parse(matchFields[3]));
                }

                _enum_gameState = GameState.Play;
                _RoundNumber = roundNumber;
                // The timers restart from this console's clock. The player timer starts now and,
                // when there is a round limit, the round clock is set to the full limit: 5 minutes
                // gives 300 seconds.
                _TimeLimit_Player_StartTime = _gameTime.TotalGameTime;
                if (_RoundMinutes > 0)
                {
                    _TimeLimit_RoundLimit_CurrentTime = _gameTime.TotalGameTime;
                    _RoundTimeLeft = 60 * _RoundMinutes;
                }
                _PlayerOfJoker = GetPlayerForIndex(JokerPlayedBy);
                _deck._clockwise = clockwise;
                _deck._cardOnPile = GetCardForIdentity(cardOnPileIdentity);
                _deck._numActiveFours = numActiveFours;
                _deck._numActiveTwos = numActiveTwos;
                Server._deckSeed = deckSeed;
                // The pile card is forced face up and visible and given the suit the host sent
                // with it.
                if (_deck._cardOnPile != null)
                {
                    _deck._cardOnPile.faceUp = true;
                    _deck._cardOnPile.visible = true;
                    _deck._cardOnPile.suit = suitOnPile;
                }
                if (enableInput)
                {
                    _ShowLoading = false;
                    // The local team comes from the first local gamer's Player, so that gamer must
                    // already be tagged before input is enabled.
                    Globals.localTeam = (_networkHelper.NetworkSession.LocalGamers[0].Tag as Player).m_team;
                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.LocalGamers)
                    {
                        if (gamer.Tag == null)
                        {
                            // In team modes, each untagged local gamer takes over the first CPU
                            // player of the local team, if one remains.
                            if (_enum_MatchType == MatchType.TeamMatch ||
                            _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                if (GetCPUPlayers(Globals.localTeam, false).Count > 0)
                                {
                                    Clone_CPUPlayer(GetCPUPlayers(Globals.localTeam, false)[0], gamer);
                                }
                            }
                        }
                    }
                    InitializeLocalUsers(true);

                    // Every gamer's player takes its gamertag as its name, and every gamer must
                    // carry a Player tag at this point.
                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                    {
                        (gamer.Tag as Player).m_name = gamer.Gamertag;
                    }
                    Sound_StopMusic(AudioStopOptions.Immediate);
                    Sound_StartMusic(_music_gameplayFile);
                    _networkHelper.IsJoiningMachine = false;
                }

                // With no rumbles queued and the rumble location at Pile, vibration is switched
                // off on all four controllers.
                if (_Rumbles.Count == 0 &&
                    _enum_locationToSetRumble == Globals.Location.Pile)
                {
                    GamePad.SetVibration(PlayerIndex.One, 0, 0);
                    GamePad.SetVibration(PlayerIndex.Two, 0, 0);
                    GamePad.SetVibration(PlayerIndex.Three, 0, 0);
                    GamePad.SetVibration(PlayerIndex.Four, 0, 0);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
