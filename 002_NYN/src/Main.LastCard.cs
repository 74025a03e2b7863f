/*
 * Runs the Last Card side-event of a networked card game, plus the player lookups and explosion
 * effects it uses. Players are found by their numeric index, both from the network session's
 * gamers, whose Tag holds a Player, and from the _CPUPlayers list. InitializeLastCardMode builds
 * the button pattern and stamps _lastCardTimer, and the checks and resolution measure time from
 * that stamp. HandleEvent_LastCardEnded scores the first caller or penalises the table, then
 * queues a LastCard_Ended server message carrying winner index (or -1), time and
 * Server._lastCardPlayedBy. Those three values are the arguments ForceEvent_LastCardEnded takes to
 * replay the same outcome. Update_AI_LastCard schedules CPU players' button presses against the
 * same _LastCardButtons pattern.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using EZFX.EZFX2D;

namespace NORBETRO
{
    public partial class Main : GameBase
    {
        //  Gets the players for the indexes. Order 1 2 or all are fine.
        public static List<Player> GetPlayersForIndexes(params int[] indexes)
        {
            // The result follows the order of the indexes argument, because each index triggers a
            // full scan of network gamers and then CPU players. Passing the same index twice adds
            // that player twice.
            List<Player> playerList = new List<Player>();
            try
            {

                foreach (int index in indexes)
                {
                    // Network gamers are only searched when a session exists, but CPU players are
                    // searched either way, so offline lookups still find them.
                    if (_networkHelper.NetworkSession != null)
                    {
                        foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                        {
                            if (networkGamer.Tag != null && (networkGamer.Tag as Player).m_index == index)
                            {
                                playerList.Add(networkGamer.Tag as Player);
                            }
                        }
                    }
                    for (int i = 0; i < _CPUPlayers.Count; i++)
                    {
                        if (_CPUPlayers[i].m_index == index)
                        {
                            playerList.Add(_CPUPlayers[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the players collected before it are still returned.
                Error.Write_Ex(e);
            }
            return playerList;
        }

        public static List<Player> GetEliminatedPlayers()
        {
            // Network players whose Player tag is marked eliminated come first, followed by
            // eliminated CPU players.
            List<Player> playerList = new List<Player>();
            try
            {
                foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                {
                    if (networkGamer.Tag != null && (networkGamer.Tag as Player).m_eliminated)
                    {
                        playerList.Add(networkGamer.Tag as Player);
                    }
                }
                for (int i = 0; i < _CPUPlayers.Count; i++)
                {
                    if (_CPUPlayers[i].m_eliminated)
                    {
                        playerList.Add(_CPUPlayers[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return playerList;
        }

        public static NetworkGamer GetGamerForIndex(int index)
        {
            try
            {
                if (_networkHelper.NetworkSession != null)
                {
                    // Only session gamers are searched, so an index that belongs to a CPU player
                    // yields null, as does a missing session.
                    foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                    {
                        if (networkGamer.Tag != null && (networkGamer.Tag as Player).m_index == index)
                        {
                            return networkGamer;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return null;
        }

        public static Player GetPlayerForLocation(Globals.Location location)
        {
            try
            {
                // Converts the screen location to a player index with Globals and returns that
                // player; null is returned only when an exception is logged.
                return GetPlayerForIndex(Globals.GetIndexForLocation(location));
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return null;
        }

        public static PlayerIndex GetPlayerIndexForIndex(int index)
        {
            try
            {
                if (_networkHelper.NetworkSession != null)
                {
                    // Only gamers signed in on this machine are searched, since the controller
                    // slot comes from the local SignedInGamer.
                    foreach (LocalNetworkGamer networkGamer in _networkHelper.NetworkSession.LocalGamers)
                    {
                        if (networkGamer.Tag != null && (networkGamer.Tag as Player).m_index == index)
                        {
                            return networkGamer.SignedInGamer.PlayerIndex;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            // The fallback is the enum's default value, so a miss cannot be told apart from the
            // first controller slot.
            return new PlayerIndex();
        }

        private void InitializeLastCardMode(GameTime gameTime)
        {
            try
            {
                // A fresh pattern is built first because the checks and the AI only act once
                // _LastCardButtons reaches _NumLastCardPatternButtons entries.
                _LastCardButtons = GenerateLastCard_Buttons();
                _fadeTextQueue.Clear();
                _deck._delayStartTime = gameTime.TotalGameTime;
                // This stamp is the start time that Check_LastCardEnded and
                // HandleEvent_LastCardEnded subtract from the current game time.
                _lastCardTimer = gameTime.TotalGameTime;
                _numLastCardsThisRound++;

                foreach (Player player in GetAllPlayers())
                {
                    Records_SetLastCardsPlayed(player);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        //  Ends the Last Card if necessary
        private void Check_LastCardEnded(GameTime gameTime)
        {
            try
            {
                // Nothing happens until the full pattern exists, and nothing happens again once
                // Server._LastCardCalled has been set.
                if (Main._LastCardButtons.Count == Main._NumLastCardPatternButtons && !Server._LastCardCalled)
                {
                    // Only the Seconds component of the elapsed TimeSpan is compared, so the flag
                    // is forced once that component reaches 10.
                    if (gameTime.TotalGameTime.Subtract(_lastCardTimer).Seconds >= 10)
                    {
                        Server._LastCardCalled = true;
                    }
                    else
                    {
                        // The flag survives only when no player has called and every player has
                        // pressed at least one wrong button.
                        bool lastCardCalled = true;
                        foreach (Player player in GetAllPlayers())
                        {
                            // A player who has already called keeps the flag false here.
                            if (player.m_lastCard_Called)
                            {
                                lastCardCalled = false;
                            }
                            else
                            {
                                bool hasInput = false;
                                // Each entered button is compared with the pattern at the same
                                // position. For example, with a pattern of A,B,X,Y and an entry of
                                // A,X, the mismatch at position 1 counts as a miss.
                                for (int i = 0; i < player.m_lastCard_Pattern.Count; i++)
                                {
                                    if (player.m_lastCard_Pattern[i] != _LastCardButtons[i])
                                    {
                                        hasInput = true;
                                    }
                                }

                                // A player whose entry so far matches the start of the pattern,
                                // including an empty entry, is still in play and blocks the flag.
                                if (!hasInput)
                                {
                                    lastCardCalled = false;
                                }
                            }
                        }
                        if (lastCardCalled)
                        {
                            Server._LastCardCalled = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        //  Ends the Last Card event
        private void HandleEvent_LastCardEnded(GameTime gameTime)
        {
            try
            {
                // Despite its name, this stays true only if every player has entered a full-length
                // pattern and no caller is found. Combined with no winner, it triggers the
                // all-players penalty.
                bool lastCardTimeExceeded = true;
                bool lastCardFound = false;

                foreach (Player player in GetAllPlayers())
                {
                    if (player.m_lastCard_Pattern.Count < _NumLastCardPatternButtons)
                    {
                        lastCardTimeExceeded = false;
                    }
                    // Only the first player in GetAllPlayers order with the called flag wins.
                    // Every other player, including later callers, falls to the loss branch.
                    if (!lastCardFound && player.m_lastCard_Called)
                    {
                        lastCardTimeExceeded = false;
                        lastCardFound = true;

                        //  PLAY SOUND
                        if (Globals.IsTeamLocal(player.m_team) && player.m_team != Player.Team.None || Globals.IsIndexLocal(player.m_index))
                        {
                            _sound.Play("Ring");
                        }
                        else
                        {
                            _sound.Play("lastCardMissed");
                        }
                        //  LOG MESSAGE
                        _LogTextLines.Add(new LogTextLine(
                        new LogTextPair(player.m_name, Color.White),
                        new LogTextPair("called last card!", Color.LightBlue)));

                        player.m_roundStats.LastCard_Wins++;
                        player.m_matchStats.LastCard_Wins++;
                        // Eliminated winners still get the win counted but earn no bonus block.
                        if (!player.m_eliminated)
                        {
                            player.m_BonusBlocks++;
                        }
                        // The wild-mode start time is set only on reaching exactly 3 blocks. This
                        // time is later subtracted to add up TimeOnFire.
                        if (player.m_BonusBlocks == 3)
                        {
                            player.m_wildModeStarted = gameTime.TotalGameTime;
                        }
                        // The returned time is sent in the message below so that
                        // ForceEvent_LastCardEnded can record the same value on other machines.
                        int timer = Records_SetFastestLastCardCalled(player, gameTime, 0);
                        Records_SetLastCardsWon(player);

                        // The message carries the winner index, the winner's time and the player
                        // who played the last card, matching the arguments of
                        // ForceEvent_LastCardEnded.
                        Main._networkHelper.ServerMessages.Add(new ServerMessage(
                            NetworkMessage.MessageType.LastCard_Ended,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            player.m_index, timer, Server._lastCardPlayedBy));
                        Server._AIDelay = -1;

                        bool reward_CardDrawing = true;
                        // The player who played the last card is not penalised when they called it
                        // themselves, or when a teammate on a real team called it.
                        if (Server._lastCardPlayedBy == player.m_index)
                        {
                            reward_CardDrawing = false;
                        }
                        else if(GetPlayerForIndex(Server._lastCardPlayedBy).m_team != Player.Team.None &&
                            GetPlayerForIndex(Server._lastCardPlayedBy).m_team == player.m_team)
                        {
                            // Shows the winner's name at the saved teammate's hand position
                            // instead of dealing penalty cards.
                            _fadeTextQueue.Add(new FadeText(2, 0, 0, player.m_name, Color.Gold,
                                GetPlayerForIndex(Server._lastCardPlayedBy).GetCenterHandPosition(), _gameTime, 0.7f,
                                new Vector2(0), FadeText.Background.SavedBy, FontShared.Align.Center, null));
                            reward_CardDrawing = false;
                        }
                        if (reward_CardDrawing)
                        {
                            // Only this host path adds the 2 penalty cards to the winner's
                            // CardsDumped; ForceEvent_LastCardEnded does not.
                            player.m_roundStats.CardsDumped += 2;

                            //  LOG MESSAGE
                            _LogTextLines.Add(new LogTextLine(
                                new LogTextPair(GetPlayerForIndex(Server._lastCardPlayedBy).m_name, Color.White),
                                new LogTextPair("missed last card", Color.Orange)));

                            _LogTextLines.Add(new LogTextLine(
                                new LogTextPair(GetPlayerForIndex(Server._lastCardPlayedBy).m_name, Color.White),
                                new LogTextPair("draws 2 cards", Color.Orange)));

                            // A player with 3 or more bonus blocks is on fire, so the fire cue is
                            // stopped and the elapsed Seconds component since m_wildModeStarted is
                            // added to TimeOnFire before the blocks are reset.
                            if (GetPlayerForIndex(Server._lastCardPlayedBy).m_BonusBlocks >= 3)
                            {
                                // Fire cues are stored by index minus one, so player indexes start
                                // at 1 here.
                                _sound.m_cueFire[Server._lastCardPlayedBy - 1]?.Stop(AudioStopOptions.Immediate);
                                GetPlayerForIndex(Server._lastCardPlayedBy).m_matchStats.TimeOnFire +=
                                    gameTime.TotalGameTime.Subtract(GetPlayerForIndex(Server._lastCardPlayedBy).m_wildModeStarted).Seconds;
                            }
                            GetPlayerForIndex(Server._lastCardPlayedBy).m_BonusBlocks = 0;

                            _deck.DealCards_ToPlayer(Server._lastCardPlayedBy, 2, true);
                            // In every elimination match type, missing the call eliminates the
                            // player who played the last card, after they draw their 2 cards.
                            if (_enum_MatchType == MatchType.EliminationMatch ||
                                _enum_MatchType == MatchType.TeamEliminationMatch ||
                                _enum_MatchType == MatchType.HeadsUpEliminationMatch)
                            {
                                GetPlayerForIndex(Server._lastCardPlayedBy).m_eliminated = true;
                            }
                            // The deck's order ids and card layout are refreshed for that player
                            // after the new cards are dealt.
                            _deck.ReorderOrderIDs(Server._lastCardPlayedBy);
                            _deck.ReArrangeCards(Server._lastCardPlayedBy);
                        }
                        // Clearing this here means later iterations of this loop and later checks
                        // see no pending last-card player.
                        Server._lastCardPlayedBy = 0;
                        _GameQueues.Add(new GameQueue("EndmLastCardCalled",
                            gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 3, 1));
                        // Only the host builds the next pattern, which keeps the pattern in one
                        // place for every machine.
                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            GenerateLastCard_Pattern();
                        }
                    }
                    else
                    {
                        // Every player who is not the winner records a loss, whether or not they
                        // called.
                        player.m_roundStats.LastCard_Losses++;
                        player.m_matchStats.LastCard_Losses++;
                    }
                }

                if (lastCardFound == false)
                {
                    // Starts by assuming every player has missed, and clears that as soon as any
                    // player's entry still matches the pattern.
                    bool playersHaveMissed = true;
                    foreach (Player player in GetAllPlayers())
                    {
                        bool missed = false;
                        for (int i = 0; i < player.m_lastCard_Pattern.Count; i++)
                        {
                            if (player.m_lastCard_Pattern[i] != _LastCardButtons[i])
                            {
                                missed = true;
                            }
                        }
                        if (!missed)
                        {
                            playersHaveMissed = false;
                            break;
                        }
                    }

                    if (playersHaveMissed)
                    {
                        // Walks the seats from the one after the last-card player in the deck's
                        // direction. Each non-eliminated player loses fire status and bonus blocks
                        // and draws 2 cards.
                        int playerID = Globals.GetNextPlayerID(Server._lastCardPlayedBy, _deck._clockwise);
                        while (true)
                        {
                            if (!GetPlayerForIndex(playerID).m_eliminated)
                            {
                                GetPlayerForIndex(playerID).m_roundStats.LastCard_Losses++;
                                GetPlayerForIndex(playerID).m_matchStats.LastCard_Losses++;
                                if (GetPlayerForIndex(playerID).m_BonusBlocks >= 3)
                                {
                                    _sound.m_cueFire[playerID - 1]?.Stop(AudioStopOptions.Immediate);
                                    GetPlayerForIndex(playerID).m_matchStats.TimeOnFire +=
                                        gameTime.TotalGameTime.Subtract(GetPlayerForIndex(playerID).m_wildModeStarted).Seconds;
                                }
                                GetPlayerForIndex(playerID).m_BonusBlocks = 0;

                                _deck.DealCards_ToPlayer(playerID, 2, true);
                            }
                            // The loop exits only after the last-card player has been handled, so
                            // that player draws as well.
                            if (playerID == Server._lastCardPlayedBy)
                            {
                                break;
                            }
                            playerID = Globals.GetNextPlayerID(playerID, _deck._clockwise);
                        }
                        _sound.Play("lastCardMissed");
                        // A winner index of -1 with time 0 tells receivers that nobody won.
                        Main._networkHelper.ServerMessages.Add(new ServerMessage(
                            NetworkMessage.MessageType.LastCard_Ended,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            -1, 0, Server._lastCardPlayedBy));
                        Server._lastCardPlayedBy = 0;
                        _GameQueues.Add(new GameQueue("EndmLastCardCalled",
                            gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 3, 1));

                        //  LOG MESSAGE
                        _LogTextLines.Add(new LogTextLine(
                            new LogTextPair("Total Failure, all players draw 2 cards",
                            Color.Orange)));
                    }
                    else if (lastCardTimeExceeded || gameTime.TotalGameTime.Subtract(_lastCardTimer).Seconds >= 5)
                    {
                        // Fires when every player has entered a full pattern, or when the Seconds
                        // component of the elapsed time reaches 5, and applies the same table-wide
                        // penalty.
                        int playerID = Globals.GetNextPlayerID(Server._lastCardPlayedBy, _deck._clockwise);
                        while (true)
                        {
                            if (!GetPlayerForIndex(playerID).m_eliminated)
                            {
                                GetPlayerForIndex(playerID).m_roundStats.LastCard_Losses++;
                                GetPlayerForIndex(playerID).m_matchStats.LastCard_Losses++;
                                if (GetPlayerForIndex(playerID).m_BonusBlocks >= 3)
                                {
                                    _sound.m_cueFire[playerID - 1]?.Stop(AudioStopOptions.Immediate);
                                    GetPlayerForIndex(playerID).m_matchStats.TimeOnFire +=
                                        gameTime.TotalGameTime.Subtract(GetPlayerForIndex(playerID).m_wildModeStarted).Seconds;
                                }
                                GetPlayerForIndex(playerID).m_BonusBlocks = 0;

                                _deck.DealCards_ToPlayer(playerID, 2, true);
                            }
                            if (playerID == Server._lastCardPlayedBy)
                            {
                                break;
                            }
                            playerID = Globals.GetNextPlayerID(playerID, _deck._clockwise);
                        }
                        _sound.Play("lastCardMissed");
                        Main._networkHelper.ServerMessages.Add(new ServerMessage(
                            NetworkMessage.MessageType.LastCard_Ended,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            -1, 0, Server._lastCardPlayedBy));
                        Server._lastCardPlayedBy = 0;
                        _GameQueues.Add(new GameQueue("EndmLastCardCalled",
                            gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 3, 1));

                        //  LOG MESSAGE
                        _LogTextLines.Add(new LogTextLine(
                            new LogTextPair("Time's Up, all players draw 2 cards",
                            Color.Orange)));
                    }
                    // This runs whenever no caller was found, whichever branch above was taken.
                    if (_networkHelper.NetworkSession.IsHost)
                    {
                        GenerateLastCard_Pattern();
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Replays a LastCard_Ended result using the winner index, time and last-card player taken
        /// from the message. A winnerIndex of -1 means nobody called it.
        /// </summary>
        public void ForceEvent_LastCardEnded(GameTime gameTime, int winnerIndex, int winnerTime, int lastCardPlayedBy)
        {
            try
            {
                if (winnerIndex > -1)
                {
                    // Setting the flag lets the loop below pick a winner. The first flagged player
                    // in GetAllPlayers order wins, so the given index wins unless an earlier
                    // player's flag is already set.
                    GetPlayerForIndex(winnerIndex).m_lastCard_Called = true;

                    bool lastCardFound = false;

                    foreach (Player player in GetAllPlayers())
                    {
                        if (!lastCardFound && player.m_lastCard_Called)
                        {
                            lastCardFound = true;

                            //  PLAY SOUND
                            if (Globals.IsTeamLocal(player.m_team) && player.m_team != Player.Team.None || Globals.IsIndexLocal(player.m_index))
                            {
                                _sound.Play("Ring");
                            }
                            else
                            {
                                _sound.Play("lastCardMissed");
                            }
                            //  LOG MESSAGE
                            _LogTextLines.Add(new LogTextLine(
                            new LogTextPair(player.m_name, Color.White),
                            new LogTextPair("called last card!", Color.LightBlue),
                            new LogTextPair("+ 50 points!", Color.Gold)
                            ));

                            player.m_roundStats.LastCard_Wins++;
                            player.m_matchStats.LastCard_Wins++;
                            if (!player.m_eliminated)
                            {
                                player.m_BonusBlocks++;
                            }
                            // Unlike the host path, reaching exactly 3 blocks here also starts the
                            // fire cue in slot index minus one.
                            if (player.m_BonusBlocks == 3)
                            {
                                _sound.m_cueFire[player.m_index - 1] = _sound.GetCue("fire 2");
                                _sound.m_cueFire[player.m_index - 1]?.Play();
                                player.m_wildModeStarted = gameTime.TotalGameTime;
                            }
                            // The sender's time is used so that records match the host's value.
                            Records_SetFastestLastCardCalled(player, gameTime, winnerTime);
                            Records_SetLastCardsWon(player);

                            Server._AIDelay = -1;

                            // The same exemptions apply as on the host: no penalty when the
                            // last-card player is the winner or a teammate. Here no CardsDumped is
                            // added.
                            bool reward_CardDrawing = true;
                            if (lastCardPlayedBy == player.m_index)
                            {
                                reward_CardDrawing = false;
                            }
                            else if (GetPlayerForIndex(lastCardPlayedBy).m_team != Player.Team.None &&
                                GetPlayerForIndex(lastCardPlayedBy).m_team == player.m_team)
                            {
                                _fadeTextQueue.Add(new FadeText(2, 0, 0, player.m_name, Color.Gold,
                                    GetPlayerForIndex(lastCardPlayedBy).GetCenterHandPosition(), _gameTime, 0.7f,
                                    new Vector2(0), FadeText.Background.SavedBy, FontShared.Align.Center, null));
                                reward_CardDrawing = false;
                            }
                            if (reward_CardDrawing)
                            {
                                //  LOG MESSAGE
                                _LogTextLines.Add(new LogTextLine(
                                    new LogTextPair(GetPlayerForIndex(lastCardPlayedBy).m_name, Color.White),
                                    new LogTextPair("missed last card", Color.Orange)));

                                _LogTextLines.Add(new LogTextLine(
                                    new LogTextPair(GetPlayerForIndex(lastCardPlayedBy).m_name, Color.White),
                                    new LogTextPair("draws 2 cards", Color.Orange)));

                                if (GetPlayerForIndex(lastCardPlayedBy).m_BonusBlocks >= 3)
                                {
                                    _sound.m_cueFire[lastCardPlayedBy - 1]?.Stop(AudioStopOptions.Immediate);

                                    GetPlayerForIndex(lastCardPlayedBy).m_matchStats.TimeOnFire +=
                                        gameTime.TotalGameTime.Subtract(GetPlayerForIndex(lastCardPlayedBy).m_wildModeStarted).Seconds;
                                }
                                GetPlayerForIndex(lastCardPlayedBy).m_BonusBlocks = 0;

                                _deck.DealCards_ToPlayer(lastCardPlayedBy, 2, true);
                                if (_enum_MatchType == MatchType.EliminationMatch ||
                                    _enum_MatchType == MatchType.TeamEliminationMatch ||
                                    _enum_MatchType == MatchType.HeadsUpEliminationMatch)
                                {
                                    GetPlayerForIndex(lastCardPlayedBy).m_eliminated = true;
                                }
                                _deck.ReorderOrderIDs(lastCardPlayedBy);
                                _deck.ReArrangeCards(lastCardPlayedBy);
                            }
                            // Resets the shared last-card player and queues the same three-unit
                            // game queue as the host path.
                            Server._lastCardPlayedBy = 0;
                            _GameQueues.Add(new GameQueue("EndmLastCardCalled",
                                gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 3, 1));
                        }
                        else
                        {
                            player.m_roundStats.LastCard_Losses++;
                            player.m_matchStats.LastCard_Losses++;
                        }
                    }
                }

                else
                {
                    // Here this result only chooses the log text, because the penalty loop below
                    // runs in both cases.
                    bool playersHaveMissed = true;
                    foreach (Player player in GetAllPlayers())
                    {
                        bool missed = false;
                        for (int i = 0; i < player.m_lastCard_Pattern.Count; i++)
                        {
                            if (player.m_lastCard_Pattern[i] != _LastCardButtons[i])
                            {
                                missed = true;
                            }
                        }
                        if (!missed)
                        {
                            playersHaveMissed = false;
                            break;
                        }
                    }

                    // The walk from the seat after lastCardPlayedBy round to that player is the
                    // same as the host's, dealing 2 cards to each non-eliminated player.
                    int playerID = Globals.GetNextPlayerID(lastCardPlayedBy, _deck._clockwise);
                    while (true)
                    {
                        if (!GetPlayerForIndex(playerID).m_eliminated)
                        {
                            GetPlayerForIndex(playerID).m_roundStats.LastCard_Losses++;
                            GetPlayerForIndex(playerID).m_matchStats.LastCard_Losses++;
                            if (GetPlayerForIndex(playerID).m_BonusBlocks >= 3)
                            {
                                _sound.m_cueFire[playerID - 1]?.Stop(AudioStopOptions.Immediate);
                                GetPlayerForIndex(playerID).m_matchStats.TimeOnFire +=
                                    gameTime.TotalGameTime.Subtract(GetPlayerForIndex(playerID).m_wildModeStarted).Seconds;
                            }
                            GetPlayerForIndex(playerID).m_BonusBlocks = 0;

                            _deck.DealCards_ToPlayer(playerID, 2, true);
                        }
                        if (playerID == lastCardPlayedBy)
                        {
                            break;
                        }
                        playerID = Globals.GetNextPlayerID(playerID, _deck._clockwise);
                    }
                    _sound.Play("lastCardMissed");
                    Server._lastCardPlayedBy = 0;
                    _GameQueues.Add(new GameQueue("EndmLastCardCalled",
                        gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 3, 1));
                    if (playersHaveMissed)
                    {
                        //  LOG MESSAGE
                        _LogTextLines.Add(new LogTextLine(
                            new LogTextPair("Total Failure, all players draw 2 cards",
                            Color.Orange)));
                    }
                    else
                    {
                        //  LOG MESSAGE
                        _LogTextLines.Add(new LogTextLine(
                            new LogTextPair("Time's Up, all players draw 2 cards",
                            Color.Orange)));
                    }
                    Server._lastCardPlayedBy = 0;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        //  Handles all local updates in Last Card mode
        private void Update_AI_LastCard(GameTime gameTime)
        {
            try
            {
                // The base delay shrinks as CPU players are added: for example, 3 CPU players give
                // 4, and 7 or more give zero or less before the clamp below.
                int AITimer = 7 - _CPUPlayers.Count;

                int numDupePatternsLeft = 0;
                List<Buttons> bs = new List<Buttons>();
                bs.Add(Buttons.A);
                bs.Add(Buttons.B);
                bs.Add(Buttons.X);
                bs.Add(Buttons.Y);
                // D-pad buttons are only counted above Normal difficulty, so at lower settings
                // they never raise the repeat count.
                if (_enum_LastCardDifficulty > LastCardDifficulty.Normal)
                {
                    bs.Add(Buttons.DPadDown);
                    bs.Add(Buttons.DPadUp);
                    bs.Add(Buttons.DPadLeft);
                    bs.Add(Buttons.DPadRight);
                }
                // Finds the largest number of times any single counted button appears in the
                // current pattern.
                foreach (Buttons b in bs)
                {
                    int numSameButtonsLeft = 0;
                    foreach (Buttons bb in _LastCardButtons)
                    {
                        if (bb == b)
                        {
                            numSameButtonsLeft++;
                        }
                    }
                    if (numSameButtonsLeft > numDupePatternsLeft)
                    {
                        numDupePatternsLeft = numSameButtonsLeft;
                    }
                }
                // Fewer repeats add more delay. For example, with a base of 4 and a pattern of
                // A,A,B,X the largest count is 2, giving 7. Counts of 0 or 5 and above add
                // nothing.
                switch (numDupePatternsLeft)
                {
                    case 1: AITimer += 4; break;
                    case 2: AITimer += 3; break;
                    case 3: AITimer += 2; break;
                    case 4: AITimer += 1; break;
                }
                // The delay is never below 1, so the product passed to the AI is always positive.
                if (AITimer < 1)
                {
                    AITimer = 1;
                }

                // CPU input is only scheduled once the pattern is complete and the game is not
                // halted, waiting on a console or synchronising joiners.
                if (_LastCardButtons.Count == _NumLastCardPatternButtons && !Server.GameHalted &&
                    !Server._waitingForConsole && !JoiningGamers.IsConsoleSynchronizing)
                {
                    TimeSpan timer = gameTime.TotalGameTime;

                    foreach (Player player in _CPUPlayers)
                    {
                        // CPU players that have already entered a full-length pattern are skipped.
                        if (player.m_lastCard_Pattern.Count < _NumLastCardPatternButtons)
                        {
                            // The delay is AITimer times a random factor from _randNumAI.Next(30,
                            // 150). For example, AITimer 7 and a factor of 30 give 210.
                            player.LastCardButton_GenerateAI(_LastCardButtons, timer, AITimer * _randNumAI.Next(30, 150), _RoundNumber);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        private void Start_Background(NetworkGamer gamer)
        {
            try
            {
                // Points the background shake at this gamer, which is null when the parameterless
                // nuke overload is used. It shakes 70 times at intensity 5 with frequency 0.1.
                _background.playerToVibrate = gamer;
                _background.numberOfShakes = 70;
                _background.intensity = 5;
                _background.frequency = .1f;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        private void ShowExplosion_Nuke()
        {
            // Plays the nuke with no gamer to shake for.
            ShowExplosion_Nuke(null);
        }

        private void ShowExplosion_Nuke(NetworkGamer gamer)
        {
            try
            {
                // The nuke is always centred on the screen bounds, whatever player triggered it.
                Vector2 position = new Vector2(Shared.mBounds2D_Screen.Center.X, Shared.mBounds2D_Screen.Center.Y);
                _fireRing.Start(position, 35f, 285f);
                _particleSystem_explosion_nuke.AddParticles(position);
                _particleSystem_smoke_nuke.AddParticles(position);
                _sound.Play("Explosion1");

                Start_Background(gamer);

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        private void ShowExplosion_MiniNuke(Player player)
        {
            try
            {
                // The player's caption position is converted from screen coordinates to pixels
                // before the smaller explosion is placed.
                Vector2 position = Shared.Coordinates_ScreenToPixels_Vector2(player.GetCaptionPosition());
                ShowExplosion_MiniNuke(position);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        private void ShowExplosion_MiniNuke(Vector2 position)
        {
            try
            {
                // Unlike the full nuke, this adds no fire ring and no background shake.
                _particleSystem_explosion_mini_nuke.AddParticles(position);
                _particleSystem_smoke_mini_nuke.AddParticles(position);
                _sound.Play("SmallExp");
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
    }
}
