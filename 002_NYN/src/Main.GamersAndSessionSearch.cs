/*
 * Handles gamers joining a network session, local profiles signing in, and the asynchronous search
 * for sessions, plus lookups over human players (a Player kept in each gamer's Tag) and CPU
 * players in _CPUPlayers. A gamer who joins during a match takes over a CPU player's seat through
 * Clone_CPUPlayer, while a lobby join just gets a fresh Player. A search starts with
 * NetworkSession.BeginFind in NetworkSession_BeginSearch; NetworkSession_UpdateSearch polls it
 * each frame and retries, and NetworkSession_EndSearch discards it. State is shared through
 * _networkHelper (session, found sessions, outgoing ServerMessages) and fields such as
 * _result_SessionSearch, _searchAttempts and _ShowSearching. Most methods log exceptions through
 * Error.Write_Ex rather than rethrowing them.
 */
using System;
using System.Collections.Generic;
using SharedCode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Mime;


namespace NORBETRO
{
    public partial class Main : GameBase
    {
        /// <summary>
        /// Seats a gamer who has joined the session. In a running match the gamer either replaces a
        /// CPU player or is refused with an ErrorMessage_DropGamer message. In the lobby a new
        /// Player is simply created. The closing line sets m_isPlaying, so it runs only on the
        /// paths that do not return early.
        /// </summary>
        void NetworkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            try
            {
                // A match already in progress needs seat handling. Any other state is handled as a
                // lobby join in the else branch.
                if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                {
                    // This becomes true when another gamer on the same machine, with a different
                    // gamertag, already holds a Player in Tag. That marks the joining gamer as an
                    // extra profile from a machine that is already seated, not as that machine's
                    // first player.
                    bool alreadyPlaying = false;

                    foreach (NetworkGamer gamer in e.Gamer.Machine.Gamers)
                        if (e.Gamer.Gamertag != gamer.Gamertag && gamer.Tag != null)
                        {
                            alreadyPlaying = true;
                            break;
                        }
                   
                    // On a machine that is joining someone else's match, no CPU seat is taken
                    // locally. Every gamer gets a human Player flagged m_synchronizing. An extra
                    // local profile from an already seated machine is skipped entirely.
                    if (_networkHelper.IsJoiningMachine)//joining remote session
                    {
                        if (e.Gamer.IsLocal)
                        {
                            if (!alreadyPlaying)
                            {
                                CreateHumanPlayer(e.Gamer);
                                (e.Gamer.Tag as Player).m_synchronizing = true;
                            }
                            else
                                return;
                        }
                        else
                        {
                            CreateHumanPlayer(e.Gamer);
                            (e.Gamer.Tag as Player).m_synchronizing = true;
                        }
                    }
                    else
                    {
                        // On a machine already in the match, a new machine's first gamer needs a
                        // CPU seat to take over. With no CPU players left, only the host queues
                        // the drop message, and every machine stops handling this gamer.
                        if (!alreadyPlaying && GetCPUPlayers().Count <= 0)
                        {
                            if (_networkHelper.NetworkSession.IsHost)
                                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage_DropGamer, (int)e.Gamer.Id, SendDataOptions.ReliableInOrder, new object[] { "The table is full, please find another session." }));
                            return;
                        }
                        else if (!alreadyPlaying)
                        {
                            // Admission checks run only on the host and only for remote gamers,
                            // because the host is the one that sends drop messages. A gamer who
                            // passes is recorded in JoiningGamers.
                            if (_networkHelper.NetworkSession.IsHost && !e.Gamer.IsLocal)
                            {
                                // Server.GetPlayerQuits counts this gamertag's quits. A count of 3
                                // or more refuses the gamer for the rest of the match.
                                if (Server.GetPlayerQuits(e.Gamer.Gamertag) >= 3)
                                {
                                    _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage_DropGamer, e.Gamer.Id, SendDataOptions.ReliableInOrder, new object[] { "You may not rejoin a session more than 3 times per match." }));
                                    return;
                                }
                                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                                {
                                    // Open seats for each team are the CPU players on that team
                                    // plus the synchronizing gamers from other machines. Gamers on
                                    // the joining machine itself are left out, and the
                                    // synchronizing gamers are not filtered by team.
                                    int numOpenSeatsRed = GetCPUPlayers(Player.Team.Red, true, e.Gamer.Machine).Count;
                                    int numOpenSeatsBlue = GetCPUPlayers(Player.Team.Blue, true, e.Gamer.Machine).Count;

                                    // The whole machine must fit on at least one team. For
                                    // example, a machine with 2 gamers facing red 1 and blue 1
                                    // open seats is dropped, while red 2 and blue 0 lets it in.
                                    if (numOpenSeatsRed < e.Gamer.Machine.Gamers.Count && numOpenSeatsBlue < e.Gamer.Machine.Gamers.Count)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage_DropGamer, e.Gamer.Id, SendDataOptions.ReliableInOrder, new object[] { "There are not enough available seats in this session."
                                        + "\nRed Team: " + numOpenSeatsRed + " open " + (numOpenSeatsRed > 1 ? "seats" : "seat")
                                        + "\nBlue Team: " + numOpenSeatsBlue + " open " + (numOpenSeatsBlue > 1 ? "seats" : "seat")}));
                                        return;
                                    }
                                }
                                else if (_enum_MatchType == MatchType.HeadsUpMatch || _enum_MatchType == MatchType.HeadsUpEliminationMatch)
                                {
                                    //bots
                                    int numOpenSeats = GetCPUPlayers(Player.Team.None, true, e.Gamer.Machine).Count;
                                    // Heads-up matches have no team split, so all open seats are
                                    // counted together against the number of gamers on the joining
                                    // machine.
                                    if (numOpenSeats < e.Gamer.Machine.Gamers.Count)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage_DropGamer, e.Gamer.Id, SendDataOptions.ReliableInOrder, new object[] { "There are not enough available seats in this session." }));
                                        return;
                                    }
                                }

                                JoiningGamers.AddGamer(e.Gamer);
                            }

                            // This seat choice runs on every machine that reaches it, host or not.
                            // It picks the CPU player that the new gamer will clone.
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                int numCPUOnRed = GetCPUPlayers(Player.Team.Red, false).Count;
                                int numCPUOnBlue = GetCPUPlayers(Player.Team.Blue, false).Count;

                                // Red is chosen only when it has strictly more CPU players than
                                // blue. For example, red 2 and blue 1 picks red, while red 1 and
                                // blue 1 picks blue.
                                if (numCPUOnRed > 0 && numCPUOnRed > numCPUOnBlue)
                                {
                                    // The next line reads e.Gamer.Tag as the Player, so it expects
                                    // the clone to be attached there. The new seat stays flagged
                                    // m_synchronizing while it catches up.
                                    Clone_CPUPlayer(GetCPUPlayers(Player.Team.Red, false)[0], e.Gamer);
                                    (e.Gamer.Tag as Player).m_synchronizing = true;
                                }
                                else if (numCPUOnBlue > 0)
                                {
                                    Clone_CPUPlayer(GetCPUPlayers(Player.Team.Blue, false)[0], e.Gamer);
                                    (e.Gamer.Tag as Player).m_synchronizing = true;
                                }
                                else
                                {
                                    // Reaching this point means CPU players exist but none is on
                                    // red or blue. The exception is caught below and logged, and
                                    // the gamer is not seated.
                                    throw new Exception("Team session has 1 or more CPU players but none are on blue or Red");
                                }
                            }
                            else if (_enum_MatchType == MatchType.HeadsUpMatch || _enum_MatchType == MatchType.HeadsUpEliminationMatch)
                            {
                                int numCPUOnRed = GetCPUPlayers(Player.Team.Red, false).Count;
                                int numCPUOnBlue = GetCPUPlayers(Player.Team.Blue, false).Count;

                                // In heads-up matches any CPU player will do, and the first one in
                                // _CPUPlayers is cloned.
                                if (GetCPUPlayers(false).Count > 0)
                                {
                                    Clone_CPUPlayer(GetCPUPlayers(false)[0], e.Gamer);
                                    (e.Gamer.Tag as Player).m_synchronizing = true;
                                }
                                else
                                {
                                    throw new Exception("There are not enough available seats in this session");
                                }
                            }
                            else
                            {
                                // Other match types take the first CPU player with no team rule.
                                // The earlier check already made sure at least one exists.
                                Clone_CPUPlayer(GetCPUPlayers()[0], e.Gamer);
                                (e.Gamer.Tag as Player).m_synchronizing = true;
                            }
                        }
                        else
                        {
                            // Here the gamer is an extra profile from a machine that is already
                            // seated. It joins the team of the seated profile from its own machine
                            // rather than being balanced across teams.
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                NetworkGamer other = null;
                                // The loop keeps the last gamer on the machine whose Tag holds a
                                // Player. That Player's team and m_synchronizing flag are copied
                                // to the new seat.
                                foreach (NetworkGamer machineGamer in e.Gamer.Machine.Gamers)
                                    if (machineGamer.Tag is Player)
                                        other = machineGamer;
                                if (other != null && GetCPUPlayers((other.Tag as Player).m_team, false).Count > 0)
                                {
                                    Clone_CPUPlayer(GetCPUPlayers((other.Tag as Player).m_team, false)[0], e.Gamer);
                                    (e.Gamer.Tag as Player).m_synchronizing = (other.Tag as Player).m_synchronizing;

                                    // When the seat's team is local to this machine, the location
                                    // for the seat's m_index is added to Globals.localUsers.
                                    if (Globals.IsTeamLocal((e.Gamer.Tag as Player).m_team))
                                    {
                                        Globals.localUsers.Add(Globals.GetLocationForIndex((e.Gamer.Tag as Player).m_index));
                                    }
                                }
                            }
                            else if (_enum_MatchType == MatchType.HeadsUpMatch || _enum_MatchType == MatchType.HeadsUpEliminationMatch)
                            {
                                NetworkGamer other = null;
                                foreach (NetworkGamer machineGamer in e.Gamer.Machine.Gamers)
                                    if (machineGamer.Tag is Player)
                                        other = machineGamer;
                                if (other != null && GetCPUPlayers(false).Count > 0)
                                {
                                    Clone_CPUPlayer(GetCPUPlayers(false)[0], e.Gamer);
                                    (e.Gamer.Tag as Player).m_synchronizing = (other.Tag as Player).m_synchronizing;
                                }
                            }
                            else
                            {
                                // Other match types give no seat to extra profiles from an already
                                // seated machine.
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Any join while in the lobby cancels a running lobby countdown by resetting
                    // its start time to zero.
                    _liveMatchCountDown_Started = TimeSpan.Zero;

                    if (!e.Gamer.IsLocal)
                    {
                        // The sound plays only for the first gamer listed on the joining machine,
                        // so a machine bringing several profiles triggers it once.
                        if (e.Gamer == e.Gamer.Machine.Gamers[0])
                            _sound.Play("Skip");

                        CreateHumanPlayer(e.Gamer);

                        // Only the host queues a ServerSendPlayerTeams entry, stamped with the
                        // current game time, so that team data goes out after the new player is
                        // created.
                        if (_networkHelper.NetworkSession.IsHost)
                            _GameQueues.Add(new GameQueue("ServerSendPlayerTeams", _gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1, new object[] { }));
                    }
                    else
                    {
                        CreateHumanPlayer(e.Gamer);
                    }

                    _lobbyActivity.Add(e.Gamer.Gamertag + " joined the lobby");
                }

                (e.Gamer.Tag as Player).m_isPlaying = true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Puts a new human Player into gamer.Tag. It takes the gamer picture from the profile and
        /// falls back to the blank texture if fetching the profile throws. It always returns null,
        /// so callers read the Player from gamer.Tag instead.
        /// </summary>
        private Player CreateHumanPlayer(NetworkGamer gamer)
        {
            try
            {
                gamer.Tag = new Player(false, 0);

                try
                {
                    //set gamerpicture
                    (gamer.Tag as Player).m_picture = gamer.GetProfile().GamerPicture;
                }
                catch
                {
                    (gamer.Tag as Player).m_picture = _textures.m_blankTexture;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return null;
        }

        /// <summary>
        /// Handles a local profile signing in. It builds a Player for the profile and stores it in
        /// the gamer's Tag, then adds the gamer to the current session when there is a seat for it.
        /// When there is no session, the Player stays on the profile without m_isPlaying set.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            try
            {
                Player localPlayer = new Player(false, 0);
                localPlayer.m_name = e.Gamer.Gamertag;

                try
                {
                    // The picture is fetched only if the new Player has none. If GetProfile fails,
                    // the CPU icon is used instead of the blank texture that CreateHumanPlayer
                    // uses.
                    if (localPlayer.m_picture == null)
                    {
                        GamerProfile profile = e.Gamer.GetProfile();
                        localPlayer.m_picture = profile.GamerPicture;
                    }
                }
                catch
                {
                    localPlayer.m_picture = _textures.m_CPUIcon;
                }

                e.Gamer.Tag = localPlayer;

                if (_networkHelper.NetworkSession != null)
                {
                    if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                    {
                        if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                        {
                            // During a team match, a profile signing in is added to the session
                            // only if CPU seats remain on the local team. m_isPlaying is set only
                            // for Local or SystemLink sessions, or for a profile signed in to
                            // Live. AddLocalGamer is called either way.
                            if (GetCPUPlayers(Globals.localTeam, false).Count > 0)
                            {
                                if (_networkHelper.NetworkSession.SessionType == NetworkSessionType.Local
                                    || _networkHelper.NetworkSession.SessionType == NetworkSessionType.SystemLink
                                    || e.Gamer.IsSignedInToLive)
                                {
                                    localPlayer.m_isPlaying = true;
                                }

                                _networkHelper.NetworkSession.AddLocalGamer(e.Gamer);
                            }
                        }
                    }
                }

                // With no session, or a session still in the lobby, the sign-in may still join.
                // With a session present, it joins only when there is room, and for a PlayerMatch
                // session only when the profile is on Live. Otherwise the Tag is cleared again.
                if (_networkHelper.NetworkSession == null || _networkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby) //reset signin tag
                {
                    if (_networkHelper.NetworkSession != null) //viewing_sessiondetails
                    {
                        localPlayer.m_isPlaying = true;

                        if (_networkHelper.NetworkSession.AllGamers.Count < _networkHelper.NetworkSession.MaxGamers)
                        {
                            if (_networkHelper.NetworkSession.SessionType != NetworkSessionType.PlayerMatch || e.Gamer.IsSignedInToLive)
                            {
                                _networkHelper.NetworkSession.AddLocalGamer(e.Gamer);

                                // When a new profile joins, the host resets every tagged gamer's
                                // team to None and queues a PlayerTeam message for each. If a
                                // lobby countdown is running, a StartLobbyCountDown message is
                                // queued inside the same loop, so one is sent for each tagged
                                // gamer.
                                if (_networkHelper.NetworkSession.IsHost)
                                {
                                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                                    {
                                        if (gamer.Tag != null)
                                        {
                                            (gamer.Tag as Player).m_team = Player.Team.None;
                                            _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayerTeam, gamer.Id, SendDataOptions.Reliable, null));

                                            //tell clients that countdown has started
                                            if (_liveMatchCountDown_Started != TimeSpan.Zero)
                                                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.StartLobbyCountDown, SendDataOptions.Reliable, null));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //sign out of live gamer who is not online
                                e.Gamer.Tag = null;
                            }
                        }
                        else
                        {
                            // The session is full (AllGamers.Count has reached MaxGamers), so the
                            // profile keeps no Player.
                            e.Gamer.Tag = null;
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
        /// Starts a fresh search for sessions. It disposes any current session and any earlier
        /// results, then searches SystemLink or PlayerMatch sessions depending on _enum_GameType.
        /// On failure, the exception text goes to _errorMessage with each ". " turned into a line
        /// break, so "A. B" becomes "A.\nB".
        /// </summary>
        private void NetworkSession_SearchAvailable()
        {
            try
            {
                _selectedSessionIndex = 0;
                _result_SessionSearch = null; //reset Asynch object before every search b/c we use different search operations

                if (_networkHelper.NetworkSession != null)
                {
                    _networkHelper.NetworkSession.Dispose();
                    _networkHelper.NetworkSession = null;
                }

                if (_networkHelper.AvailableSessions != null)
                {
                    _networkHelper.AvailableSessions.Dispose();
                    _networkHelper.AvailableSessions = null;
                }

                NetworkSessionProperties searchProperties = new NetworkSessionProperties();
                // The CurrentBuild search property is set to a fixed value, so BeginFind only
                // matches sessions advertising the same value in that slot.
                searchProperties[(int)SearchProperties.CurrentBuild] = 9;

                if (_enum_GameType == GameType.SystemLink)
                {
                    this.NetworkSession_BeginSearch(searchProperties, NetworkSessionType.SystemLink);
                }
                else
                {
                    this.NetworkSession_BeginSearch(searchProperties, NetworkSessionType.PlayerMatch);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                _errorMessage = ex.Message.Replace(". ", ".\n");
            }
        }

        /// <summary>
        /// Starts the asynchronous NetworkSession.BeginFind with no callback, so the result is
        /// polled in NetworkSession_UpdateSearch. The properties and session type are saved in
        /// _searchProperties and _searchType so that retries can repeat the same search.
        /// </summary>
        private void NetworkSession_BeginSearch(NetworkSessionProperties properties, NetworkSessionType type)
        {
            try
            {
                if (_networkHelper.AvailableSessions != null)
                {
                    _networkHelper.AvailableSessions.Dispose();
                }
                _networkHelper.AvailableSessions = null;

                _searchProperties = properties;
                _searchType = type;
                // The search covers the local players returned by GetLocalPlayersPlaying. The
                // returned IAsyncResult stays in _result_SessionSearch until a later EndFind
                // consumes it.
                _result_SessionSearch = NetworkSession.BeginFind(type, this.GetLocalPlayersPlaying(), properties, null, null);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);

                // A non-Live profile being signed in takes priority for the error message. The
                // trial-mode flag is set only when no such profile is present.
                if (this.IsNonLiveProfileSignedIn())
                    _errorMessage = "All signed in profiles must be Xbox Live enabled to play a live match.\n\nPlease sign out all non-live profiles and sign in either Xbox Live enabled\nprofiles or Guests of an Xbox Live enabled profile.";
                else if (Guide.IsTrialMode == true)
                    _ShowTrialFeatureDisabled = true;

                // After a failed start, the pending search is ended and both the found sessions
                // and the current session are disposed and cleared.
                this.NetworkSession_EndSearch();

                if (_networkHelper.AvailableSessions != null)
                {
                    _networkHelper.AvailableSessions.Dispose();
                }
                _networkHelper.AvailableSessions = null;

                if (_networkHelper.NetworkSession != null)
                {
                    _networkHelper.NetworkSession.Dispose();
                }
                _networkHelper.NetworkSession = null;
            }
        }

        /// <summary>
        /// Called each frame. While _ShowSearching is set it shows the processing icon and checks
        /// whether the pending BeginFind has finished. An empty result starts another search, and a
        /// final result either joins a session, signals that a list is ready, or creates a new Live
        /// session.
        /// </summary>
        private void NetworkSession_UpdateSearch(GameTime gameTime)
        {
            try
            {
                if (_ShowSearching == true)
                {
                    Spawn_ProcessingIcon(gameTime);

                    //check result of search
                    if (_result_SessionSearch != null)
                    {
                        if (_result_SessionSearch.IsCompleted)
                        {
                            // EndFind is called only after IsCompleted is true.
                            // _result_SessionSearch is cleared at once so the same result is not
                            // ended twice on the next frame.
                            _networkHelper.AvailableSessions = NetworkSession.EndFind(_result_SessionSearch);
                            _result_SessionSearch = null;
                            _searchAttempts++;
                            // Empty results are retried until three attempts have finished, or
                            // forever while _ContinuousSearch is set. For example, results that
                            // come back empty on attempts 1 and 2 start a new search, and an empty
                            // third result ends the search.
                            if (_networkHelper.AvailableSessions != null && _networkHelper.AvailableSessions.Count <= 0 && (_searchAttempts < 3 || _ContinuousSearch))
                            {
                                NetworkSession_BeginSearch(this._searchProperties, this._searchType);
                            }
                            else
                            {
                                if (_networkHelper.AvailableSessions != null && _networkHelper.AvailableSessions.Count > 0)
                                {
                                    // For LobbyAction.Search (quick match) the first session found
                                    // is joined at once. For any other lobby action the list is
                                    // kept for browsing and only a sound plays.
                                    if (_enum_lobbyAction == LobbyAction.Search)
                                    {
                                        _selectedSessionIndex = 0;
                                        NetworkSession_JoinSelectedSession();
                                    }
                                    else
                                    {
                                        _sound.Play("Skip");
                                    }
                                }
                                else
                                {
                                    // A quick match that finds nothing sets the stats type to
                                    // Custom, disposes the empty result and hosts a new Live
                                    // session instead.
                                    if (_enum_lobbyAction == LobbyAction.Search)
                                    {
                                        _enum_statsType = StatsType.Custom;

                                        if (_networkHelper.AvailableSessions != null)
                                        {
                                            _networkHelper.AvailableSessions.Dispose();
                                        }
                                        _networkHelper.AvailableSessions = null;

                                        NetworkSession_CreateXboxLive();
                                    }
                                }

                                // Any final outcome clears the searching flag and the attempt
                                // counter, ready for the next search.
                                _ShowSearching = false;
                                _searchAttempts = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);

                if (this.IsNonLiveProfileSignedIn())
                    _errorMessage = "All signed in profiles must be Xbox Live enabled to play a live match.\n\nPlease sign out all non-live profiles and sign in either Xbox Live enabled\nprofiles or Guests of an Xbox Live enabled profile.";
                else if (Guide.IsTrialMode == true)
                    _ShowTrialFeatureDisabled = true;

                _ShowSearching = false;
                _searchAttempts = 0;
                this.NetworkSession_EndSearch();

                if (_networkHelper.AvailableSessions != null)
                {
                    _networkHelper.AvailableSessions.Dispose();
                }
                _networkHelper.AvailableSessions = null;

                if (_networkHelper.NetworkSession != null)
                {
                    _networkHelper.NetworkSession.Dispose();
                }
                _networkHelper.NetworkSession = null;
            }
        }

        /// <summary>
        /// Ends the pending search and throws its results away; AvailableSessions is always null
        /// afterwards. If EndFind fails, the error is logged and the current session is disposed as
        /// well. The finally block clears _result_SessionSearch, _searchAttempts and _ShowSearching
        /// on every path.
        /// </summary>
        private void NetworkSession_EndSearch()
        {
            try
            {
                try
                {
                    _networkHelper.AvailableSessions = NetworkSession.EndFind(_result_SessionSearch);
                }
                catch (Exception ex)
                {
                    Error.Write_Ex(ex);

                    if (_networkHelper.AvailableSessions != null)
                    {
                        _networkHelper.AvailableSessions.Dispose();
                    }
                    _networkHelper.AvailableSessions = null;

                    if (_networkHelper.NetworkSession != null)
                    {
                        _networkHelper.NetworkSession.Dispose();
                    }
                    _networkHelper.NetworkSession = null;
                }
            }
            finally
            {
                if (_networkHelper.AvailableSessions != null)
                {
                    _networkHelper.AvailableSessions.Dispose();
                }
                _networkHelper.AvailableSessions = null;

                _result_SessionSearch = null;
                _searchAttempts = 0;
                _ShowSearching = false;
            }
        }

        /// <summary>
        /// Picks a deck seed from 1 to 499 (Random.Next excludes the upper bound) and stores it in
        /// Server._deckSeed. It then queues a reliable, in-order DeckSeed message so other machines
        /// can use the same seed.
        /// </summary>
        void GenerateRandomSeed()
        {
            try
            {
                Server._deckSeed = _randNumAI.Next(1, 500);
                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.DeckSeed, 0, SendDataOptions.ReliableInOrder, new object[] { Server._deckSeed }));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public static List<Player> GetAllPlayers()
        {
            return GetAllPlayers(false);
        }

        /// <summary>
        /// Builds a new list holding the Player from every tagged gamer in the session, followed by
        /// the CPU players unless excludeCPUPlayers is true. With no session and no CPU players the
        /// list is empty.
        /// </summary>
        public static List<Player> GetAllPlayers(bool excludeCPUPlayers)
        {
            List<Player> players = new List<Player>();
            try
            {
                if (_networkHelper.NetworkSession != null) foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                    if (gamer.Tag != null)
                        players.Add(gamer.Tag as Player);

                if (!excludeCPUPlayers) for (int i = 0; i < _CPUPlayers.Count; i++)
                        players.Add(_CPUPlayers[i]);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return players;
        }

        /// <summary>
        /// Returns a Player for each signed-in profile. A profile with no Tag is given a new blank
        /// Player first, so calling this method also tags every signed-in profile.
        /// </summary>
        public static List<Player> GetAllLocalGamers_Uninitialized()
        {
            List<Player> players = new List<Player>();
            try
            {
                foreach (SignedInGamer gamer in Globals.SignedInGamers)
                {
                    if (gamer.Tag == null)
                        gamer.Tag = new Player(false, 0);
                    players.Add(gamer.Tag as Player);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return players;
        }

        internal List<Player> GetCPUPlayers()
        {
            return GetCPUPlayers(false);
        }

        internal List<Player> GetCPUPlayers(bool bIncludeSynchronizingPlayers)
        {
            return GetCPUPlayers(Player.Team.None, bIncludeSynchronizingPlayers);
        }

        internal List<Player> GetCPUPlayers(Player.Team team, bool bIncludeSynchronizingPlayers)
        {
            return GetCPUPlayers(team, bIncludeSynchronizingPlayers, null);
        }

        /// <summary>
        /// Lists the CPU players on a team, or all of them when team is Team.None. When asked, it
        /// then adds every gamer whose Player is still m_synchronizing, whatever its team, except
        /// gamers on excludeMachine. Those seats are treated as CPU-held during joins. With no
        /// session, the exception is logged and the list holds only the CPU players.
        /// </summary>
        internal List<Player> GetCPUPlayers(Player.Team team, bool bIncludeSynchronizingPlayers, NetworkMachine excludeMachine)
        {
            List<Player> cpuPlayers = new List<Player>();
            try
            {
                if (team == Player.Team.None)
                {
                    for (int i = 0; i < _CPUPlayers.Count; i++)
                        cpuPlayers.Add(_CPUPlayers[i]);
                }
                else
                {
                    for (int i = 0; i < _CPUPlayers.Count; i++)
                        if (_CPUPlayers[i].m_team == team)
                            cpuPlayers.Add(_CPUPlayers[i]);
                }

                if (bIncludeSynchronizingPlayers)
                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                        if (gamer.Tag is Player && (gamer.Tag as Player).m_synchronizing)
                            if (excludeMachine == null || gamer.Machine != excludeMachine)
                                cpuPlayers.Add(gamer.Tag as Player);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return cpuPlayers;
        }

        /// <summary>
        /// Builds a list of numCPUPlayers distinct name indexes, drawn at random from 1 to 26 and
        /// discarding repeats. Because only 26 distinct values exist, the loop can finish only when
        /// numCPUPlayers is 26 or less.
        /// </summary>
        internal List<int> GenerateCPUNameIndexes(int numCPUPlayers)
        {
            List<int> cpuNames = new List<int>();
            try
            {
                int randomName = 0;
                while (cpuNames.Count < numCPUPlayers)
                {
                    randomName = _randNumAI.Next(1, 27);

                    bool duplicate = false;
                    foreach (int num in cpuNames)
                        if (num == randomName)
                        { duplicate = true; break; }

                    if (!duplicate)
                        cpuNames.Add(randomName);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return cpuNames;
        }

        /// <summary>
        /// Returns true while gameplay input is disabled in the Play state and all dealt cards have
        /// stopped moving, once at least a second has passed since the last card stopped. The check
        /// uses the Seconds component of the elapsed time, so 1.5 seconds gives 1 (true) and 0.8
        /// seconds gives 0 (false).
        /// </summary>
        bool SynchronizingAllConsoles()
        {
            try
            {
                if (!Server._EnableGameplayInput && _enum_gameState == GameState.Play && _deck._DealCardsMoving == 0
                    && _deck._lastDealCardStopped != TimeSpan.Zero
                    && _gameTime.TotalGameTime.Subtract(_deck._lastDealCardStopped).Seconds > 0)
                    return true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        internal string GetCPUNames(int nameIndex)
        {
            try
            {
                // Maps a CPU name index from 1 to 26 to a name. Any other index, including 0, gets
                // the default name.
                switch (nameIndex)
                {
                    case 1:
                        return "Nick";
                    case 2:
                        return "Martha";
                    case 3:
                        return "Luke";
                    case 4:
                        return "Mark";
                    case 5:
                        return "Elizabeth";
                    case 6:
                        return "Charlotte";
                    case 7:
                        return "Christina";
                    case 8:
                        return "Tom";
                    case 9:
                        return "Nate";
                    case 10:
                        return "Matt";
                    case 11:
                        return "Mikey";
                    case 12:
                        return "Shawn";
                    case 13:
                        return "Travis";
                    case 14:
                        return "Maria";
                    case 15:
                        return "Michelle";
                    case 16:
                        return "Liza";
                    case 17:
                        return "Justin";
                    case 18:
                        return "Chris";
                    case 19:
                        return "Steph";
                    case 20:
                        return "Adam";
                    case 21:
                        return "Rich";
                    case 22:
                        return "Andrew";
                    case 23:
                        return "Jen";
                    case 24:
                        return "Josh";
                    case 25:
                        return "Amanda";
                    case 26:
                        return "Raquel";
                    default:
                        return "Jeff";
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return "";

        }

        /// <summary>
        /// Reverse lookup that scans indexes 1 to 26 and returns the first one whose name matches.
        /// A name that is not found, such as the default name, returns 1.
        /// </summary>
        private int GetCPUNameIndexForName(string name)
        {
            try
            {
                for (int i = 1; i <= 26; i++)
                    if (GetCPUNames(i) == name)
                        return i;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return 1;
        }

        /// <summary>
        /// Collects the session players on the given team, then the CPU players on that team. It
        /// requires an open session; without one, the exception is logged and the list comes back
        /// empty.
        /// </summary>
        private List<Player> GetAllPlayersForTeam(Player.Team team)
        {
            List<Player> players = new List<Player>();
            try
            {
                foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                    if (gamer.Tag != null)
                        if ((gamer.Tag as Player).m_team == team)
                            players.Add(gamer.Tag as Player);

                for (int i = 0; i < _CPUPlayers.Count; i++)
                    if (_CPUPlayers[i].m_team == team)
                        players.Add(_CPUPlayers[i]);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return players;
        }

        /// <summary>
        /// Sums m_score over the human and CPU players on the team. For example, two humans with 10
        /// and 5 points and one CPU with 3 give 18. If the session is missing, the exception is
        /// logged and 0 is returned.
        /// </summary>
        private int GetScoreForTeam(Player.Team team)
        {
            int score = 0;
            try
            {
                List<Player> players = new List<Player>();
                foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                    if (gamer.Tag != null)
                        if ((gamer.Tag as Player).m_team == team)
                            score += (gamer.Tag as Player).m_score;

                for (int i = 0; i < _CPUPlayers.Count; i++)
                    if (_CPUPlayers[i].m_team == team)
                        score += _CPUPlayers[i].m_score;
                
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return score;
        }

        /// <summary>
        /// Returns the first player whose m_index matches, checking session gamers before CPU
        /// players. If nothing matches, the result is null.
        /// </summary>
        public static Player GetPlayerForIndex(int index)
        {
            List<Player> players = new List<Player>();
            try
            {
                if (_networkHelper.NetworkSession != null)
                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                        if (gamer.Tag != null)
                            if ((gamer.Tag as Player).m_index == index)
                                return (gamer.Tag as Player);

                for (int i = 0; i < _CPUPlayers.Count; i++)
                    if (_CPUPlayers[i].m_index == index)
                        return _CPUPlayers[i];
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return null;
        }
    }
}
