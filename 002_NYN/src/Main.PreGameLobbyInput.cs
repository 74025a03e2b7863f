/*
 * Handles the pre-game lobby's controller input for each local gamer and draws the lobby's player
 * panels, chat icons and win counters. The input handler runs once per gamer: the host first gets
 * a settings editor, a remove-player list and the match-start controls, then every local gamer
 * gets ready, team-switch and back-out handling. Lobby actions reach other machines as
 * ServerMessage or ClientMessage entries added to the network helper's queues. The host's own
 * flags, _EditSettings and _showRemovePlayer, act as modes that take all of its input until they
 * are closed. The draw helpers share one SpriteBatch and use layer depths to stack frames, photos,
 * text and caption boxes.
 */
#region Using Directives

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

using FontShared;
using SharedCode;
using Fonts;

#endregion

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        #region Input_PreGameLobby

        ///<summary>
        ///Handle Input PreGameLobby
        ///</summary>
        void HandleInput_PreGameLobby(NetworkGamer gamer, GameTime gameTime)
        {
            // All input work happens inside this try, so an exception is logged through
            // Error.Write_Ex and swallowed, and the rest of that gamer's input for the frame is
            // dropped.
            try
            {
                // The Player is read from the gamer's Tag, and the calls below assume it is set.
                Player player = gamer.Tag as Player;
                // Set only by the ranked minimum-player check below; while true, an all-ready host
                // press of A does not start the game.
                bool bypass_min_players_check = false;
                // Only local gamers are handled; remote gamers' input reaches this machine through
                // network messages instead.
                if (gamer.IsLocal)
                {
                    // Host-only controls come first. Several of them return early, and then the
                    // shared ready and back handling below never runs for that frame.
                    if (gamer.IsHost)
                    {
                        #region Edit Settings
                            //if edit settings is open, run settings input and break
                            if (_EditSettings)
                            {
                                // While the editor is open, settings input is read from player
                                // one's controller state, not from this gamer's Player.
                                HandleInput_GameSettings(gameTime);
                                // A confirms the edited settings and B throws them away; any other
                                // input leaves the editor open.
                                if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                                {
                                    _EditSettings = false;
                                    _sound.Play("MenuForward");
                                    if (_networkHelper.NetworkSession != null && _networkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                                    {
                                        // Ready flags are cleared before the new settings go out,
                                        // so every gamer has to ready up again under the changed
                                        // settings.
                                        _networkHelper.NetworkSession.ResetReady();

                                        // This runs only while the session exists and is still in
                                        // the Lobby state; outside that state the editor closes
                                        // without applying or broadcasting anything.
                                        SessionProperties_ApplyFromConsole();

                                        _lobbyActivity.Add(_networkHelper.NetworkSession.Host.Gamertag + " changed the settings");
                                        // Queues a reliable, in-order GameSettings message so the
                                        // other machines get the host's new settings.
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.GameSettings, 0, SendDataOptions.ReliableInOrder));
                                    }
                                }
                                else if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                                {
                                    _EditSettings = false;
                                    _sound.Play("MenuBack");
                                    // Cancelling puts back the backed-up session properties, so
                                    // edits made in the editor are undone.
                                    SessionProperties_RestoreBackup();
                                }
                                // Returning here keeps A and B from also counting as a ready or
                                // back press in the same frame.
                                return;
                            }
                        #endregion
                        
                        #region Remove Gamers

                            // While the remove-player list is open it takes all of the host's
                            // input.
                            if (_showRemovePlayer && gamer.IsLocal)
                            {
                                if (player.IsButtonPressed(Buttons.A))
                                {
                                    #region Host Removes NetworkGamer
                                        // The bounds check skips the removal when the selection
                                        // points past the current remote gamer list, for example
                                        // after that gamer has already left.
                                        if (_selectedNetworkGamer < _networkHelper.NetworkSession.RemoteGamers.Count)
                                        {
                                            // Announces the drop reliably and in order, with the
                                            // gamer's Id so the other machines know who was
                                            // removed.
                                            _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.GamerDropped, SendDataOptions.ReliableInOrder,
                                                true, _networkHelper.NetworkSession.RemoteGamers[_selectedNetworkGamer].Id));
                                            // Queues a DropGamer entry that carries the selected
                                            // NetworkGamer and is timed from the current total
                                            // game time.
                                            _GameQueues.Add(new GameQueue("DropGamer", gameTime.TotalGameTime, Shared.Interval.Milliseconds, 500, 1,
                                                _networkHelper.NetworkSession.RemoteGamers[_selectedNetworkGamer]));
                                            _lobbyActivity.Add(_networkHelper.NetworkSession.RemoteGamers[_selectedNetworkGamer].Gamertag + " was removed by the Host");
                                        }
                                    #endregion
                                }
                                else if (player.IsButtonPressed(Buttons.LeftThumbstickUp) || player.IsButtonPressed(Buttons.RightThumbstickUp))
                                {
                                    // Up moves the selection toward index 0 and stops there.
                                    if (_selectedNetworkGamer > 0)
                                        _selectedNetworkGamer--;
                                }
                                else if (player.IsButtonPressed(Buttons.LeftThumbstickDown) || player.IsButtonPressed(Buttons.RightThumbstickDown))
                                {
                                    // Down stops at the last remote gamer; with 3 remote gamers
                                    // the selection stays within 0 to 2, and with none it never
                                    // moves.
                                    if (_selectedNetworkGamer < _networkHelper.NetworkSession.RemoteGamers.Count - 1)
                                        _selectedNetworkGamer++;
                                }
                                else if (player.IsButtonPressed(Buttons.B))
                                {
                                    // B closes the list; the return below still ends this frame's
                                    // input.
                                    _showRemovePlayer = false;
                                }
                                // The list stays open after a removal, so the host can remove more
                                // gamers until B is pressed.
                                return;
                            }
                        #endregion

                        // Start, Back and A are tested in an else-if chain, so only one host
                        // action runs per frame.
                        if (player.IsButtonPressed(Buttons.Start))
                        {
                            #region Host Remove Gamers
                                // The remove list opens only for non-local games that have at
                                // least one remote gamer, so it is never shown empty.
                                if (_enum_GameType != GameType.LocalGame && _networkHelper.NetworkSession.RemoteGamers.Count > 0)
                                {
                                    _sound.Play("MenuClick2");
                                    _showRemovePlayer = true;
                                }
                            #endregion
                        }
                        else if (player.IsButtonPressed(Buttons.Back))
                        {
                            #region Host Edit Settings
                                _sound.Play("MenuClick2");
                                // From the next frame, the edit-settings block at the top of this
                                // method handles all of the host's input.
                                _EditSettings = true;
                            #endregion
                        }
                        else if (player.IsButtonPressed(Buttons.A))
                        {
                            #region Host Starts Match
                                #region - Check If Host is Starting a Ranked Minimum Deathmatch -
                                    // An Xbox Live ranked game with fewer remote gamers than
                                    // _minRanked_DeathMatch sets the bypass flag to whether this
                                    // session is the host.
                                    if (_enum_GameType == GameType.XboxLiveGame && _networkHelper.NetworkSession.RemoteGamers.Count < _minRanked_DeathMatch && _enum_statsType == StatsType.Ranked)
                                    {
                                        bypass_min_players_check = _networkHelper.NetworkSession.IsHost;
                                    }
                                #endregion
                                #region - Check the Stats Games Minimum Player and Strangers Rules, then Start Countdown -
                                             // If everyone is ready the game can start at once.
                                             // Otherwise the host can only start the lobby
                                             // countdown, and only when none is running.
                                             if (_networkHelper.NetworkSession.IsEveryoneReady)
                                                {
                                                    if (!bypass_min_players_check)
                                                    {
                                                        // In team matches, one gamer who still has no team
                                                        // stops the start for this frame.
                                                        if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch )
                                                        {
                                                            #region Assign Unassigned Players to Teams
                                                                foreach (NetworkGamer loopGamer in _networkHelper.NetworkSession.AllGamers)
                                                                {
                                                                    if ((loopGamer.Tag as Player).m_team == Player.Team.None)
                                                                    {
                                                                        // Returning leaves the whole handler, so the host's
                                                                        // ready-up and back handling below are also skipped
                                                                        // this frame.
                                                                        return; //halt start sequence
                                                                    }
                                                                }
                                                            #endregion
                                                        }
                                                        // The forward sound plays before the guest check, so
                                                        // it is heard even when the start is then blocked.
                                                        _sound.Play("MenuForward");
                                                        if (IsGuestCountIllegal())
                                                        {
                                                            // Raises the guests-not-allowed notice and leaves
                                                            // the game unstarted.
                                                            _ShowGuestsNotAllowed = true;
                                                            return;
                                                        }
                                                        else
                                                        {
                                                            // Join-in-progress is turned off just before
                                                            // StartGame so no new gamers can enter once the
                                                            // match begins.
                                                            _networkHelper.NetworkSession.AllowJoinInProgress = false;
                                                            _networkHelper.NetworkSession.StartGame();
                                                        }
                                                    }
                                                }
                                                else if(_liveMatchCountDown_Started==TimeSpan.Zero)
                                                {
                                                    if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                                                    {
                                                        #region Assign Unassigned Players to Teams
                                                        // This is the same unassigned-team guard as above,
                                                        // applied before the countdown message is sent.
                                                        foreach (NetworkGamer loopGamer in _networkHelper.NetworkSession.AllGamers)
                                                        {
                                                            if ((loopGamer.Tag as Player).m_team == Player.Team.None)
                                                            {
                                                                return; //halt start sequence
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                    // Tells the session to start the lobby countdown; it
                                                    // is sent reliably with no payload.
                                                    _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.StartLobbyCountDown, SendDataOptions.Reliable, null));
                                                    
                                                    #region Auto Assign Unassigned Players to Teams On Start
                                                    // Each team-less player is put on the side that
                                                    // currently has fewer players, and ties go to Blue.
                                                    // With 2 red and 3 blue, the first such player goes
                                                    // Red to make 3 and 3, and the next one goes Blue to
                                                    // make 3 and 4.
                                                    if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                                                    {
                                                        int redPlayers = 0;
                                                        int bluePlayers = 0;

                                                        // The first pass only counts the current Red and
                                                        // Blue players, so the second pass starts from the
                                                        // real team sizes.
                                                        foreach (NetworkGamer loopGamer in _networkHelper.NetworkSession.AllGamers)
                                                        {
                                                            if ((loopGamer.Tag as Player).m_team == Player.Team.Red)
                                                                redPlayers++;
                                                            else if ((loopGamer.Tag as Player).m_team == Player.Team.Blue)
                                                                bluePlayers++;
                                                        }

                                                        foreach (NetworkGamer loopGamer in _networkHelper.NetworkSession.AllGamers)
                                                        {
                                                            if ((loopGamer.Tag as Player).m_team == Player.Team.None)
                                                            {
                                                                if (redPlayers < bluePlayers)
                                                                {
                                                                    (loopGamer.Tag as Player).m_team = Player.Team.Red;
                                                                    redPlayers++;
                                                                }
                                                                else
                                                                {
                                                                    (loopGamer.Tag as Player).m_team = Player.Team.Blue;
                                                                    bluePlayers++;
                                                                }

                                                                // Each new assignment is sent as a PlayerTeam
                                                                // message with that gamer's Id so the other machines
                                                                // show the same team.
                                                                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayerTeam, loopGamer.Id, SendDataOptions.Reliable));
                                                            }
                                                        }
                                                    }
                                                    #endregion
                                                }
                                #endregion
                                //sound handled inside
                            #endregion
                        }
                    }

                    // This runs for every local gamer, the host included, so the host's A press
                    // can both start the match and mark the host ready in the same frame. It is
                    // skipped while a HaltButtonInput queue entry exists or the settings editor is
                    // open.
                    if (player.IsButtonPressed(Buttons.A) && !QueueExists("HaltButtonInput") && !_EditSettings && !gamer.IsReady)
                    {
                        #region Allow Ready Up
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                // In team matches a gamer without a team cannot ready up, and the
                                // return ends the handler for this frame.
                                if ((gamer.Tag as Player).m_team == Player.Team.None)
                                {
                                    return; //halt start sequence
                                }
                            }
                            gamer.IsReady = true;
                        #endregion
                    }
                    else
                    {
                        #region Switch Teams
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                // Teams can be switched only while the gamer is not ready, and the
                                // return keeps the same frame from also counting a B press.
                                if (player.IsButtonPressed(Buttons.Y) && !gamer.IsReady)
                                {
                                    Teams_Switch_Forced(gamer);
                                    return;
                                }
                            }
                        #endregion

                        if (player.IsButtonPressed(Buttons.B) && gamer.IsLocal)
                        {
                            #region --> active gamer with no state change made here.. ready = false maybe soon - Countdown is ACTIVE <-----
                            // B means different things depending on whether the gamer is ready and
                            // whether a countdown is running.
                            if (gamer.IsReady)
                            {
                                // A non-zero start time means a countdown is running, so B asks
                                // for it to be halted instead of changing the gamer's own state.
                                if (_liveMatchCountDown_Started != TimeSpan.Zero)
                                {
                                    if (_networkHelper.NetworkSession.IsHost)
                                    {
                                        // The host sends the halt as a server message. A client
                                        // sends it as a client message with its gamer Id.
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.HaltLobbyCountDown, SendDataOptions.Reliable, null));
                                    }
                                    else
                                    {
                                        _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.HaltLobbyCountDown, gamer.Id, SendDataOptions.Reliable, null));
                                    }
                                }
                                else
                                {
                                    #region Gamer Cancels the Start Sequence, Remote Client Gamers Down This Point
                                    // With no countdown running, B clears the ready flag of every
                                    // gamer on this machine, not only the one who pressed it.
                                    foreach (NetworkGamer localGamers in gamer.Machine.Gamers)
                                    {
                                        localGamers.IsReady = false;
                                    }
                                    #endregion
                                }
                             }
                                #endregion
                            else
                            #region --> not ready maybe soon
                            {
                                // A gamer who is not ready can still halt a running countdown with
                                // B.
                                if (_liveMatchCountDown_Started != TimeSpan.Zero)
                                {
                                    if (_networkHelper.NetworkSession.IsHost)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.HaltLobbyCountDown, SendDataOptions.Reliable, null));
                                    }
                                    else
                                    {
                                        _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.HaltLobbyCountDown, gamer.Id, SendDataOptions.Reliable, null));
                                    }
                                }
                                else
                                {
                                    #region Gamer Exits to Online Menu
                                    // With no countdown running, B leaves the session: the helper
                                    // is reset, then the session is disposed and the reference
                                    // cleared, in that order.
                                    _networkHelper.Reset();
                                    _networkHelper.NetworkSession.Dispose();
                                    _networkHelper.NetworkSession = null;
                                    // The session-unavailable notice is cleared so that leaving on
                                    // purpose does not show it.
                                    this._ShowSessionUnavailable = false;
                                    // The music stops at once, with no fade.
                                    Sound_StopMusic(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                                    #endregion
                                }

                                // The back sound plays both when a not-ready gamer halts the
                                // countdown and when that gamer leaves.
                                _sound.Play("MenuBack");
                            #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the frame continues, so a failure in lobby input never
                // ends the game loop.
                Error.Write_Ex(ex);
            }
        }

        ///<summary>
        ///Draw Selection Screen Icon Frame
        ///</summary>
        void DrawSprite_SelectionScreen_IconFrame()
        {
            // Draws the eight lobby icon frames in a batch of its own. End is in finally, so the
            // batch is closed even when a draw throws.
            try
            {
                // BackToFront sorts by layer depth, so the frames drawn at depth 1 end up behind
                // anything at a lower depth in this batch.
                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

                //Draw Icon Frames
                for (int i = 1; i <= 8; i++)
                {
                    // Slots are numbered 1 to 8, and GetIconFramePosition is called with true for
                    // each one.
                    Shared.mSpriteBatch.Draw(_textures.m_Images, Globals.GetIconFramePosition(i, true), ImageRectangles.NYN_Images.IconFrame, Color.White, 0, Vector2.One, iconFrameScale, SpriteEffects.None, 1f);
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

        #endregion
        #region Sprite_PlayerInfo

        ///<summary>
        ///Draw Player Info
        ///</summary>
        void DrawSprite_PlayerInfo(Player player)
        {
            // A null player draws nothing.
            if (player == null)
                return;

            // Draws one player's panel into a batch the caller has already begun: photo or CPU
            // icon, a frame tinted by team, name, score, win icons, bonus blocks and any status
            // caption.
            try
            {
                // Name and score text is black by default and turns white once the player has a
                // team, so it reads well inside the tinted frame.
                Color tColor = Color.Black;

                // Scale for the score line, which is drawn with the Lucida Console sprite font.
                float scoreScale = 0.7f;

                string scoreString = "POINTS: ";
                string playerName = "";

                // The computer and human branches draw the same things in the same way; they
                // differ only in their comments.
                if (player.m_isComputer)
                {
                    if (player.m_team != Player.Team.None)
                    {
                        tColor = Color.White;
                    }
                    //draw cpu icon or their photo
                    if (player.m_picture == null || player.m_picture == _textures.m_blankTexture)
                    {
                        // With no picture, or only the blank texture, the CPU icon is drawn in its
                        // place.
                        Shared.mSpriteBatch.Draw(_textures.m_Images, Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconPosition()), ImageRectangles.NYN_Images.CPUIcon, new Color(255, 255, 255, 255), 0, Vector2.One, _iconScale, SpriteEffects.None, .99f);
                    }
                    else
                    {
                        // A failure drawing the photo is logged here so the frame, name and score
                        // are still drawn.
                        try
                        {
                            // The source rectangle covers the whole picture, whatever size it is.
                            Shared.mSpriteBatch.Draw(player.m_picture, Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconPosition()), new Rectangle(0, 0, player.m_picture.Width, player.m_picture.Height), new Color(255, 255, 255, 255), 0, Vector2.One, _iconScale, SpriteEffects.None, .99f);
                        }
                        catch (Exception ex)
                        {
                            Error.Write_Ex(ex);
                        }
                    }

                    
                    //draw icon frame
                    Shared.mSpriteBatch.Draw(_textures.m_Images, Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconFramePosition()), ImageRectangles.NYN_Images.IconFrame, player.m_team == Player.Team.Blue ? _teamcolor_blue : player.m_team == Player.Team.Red ? _teamcolor_red : Color.White, 0, Vector2.One, iconFrameScale, SpriteEffects.None, 1f);
                    
                    //player name
                    playerName = player.m_name;
                    // The name is centred on the player's name position.
                    _font_Accidental_Presidency_20.DrawText(playerName, Shared.Coordinates_ScreenToPixels_Vector2(player.GetNamePosition()), Accidental_Presidency_20.FontStyle.Regular, tColor, FontShared.Align.Center, new Vector2(0.8f), 0.0f, 0.9f, SpriteEffects.None, new int[] { }, 125);

                    //player score
                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, scoreString + InsertCommasInScore(player.GetCurrentScore()), Shared.Coordinates_ScreenToPixels_Vector2(player.GetScorePosition()), tColor, 0f, Vector2.Zero, scoreScale, SpriteEffects.None, .99f);
                }
                else
                {
                    if (player.m_team != Player.Team.None)
                    {
                        tColor = Color.White;
                    }
                    //draw gamer icon or their photo
                    if (player.m_picture == null || player.m_picture == _textures.m_blankTexture)
                    {
                        // Human players without a picture also get the CPU icon.
                        Shared.mSpriteBatch.Draw(_textures.m_Images, Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconPosition()), ImageRectangles.NYN_Images.CPUIcon, new Color(255, 255, 255, 255), 0, Vector2.One, _iconScale, SpriteEffects.None, .99f);
                    }
                    else
                    {
                        try
                        {
                            Shared.mSpriteBatch.Draw(player.m_picture, Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconPosition()), new Rectangle(0, 0, player.m_picture.Width, player.m_picture.Height), new Color(255, 255, 255, 255), 0, Vector2.One, _iconScale, SpriteEffects.None, .99f);
                        }
                        catch (Exception ex)
                        {
                            // As in the computer branch, a failed photo draw is logged and the
                            // rest of the panel is still drawn.
                            Error.Write_Ex(ex);
                        }
                    }

                    //draw icon frame
                    Shared.mSpriteBatch.Draw(_textures.m_Images, Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconFramePosition()), ImageRectangles.NYN_Images.IconFrame, player.m_team == Player.Team.Blue ? _teamcolor_blue : player.m_team == Player.Team.Red ? _teamcolor_red : Color.White, 0, Vector2.One, iconFrameScale, SpriteEffects.None, 1f);

                    playerName = player.m_name;
                    _font_Accidental_Presidency_20.DrawText(playerName, Shared.Coordinates_ScreenToPixels_Vector2(player.GetNamePosition()), Accidental_Presidency_20.FontStyle.Regular, tColor, FontShared.Align.Center, new Vector2(0.8f), 0.0f, 0.9f, SpriteEffects.None, new int[] { }, 125);

                    //player score
                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, scoreString + InsertCommasInScore(player.GetCurrentScore()), Shared.Coordinates_ScreenToPixels_Vector2(player.GetScorePosition()), tColor, 0f, Vector2.Zero, scoreScale, SpriteEffects.None, .99f);

                }

                //draw wins icon
                DrawSprite_WinIcons(player);

                //draw fire icons
                DrawSprite_BonusBlocks(player);

                //Draw Control Buttons
                if (_enum_gameState == GameState.Play && !_ShowLastCardButtons)
                {
                    // Control buttons are shown only during play, and not while the last-card
                    // buttons are on screen.
                    DrawSprite_ControlButtons(_gameTime.TotalGameTime, player);
                }

                // The fire sound applies once a player has 3 or more bonus blocks. m_index is used
                // one-based, so player 1 uses slot 0 of m_cueFire.
                if (player.m_BonusBlocks >= 3 && _sound.m_cueFire.Length > player.m_index-1)
                {
                    // A new cue is fetched only when the slot is empty or its cue is neither
                    // prepared nor playing, so a cue that is still playing is kept and not
                    // replaced every frame.
                    if (_sound.m_cueFire[player.m_index - 1] == null || (!_sound.m_cueFire[player.m_index - 1].IsPrepared && !_sound.m_cueFire[player.m_index - 1].IsPlaying))
                    {
                        //store the random sound so it does not respin the die every play call
                        _sound.m_cueFire[player.m_index - 1] = _sound.GetCue("fire 2");
                    }

                    // The null-conditional check plays the stored cue only when it exists, is
                    // prepared and is not already playing.
                    if (_sound.m_cueFire[player.m_index - 1]?.IsPrepared == true && !_sound.m_cueFire[player.m_index - 1].IsPlaying)
                    {
                        _sound.m_cueFire[player.m_index - 1].Play();
                    }
                }

                #region Synchronizing Player Draw Routine
                    // A synchronizing player's caption takes priority over the eliminated caption.
                    if (player.m_synchronizing)
                    {
                        string line = "";
                        
                        //Timer Stuff
                        Color fadeColor = Color.Red;
                            // The shared counter steps through 1 to 30 and then back to 0, one
                            // step per call. It is white for values 0 to 14 and red for 15 to 30,
                            // so it blinks. Because every synchronizing player shares it, two such
                            // players make it advance twice per frame.
                            if (_gamerJoiningCaptionSwitch < 30) _gamerJoiningCaptionSwitch++; else _gamerJoiningCaptionSwitch = 0;
                            if (_gamerJoiningCaptionSwitch < 15)
                                fadeColor = Color.White;
                            else
                                fadeColor = Color.Red;
                        //Start Position
                        Vector2 startPosition = player.GetCaptionPosition();
                        // The 0.1 offset is added in the units GetCaptionPosition returns, before
                        // the point is converted to pixels.
                        startPosition.Y = startPosition.Y + 0.1f;
                        startPosition = Shared.Coordinates_ScreenToPixels_Vector2(startPosition);

                        //for the rectangles
                        Vector2 startPosition_rect = new Vector2(startPosition.X - (ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale / 2), startPosition.Y - 15);
                        // The text starts 8 pixels below the caption point, and the second line
                        // sits 22 pixels lower.
                        startPosition.Y = startPosition.Y + 8;
                        
                        //Draw Text
                        line = player.m_name;
                        // Using half the measured string as the origin centres each line on
                        // startPosition. Depth 0 puts the text in front of the box at .1.
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, line, startPosition, fadeColor, 0, _spriteFont_lucidaConsole.MeasureString(line) / 2, .8f, SpriteEffects.None, 0);
                        startPosition.Y = startPosition.Y + 22;
                        
                        line = "Is Joining The Match";
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, line, startPosition, fadeColor, 0, _spriteFont_lucidaConsole.MeasureString(line) / 2, .8f, SpriteEffects.None, 0);
                        
                        //Draw Rectangle
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)startPosition_rect.X, (int)startPosition_rect.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), 70), ImageRectangles.NYN_Images.InfoBox, fadeColor, 0, Vector2.Zero, SpriteEffects.None, .1f);
                    }
                    else if (_enum_gameState == GameState.Play && (_enum_MatchType == MatchType.EliminationMatch || _enum_MatchType == MatchType.TeamEliminationMatch || _enum_MatchType == MatchType.HeadsUpEliminationMatch))
                    {
                        if (player.m_eliminated)
                        {
                            string line = "";

                                // Unlike the joining caption, this colour is a steady OrangeRed
                                // and does not blink.
                                Color fadeColor = Color.OrangeRed;

                            //Start Position
                            Vector2 startPosition = player.GetCaptionPosition();
                            startPosition.Y = startPosition.Y + 0.1f;
                            startPosition = Shared.Coordinates_ScreenToPixels_Vector2(startPosition);

                            //for the rectangles
                                Vector2 startPosition_rect = new Vector2(startPosition.X - (ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale / 2), startPosition.Y - 15);
                            startPosition.Y = startPosition.Y + 8;

                            // The message is split over two centred lines so it fits within the
                            // frame width.
                            line = player.m_name + " has Been";
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, line, startPosition, fadeColor, 0, _spriteFont_lucidaConsole.MeasureString(line) / 2, .8f, SpriteEffects.None, 0);
                            startPosition.Y = startPosition.Y + 22;
                            line = "Eliminated";
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, line, startPosition, fadeColor, 0, _spriteFont_lucidaConsole.MeasureString(line) / 2, .8f, SpriteEffects.None, 0);

                            //Draw Rectangle
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)startPosition_rect.X, (int)startPosition_rect.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), 70), ImageRectangles.NYN_Images.InfoBox, fadeColor, 0, Vector2.Zero, SpriteEffects.None, .1f);

                        }
                    }
                #endregion
            }
            catch (Exception ex)
            {
                // Any drawing error in the panel is logged, and the parts drawn before it stay in
                // the batch.
                Error.Write_Ex(ex);
            }
        }

        #endregion
        #region Draw Connection States
        ///<summary>
        ///Draws the animated chat button icons
        ///</summary>
        void DrawSprite_ChatIcons()
        {
            // Draws a chat bubble for each talking gamer in a batch of its own. It walks every
            // gamer in the session and skips any whose Tag is not set.
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                // Black caption text for the TEAM or ALL label.
                Color tColor = Color.Black;

                foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                {
                    if (gamer.Tag != null)
                    {
                        Player player = gamer.Tag as Player;
                        // The bubble shows while the voice system reports the gamer talking, or
                        // when the Player's RightShoulder check passes with true.
                        if (gamer.IsTalking || player.IsButtonPressed(Buttons.RightShoulder, true))
                        {
                            // Depth .1 puts the bubble near the front, and the caption at .05 is
                            // drawn over it.
                            Shared.mSpriteBatch.Draw(_textures.m_Images, player.GetChatIconPosition(true), ImageRectangles.NYN_Images.ChatBox, Color.White, 0, Vector2.Zero, .45f, SpriteEffects.None, .1f);

                            Vector2 captionPos = player.GetChatIconCaptionPosition(true);

                            // The TEAM or ALL label appears only in team matches, and it shows
                            // which chat scope the player has chosen.
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                if (player.m_teamChatOn)
                                {
                                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "TEAM", captionPos, tColor, 0, Vector2.Zero, .7f, SpriteEffects.None, .05f);
                                }
                                else
                                {
                                    // "ALL" is moved 5 pixels right, so the shorter word sits
                                    // nearer where "TEAM" would be.
                                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "ALL", new Vector2(captionPos.X + 5, captionPos.Y), tColor, 0, Vector2.Zero, .7f, SpriteEffects.None, .05f);
                                }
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
                // End runs in finally, so the batch begun above is closed even when a draw fails.
                Shared.mSpriteBatch.End();
            }
        }

        ///<summary>
        ///<param>Player player</param>
        ///Draw the player's wins icons
        ///</summary>
        void DrawSprite_WinIcons(Player player)
        {
            // Draws three win markers in a column, lit for each round won. With m_roundsWon at 2
            // the first two are white and the third is dim gray. Counts above 3 still show three
            // lit markers.
            try
            {
                Vector2 startPos = player.GetWinsIconPosition();
                // The column starts 3 pixels below the wins position.
                startPos.Y = startPos.Y+3;
                for (int i = 0; i < 3; i++)
                {
                    if (player.m_roundsWon > i)
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, startPos, ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0, Vector2.One, winIconScale, SpriteEffects.None, .99f);
                    }
                    else
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, startPos, ImageRectangles.NYN_Images.SmallRadioactive, Color.DimGray, 0, Vector2.One, winIconScale, SpriteEffects.None, .99f);
                    }
                    // Each marker moves down by its scaled height plus 1 pixel.
                    startPos.Y+= (ImageRectangles.NYN_Images.SmallRadioactive.Height * winIconScale + 1);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        ///<summary>
        ///<param>Player.Team team; Vector2 position</param>
        ///Draw the team's wins icon
        ///</summary>
        void DrawSprite_WinIcons_Teams(Player.Team team, Vector2 position)
        {
            // Draws a team's three win markers in a row, using the team's total rounds won.
            try
            {
                // If GetWinsForTeam hits an error, it returns whatever it had summed so far.
                int wins = GetWinsForTeam(team);

                float iconScale = winIconScale;
                // Team markers are drawn at 1.35 times the player marker scale.
                iconScale *= 1.35f;

                position.Y = position.Y + 3;
                // The row starts 65 pixels right of and 3 pixels below the given position. The
                // position is a value copy, so the caller's vector is not changed.
                position.X = position.X + 65;

                for (int i = 0; i < 3; i++)
                {
                    if (wins > i)
                    {
                        // Depth 0 puts the team markers in front of everything else drawn at a
                        // higher depth in the batch.
                        Shared.mSpriteBatch.Draw(_textures.m_Images, position, ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0, Vector2.One, iconScale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, position, ImageRectangles.NYN_Images.SmallRadioactive, Color.DimGray, 0, Vector2.One, iconScale, SpriteEffects.None, 0f);
                    }

                    // Each marker moves right by its scaled width plus 5 pixels.
                    position.X = position.X + (ImageRectangles.NYN_Images.SmallRadioactive.Width * iconScale + 5);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Adds up m_roundsWon over the team's players. For two players with 1 and 2 wins it
        /// returns 3, and an empty team gives 0.
        /// </summary>
        int GetWinsForTeam(Player.Team team)
        {
            int total = 0;
            try
            {
                foreach (Player player in GetAllPlayersForTeam(team))
                {
                    total+= player.m_roundsWon;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the loop stops, so the total returned covers only the
                // players summed before the failure.
                Error.Write_Ex(ex);
            }

            return total;
        }

        #endregion
    }
}
