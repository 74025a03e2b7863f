/*
 * Handles the per-frame work of a multiplayer card match: it reads controller input for suit
 * choice, card play, the pause and rules screens and local player sign-up, and it drives visual
 * effects such as the background shake with rumble, fire particles and the sliding HUD log. During
 * play, only the session host changes the deck directly. A client that presses A instead queues a
 * PlayCard message, and the host broadcasts its own results, such as SuitChosen or CheckCard,
 * through the network helper's server message list. The methods share the partial class's fields:
 * _deck, _fadeTextQueue, _LogTextLines, _PlayerOfJoker, the turn timer and the static Server
 * fields. QuitGame resets all of this and then adds a "HaltButtonInput" queue, which makes
 * HandleInput_ChooseLocalPlayers ignore input while it exists. Storage selection needs
 * Initialize_StorageDevice to start the request before Update_StorageDevice can complete it.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using SharedCode;

namespace NORBETRO
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : GameBase
    {
        #region Card Animation

        /// <summary>
        /// Counts down _background.numberOfShakes, moving the background to a random offset once
        /// per interval, and returns it to its default position with rumble off when no shakes
        /// remain.
        /// </summary>
        void Update_BackgroundShake(GameTime gameTime)
        {
            try
            {
                #region Shake

                if (_background.numberOfShakes > 0)
                {
                    // Rumble starts once, on the first frame that has shakes pending, and only for
                    // a local gamer, because only a LocalNetworkGamer has a pad on this machine;
                    // vibrateOn stops the call from repeating every frame.
                    if (!_background.vibrateOn && _background.playerToVibrate != null && _background.playerToVibrate.IsLocal)
                    {
                        GamePad.SetVibration(((LocalNetworkGamer)_background.playerToVibrate).SignedInGamer.PlayerIndex, 1f, 1f);
                        _background.vibrateOn = true;
                    }

                    // Compares the Milliseconds component of the time since the last move with
                    // frequency, so each move waits for at least that many milliseconds within the
                    // current second.
                    if (gameTime.TotalGameTime.Subtract(_background.time).Milliseconds > _background.frequency)
                    {
                        // Random.Next excludes its upper bound, so an intensity of 5 gives offsets
                        // from -5 to 4 on each axis around position_Default.
                        _background.position = new Vector2(_background.position_Default.X + _randNumAI.Next(-_background.intensity, _background.intensity),
                                                           _background.position_Default.Y + _randNumAI.Next(-_background.intensity, _background.intensity));
                        // Each move uses up one shake, and the timestamp resets so the next move
                        // waits a full interval.
                        --_background.numberOfShakes;
                        _background.time = gameTime.TotalGameTime;
                    }
                }
                else
                {
                    // Runs every frame once the shakes are used up, which keeps the background
                    // pinned to its default position.
                    _background.position = _background.position_Default;
                    // Turns the rumble off only if this method turned it on, and with vibrateOn
                    // cleared the next shake sequence can start it again.
                    if (_background.vibrateOn && _background.playerToVibrate != null && _background.playerToVibrate.IsLocal)
                    {
                        GamePad.SetVibration(((LocalNetworkGamer)_background.playerToVibrate).SignedInGamer.PlayerIndex, 0f, 0f);
                        _background.vibrateOn = false;
                    }
                }

                #endregion
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion

        #region Input Handling

        /// <summary>
        /// Lets only the player who played the joker cycle through the four suits, with
        /// wrap-around, and lets the host confirm the choice with A.
        /// </summary>
        void HandleInput_ChooseSuit(Player player, GameTime gameTime, bool disableServerEvents)
        {
            // While the system Guide is open, local players' input is ignored, but remote players'
            // input still goes through so their choices keep arriving.
            if (Guide.IsVisible)
            {
                if (Globals.IsIndexLocal(player.m_index))
                {
                    return;
                }
            }

            try
            {
                if (_PlayerOfJoker.m_index == player.m_index)
                {
                    // A pending "ChooseSuit" queue holds off suit input for a delay before the
                    // player can start choosing.
                    if (!QueueExists("ChooseSuit")) // give some time to control the suit picking
                    {
                        if (player.IsButtonPressed(Buttons.LeftThumbstickLeft) || player.IsButtonPressed(Buttons.DPadLeft) || player.IsButtonPressed(Buttons.RightThumbstickLeft))
                        {
                            // Moving left from index 0 wraps to 3, so from Clubs (0) a left press
                            // selects Diamonds (3); the index order matches the switch in
                            // HandleEvent_ChooseSuitEnded.
                            if (_SelectedSuitToChoose > 0)
                            {
                                _SelectedSuitToChoose --;
                            }
                            else
                            {
                                _SelectedSuitToChoose = 3;
                            }

                            // The selection sound plays only for a player who is local or on a
                            // local team, so remote players' cursor moves stay silent on this
                            // machine.
                            if (Globals.IsIndexLocal(player.m_index) || (Globals.IsTeamLocal(player.m_team) && player.m_team != Player.Team.None))
                            {
                                _sound.Play("CardSelect");
                            }
                        }
                        else if (player.IsButtonPressed(Buttons.LeftThumbstickRight) || player.IsButtonPressed(Buttons.DPadRight) || player.IsButtonPressed(Buttons.RightThumbstickRight))
                        {
                            // Moving right from 3 wraps back to 0, which keeps
                            // _SelectedSuitToChoose in the range 0 to 3.
                            if (_SelectedSuitToChoose < 3)
                            {
                                _SelectedSuitToChoose ++;
                            }
                            else
                            {
                                _SelectedSuitToChoose = 0;
                            }

                            if (Globals.IsIndexLocal(player.m_index) || (Globals.IsTeamLocal(player.m_team) && player.m_team != Player.Team.None))
                            {
                                _sound.Play("CardSelect");
                            }
                        }

                        // Only the host ends the suit choice, so the chosen suit is applied in one
                        // place and then broadcast.
                        if (!disableServerEvents)
                        {
                            if (player.IsButtonPressed(Buttons.A) && _networkHelper.NetworkSession.IsHost)
                            {
                                HandleEvent_ChooseSuitEnded(gameTime);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion

        #region Input Handlers

        /// <summary>
        /// Emits fire particles over the icon frame of every player whose m_BonusBlocks is above 2,
        /// the same threshold at which ForcePlayable returns true.
        /// </summary>
        void Update_FirePlume(GameTime gameTime)
        {
            try
            {
                foreach (Player player in GetAllPlayers())
                {
                    if (player.m_BonusBlocks > 2)
                    {
                        // The icon frame position comes in screen coordinates and is converted to
                        // pixels, because the particle rectangle is built in pixels.
                        Vector2 position = Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconFramePosition());

                        // The rectangle is scaled from the icon frame image's size, so a
                        // 64-pixel-wide frame with iconFrameScale 0.5 gives a 32-pixel-wide
                        // emission area.
                        Rectangle picRectangle = new Rectangle((int)position.X, (int)position.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), (int)(ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale));
                        player.m_firePlume.AddParticles(picRectangle);
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// An empty Rectangle means no menu item is marked for the plume, so no particles are
        /// emitted.
        /// </summary>
        void Update_MenuFirePlume(GameTime gameTime)
        {
            try
            {
                if (_menuFirePlumeRectangle != new Rectangle())
                {
                    _menuFlameEmitter.AddParticlesAboutRectangle(_menuFirePlumeRectangle);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        void Update_LogBoxFirePlume(GameTime gameTime)
        {
        }

        /// <summary>
        /// Slides the HUD log one step toward _hudYPosition_Max while the left trigger is held or
        /// the pause menu is showing, and toward _hudYPosition_Min otherwise.
        /// </summary>
        void Update_GameLogPosition(GameTime gameTime)
        {
            try
            {
                // A zero _hudStartTime means the step timer is not running; this call only starts
                // it, so the first step comes on a later frame.
                if (_hudStartTime == TimeSpan.Zero)
                {
                    _hudStartTime = gameTime.TotalGameTime; //start the timer
                }
                else if (gameTime.TotalGameTime.Subtract(_hudStartTime).Milliseconds >= 30)
                {
                    // The pause menu also raises the log, but the rules and controls screens do
                    // not, because they cover the same area.
                    if (_State_PlayerOne.IsButtonPressed(Buttons.LeftTrigger, true) || (_GamePaused && !_ShowControlsScreen && !_ShowRulesScreen))
                    {
                        // Max is the smaller Y value, so raising subtracts speed. For example,
                        // with Max 50 and speed 10, a position of 100 becomes 90, while 55 snaps
                        // to 50 because 45 would pass Max.
                        if (_hudYPosition_Current - _hudYPosition_Speed > _hudYPosition_Max)
                        {
                            _hudYPosition_Current -= _hudYPosition_Speed;
                        }
                        else
                        {
                            _hudYPosition_Current = _hudYPosition_Max;
                        }
                    }
                    else
                    {
                        // Lowering adds speed only while the position is below Min; once it
                        // reaches or passes Min, it is set to Min exactly.
                        if (_hudYPosition_Current < _hudYPosition_Min)
                        {
                            _hudYPosition_Current += _hudYPosition_Speed;
                        }
                        else
                        {
                            _hudYPosition_Current = _hudYPosition_Min;
                        }
                    }

                    // Resetting to zero makes the next call restart the timer, so steps come at a
                    // fixed pace rather than on every frame after the first 30 ms.
                    _hudStartTime = TimeSpan.Zero; //kill the timer
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion

        #region Events - Client / Server

        /// <summary>
        /// Host-side end of the suit choice. It broadcasts the index, applies the matching suit to
        /// the deck, announces it, and hands the turn timer back to normal play.
        /// </summary>
        public void HandleEvent_ChooseSuitEnded(GameTime gameTime)
        {
            // If the deck has already been cleared, for example by QuitGame, there is nothing to
            // apply the suit to.
            if (_deck == null) { return; }

            try
            {
                // The raw index (0 to 3) is what gets sent, so clients must map it with the same
                // order as the switch below.
                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.SuitChosen, SendDataOptions.ReliableInOrder, _SelectedSuitToChoose));

                switch(_SelectedSuitToChoose)
                {
                    case 0: _deck._suitChosen = Globals.Suit.Clubs; break;
                    case 1: _deck._suitChosen = Globals.Suit.Hearts; break;
                    case 2: _deck._suitChosen = Globals.Suit.Spades; break;
                    case 3: _deck._suitChosen = Globals.Suit.Diamonds; break;
                }

                #region Kill Prior FadeTexts

                // Removes any "Changing the Suit" captions still fading, so the new suit's caption
                // does not overlap them.
                foreach (FadeText fadeText in _fadeTextQueue)
                {
                    fadeText.KillWhereCaption("Changing the Suit");
                }

                #endregion

                if (_PlayerOfJoker != null)
                {
                    _fadeTextQueue.Add(new FadeText(1, 0, 25, _deck._suitChosen.ToString(), Color.White, _PlayerOfJoker.GetCaptionPosition(), gameTime, _captionFontSize, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center));

                    _LogTextLines.Add(new LogTextLine(new LogTextPair(_PlayerOfJoker.m_name, Color.White),
                                                      new LogTextPair("changed the Suit to " + _deck._suitChosen.ToString(), Color.LightGreen)));
                }

                // Clearing _PlayerOfJoker ends the choice, which stops HandleInput_ChooseSuit from
                // finding a matching player.
                _PlayerOfJoker = null;

                // The card on the pile takes the chosen suit's center symbol, so the next playable
                // cards are matched against the new suit.
                _deck._cardOnPile.suit = Globals.GetSuitCenterEnumForSuit(_deck._suitChosen);

                // Setting the delay to -1 resets the AI delay, so an AI player whose turn comes
                // next starts a fresh delay.
                Server._AIDelay = -1; // reset the AI delay

                // Restarts the current player's time limit so that the time spent choosing the
                // suit does not count against it.
                _TimeLimit_Player_StartTime = gameTime.TotalGameTime;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Linear scan of _fadeTextQueue for a caption that matches exactly, case included; it
        /// returns false when the queue is empty or the scan throws.
        /// </summary>
        public static bool FadeTextExists(string caption)
        {
            try
            {
                foreach (FadeText fadeText in _fadeTextQueue)
                {
                    if (fadeText.m_text == caption) { return true; }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return false;
        }

        /// <summary>
        /// True when the player whose turn it is has more than 2 bonus blocks, so 3 blocks turn it
        /// on; the result goes into FindAllPlayableCards and PlayClickedCard.
        /// </summary>
        public static bool ForcePlayable(int turn)
        {
            try
            {
                // If GetPlayerForIndex throws, the exception is logged and the method falls
                // through to false.
                return (GetPlayerForIndex(turn).m_BonusBlocks > 2); // fire magic
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return false;
        }

        /// <summary>
        /// Asks the deck for the cards playable on the given turn, applying the bonus-block
        /// override; it returns null only when that call throws.
        /// </summary>
        public static List<Cards> GetPlayableCards(int turn)
        {
            try
            {
                // return the cards
                return _deck.FindAllPlayableCards(turn, ForcePlayable(turn));
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return null;
        }

        /// <summary>
        /// Always returns a new list, which is empty when no card is in the location. If the scan
        /// throws, it returns the cards collected so far.
        /// </summary>
        List<Cards> GetAllCardsForLocation(Globals.Location location)
        {
            List<Cards> locationCards = new List<Cards>();

            try
            {
                foreach (Cards card in _deck._cards)
                {
                    if (card.location == location) { locationCards.Add(card); }// get the good stuff
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return locationCards;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Opens the storage device selector at most once. The request flag blocks repeat calls
        /// until Update_StorageDevice finishes the request.
        /// </summary>
        void Initialize_StorageDevice()
        {
            try
            {
                // The selector is not opened while the Guide is already visible, because the Guide
                // shows one screen at a time.
                if (_storageDevice == null && !Guide.IsVisible && !_storageDevice_LoadRequested)
                {
                    _storageDevice_LoadRequested = true;
                    // The call is asynchronous and needs no callback; Update_StorageDevice polls
                    // the returned result each frame instead.
                    _result_StorageDevice = Guide.BeginShowStorageDeviceSelector(_firstPlayerIndex, null, null);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Polls the pending selector request and stores the device once the user has chosen; call
        /// it after Initialize_StorageDevice.
        /// </summary>
        void Update_StorageDevice()
        {
            try
            {
                if (_storageDevice == null)
                {
                    if (_storageDevice_LoadRequested && _result_StorageDevice.IsCompleted)
                    {
                        // Ending the request clears the flag, so if the returned device is null, a
                        // later Initialize_StorageDevice call can ask again.
                        _storageDevice = Guide.EndShowStorageDeviceSelector(_result_StorageDevice);
                        _storageDevice_LoadRequested = false;
                    }
                }
                else
                {
                    // Once a device exists, any pending request flag is cleared.
                    _storageDevice_LoadRequested = false;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        #endregion
        
        #region Input - Game Screens

        /// <summary>
        /// Routes player one's pause input. The rules and controls screens take priority over the
        /// menu, and B on the menu itself unpauses the game.
        /// </summary>
        void HandleInput_PauseMenu(GameTime gameTime)
        {
            if (Guide.IsVisible) { return; }

            try
            {
                // While the rules screen is open, it takes all input, so the menu below it does
                // not move.
                if (_ShowRulesScreen)
                {
                    HandleInput_GameRules();
                    return;
                }
                else if (_ShowControlsScreen)
                {
                    if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                    {
                        _ShowControlsScreen = false;

                        _sound.Play("MenuBack");
                    }

                    return;
                }

                // check if this is a guest user
                if (!((_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch) && _enum_statsType == StatsType.Custom && _networkHelper.NetworkSession.AllowJoinInProgress))
                {
                    if (_enum_PauseMenuItem == PauseMenuItems.GuestSignIn)
                    {
                        _enum_PauseMenuItem = PauseMenuItems.Tutorial;
                    }
                }

                // The menu fire plume is updated only while the pause menu itself is showing, not
                // under the rules or controls screens.
                Update_MenuFirePlume(gameTime);
                Update_LogBoxFirePlume(gameTime);

                // Up and down are tested separately rather than with else, so both could move the
                // cursor in the same frame.
                if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp))
                {
                    SwitchGameMenuSelections(true);
                }
                
                if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown))
                {
                    SwitchGameMenuSelections(false);
                }
                
                if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                {
                    _sound.Play("MenuForward");

                    switch (_enum_PauseMenuItem)
                    {
                        case PauseMenuItems.GuestSignIn:
                            // Opens the system sign-in with 4 panes, limited to online profiles
                            // only in an Xbox Live game.
                            Guide.ShowSignIn(4, _enum_GameType == GameType.XboxLiveGame);
                            break;
                        case PauseMenuItems.Tutorial:
                            _ShowRulesScreen = true;
                            // The rules screen always opens on page 1.
                            _gameRules_CurrentPage = 1;
                            break;
                        case PauseMenuItems.Controls:
                            _ShowControlsScreen = true;
                            break;
                        case PauseMenuItems.Quit:
                            // Only sets a flag; the match is torn down elsewhere when _KillSession
                            // is read.
                            _KillSession = true;
                            break;
                    }
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                {
                    _GamePaused = false;
                    // Unpausing also clears Server.GameHalted, so the game resumes for all players
                    // and not just on this screen.
                    Server.GameHalted = false;
                    _sound.Play("MenuBack");
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// B closes the credits screen, and nothing else is handled; input is ignored while the
        /// Guide is visible.
        /// </summary>
        void HandleInput_CreditsScreen()
        {
            if (Guide.IsVisible) { return; }
            try
            {
                if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                {
                    _ShowCredits = false;
                    _sound.Play("MenuBack");
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Lets each signed-in local gamer join with Start or leave with Back. Player one confirms
        /// with A once at least one player is joining, or opens sign-in with X.
        /// </summary>
        void HandleInput_ChooseLocalPlayers()
        {
            if (Guide.IsVisible) { return; }

            try
            {
                // Input is ignored while "HaltButtonInput" exists. QuitGame adds that queue for
                // one second.
                if (QueueExists("HaltButtonInput")) { return; }

                // Handle Input: A
                if (IsAnyLocalPlayersPlaying() && _State_PlayerOne.IsButtonPressed(Buttons.A))
                {
                    _showChooseLocalPlayers = false;
                    _sound.Play("MenuForward");

                    // When this screen was opened to start the tutorial, closing it creates a
                    // local match with custom stats right away.
                    if (_showChooseLocalPlayers_StartTutorialOnClose)
                    {
                        _showChooseLocalPlayers_StartTutorialOnClose = false;

                        _enum_sessionType = SessionType.local;
                        _enum_statsType = StatsType.Custom;

                        NetworkSession_CreateLocalMatch();
                    }
                }
                // Handle Input: X
                else if (_State_PlayerOne.IsButtonPressed(Buttons.X))
                {
                    Guide.ShowSignIn(4, _enum_GameType == GameType.XboxLiveGame);
                }

                foreach (SignedInGamer signedInGamer in Globals.SignedInGamers)
                {
                    // Only gamers whose Tag holds a Player are handled; other signed-in profiles
                    // cannot join or leave here.
                    if (signedInGamer.Tag is Player)
                    {
                        Player player = signedInGamer.Tag as Player;
                        // Reads the gamer's pad directly into the player's controller state before
                        // testing buttons, then calls EqualizeStates once the Start and Back
                        // checks are done.
                        player.m_controllerState.SetState_Current(GamePad.GetState(signedInGamer.PlayerIndex));

                        if (player.IsButtonPressed(Buttons.Start) && !player.m_isPlaying)
                        {
                            player.m_isPlaying = true;
                        }
                        else if (player.IsButtonPressed(Buttons.Back) && player.m_isPlaying)
                        {
                            player.m_isPlaying = false;
                        }

                        player.m_controllerState.EqualizeStates();
                    }
                }

                // If the gamer at _firstPlayerIndex has stopped playing, menu control moves to the
                // first local gamer who is still playing. If nobody is playing, the index stays as
                // it is.
                if(!(((Player)(GetSignedInGamerForPlayerIndex(_firstPlayerIndex)).Tag)).m_isPlaying && IsAnyLocalPlayersPlaying())
                {
                    foreach (SignedInGamer signedInGamer in GetLocalPlayersPlaying())
                    {
                        _firstPlayerIndex = signedInGamer.PlayerIndex;
                        break;
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Pages through the rules with the thumbsticks, staying between page 1 and
        /// _gameRules_TotalPages without wrapping, and closes on B.
        /// </summary>
        void HandleInput_GameRules()
        {
            if (Guide.IsVisible) { return; }

            try
            {
                if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickLeft))
                {
                    // On page 1 a left press does nothing and plays no sound; on the last page a
                    // right press does the same.
                    if (_gameRules_CurrentPage > 1)
                    {
                        _gameRules_CurrentPage --;
                        _sound.Play("MenuClick2");
                    }
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickRight))
                {
                    if (_gameRules_CurrentPage < _gameRules_TotalPages)
                    {
                        _gameRules_CurrentPage ++;
                        _sound.Play("MenuClick2");
                    }
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                {
                    _ShowRulesScreen = false;

                    _sound.Play("MenuBack");
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Handles one player's input on the current turn: moving the selection through playable
        /// cards, toggling hints, and playing, drawing or holding. The host acts on the deck
        /// directly; a client sends a PlayCard request.
        /// </summary>
        void HandleInput_GamePlay(Player player, GameTime gameTime, bool disableServerEvents)
        {
            if (Guide.IsVisible)
            {
                if (Globals.IsIndexLocal(player.m_index))
                {
                    return;
                }
            }
            try
            {
                // While the last-card buttons are showing, all gameplay input stops so that event
                // can be resolved first.
                if (!_ShowLastCardButtons) //halt all input during LastCard event
                {
                    // Playable cards are found for Server._turn, the player whose turn it is, not
                    // for the player passed in.
                    List<Cards> playableCards = GetPlayableCards(Server._turn);

                    if (playableCards.Count > 0)
                    {
                        #region Set Initial Selected Card

                        // The selection has to point at a playable card before the left and right
                        // checks, which read its orderIndex.
                        if (player.m_selectedCard == null)
                        {
                            player.m_selectedCard = playableCards[0];
                        }
                        else
                        {
                            bool found = false;

                            foreach (Cards playableCard in playableCards)
                            {
                                if (playableCard == player.m_selectedCard)
                                {
                                    found = true;
                                }
                            }

                            // A selection that is no longer playable, for example after the pile
                            // changed, falls back to the first playable card.
                            if (!found)
                            {
                                player.m_selectedCard = playableCards[0];
                            }
                        }

                        #endregion

                        #region Select Card - Button Left

                        // Left is checked first. The right branch runs when there is no card to
                        // the left or left was not pressed, so one press moves the selection at
                        // most one card.
                        if (GetNextPlayableCard(player.m_selectedCard.orderIndex, SelectDirection.Left) != null && (player.IsButtonPressed(Buttons.LeftThumbstickLeft) || player.IsButtonPressed(Buttons.RightThumbstickLeft) || player.IsButtonPressed(Buttons.DPadLeft)))
                        {
                            player.m_selectedCard = GetNextPlayableCard(player.m_selectedCard.orderIndex, SelectDirection.Left);

                            if (Globals.IsIndexLocal(player.m_index) || (Globals.IsTeamLocal(player.m_team) && player.m_team != Player.Team.None))
                            {
                                _sound.Play("CardSelect");
                            }
                        }
                        else if (GetNextPlayableCard(player.m_selectedCard.orderIndex, SelectDirection.Right) != null)
                        {
                            if (player.IsButtonPressed(Buttons.LeftThumbstickRight) || player.IsButtonPressed(Buttons.RightThumbstickRight) || player.IsButtonPressed(Buttons.DPadRight))
                            {
                                player.m_selectedCard = GetNextPlayableCard(player.m_selectedCard.orderIndex, SelectDirection.Right);

                                if (Globals.IsIndexLocal(player.m_index) || (Globals.IsTeamLocal(player.m_team) && player.m_team != Player.Team.None))
                                {
                                    _sound.Play("CardSelect");
                                }
                            }
                        }

                        #endregion

                        #region Toggle Card Hints

                        // Hints are toggled per player and work on any machine, host or client.
                        if (player.IsButtonPressed(Buttons.RightTrigger))
                        {
                            player.m_showCardHints = !player.m_showCardHints;
                        }

                        #endregion

                        #region Play Selected Card

                        if (!disableServerEvents)
                        {
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                if (player.IsButtonPressed(Buttons.A) && player.m_selectedCard != null)
                                {
                                    // The host plays only a card held by a local player that is
                                    // visible, not already moving, and in the current turn's hand,
                                    // so a card cannot be played twice while it animates.
                                    if (Globals.IsIndexLocal(player.m_index) && player.m_selectedCard.visible && !player.m_selectedCard.moving && player.m_selectedCard.location == Globals.GetLocationForIndex(Server._turn))
                                    {
                                        
                                        player.m_selectedCard.PlayClickedCard(Server._turn, ref _deck, ForcePlayable(Server._turn));
                                        // Each accepted action restarts the turn's time limit.
                                        _TimeLimit_Player_StartTime = gameTime.TotalGameTime;
                                    }
                                }
                                else
                                {
                                    #region Draw Card

                                    // Drawing is offered here only when GetCardCounts for the turn
                                    // returns 1 and no twos are active; the X press is checked
                                    // inside.
                                    if (_deck.GetCardCounts(Server._turn) == 1)
                                    {
                                        if (player.IsButtonPressed(Buttons.X) && _deck._numActiveTwos == 0)
                                        {
                                            _deck.GetNextDeckCard().DrawCard(Server._turn);
                                            _TimeLimit_Player_StartTime = gameTime.TotalGameTime;
                                        }
                                    }

                                    #endregion

                                    #region Hold Player's Turn

                                    else if (player.m_selectedCard != null && _HaltSwitchTurn && player.IsButtonPressed(Buttons.Y) && _deck._numActiveTwos == 0)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.CheckCard, SendDataOptions.ReliableInOrder, player.m_index));
                                        PlayerCheck(player.m_index, gameTime);
                                    }

                                    #endregion
                                }
                            }
                            else if (player.IsButtonPressed(Buttons.A) && player.m_selectedCard != null && Globals.IsIndexLocal(player.m_index) && player.m_selectedCard.visible && !player.m_selectedCard.moving && player.m_selectedCard.location == Globals.GetLocationForIndex(Server._turn))
                            {
                                _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.PlayCard, GetGamerForIndex(player.m_index).Id, SendDataOptions.ReliableInOrder, player.m_index, player.m_selectedCard.identity));
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        #region Draw Card

                        // With no playable card, X draws from the deck on the host, unless twos
                        // are active or server events are disabled.
                        if (player.IsButtonPressed(Buttons.X) && _deck._numActiveTwos == 0 && !disableServerEvents && _networkHelper.NetworkSession.IsHost)
                        {
                            _deck.GetNextDeckCard().DrawCard(Server._turn);
                            _TimeLimit_Player_StartTime = gameTime.TotalGameTime;
                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Ends a turn without a play. It shows and logs "HOLDS" for the player, clears
        /// _HaltSwitchTurn, and passes the turn in the deck's current direction.
        /// </summary>
        public void PlayerCheck(int turn, GameTime gameTime)
        {
            try
            {
                _fadeTextQueue.Add(new FadeText(1, 0, 0, "HOLDS", Color.White, GetPlayerForIndex(turn).GetCaptionPosition(), gameTime, _captionFontSize, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center));

                _LogTextLines.Add(new LogTextLine(new LogTextPair(GetPlayerForIndex(turn).m_name, Color.White),
                                                  new LogTextPair("Holds", Color.LightBlue)));

                // _HaltSwitchTurn must be cleared before the switch, because the hold branch in
                // HandleInput_GamePlay is only open while it is set.
                _HaltSwitchTurn = false;
                Globals.SwitchTurn(_deck._clockwise, false);
                _TimeLimit_Player_StartTime = gameTime.TotalGameTime;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion

        #region Close / Reset Current Match

        /// <summary>
        /// Tears down the current match. It can credit points, saves stats, stops the fire sounds
        /// and rumble, and resets deck, queue, server and player state. The network session is kept
        /// only when a network game returns to its lobby.
        /// </summary>
        void QuitGame(bool quitToLobby)
        {
            try
            {
                // give the user who is quitting, their current points (if online)
                if (_networkHelper.NetworkSession != null && _networkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby && !quitToLobby && _enum_gameState == GameState.Play && _enum_statsType == StatsType.Ranked)
                {
                    foreach (Player player in GetAllPlayers())
                    {
                        if (!player.m_isComputer)
                        {
                            player.m_profileStats.Total_Points += GetPointsInHand(player.m_index);
                        }
                    }
                }

                // Stats are saved after the points are added, so the credited points are stored.
                PlayerStats_Save();

                #region Stop All Fire Emissions

                foreach (Player player in GetAllPlayers())
                {
                    // Player index N uses fire cue N-1, and index 0 is skipped by the check below.
                    // With four cues, players 1 to 4 map to cues 0 to 3, and any higher index is
                    // skipped.
                    if(player.m_index-1 < _sound.m_cueFire.Length)
                    {
                        if (player.m_index > 0 && _sound.m_cueFire[player.m_index-1] != null)
                        {
                            // Each cue is stopped immediately, disposed, and then nulled, so the
                            // null check skips it on a later quit.
                            _sound.m_cueFire[player.m_index-1].Stop(AudioStopOptions.Immediate);
                            _sound.m_cueFire[player.m_index-1].Dispose();
                            _sound.m_cueFire[player.m_index-1] = null;
                        }
                    }
                }

                #endregion                

                _networkHelper.Reset();
                _GameQueues.Clear();

                Deck.PlayerCardCounts.Clear();

                _RoundNumber = 0;

                if (_deck != null)
                {
                    _deck._cards.Clear();
                }

                _liveMatchCountDown_Started = TimeSpan.Zero;

                // _deck is cleared after its card list is emptied. Methods such as
                // HandleEvent_ChooseSuitEnded return early when _deck is null.
                _deck = null;

                _CPUPlayers.Clear();

                _GamePaused = false;
                Server.GameHalted = false;

                _IndexesAssigned = false;

                _enum_TutorialTips = TutorialTips.None;

                _KillSession = false;
                _ShowLastCardButtons = false;
                _LastCardButtons.Clear();
                _currentTip = -1;
                _ShowRoundOverTexture = false;
                _showRecords = false;
                _ShowTimesUpTexture = false;
                _ShowJoining = false;
                _ShowLoading = false;

                Server._deckSeed = 0;
                Server._LastCardCalled = false;
                Server._lastCardPattern.Clear();
                Server._lastCardPlayedBy = 0;
                Server._sendRecordsToClients = false;
                Server._lastAICardSelected = TimeSpan.Zero;
                Server._ClientReadyStateSent = false;
                Server._EnableGameplayInput = false;
                Server._AIDelay = -1;
                // Turn numbering starts at 1 for the next match.
                Server._turn = 1;
                Server._totalMatchTime = 0;

                Globals.localUsers.Clear();

                // All four pads are set to zero, because a shake may have started rumble on any
                // local pad and Update_BackgroundShake will not stop it now.
                GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
                GamePad.SetVibration(PlayerIndex.Two, 0f, 0f);
                GamePad.SetVibration(PlayerIndex.Three, 0f, 0f);
                GamePad.SetVibration(PlayerIndex.Four, 0f, 0f);

                // Player fields are reset after the cues and the network helper, so every player
                // starts the next match clean.
                foreach (Player player in GetAllPlayers())
                {
                    player.ResetFields();
                }

                // The session is disposed and the game goes back to initialization unless a
                // network game is returning to its lobby, which keeps the session open.
                if (!quitToLobby || _enum_sessionType != SessionType.network)
                {
                    if (_networkHelper.NetworkSession != null)
                    {
                        _networkHelper.NetworkSession.Dispose();
                    }

                    _networkHelper.NetworkSession = null;
                    _enum_gameState = Main.GameState.InitializeGame;
                }

                // Music keeps playing when returning to the lobby and stops immediately on a full
                // quit.
                if (!quitToLobby)
                {
                    Sound_StopMusic(AudioStopOptions.Immediate);
                }

                // Adds the "HaltButtonInput" queue, during which HandleInput_ChooseLocalPlayers
                // returns without reading input; the queue is built from _gameTime, since this
                // method receives no GameTime.
                _GameQueues.Add(new GameQueue("HaltButtonInput", _gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion
    }
}
