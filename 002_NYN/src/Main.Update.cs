/*
 * Runs the per-frame logic of the game's Main class. Update samples player one's gamepad, ticks
 * queued timers, rumble, session search and the scrolling background, then follows one branch of a
 * long priority chain: sign-in and error prompts, trial screens, lobby handling, in-game play, or
 * the menus and splash screen shown when there is no network session. During play,
 * Update_GamerInput decides per gamer whether the input is last-card button capture, suit choice
 * or normal turn play, and Update_TeamChat toggles voice routing. After the branch, every particle
 * effect advances, storage is checked, sound updates and player one's pad state is equalized. Each
 * method here catches its own exceptions and passes them to Error.Write_Ex.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedCode;

namespace NORBETRO
{
    /// <summary>
    /// This is the main type for my game
    /// </summary>
    public partial class Main : SharedCode.GameBase
	{
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The whole frame runs inside one try. An exception anywhere skips the rest of the
            // frame, including the particle updates, EqualizeStates and base.Update, and is only
            // logged.
            try
            {
                // Shared.mGameTime is set before anything else, so shared code called later in
                // this frame reads this frame's timing.
                Shared.mGameTime = gameTime;

                // _KillSession wins over _QuitToLobby. Both call QuitGame, with false and true
                // respectively, and return at once, so nothing further runs this frame: no
                // particles, no sound update, no pad equalization and no base.Update.
                if (_KillSession)
                {
                    this.QuitGame(false);

                    return;
                }
                else if (_QuitToLobby)
                {
                    this.QuitGame(true);

                    return;
                }

                // The elapsed time is used only by the AI update. The total time drives the game
                // time limit and the pause compensation further down.
                TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
                TimeSpan totalGameTime = gameTime.TotalGameTime;
                _gameTime = gameTime;
                // Starts true and is cleared when nobody is signed in or when the title or splash
                // path runs. It gates only the storage device check near the end of the frame.
                bool dealWithGamersInThisFrame = true;

                #region Initial Setup
                // Player one's pad is read once per frame, here, and EqualizeStates is called on
                // the same object near the end of Update. Every menu, prompt and title handler in
                // between tests its presses against this single sample.
                _State_PlayerOne.SetState_Current(GamePad.GetState(_firstPlayerIndex));

                // These four calls run every frame, before the branch chain, whichever screen is
                // showing.
                Update_GameQueue(gameTime);
                Update_Rumble(gameTime);
                NetworkSession_UpdateSearch(gameTime);
                Update_ScrollingBackground();

                // This is the first link of the chain. With no signed-in gamer no screen or
                // gameplay logic runs, but the shared updates after the chain (particles, sound,
                // EqualizeStates) still do.
                if (Globals.SignedInGamers.Count == 0)
                {
                    dealWithGamersInThisFrame = false;
                    //gamer not signed in
                }
                else if (_errorMessage != String.Empty)
                {
                    // An error message containing "trial mode" offers A to open the marketplace
                    // and B to dismiss. Any other message is dismissed with A. Dismissing quits
                    // the game unless the trial-over screen is up, then clears the message so the
                    // next frame moves on down the chain.
                    if (_errorMessage.Contains("trial mode"))
                    {
                        // A only opens the marketplace and leaves _errorMessage set, so the prompt
                        // stays and keeps blocking later branches until B is pressed.
                        if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                        {
                            ShowMarketplace();
                        }
                        else if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                        {
                            if (!_ShowTrialOver)
                            {
                                QuitGame(false);
                            }

                            _errorMessage = String.Empty;
                        }
                    }
                    else if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                    {
                        if (!_ShowTrialOver)
                        {
                            QuitGame(false);
                        }
                        _errorMessage = String.Empty;
                    }
                }

                #endregion
                else if (_ShowTrialOver)
                {
                    // Each trial screen clears its own flag once Guide.IsTrialMode reports the
                    // game is no longer a trial. Its input handler still runs in the frame the
                    // flag is cleared.
                    if (!Guide.IsTrialMode)
                    {
                        _ShowTrialOver = false;
                    }

                    HandleInput_TrialOver();
                }
                else if (_ShowTrialFeatureDisabled)
                {
                    if (!Guide.IsTrialMode)
                    {
                        _ShowTrialFeatureDisabled = false;
                    }

                    HandleInput_TrialFeatureDisabled();
                }
                else
                {
                    #region Gameplay State
                    // With a session present, the lobby and playing states are handled. In any
                    // other session state only the background shake runs from this block.
                    if (_networkHelper.NetworkSession != null)
                    {
                        // The background shake runs for every session state, before the state is
                        // examined.
                        Update_BackgroundShake(gameTime);

                        #region Session State Lobby
                        if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            // The guests-not-allowed notice takes all lobby input until A
                            // dismisses it. The session Update at the end of the lobby block still
                            // runs while it is showing.
                            if (_ShowGuestsNotAllowed)
                            {
                                if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                                {
                                    _ShowGuestsNotAllowed = false;
                                }
                            }
                            else
                            {
                                // Network lobbies handle input, team chat, match stats and the
                                // host countdown. Local lobbies handle input only, and not for
                                // tutorials. Any other session type only services the match stats
                                // overlay.
                                switch (_enum_sessionType)
                                {
                                case SessionType.network:
                                    //Update begin - create local network gamers if needed
                                    _networkHelper.Update_Begin(gameTime, this);

                                    // The session is tested again after Update_Begin rather than
                                    // assumed to still be set.
                                    if (_networkHelper.NetworkSession != null)
                                    {
                                        foreach (LocalNetworkGamer localGamer in _networkHelper.NetworkSession.LocalGamers)
                                        {
                                            // Lobby input is suppressed while the custom options
                                            // or match stats overlay is open, so those overlays
                                            // are the only ones reading the pad.
                                            if (!_ShowCustomOptions && !_ShowMatchStats)
                                            {
                                                HandleInput_PreGameLobby(localGamer, gameTime);
                                            }

                                            if (localGamer.IsLocal)
                                            {
                                                Update_TeamChat(localGamer as LocalNetworkGamer);
                                            }
                                        }
                                    }

                                    if (_ShowMatchStats)
                                    {
                                        HandleInput_MatchStats();
                                        Update_GameLogPosition(gameTime);
                                        HandleInput_GameLog();
                                    }

                                    // _liveMatchCountDown_Started equal to TimeSpan.Zero means no
                                    // countdown is running. Once Shared.SubtractTime between now
                                    // and the start reaches 15000, the host resets the start to
                                    // zero so this fires only once, closes join-in-progress and
                                    // starts the game.
                                    if (_networkHelper.NetworkSession != null && _networkHelper.NetworkSession.IsHost && _liveMatchCountDown_Started != TimeSpan.Zero && Shared.SubtractTime(gameTime.TotalGameTime, _liveMatchCountDown_Started) >= 15000)
                                    {
                                        _liveMatchCountDown_Started = TimeSpan.Zero;
                                        _networkHelper.NetworkSession.AllowJoinInProgress = false;
                                        _networkHelper.NetworkSession.StartGame();
                                    }

                                    // Each branch that calls Update_Begin pairs it with Update_End
                                    // in the same frame.
                                    _networkHelper.Update_End();
                                    break;
                                case SessionType.local:
                                    // A tutorial played locally skips the network helper entirely
                                    // while in the lobby state.
                                    if (_enum_GameType != GameType.Tutorial)
                                    {
                                        //Update begin - create local network gamers if needed
                                        _networkHelper.Update_Begin(gameTime, this);

                                        if (_networkHelper.NetworkSession != null)
                                        {
                                            foreach (LocalNetworkGamer localGamer in _networkHelper.NetworkSession.LocalGamers)
                                            {
                                                if (!_ShowCustomOptions && !_ShowMatchStats)
                                                {
                                                    HandleInput_PreGameLobby(localGamer, gameTime);
                                                }
                                            }
                                        }

                                        _networkHelper.Update_End();
                                    }
                                    break;
                                default:
                                    if (_ShowMatchStats)
                                    {
                                        this.HandleInput_MatchStats();
                                        this.Update_GameLogPosition(gameTime);
                                        this.HandleInput_GameLog();
                                    }
                                    break;
                                }
                            }

                            //Update the network session, processing incoming packets
                            if (_networkHelper.NetworkSession != null)
                            {
                                // The session is pumped every lobby frame after input handling,
                                // even when the guests notice or the tutorial path skipped
                                // everything else.
                                _networkHelper.NetworkSession.Update();
                            }
                        }
                        #endregion
                        #region Session State Playing
                        else if (_networkHelper.NetworkSession != null && _networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                        {
                            //clear out necessary data
                            if (_enum_gameState == GameState.InitializeGame && !_networkHelper.IsJoiningMachine)
                            {
                                // On the first playing frame, while the state is still
                                // InitializeGame, a machine that is not joining mid-game resets
                                // its match data. Index initialization runs only on the host.
                                Reset_NewGame();

                                if (_networkHelper.NetworkSession.IsHost)
                                {
                                    InitializeIndexes();
                                }
                            }
                            #region Joining Console Sync
                            // Only the host processes consoles that join while a game is in
                            // progress.
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                ProcessJoiningConsoles();
                            }
                            #endregion

                            //handling of server disconnected gamers
                            #region Check/Process Disconnect
                            bool isServerHalted = false;
                            // isServerHalted is set only on the host. It is passed to
                            // Update_GamerInput and Update_AI as their flag for disabling server
                            // events.
                            NetworkGamer disconnectedGamer = null;

                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                // Dead requests are cleared first, so the halted check and the
                                // choice of which gamer to drop only see live requests.
                                _networkHelper.ServerMessages.Requests.ClearDeadRequests();

                                if (_networkHelper.ServerMessages.Requests.IsServerHalted())
                                {
                                    isServerHalted = true;
                                    // GetDisconnectedGamer is given the frame time and 15, and may
                                    // return null, in which case nobody is dropped this frame.
                                    disconnectedGamer = _networkHelper.ServerMessages.Requests.GetDisconnectedGamer(gameTime, 15);
                                }

                                if (disconnectedGamer != null)
                                {
                                    // Every gamer on the chosen gamer's machine is marked dropped,
                                    // not only the gamer returned, so all players sharing that
                                    // console are taken out together.
                                    foreach (NetworkGamer gamer in disconnectedGamer.Machine.Gamers)
                                    {
                                        if (gamer.Tag != null)
                                        {
                                            (gamer.Tag as Player).m_dropped = true;
                                        }
                                    }

                                    // The drop notice is queued reliable and in order, addressed
                                    // by the chosen gamer's id. Its pending requests are then
                                    // removed and dead requests swept again so the halt can clear.
                                    _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage_DropGamer, disconnectedGamer.Id, SendDataOptions.ReliableInOrder, "Lost connection to the host."));

                                    _networkHelper.ServerMessages.Requests.RemoveGamerRequests(disconnectedGamer);
                                    _networkHelper.ServerMessages.Requests.ClearDeadRequests();
                                }
                            }
                            else
                            {
                                // A client acknowledges pending request responses only when a deck
                                // exists and no card is in motion. Otherwise they stay queued in
                                // PendingResponses for a later frame.
                                if (_deck != null && _deck._cardMoving == null)
                                {
                                    foreach (NetworkHelper.Responses response in _networkHelper.PendingResponses)
                                    {
                                        // Each acknowledgement carries the response's gamer index
                                        // and request id.
                                        _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.RequestResponse, response.m_gamerIndex, SendDataOptions.Reliable, response.m_requestID));
                                    }

                                    // The list is emptied after every queued response has been
                                    // turned into a message, so none is sent twice.
                                    _networkHelper.PendingResponses.Clear();
                                }
                            }
                            #endregion

                            //pause the game if necessary
                            if (_enum_sessionType == SessionType.network)
                            {
                                // In network play during the Play state, the first local gamer
                                // found with a disconnected controller pauses the game, stamped
                                // with the current total time.
                                if (_networkHelper.NetworkSession != null)
                                {
                                    if (_enum_gameState == GameState.Play)
                                    {
                                        foreach (LocalNetworkGamer localGamer in _networkHelper.NetworkSession.LocalGamers)
                                        {
                                            if (!GamePad.GetState(localGamer.SignedInGamer.PlayerIndex).IsConnected)
                                            {
                                                PauseGame(true, gameTime.TotalGameTime);

                                                // The loop stops after the first disconnected pad,
                                                // so PauseGame runs at most once per frame.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            //Update begin - create local network gamers if needed
                            _networkHelper.Update_Begin(gameTime, this);

                            //handle tutorial tips input
                            if (_enum_GameType == GameType.Tutorial && _enum_TutorialTips != TutorialTips.None)
                            {
                                // While a tutorial tip is showing, the tip handler replaces all
                                // gamer input for the frame.
                                HandleInput_Tutorial(gameTime);
                            }
                            else
                            {
                                #region Update local gamers

                                // Every tagged gamer in AllGamers goes through Update_GamerInput,
                                // remote ones included. That method decides which of them actually
                                // act. Team chat is only toggled for gamers on this machine.
                                if (Server._EnableGameplayInput && _networkHelper.NetworkSession != null)
                                {
                                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                                    {
                                        if (gamer.Tag != null)
                                        {
                                            Update_GamerInput(gameTime, gamer.Tag as Player, isServerHalted);

                                            if (gamer.IsLocal)
                                            {
                                                Update_TeamChat(gamer as LocalNetworkGamer);
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }

                            // Update_End closes the Update_Begin call made above.
                            _networkHelper.Update_End();

                            // If the session disappeared during the frame, Update returns early.
                            // That skips the particle, sound, storage and pad equalization updates
                            // and base.Update.
                            if (_networkHelper.NetworkSession == null)
                            {
                                return;
                            }

                            if (Server._EnableGameplayInput)
                            {
                                // Update_GameTimeLimit is driven only while gameplay input is
                                // enabled.
                                Update_GameTimeLimit(totalGameTime);

                                #region Update pause time stuff
                                // While the game is halted or waiting for a console, the time
                                // since _pauseTime is added to the turn time-limit start and the
                                // last-card timer, so the stoppage does not count against them.
                                // _pauseTime then moves to now. For example, with _pauseTime at
                                // 10.0s and the total at 10.5s, both start times move 0.5s later.
                                if (Server.GameHalted || Server._waitingForConsole)
                                {
                                    if (totalGameTime.Subtract(_pauseTime).Milliseconds > 0)
                                    {
                                        _TimeLimit_Player_StartTime = _TimeLimit_Player_StartTime.Add(totalGameTime.Subtract(_pauseTime));
                                        _lastCardTimer = _lastCardTimer.Add(totalGameTime.Subtract(_pauseTime));
                                        _pauseTime = totalGameTime;
                                    }
                                }
                                #endregion
                            }

                            #region Send Records to Clients
                            // When the flag is set, the host sends each tagged gamer their own
                            // records in a reliable message, then clears the flag so the records
                            // go out only once per request.
                            if (Server._sendRecordsToClients && _networkHelper.NetworkSession.IsHost)
                            {
                                foreach (NetworkGamer gamer in _networkHelper.NetworkSession.AllGamers)
                                {
                                    if (gamer.Tag != null)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.Records, gamer.Id, SendDataOptions.Reliable, Records_GetForPlayer(gamer.Tag as Player)));
                                    }
                                }

                                Server._sendRecordsToClients = false;
                            }
                            #endregion

                            #region Update Game State

                            // The game state machine is frozen while a joining console
                            // synchronizes.
                            if (!JoiningGamers.IsConsoleSynchronizing)
                            {
                                Update_GameState(gameTime);
                            }

                            //check if any player is being deactivated due to last card
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                // Only the host decides when a player's last-card turn has ended.
                                Check_LastCardEnded(gameTime);
                            }

							#endregion

                            //check if the computer gamer should do something
                            if (Server._EnableGameplayInput)
                            {
                                // A zero _lastCardPlayedBy with no last card called means
                                // last-card mode has not begun, so normal AI turns run. Otherwise
                                // the last-card visuals and AI take over.
                                if (Server._lastCardPlayedBy == 0 && !Server._LastCardCalled)
                                {
                                    #region Last Card haven't started
                                    // AI runs only when CPU players exist and the game is not
                                    // halted, waiting for a console or synchronizing. Deck, state
                                    // and card-motion checks are repeated per AI player inside the
                                    // loop.
                                    if (GetCPUPlayers().Count > 0 && !Server.GameHalted && !Server._waitingForConsole && !JoiningGamers.IsConsoleSynchronizing)
                                    {
                                        foreach (Player aiPlayer in GetCPUPlayers(true))
                                        {
                                            if (_deck != null && _enum_gameState == GameState.Play && _deck._cardMoving == null)
                                            {
                                                Update_AI(gameTime, elapsedGameTime, aiPlayer, isServerHalted);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region Last Card has begun
                                    // The last-card visuals are set up when _LastCardButtons is
                                    // empty, which is what happens on the first frame of last-card
                                    // mode.
                                    if (_LastCardButtons.Count == 0)
                                    {
                                        //setup last card visuals
                                        InitializeLastCardMode(gameTime);
                                    }

                                    // Only the host runs the AI's side of last-card mode.
                                    if (_networkHelper.NetworkSession.IsHost)
                                    {
                                        Update_AI_LastCard(gameTime);
                                    }

                                    #endregion
                                }
                            }

                            #region Tutorial Game Over
							// The tutorial text scrolls every playing frame while a tip is
							// showing, after all game logic.
							if (_enum_GameType == GameType.Tutorial && _enum_TutorialTips != TutorialTips.None)
							{
								Update_TutorialScrollingText(gameTime);
							}
							#endregion

							#region Signal to Show Player Records
							// _showRecords is reassigned every playing frame from the LeftShoulder
							// check, so it never stays set from an earlier frame.
							_showRecords = _State_PlayerOne.IsButtonPressed(Buttons.LeftShoulder, true);
							#endregion
						}
                        #endregion
                    }
                    else
                    {
                        // With no session, one screen is serviced per frame: the first flag found
                        // true in this chain. Later flags wait until the earlier ones are cleared.
                        if (_showChooseLocalPlayers)
                        {
                            HandleInput_ChooseLocalPlayers();
                        }
						else if (_ShowGuestsNotAllowed)
						{
							if (_State_PlayerOne.IsButtonPressed(Buttons.A))
							{
								_ShowGuestsNotAllowed = false;
							}
						}
						else if (_ShowMatchStats)
						{
							this.HandleInput_MatchStats();
							this.Update_GameLogPosition(gameTime);
							this.HandleInput_GameLog();
						}
                        else if (_ShowLostConnection)
                        {
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                this.QuitGame(false);
                                _ShowLostConnection = false;
                            }
                        }
                        else if (_ShowLostConnectionToInternet)
                        {
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                this.QuitGame(false);
                                _ShowLostConnectionToInternet = false;
                            }
                        }
                        else if (_enum_gameState != GameState.InitializeGame)
                        {
                            // Reaching here outside InitializeGame means a match lost its session,
                            // so the internet-lost prompt is raised and handled from the next
                            // frame on. Because of this ordering, the removed-by-host and later
                            // prompts are only reached while the state is InitializeGame.
                            _ShowLostConnectionToInternet = true;
                        }
                        else if (_ShowRemovedByHost)
                        {
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                this.QuitGame(false);
                                _ShowRemovedByHost = false;
                            }
                        }
                        else if (_ShowRemovedForGuests)
                        {
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                this.QuitGame(false);
                                _ShowRemovedForGuests = false;
                            }
                        }
                        else if (_ShowJoinFailed)
                        {
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                _ShowJoinFailed = false;
                            }
                        }
                        else if (_ShowJoinFailed_ReasonUnknown)
                        {
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                _ShowJoinFailed_ReasonUnknown = false;
                            }
                        }
                        else if (_ShowSearching)
                        {
                            // B ends the search. X flips continuous searching, except for quick
                            // match, which ignores X.
                            if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                            {
                                NetworkSession_EndSearch();
                            }
                            else if (_enum_lobbyAction != LobbyAction.QuickMatch && _State_PlayerOne.IsButtonPressed(Buttons.X))
                            {
                                _ContinuousSearch = !_ContinuousSearch;
                            }
                        }
                        else if (_ShowSessionUnavailable)
                        {
                            // Dismissing disposes the session list and nulls it, so the next frame
                            // falls past the session browser instead of reopening it.
                            if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                            {
                                _ShowSessionUnavailable = false;

                                if (_networkHelper.AvailableSessions != null)
                                {
                                    _networkHelper.AvailableSessions.Dispose();
                                }

                                _networkHelper.AvailableSessions = null;
                            }
                        }
                        else if (_networkHelper.AvailableSessions != null)
                        {
                            // A non-null session list means the browser screen is up and owns the
                            // input.
                            HandleInput_AvailableSessions(gameTime);
                        }
                        else if (_ShowRecords_Pregame)
                        {
                            HandleInput_PlayerRecords_Pregame(gameTime);
                        }
                        else if (_ShowTitleMenu)
                        {
                            // The title menu serves its sub-screens in priority order. Only the
                            // plain main menu updates the two fire-plume effects.
                            if (_ShowRulesScreen)
                            {
                                HandleInput_GameRules();
                            }
                            else if (_ShowControlsScreen)
                            {
                                if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                                {
                                    _ShowControlsScreen = false;
                                    _sound.Play("MenuBack");
                                }
                            }
                            else if (_ShowCredits)
                            {
                                HandleInput_CreditsScreen();
                            }
                            else
                            {
                                HandleInput_MainMenu(gameTime);
                                Update_MenuFirePlume(gameTime);
                                Update_LogBoxFirePlume(gameTime);
                            }

                            // Called every frame, but Sound_StartMusic only starts a cue when none
                            // exists or the last one has stopped, so the music is not restarted
                            // each frame.
                            Sound_StartMusic(_music_introFile);
                        }
                        else
                        {
                            // The logo queue is added only once. The QueueExists check stops a
                            // second entry while the first is pending, and _SplashScreenShown
                            // stops it afterwards.
                            if (!_SplashScreenShown && !QueueExists("ShowLogoScreen"))
                            {
                                _GameQueues.Add(new GameQueue("ShowLogoScreen", gameTime.TotalGameTime, Shared.Interval.Seconds, 5, 1, null));
                            }

                            Sound_StartMusic(_music_introFile);

                            if (_SplashScreenShown)
                            {
                                // Menu switching and title input only begin after the splash
                                // screen has been shown.
                                Update_MenuSwitch(60);

                                // Pads two to four are read and equalized only around
                                // HandleInput_TitleScreen, so their presses are tracked on the
                                // title screen and not elsewhere in this method.
                                _State_PlayerTwo.SetState_Current(GamePad.GetState(PlayerIndex.Two));
                                _State_PlayerThree.SetState_Current(GamePad.GetState(PlayerIndex.Three));
                                _State_PlayerFour.SetState_Current(GamePad.GetState(PlayerIndex.Four));

                                HandleInput_TitleScreen(gameTime);

                                _State_PlayerTwo.EqualizeStates();
                                _State_PlayerThree.EqualizeStates();
                                _State_PlayerFour.EqualizeStates();

                                // Add particles at the bottom of the screen for the waterfall effect.
                                float width = Shared.mBounds2D_Screen.Width / _smokeEmitter.Length;
                                // Each emitter array splits the screen width evenly, and each
                                // emitter emits along its own horizontal segment, left to right.
                                // For a screen 1280 wide with 4 smoke emitters, each segment is
                                // 320 wide: 0–320, 320–640, 640–960, 960–1280, all 25 pixels above
                                // the bottom.
                                float x = 0;

                                for (int i = 0; i < _smokeEmitter.Length; i++)
                                {
                                    // Smoke is laid 25 pixels above the screen bottom, while
                                    // flames and embers sit on the bottom edge itself.
                                    _smokeEmitter[i].AddParticlesInLine(new Vector2(x, (float)(Shared.mBounds2D_Screen.Bottom - 25)), new Vector2(x + width, (float)(Shared.mBounds2D_Screen.Bottom - 25)));

                                    x += width;
                                }

                                width = Shared.mBounds2D_Screen.Width / _flameEmitter.Length;
                                x = 0;

                                for (int i = 0; i < _flameEmitter.Length; i++)
                                {
                                    _flameEmitter[i].AddParticlesInLine(new Vector2(x, (float)Shared.mBounds2D_Screen.Bottom), new Vector2(x + width, (float)Shared.mBounds2D_Screen.Bottom));

                                    x += width;
                                }

                                width = Shared.mBounds2D_Screen.Width / _embersEmitter.Length;
                                x = 0;

                                for (int i = 0; i < _embersEmitter.Length; i++)
                                {
                                    _embersEmitter[i].AddParticlesInLine(new Vector2(x, (float)Shared.mBounds2D_Screen.Bottom), new Vector2(x + width, (float)Shared.mBounds2D_Screen.Bottom));

                                    x += width;
                                }
                            }

                            // The title and splash path clears this flag, so the storage device
                            // check does not run while these screens are up.
                            dealWithGamersInThisFrame = false;
                        }
                    }
                    #endregion
                }

                #region Update gears

                // Every effect is advanced each frame whatever branch ran above, so effects
                // started in one state keep animating through screen changes.
                for (int i = 0; i < _smokeEmitter.Length; i++)
                {
                    _smokeEmitter[i].Update(gameTime);
                }

                for (int i = 0; i < _flameEmitter.Length; i++)
                {
                    _flameEmitter[i].Update(gameTime);
                }

                for (int i = 0; i < _embersEmitter.Length; i++)
                {
                    _embersEmitter[i].Update(gameTime);
                }

                foreach (Fireworks fireworks in _fireworks)
                {
                    fireworks.Update(gameTime);
                }

                for (int i = 0; i < _firePlumes.Length; i++)
                {
                    _firePlumes[i].Update(gameTime);
                }

                _rotatingFlameEmitter.Update(gameTime);
                _menuFlameEmitter.Update(gameTime);

                // The fire ring is updated without the frame time, unlike the other effects.
                _fireRing.Update();

                _particleSystem_explosion_nuke.Update(gameTime);
                _particleSystem_smoke_nuke.Update(gameTime);

                _particleSystem_explosion_mini_nuke.Update(gameTime);
                _particleSystem_smoke_mini_nuke.Update(gameTime);

                Update_LightningTimer();

                if (dealWithGamersInThisFrame)
                {
                    #region Storage Device Check
                    // A reference to a disconnected storage device is dropped before the
                    // initialize and update calls, so they are never handed a device that is gone.
                    if (_storageDevice != null && !_storageDevice.IsConnected)
                    {
                        _storageDevice = null;
                    }

                    Initialize_StorageDevice();
                    Update_StorageDevice();
                    #endregion
                }

                // Sound, then pad equalization, then exception processing, then the framework
                // update all run after the game logic of this frame.
                _sound.Update();

                // Equalizing at the end of the frame means the next frame's presses are compared
                // against this frame's sample.
                _State_PlayerOne.EqualizeStates();

                Debugging.UpdateExceptions();

                // base.Update runs last, so framework components update after this frame's game
                // logic.
                base.Update(gameTime);
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The game continues with the next frame.
                Error.Write_Ex(ex);
            }
        }

        #region Sound

        private void Sound_StartMusic(string strFile)
        {
            try
            {
                // With music disabled nothing is fetched or played, and any cue already playing is
                // left alone.
                if (_disableMusic)
                {
                    return;
                }

                // A new cue is fetched and played only when there is none or the previous one has
                // stopped. If soundBank is null the cue stays null, and the next call tries again.
                if (_sound.m_cueIntroMusic == null)
                {
                    _sound.m_cueIntroMusic = _sound.soundBank?.GetCue(strFile);
                    _sound.m_cueIntroMusic?.Play();
                }
                else if (!_sound.m_cueIntroMusic.IsPlaying)
                {
                    _sound.m_cueIntroMusic = _sound.soundBank?.GetCue(strFile);
                    _sound.m_cueIntroMusic?.Play();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        private void Sound_StopMusic(AudioStopOptions stopOptions)
        {
            try
            {
                // Stop is called only on a cue that is currently playing. The stop option is
                // passed through unchanged.
                if (_sound.m_cueIntroMusic != null && _sound.m_cueIntroMusic.IsPlaying)
                {
                    _sound.m_cueIntroMusic.Stop(stopOptions);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
        private void LaunchFireworks_RoundOver(GameTime gameTime)
        {
            try
            {
                int numLaunched = 0;
                int interval = 0;
                Fireworks.ExplosionSounds sound = Fireworks.ExplosionSounds.small;
                Vector2 position;

                // One firework is launched per round, using _fireworks[0] to
                // _fireworks[_RoundNumber − 1], so _RoundNumber must not exceed the array length.
                // Delays accumulate: in round 3 they might be 0, then 200, then 200 + 170 = 370.
                for (int i = 0; i < _RoundNumber; i++)
                {
                    // The launch x is random within the middle band from 38% to 62% of the screen
                    // width, and rockets start at the bottom edge.
                    position = new Vector2((float)_randNumAI.Next((int)(Shared.mBounds2D_Screen.Width * 0.38f), (int)(Shared.mBounds2D_Screen.Width * 0.62f)), Shared.mBounds2D_Screen.Height);

                    _fireworks[i].Launch(gameTime, position, Vector2.One, _randNumAI, interval, sound);
                    // Random.Next excludes its upper bound, so each gap is 150 to 299.
                    interval += _randNumAI.Next(150, 300);

                    numLaunched++;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        private void LaunchFireworks_MatchOver(GameTime gameTime)
        {
            try
            {
                int numLaunched = 0;
                int interval = 0;
                Fireworks.ExplosionSounds sound = Fireworks.ExplosionSounds.small;
                Vector2 position = new Vector2();

                foreach (Fireworks fireworks in _fireworks)
                {
                    // Launch slots 0 to 13 fire small rockets from a wider band, 32% to 68% of the
                    // width. The fifteenth slot fires one large rocket from the narrower 43%–57%
                    // band, 60 after the previous delay, and ends the loop. If the array holds 14
                    // or fewer fireworks, no large one is launched.
                    if (numLaunched >= 14)
                    {
                        sound = Fireworks.ExplosionSounds.large;

                        interval += 60;

                        position = new Vector2((float)_randNumAI.Next((int)(Shared.mBounds2D_Screen.Width * 0.43f), (int)(Shared.mBounds2D_Screen.Width * 0.57f)), Shared.mBounds2D_Screen.Height);

                        fireworks.Launch(gameTime, position, Vector2.One, _randNumAI, interval, sound);

                        break;
                    }
                    else
                    {
                        // The same stagger as the round-over show applies: each small rocket adds
                        // a random 150 to 299 to the running delay.
                        position = new Vector2((float)_randNumAI.Next((int)(Shared.mBounds2D_Screen.Width * 0.32f), (int)(Shared.mBounds2D_Screen.Width * 0.68f)), Shared.mBounds2D_Screen.Height);

                        fireworks.Launch(gameTime, position, Vector2.One, _randNumAI, interval, sound);
                        interval += _randNumAI.Next(150, 300);

                        numLaunched++;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        private void Update_TeamChat(LocalNetworkGamer gamer)
        {
            try
            {
                // Only a tagged gamer on a team reacts. Each RightShoulder press flips
                // m_teamChatOn.
                if (gamer.Tag != null && (gamer.Tag as Player).m_team != Player.Team.None && (gamer.Tag as Player).IsButtonPressed(Buttons.RightShoulder))
                {
                    // Turning team chat on stops voice to every tagged remote gamer on another
                    // team. Turning it off sends voice to them again. Same-team and untagged
                    // remote gamers are not touched.
                    if (!(gamer.Tag as Player).m_teamChatOn)
                    {
                        (gamer.Tag as Player).m_teamChatOn = true;

                        foreach (NetworkGamer localGamer in _networkHelper.NetworkSession.RemoteGamers)
                        {
                            if (localGamer.Tag != null && (gamer.Tag as Player).m_team != (localGamer.Tag as Player).m_team)
                            {
                                gamer.EnableSendVoice(localGamer, false);
                            }
                        }
                    }
                    else
                    {
                        (gamer.Tag as Player).m_teamChatOn = false;

                        foreach (NetworkGamer localGamer in _networkHelper.NetworkSession.RemoteGamers)
                        {
                            if (localGamer.Tag != null && (gamer.Tag as Player).m_team != (localGamer.Tag as Player).m_team)
                            {
                                gamer.EnableSendVoice(localGamer, true);
                            }
                        }
                    }

                    // The new chat state is announced through the host's server queue or the
                    // client's queue, addressed by this gamer's id, so other machines learn of the
                    // toggle.
                    if (_networkHelper.NetworkSession.IsHost)
                    {
                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ToggleTeamChat, gamer.Id, SendDataOptions.Reliable, (gamer.Tag as Player).m_teamChatOn));
                    }
                    else
                    {
                        _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.ToggleTeamChat, gamer.Id, SendDataOptions.Reliable, (gamer.Tag as Player).m_teamChatOn));
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// used by host to update all local gamers
        /// guests only update their local gamers
        /// AI is only updated on host or local games
        /// basically controlls which gamers get updated locally based on the type of game being played
        /// </summary>
        private void Update_GamerInput(GameTime gameTime, Player player, bool disableServerEvents)
        {
            try
            {
                // While a joining console synchronizes, only suit choice can proceed. The pad
                // state is still equalized for every gamer passed in.
                if (JoiningGamers.IsConsoleSynchronizing)
                {
                    // The pause blocks only players whose index is local to this machine. Remote
                    // players' input still goes through while paused.
                    if (!_GamePaused || !Globals.IsIndexLocal(player.m_index))
                    {
                        // Suit choice is allowed until last-card mode is fully set up, meaning no
                        // last card played yet or not all pattern buttons in place.
                        if (Server._lastCardPlayedBy <= 0 || _LastCardButtons.Count != _NumLastCardPatternButtons)
                        {
                            // A suit is only chosen when no last card is called, the game is in
                            // Play, no card is moving and a joker player is waiting.
                            if (!Server._LastCardCalled && _deck != null && _enum_gameState == GameState.Play && _deck._cardMoving == null && _PlayerOfJoker != null)
                            {
                                HandleInput_ChooseSuit(player, gameTime, disableServerEvents);
                            }
                        }
                    }

                    // Make sure the gamer has an updated gamepad state.
                    (player as Player).m_controllerState.EqualizeStates();
                }
                else if (!_GamePaused || !Globals.IsIndexLocal(player.m_index))
                {
                    //is last card mode on?
                    if (Server._lastCardPlayedBy > 0 && _LastCardButtons.Count == _NumLastCardPatternButtons)
                    {
                        // Once last-card mode is fully set up, only the host records pattern
                        // buttons, at most one per player per frame. The face buttons A, B, X and
                        // Y are checked first, in that order.
                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            //catch missed last card button inputs
                            if (player.IsButtonPressed(Buttons.A))
                            {
                                // Plain button presses go into the pattern as pressed. The
                                // direction mapping below applies only on harder difficulties.
                                player.LastCardButton_Add(Buttons.A);
                            }
                            else if (player.IsButtonPressed(Buttons.B))
                            {
                                player.LastCardButton_Add(Buttons.B);
                            }
                            else if (player.IsButtonPressed(Buttons.X))
                            {
                                player.LastCardButton_Add(Buttons.X);
                            }
                            else if (player.IsButtonPressed(Buttons.Y))
                            {
                                player.LastCardButton_Add(Buttons.Y);
                            }
                            else if (_enum_LastCardDifficulty >= LastCardDifficulty.Hard)
                            {
                                // On Hard or above, directions also count. The D-pad and both
                                // thumbsticks all map to the D-pad button, so pushing the left
                                // stick down records DPadDown.
                                if (player.IsButtonPressed(Buttons.DPadDown) || player.IsButtonPressed(Buttons.LeftThumbstickDown) || player.IsButtonPressed(Buttons.RightThumbstickDown))
                                {
                                    player.LastCardButton_Add(Buttons.DPadDown);
                                }
                                else if (player.IsButtonPressed(Buttons.DPadUp) || player.IsButtonPressed(Buttons.LeftThumbstickUp) || player.IsButtonPressed(Buttons.RightThumbstickUp))
                                {
                                    player.LastCardButton_Add(Buttons.DPadUp);
                                }
                                else if (player.IsButtonPressed(Buttons.DPadLeft) || player.IsButtonPressed(Buttons.LeftThumbstickLeft) || player.IsButtonPressed(Buttons.RightThumbstickLeft))
                                {
                                    player.LastCardButton_Add(Buttons.DPadLeft);
                                }
                                else if (player.IsButtonPressed(Buttons.DPadRight) || player.IsButtonPressed(Buttons.LeftThumbstickRight) || player.IsButtonPressed(Buttons.RightThumbstickRight))
                                {
                                    player.LastCardButton_Add(Buttons.DPadRight);
                                }
                            }
                        }
                    }
                    else if (!Server._LastCardCalled && _deck != null && _enum_gameState == GameState.Play && _deck._cardMoving == null)
                    {
                        // Are we waiting for a gamer to pick a suit?
                        if (_PlayerOfJoker != null)
                        {
                            // While a joker's suit is pending, every player goes to the suit
                            // handler and nobody gets turn input.
                            HandleInput_ChooseSuit(player, gameTime, disableServerEvents);
                        }
                        // Is it the gamer's turn?
                        else if (player.m_index == Server._turn)
                        {
                            // Otherwise only the player whose index equals Server._turn gets
                            // gameplay input. Everyone else's input is ignored this frame.
                            HandleInput_GamePlay(player, gameTime, disableServerEvents);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
