/*
 * Builds and maintains the match roster of human and computer players, and runs several per-frame
 * timers used during play and menus. InitializePlayers sets the player count, gives each human a
 * random 1-based slot index (odd for Red, even for Blue in team play) and fills the remaining
 * slots with CPU players. A joining client instead calls InitializeIndexes_JoiningClient. That
 * method builds placeholders through InitializePlayers_ForceClient and then overwrites them with
 * the indexes and teams parsed from the text it receives. Both paths share _TotalPlayers,
 * _CPUPlayers, the Player objects kept in each gamer's Tag, and the _IndexesAssigned flag that
 * InitializeLocalUsers checks before mapping local gamers to screen locations. Profile stats are
 * loaded and saved per player, and six record values travel in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using System.IO;
using System.Xml.Serialization;
using Debug = System.Diagnostics.Debug;

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        /// <summary>
        /// Rebuilds the roster on a joining client, but only while the session is in the Playing
        /// state; otherwise, or if any step throws, it returns false. Each string holds entries
        /// separated by '^', and each entry has three '|' fields: gamer id, player index and team
        /// number for humans, or CPU name number, index and team for computers. For example "7|3|1"
        /// gives the gamer whose Id prints as 7 index 3 and team 1. On success the game moves to
        /// InitializeSprites.
        /// </summary>
        public bool InitializeIndexes_JoiningClient(string networkGamersIndexesAndTeams, string cpuIndexesAndTeams)
        {
            try
            {
                if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                {
                    // Cleared first so it only reads true again if InitializePlayers_ForceClient
                    // finishes without throwing; the gamer loop below and InitializeLocalUsers
                    // both depend on it.
                    _IndexesAssigned = false;
                    // Team mode covers the two team match types, and also death and elimination
                    // matches when more than one local gamer shares this console, since
                    // InitializePlayers then puts all local gamers on Globals.localTeam.
                    var teamMode = (_networkHelper.NetworkSession.LocalGamers.Count > 1 && (_enum_MatchType == MatchType.DeathMatch || _enum_MatchType == MatchType.EliminationMatch)) || _enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch;

                    var arrNetworkPlayerIndexes = networkGamersIndexesAndTeams.Split('^');
                    // Reads _TotalPlayers from session property 2 and creates placeholder Player
                    // objects and CPU players, so the loops below have objects to overwrite.
                    InitializePlayers_ForceClient(teamMode);

                    if (_IndexesAssigned)
                    {
                        // Each entry is matched to a gamer by comparing its first field with the
                        // gamer's Id text; a gamer with no matching entry keeps its placeholder
                        // index and team.
                        foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                        {
                            foreach (var pindex in arrNetworkPlayerIndexes)
                            {
                                // Empty elements, such as the one Split yields after a trailing
                                // '^', are skipped.
                                if (pindex != "")
                                {
                                    var _pindex = pindex.Split('|');
                                    if (_pindex[0] == gamer.Id.ToString())
                                    {
                                        if (gamer.Tag == null)
                                        {
                                            // A gamer that still has no Tag gets a new human
                                            // Player carrying the parsed index.
                                            gamer.Tag = new Player(false, int.Parse(_pindex[1]));
                                        }
                                        else
                                        {
                                            (gamer.Tag as Player).m_index = int.Parse(_pindex[1]);
                                        }
                                        (gamer.Tag as Player).m_team = (Player.Team)int.Parse(_pindex[2]);
                                    }
                                }
                            }
                        }
                    }

                    // The first local gamer's team becomes the console's team, read only after the
                    // parsed values have been applied.
                    if (_networkHelper.NetworkSession.LocalGamers[0].Tag != null)
                    {
                        Globals.localTeam = (_networkHelper.NetworkSession.LocalGamers[0].Tag as Player).m_team;
                    }

                    // Passing false means local users are mapped only if the list is still empty
                    // and _IndexesAssigned was set above.
                    InitializeLocalUsers(false);
                    PlayerStats_Load();
                    int iCPU = 0;
                    // CPU entries are applied to _CPUPlayers by position, so the nth non-empty
                    // entry overwrites the nth CPU player. An entry without exactly three fields
                    // still advances iCPU, so that CPU keeps its placeholder values.
                    var arrCPUIndexes = cpuIndexesAndTeams.Split('^');
                    foreach (var cpuindex in arrCPUIndexes)
                    {
                        if (cpuindex != "")
                        {
                            var _cpuindex = cpuindex.Split('|');
                            if (_cpuindex.Length == 3)
                            {
                                _CPUPlayers[iCPU].m_index = int.Parse(_cpuindex[1]);
                                // The first field is a number passed to GetCPUNames, so the name
                                // shown is the one that number selects rather than the placeholder
                                // "Computer n".
                                _CPUPlayers[iCPU].m_name = GetCPUNames(int.Parse(_cpuindex[0]));
                                _CPUPlayers[iCPU].m_team = (Player.Team)int.Parse(_cpuindex[2]);
                            }
                            iCPU++;
                        }
                    }
                    // Player indexes are 1-based, so index 3 takes _firePlumes[2]; match and round
                    // stats are then reset for every human and CPU player.
                    foreach (var p in GetAllPlayers())
                    {
                        p.m_firePlume = _firePlumes[p.m_index - 1];
                        p.m_matchStats.Reset();
                        p.m_roundStats.Reset();
                    }
                    // Every local gamer is allowed to send voice to every remote gamer.
                    foreach (NetworkGamer rPlayer in _networkHelper.NetworkSession.RemoteGamers)
                    {
                        foreach (LocalNetworkGamer lPlayer in _networkHelper.NetworkSession.LocalGamers)
                        {
                            lPlayer.EnableSendVoice(rPlayer, true);
                        }
                    }
                    _enum_gameState = GameState.InitializeSprites;
                    Server._deckSeed = 0;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return false;
        }
        /// <summary>
        /// Sets _TotalPlayers, gives each human player a free slot and team, then adds CPU players
        /// until the roster reaches _TotalPlayers. Indexes come from GetNextAvailablePlayerIndex,
        /// which scans the current roster, so each assignment sees the ones made before it. The
        /// host then publishes the count, and _IndexesAssigned is set unless something threw.
        /// </summary>
        private void InitializePlayers(bool teamMode)
        {
            try
            {
                switch (_enum_GameType)
                {
                    case GameType.LocalGame:
                        // A ranked local game always uses eight players; other local games keep
                        // whatever _TotalPlayers already holds.
                        if (_enum_statsType == StatsType.Ranked)
                        {
                            _TotalPlayers = 8;
                        }
                        break;
                    case GameType.XboxLiveGame:
                    case GameType.SystemLink:
                        // In network games the count is raised to at least the number of gamers in
                        // the session and is never lowered here.
                        if (_TotalPlayers < _networkHelper.NetworkSession.AllGamers.Count)
                        {
                            _TotalPlayers = _networkHelper.NetworkSession.AllGamers.Count;
                        }
                        // In team matches each team must fit in half the slots. With _TotalPlayers
                        // at 6, four Red and one Blue: 4 > 3, so the count becomes 4 * 2 = 8.
                        // Gamers on neither team are not counted.
                        if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                        {
                            int redTeam = 0;
                            int blueTeam = 0;
                            foreach (NetworkGamer g in _networkHelper.NetworkSession.AllGamers)
                            {
                                if ((g.Tag as Player).m_team == Player.Team.Red)
                                {
                                    redTeam++;
                                }
                                else if ((g.Tag as Player).m_team == Player.Team.Blue)
                                {
                                    blueTeam++;
                                }
                            }
                            if (redTeam > _TotalPlayers * 0.5f || blueTeam > _TotalPlayers * 0.5f)
                            {
                                if (redTeam > blueTeam)
                                {
                                    _TotalPlayers = redTeam * 2;
                                }
                                else
                                {
                                    _TotalPlayers = blueTeam * 2;
                                }
                            }
                        }
                        // Minimums for network games: three players in free-for-all matches and
                        // four in team matches, which by the odd/even rule gives slots 1 and 3 to
                        // Red and 2 and 4 to Blue.
                        if (_enum_MatchType != MatchType.TeamMatch && _enum_MatchType != MatchType.TeamEliminationMatch && _TotalPlayers < 3)
                        {
                            _TotalPlayers = 3;
                        }
                        else if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                        {
                            if (_TotalPlayers < 4)
                            {
                                _TotalPlayers = 4;
                            }
                        }
                        break;
                }

                if (_enum_sessionType == SessionType.local)
                {
                    // In a local session the console's team is chosen at random; Next(0, 2)
                    // returns 0 or 1, one value for each team.
                    if (teamMode)
                    {
                        if (_randNumAI.Next(0, 2) > 0)
                        {
                            Globals.localTeam = Player.Team.Red;
                        }
                        else
                        {
                            Globals.localTeam = Player.Team.Blue;
                        }
                    }
                    // The tutorial numbers tagged local gamers 1, 2, 3 in session order instead of
                    // drawing random slots.
                    if (_enum_GameType == GameType.Tutorial)
                    {
                        int i = 1;
                        foreach (LocalNetworkGamer g in _networkHelper.NetworkSession.LocalGamers)
                        {
                            if (g.Tag != null)
                            {
                                (g.Tag as Player).m_index = i;
                                (g.Tag as Player).m_name = g.Gamertag;
                                i++;
                            }
                        }
                    }
                    else
                    {
                        // Each tagged local gamer's index is reset to 0 before a new one is drawn,
                        // so its own old index is not counted as taken. In team mode every local
                        // gamer joins Globals.localTeam.
                        foreach (LocalNetworkGamer g in _networkHelper.NetworkSession.LocalGamers)
                        {
                            if (g.Tag != null)
                            {
                                (g.Tag as Player).m_index = 0;
                                if (teamMode)
                                {
                                    (g.Tag as Player).m_index = GetNextAvailablePlayerIndex(Globals.localTeam);
                                    (g.Tag as Player).m_team = Globals.localTeam;
                                }
                                else
                                {
                                    (g.Tag as Player).m_index = GetNextAvailablePlayerIndex(Player.Team.None);
                                }
                                (g.Tag as Player).m_name = g.Gamertag;
                            }
                        }
                    }
                }
                else if (_enum_sessionType == SessionType.network)
                {
                    // Every tagged gamer in the session is placed the same way: in team mode Blue
                    // players draw an even slot and all others an odd (Red) slot, otherwise any
                    // free slot.
                    foreach (NetworkGamer g in _networkHelper.NetworkSession.AllGamers)
                    {
                        if (g.Tag != null)
                        {
                            (g.Tag as Player).m_index = 0;
                            if (teamMode)
                            {
                                if ((g.Tag as Player).m_team == Player.Team.Blue)
                                {
                                    (g.Tag as Player).m_index = GetNextAvailablePlayerIndex(Player.Team.Blue);
                                }
                                else
                                {
                                    (g.Tag as Player).m_index = GetNextAvailablePlayerIndex(Player.Team.Red);
                                }
                            }
                            else
                            {
                                (g.Tag as Player).m_index = GetNextAvailablePlayerIndex(Player.Team.None);
                            }
                            (g.Tag as Player).m_name = g.Gamertag;
                        }
                    }
                    // As in the local branch, the first local gamer's team becomes the console's
                    // team.
                    if (_networkHelper.NetworkSession.LocalGamers[0].Tag != null)
                    {
                        Globals.localTeam = (_networkHelper.NetworkSession.LocalGamers[0].Tag as Player).m_team;
                    }
                }
                // Filling stops once humans plus CPUs reach _TotalPlayers. Each CPU draws a free
                // slot from the whole range, and in team mode its team follows the slot's parity:
                // even is Blue, odd is Red. With four slots and humans at 1 and 2, the CPUs take 3
                // (Red) and 4 (Blue).
                while (GetAllPlayers().Count < _TotalPlayers)
                {
                    _CPUPlayers.Add(new Player(true, GetNextAvailablePlayerIndex(Player.Team.None)));
                    if (teamMode)
                    {
                        if (_CPUPlayers[_CPUPlayers.Count - 1].m_index % 2 == 0)
                        {
                            _CPUPlayers[_CPUPlayers.Count - 1].m_team = Player.Team.Blue;
                        }
                        else
                        {
                            _CPUPlayers[_CPUPlayers.Count - 1].m_team = Player.Team.Red;
                        }
                    }
                    // Names are numbered by the CPU list's size after the add, so the first CPU in
                    // an empty list is "Computer 1".
                    _CPUPlayers[_CPUPlayers.Count - 1].m_name = "Computer " + _CPUPlayers.Count.ToString ();
                    _CPUPlayers[_CPUPlayers.Count - 1].m_picture = null;
                }
                // Only the host writes the count; InitializePlayers_ForceClient reads it back from
                // property 2 on clients, and MaxGamers caps the session at the same size.
                if (_networkHelper.NetworkSession.IsHost)
                {
                    _networkHelper.NetworkSession.SessionProperties[2] = _TotalPlayers;
                    _networkHelper.NetworkSession.MaxGamers = _TotalPlayers;
                }
                _IndexesAssigned = true;
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Client-side counterpart of InitializePlayers. It takes the count stored in session
        /// property 2, makes sure every gamer has a Player carrying its gamertag, and pads the
        /// roster with CPU players. New Player objects get index 0, so in team mode every new CPU
        /// lands on Blue by the even-parity test. InitializeIndexes_JoiningClient later overwrites
        /// index, team and name from its strings.
        /// </summary>
        private void InitializePlayers_ForceClient(bool teamMode)
        {
            try
            {
                _TotalPlayers = _networkHelper.NetworkSession.SessionProperties[2].Value;
                if (_enum_sessionType == SessionType.network)
                {
                    foreach (NetworkGamer g in _networkHelper.NetworkSession.AllGamers)
                    {
                        if (g.Tag == null)
                        {
                            g.Tag = new Player(false, 0);
                        }
                        (g.Tag as Player).m_name = g.Gamertag;
                    }
                    if (_networkHelper.NetworkSession.LocalGamers[0].Tag != null)
                    {
                        Globals.localTeam = (_networkHelper.NetworkSession.LocalGamers[0].Tag as Player).m_team;
                    }
                }
                while (GetAllPlayers().Count < _TotalPlayers)
                {
                    _CPUPlayers.Add(new Player(true, 0));
                    if (teamMode)
                    {
                        if (_CPUPlayers[_CPUPlayers.Count - 1].m_index % 2 == 0)
                        {
                            _CPUPlayers[_CPUPlayers.Count - 1].m_team = Player.Team.Blue;
                        }
                        else
                        {
                            _CPUPlayers[_CPUPlayers.Count - 1].m_team = Player.Team.Red;
                        }
                    }
                    _CPUPlayers[_CPUPlayers.Count - 1].m_name = "Computer " + _CPUPlayers.Count.ToString();
                    _CPUPlayers[_CPUPlayers.Count - 1].m_picture = null;
                }
                _IndexesAssigned = true;
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Fills Globals.localUsers with the screen location for each tagged local gamer's index.
        /// With bForceInit the list is cleared and rebuilt whatever _IndexesAssigned holds. Without
        /// it the list is filled only once indexes are assigned and only while it is empty, so a
        /// later call leaves an existing list as it is.
        /// </summary>
        private void InitializeLocalUsers(bool bForceInit)
        {
            try
            {
                if (bForceInit)
                {
                    Globals.localUsers.Clear();
                }
                if (bForceInit || _IndexesAssigned)
                {
                    if (Globals.localUsers.Count <= 0)
                    {
                        foreach (LocalNetworkGamer g in _networkHelper.NetworkSession.LocalGamers)
                        {
                            if (g.Tag != null)
                            {
                                Globals.Location loc = Globals.GetLocationForIndex((g.Tag as Player).m_index);
                                Globals.localUsers.Add(loc);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Places the menu at 10% of the screen width and 85% of its height, for example (128, 612)
        /// on a 1280 by 720 screen; returns Vector2.Zero if reading the bounds throws.
        /// </summary>
        private Vector2 GetMenuPosition()
        {
            try
            {
                return new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.10f, SharedCode.Shared.mBounds2D_Screen.Height * 0.85f);
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return Vector2.Zero;
        }
        /// <summary>
        /// Draws random slots from 1 to _TotalPlayers inclusive until one fits; Next's upper bound
        /// is exclusive, hence the + 1. Red accepts only odd slots and Blue only even ones, while
        /// any other team accepts either. A slot already held by any human or CPU player is
        /// rejected. With _TotalPlayers at 4 and slot 1 taken, a Red request can only return 3. If
        /// something throws, the last drawn value is returned.
        /// </summary>
        private int GetNextAvailablePlayerIndex(Player.Team team)
        {
            int i = 0;
            try
            {
                bool foundi = true;
                while (foundi)
                {
                    i = _randNumAI.Next(1, _TotalPlayers + 1);
                    foundi = false;
                    switch (team)
                    {
                        case Player.Team.Red:
                            if (i % 2 == 0)
                            {
                                foundi = true;
                            }
                            else
                            {
                                foreach (Player p in GetAllPlayers())
                                {
                                    if (i == p.m_index)
                                    {
                                        foundi = true;
                                        break;
                                    }
                                }
                            }
                            break;
                        case Player.Team.Blue:
                            if (i % 2 != 0)
                            {
                                foundi = true;
                            }
                            else 
                            {
                                foreach (Player p in GetAllPlayers())
                                {
                                    if (i == p.m_index)
                                    {
                                        foundi = true;
                                        break;
                                    }
                                }
                            }
                            break;
                        default:
                            foreach (Player p in GetAllPlayers())
                            {
                                if (i == p.m_index)
                                {
                                    foundi = true;
                                    break;
                                }
                            }
                            break;
                    }
                    if (!foundi)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return i;
        }
        /// <summary>
        /// Turns the given player into a computer player under the first unused CPU name and adds
        /// it to _CPUPlayers; because the same object is reused, its index, team and stats carry
        /// over.
        /// </summary>
        private void Clone_Gamer(Player gamerToClone)
        {
            try
            {
                gamerToClone.m_isComputer = true;
                gamerToClone.m_picture = null;
                gamerToClone.m_name = GetNextAvailableCPUName();
                _CPUPlayers.Add(gamerToClone);
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
                return;
            }
        }
        /// <summary>
        /// Hands a CPU player's slot to a network gamer. The Player leaves _CPUPlayers, becomes
        /// human with the gamer's gamertag and is stored in the gamer's Tag, so it keeps the CPU's
        /// index, team and stats. A green join line is added to the log.
        /// </summary>
        private void Clone_CPUPlayer(Player cpuPlayerToClone, NetworkGamer gamer)
        {
            try
            {
                _CPUPlayers.Remove(cpuPlayerToClone);
                cpuPlayerToClone.m_isComputer = false;
                cpuPlayerToClone.m_picture = null;
                cpuPlayerToClone.m_name = gamer.Gamertag;
                // If reading the gamer's profile picture throws, the blank texture is used
                // instead.
                try
                {
                    GamerProfile profile = gamer.GetProfile();
                    cpuPlayerToClone.m_picture = profile.GamerPicture;
                }
                catch
                {
                    cpuPlayerToClone.m_picture = _textures.m_blankTexture;
                }
                gamer.Tag = cpuPlayerToClone;

                Vector2 vPos = cpuPlayerToClone.GetCaptionPosition();
                vPos.Y = vPos.Y + 0.10f;

                _LogTextLines.Add(new LogTextLine(new LogTextPair(gamer.Gamertag + " has joined the Match!", Color.Green)));
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
                return;
            }
        }
        /// <summary>
        /// Returns the first of the names GetCPUNames gives for 1 to 25 that no current player
        /// already uses. If all 25 are taken, or a lookup throws, it falls back to "CPU " plus the
        /// current CPU count, for example "CPU 4" with four CPU players.
        /// </summary>
        private string GetNextAvailableCPUName()
        {
            int i;
            bool foundi;
            try
            {
                foundi = true;
                for (i = 1; i <= 25; i++)
                {
                    foundi = false;
                    foreach (Player p in GetAllPlayers())
                    {
                        if (GetCPUNames(i) == p.m_name)
                        {
                            foundi = true;
                            break;
                        }
                    }
                    if (!foundi)
                    {
                        return GetCPUNames(i);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return "CPU " + GetCPUPlayers().Count.ToString();
        }
        /// <summary>
        /// Loads saved profile stats for each tagged local gamer and for every CPU player; nothing
        /// is loaded for Custom stats or when no storage device is set. On a non-host console each
        /// local gamer's six record values are also sent as a reliable Records message, in the
        /// order Records_GetForPlayer produces.
        /// </summary>
        private void PlayerStats_Load()
        {
            try
            {
                if (_enum_statsType == StatsType.Custom || _storageDevice == null)
                {
                    return;
                }
                foreach (LocalNetworkGamer gamer in _networkHelper.NetworkSession.LocalGamers)
                {
                    if (gamer.Tag != null)
                    {
                        (gamer.Tag as Player).ProfileStats_Load(_storageDevice);
                        if (!_networkHelper.NetworkSession.IsHost)
                        {
                            int[] records = Main.Records_GetForPlayer(gamer.Tag as Player);
                            if (records.Length == 6)
                            {
                                _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.Records, gamer.Id, SendDataOptions.Reliable, records [0], records [1], records [2], records [3], records [4], records [5]));
                            }
                        }
                    }
                }
                foreach (Player p in GetCPUPlayers())
                {
                    p.ProfileStats_Load(_storageDevice);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Writes profile stats back for tagged local gamers and all CPU players. It skips on the
        /// same Custom-stats and storage-device conditions as loading, and also when there is no
        /// network session.
        /// </summary>
        private void PlayerStats_Save()
        {
            try
            {
                if (_enum_statsType == StatsType.Custom || _networkHelper.NetworkSession == null || _storageDevice == null)
                {
                    return;
                }
                foreach (LocalNetworkGamer gamer in _networkHelper.NetworkSession.LocalGamers)
                {
                    if (gamer.Tag != null)
                    {
                        (gamer.Tag as Player).ProfileStats_Save(_storageDevice);
                    }
                }
                foreach (Player p in GetCPUPlayers())
                {
                    p.ProfileStats_Save(_storageDevice);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Unpacks the six record values in the order shared with Records_GetForPlayer: slots 0 to
        /// 2 are the last-card fastest call, played and won, and slots 3 to 5 are the match fastest
        /// win, played and won. An array shorter than six throws at the first missing slot, leaving
        /// the earlier fields already set.
        /// </summary>
        public static void Records_AssignToPlayer(Player player, int[] records)
        {
            try
            {
                player.m_profileStats.LastCard_FastestCall = records[0];
                player.m_profileStats.LastCard_Played = records[1];
                player.m_profileStats.LastCard_Won = records[2];

                player.m_profileStats.Matches_FastestWin = records[3];
                player.m_profileStats.Matches_Played = records[4];
                player.m_profileStats.Matches_Won = records[5];
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Packs the same six values in the same order. If reading throws, the remaining slots stay
        /// zero, so a six-element array is always returned.
        /// </summary>
        public static int[] Records_GetForPlayer(Player player)
        {
            int[] records = new int[6];
            try
            {
                records[0] = player.m_profileStats.LastCard_FastestCall;
                records[1] = player.m_profileStats.LastCard_Played;
                records[2] = player.m_profileStats.LastCard_Won;
                
                records[3] = player.m_profileStats.Matches_FastestWin;
                records[4] = player.m_profileStats.Matches_Played;
                records[5] = player.m_profileStats.Matches_Won;
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return records;
        }
        /// <summary>
        /// Host-only countdown of the round clock, skipped when the round has no minute limit. It
        /// ticks only in the Play state, and not while the server is halted, waiting on or
        /// synchronizing a console, before a deck exists, while last-card buttons are shown or
        /// while _PlayerOfJoker is set.
        /// </summary>
        private void Update_GameTimeLimit(TimeSpan time)
        {
            try
            {
                if (_RoundMinutes == 0 || !_networkHelper.NetworkSession.IsHost)
                {
                    return;
                }
                if (_enum_gameState == GameState.Play && !Server.GameHalted && !Server._waitingForConsole && !JoiningGamers.IsConsoleSynchronizing && _deck != null && !_ShowLastCardButtons && _PlayerOfJoker == null)
                {
                    // At most one second is taken off per call. A tick needs at least a second
                    // since the last one (by the Seconds part of the difference), time remaining,
                    // and no dealt cards still moving. Each tick queues a reliable TimeLeft
                    // message.
                    if (time.Subtract(_TimeLimit_RoundLimit_CurrentTime).Seconds >= 1 && _RoundTimeLeft > 0 && _deck._DealCardsMoving==0)
                    {
                        _TimeLimit_RoundLimit_CurrentTime = time;
                        _RoundTimeLeft--;//do not put in the below statement or messageque will occur
                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.TimeLeft, SendDataOptions.Reliable));
                    }
                    // In the last ten seconds the countdown sound plays whenever the time since
                    // the last tick has a zero milliseconds part. This includes the call that just
                    // ticked, because the difference is then zero.
                    if (_RoundTimeLeft < 11)
                    {
						if (time.Subtract (_TimeLimit_RoundLimit_CurrentTime).Milliseconds == 0) {
							_sound.Play ("countDown");
						}
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Handles player one's input on the match statistics screen and does nothing while the
        /// Guide overlay is visible. Thumbstick right or left moves the selection within 0 to the
        /// statistics count minus 1, and the click plays only when the selection actually moves.
        /// Pressing A calls QuitGame(false) in a local session, queues a HaltButtonInput entry from
        /// the current game time and hides the screen.
        /// </summary>
        private void HandleInput_MatchStats()
        {
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                return;
            }
            try
            {
                if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickRight))
                {
                    if (_selectedStatIndex < Match.m_matchStatistics.Count - 1)
                    {
                        _selectedStatIndex++;
                        _sound.Play("MenuClick2");
                    }
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickLeft))
                {
                    if (_selectedStatIndex > 0)
                    {
                        _selectedStatIndex--;
                        _sound.Play("MenuClick2");
                    }
                }
                if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                {
                    if (_enum_sessionType == SessionType.local)
                    {
                        QuitGame(false);
                    }
                    _GameQueues.Add(
                        new GameQueue("HaltButtonInput", _gameTime.TotalGameTime,
                        SharedCode.Shared.Interval.Seconds, 1, 1));
                    _ShowMatchStats = false;
                    _sound.Play("MenuForward");
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Moves four background layers back and forth by one unit per call between 0 and minus the
        /// screen width, each with its own direction flag. On a 1280-wide screen a layer moving
        /// left goes from 0 to -1280 over about 1280 calls, flips, and returns the same way. The
        /// four blocks are independent, so each layer keeps the phase it started with.
        /// </summary>
        private void Update_ScrollingBackground()
        {
            try
            {
                float fSpeed = 1f;
                if (_scrollingBG_1_left)
                {
                    if (_scrollingBG_1_X > -SharedCode.Shared.mBounds2D_Screen.Width)
                    {
                        _scrollingBG_1_X = _scrollingBG_1_X - fSpeed;
                    }
                    else
                    {
                        _scrollingBG_1_left = false;
                    }
                }
                else
                {
                    if (_scrollingBG_1_X < 0)
                    {
                        _scrollingBG_1_X = _scrollingBG_1_X + fSpeed;
                    }
                    else
                    {
                        _scrollingBG_1_left = true;
                    }
                }

                //2
                if (_scrollingBG_2_left)
                {
                    if (_scrollingBG_2_X > -SharedCode.Shared.mBounds2D_Screen.Width)
                    {
                        _scrollingBG_2_X = _scrollingBG_2_X - fSpeed;
                    }
                    else
                    {
                        _scrollingBG_2_left = false;
                    }
                }
                else
                {
                    if (_scrollingBG_2_X < 0)
                    {
                        _scrollingBG_2_X = _scrollingBG_2_X + fSpeed;
                    }
                    else
                    {
                        _scrollingBG_2_left = true;
                    }
                }

                //3
                if (_scrollingBG_3_left)
                {
                    if (_scrollingBG_3_X > -SharedCode.Shared.mBounds2D_Screen.Width)
                    {
                        _scrollingBG_3_X = _scrollingBG_3_X - fSpeed;
                    }
                    else
                    {
                        _scrollingBG_3_left = false;
                    }
                }
                else
                {
                    if (_scrollingBG_3_X < 0)
                    {
                        _scrollingBG_3_X = _scrollingBG_3_X + fSpeed;
                    }
                    else
                    {
                        _scrollingBG_3_left = true;
                    }
                }

                //4
                if (_scrollingBG_4_left)
                {
                    if (_scrollingBG_4_X > -SharedCode.Shared.mBounds2D_Screen.Width)
                    {
                        _scrollingBG_4_X = _scrollingBG_4_X - fSpeed;
                    }
                    else
                    {
                        _scrollingBG_4_left = false;
                    }
                }
                else
                {
                    if (_scrollingBG_4_X < 0)
                    {
                        _scrollingBG_4_X = _scrollingBG_4_X + fSpeed;
                    }
                    else
                    {
                        _scrollingBG_4_left = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Plays random lightning and thunder from a countdown that drops by one each call. A
        /// negative value means the countdown has not started, so the first wait is set to 250 to
        /// 499 calls.
        /// </summary>
        private void Update_LightningTimer()
        {
            if (_lightningTimer > -1)
            {
                // Sounds play at three points of the countdown: 25 and 15 give a sharp crack, and
                // 5 gives a sustained roll. Next(0, 1) always returns 0, so each of these points
                // plays.
                if (_lightningTimer == 5 || _lightningTimer == 15 || _lightningTimer == 25)
                {
                    if (_randNumAI.Next(0, 1) == 0)
                    {
                        if (_lightningTimer < 15)
                        {
                            _sound.Play("Lightning_Sustained");
                        }
                        else
                        {
                            _sound.Play("Lightning_SharpCrack");
                        }
                    }
                }
                if (_lightningTimer > 0)
                {
                    _lightningTimer--;
                }
                else
                {
                    // On reaching 0 a new wait is drawn. During play there is one chance in five
                    // of 2500 to 4999 calls, otherwise 5000 to 9999. In menus there is one chance
                    // in three of 250 to 699, otherwise 1000 to 2499.
                    if (_enum_gameState == GameState.Play)
                    {
                        _lightningTimer = _randNumAI.Next(0, 5) == 0 ? _randNumAI.Next(2500, 5000) : _randNumAI.Next(5000, 10000);
                    }
                    else
                    {
                        //during menus, set shorter Lightning TIC TOC
                        _lightningTimer = _randNumAI.Next(0, 3) == 0 ? _randNumAI.Next(250, 700) : _randNumAI.Next(1000, 2500);
                    }
                    // Each new wait starts with thunder half the time.
                    if (_randNumAI.Next(0, 2) == 0)
                    {
                        _sound.Play("Thunder");
                    }
                }
                // Apart from the countdown, every call has a 1 in 2000 chance of an extra thunder
                // sound.
                if (_randNumAI.Next(0, 2000) == 0)
                {
                    _sound.Play("Thunder");
                }
            }
            else
            {
                //wait a bit on initial Lightning start
                _lightningTimer = _randNumAI.Next(250, 500);
            }
        }
    }
}
