/*
 * Draws each frame of the card game and keeps per-player records. Draw walks one long priority
 * chain and renders only the first screen whose condition holds: error, logo, trial, session lobby
 * or live table, and then the menus. Particle effects and exception text are drawn on top after
 * that. During play the host's Draw also detects gamers who have stopped responding and pauses the
 * game through the shared Server flags. Update_Deck reads those same flags, feeds each card's
 * sprite update into Handle_CardEvents, and freezes card motion while the host is waiting. The
 * Reset_ methods and Records_ helpers set up and tally the counters that round and match logic
 * update and that PlayerStats_Save stores.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SharedCode;
#endregion

namespace NORBETRO
{
    public partial class Main : GameBase
    {
		/// <summary>
		/// Renders one frame by picking exactly one screen from the else-if chain, so the order of
		/// the branches is the priority order: a pending error message beats everything, and the
		/// title screen is the fallback. When _ShowCustomOptions is set and no earlier branch
		/// matches, nothing from the chain is drawn, but the particles still are.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
			// Any exception thrown while drawing is logged and the frame is dropped. The finally
			// block still calls base.Draw, so the framework's draw step runs every frame.
			try
			{
				GraphicsDevice device = this.graphics.GraphicsDevice;

				device.Clear(Color.Black);          //need this line to fix Clear(195ms) timing issue

                #region draw error message
                if (this._errorMessage != "") //draw error message box
                {
                    DrawScreen_ErrorMessage(this._errorMessage);
                }
                #endregion

                #region draw logo screen
                else if (!this._SplashScreenShown && QueueExists("ShowLogoScreen"))
                {
                    // The logo alpha comes from the milliseconds left on the ShowLogoScreen queue.
                    // Above 4000 ms it is 1 - (left - 4000)/1000, so 4500 gives 0.5 and 5000 gives
                    // 0. At or below 4000 it is left/2000, which stays at 2 or more down to 4000
                    // and at 1 or more down to 2000, then falls linearly to 0 at 0.
                    int timeLeft_l = QueueTimeLeft("ShowLogoScreen", Shared.Interval.Milliseconds);
                    float trans = 1f;

                    if (timeLeft_l > (4000)) //fade out
                        trans -= (float)(timeLeft_l - 4000) / 1000;
                    else
                        trans = (float)timeLeft_l / 2000;

                    // NonPremultiplied blending is used so that the alpha set in the Color below
                    // fades a texture whose colours are not premultiplied.
                    SharedCode.Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_LucidLogo, Shared.mBounds2D_SafeArea, new Color(Color.White, trans));
                    SharedCode.Shared.mSpriteBatch.End();
                }
                #endregion

                #region trial over screen
                else if (Globals.SignedInGamers.Count > 0 && this._ShowTrialOver) //show sections of game disabled in trial mode
                {
                    DrawScreen_TrialOver();
                }
                #endregion

                #region trial feature disabled screen
                else if (this._ShowTrialFeatureDisabled)
                {
                    DrawScreen_TrialFeatureDisabled();
                }
                #endregion

                #region in a session
                else if (_networkHelper.NetworkSession != null)
                {
                    #region lobby screen
                    // In the lobby state the sub-screens also follow a priority order: the guests
                    // error, then loading, then match stats with the game log, then the loading
                    // screen for tutorials, and otherwise the pre-game lobby.
                    if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby)
                    {
                        #region no guests allowed
                        if (this._ShowGuestsNotAllowed)
                            DrawScreen_ErrorMessage("Multiple local players are not allowed in Deathmatch or Elimination!\n" +
                                "Go back to the Choose Players menu to remove local players."); //draw error message box
                        #endregion
                        #region create game slider
                        else if (this._ShowLoading) //create game slider
                            DrawScreen_Loading();
                        #endregion
                        #region draw game records after a game
                        else if (this._ShowMatchStats)
                        {
                            if (this._ShowMatchStats)
                                DrawScreen_MatchStats();
                            else
                                DrawScreen_PreGameLobby(gameTime);

                            DrawDialog_GameLog();
                        }
                        #endregion
                        #region draw pregame lobby
                        else if (_enum_GameType == GameType.Tutorial)
                        {
                            DrawScreen_Loading();
                        }
                        else
                            DrawScreen_PreGameLobby(gameTime);
                        #endregion
                    }
                    #endregion
                    #region game play
                    else if (this._ShowLoading)
                    {
                        DrawScreen_Loading();
                    }
                    else if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                    {
                        #region draw background
                        // The table layers are drawn in this order: background, then the time
                        // caption, then the centre cards. Later calls paint over earlier ones.
                        DrawBackground_GamePlay();
                        #endregion

                        #region draw print time left caption
                        DrawCaption_RoundTimeLimit();
                        #endregion

                        #region player input hack
                        // In a session with no remote gamers, gameplay input is switched on here,
                        // during drawing, whenever it is found off.
                        if (!Server._EnableGameplayInput && _networkHelper.NetworkSession.RemoteGamers.Count == 0)
                            Server._EnableGameplayInput = true;
                        #endregion

                        #region draw center of table
                        DrawSprite_Cards();
                        #endregion

                        #region Player Automated Drawings
                        List<Player> players = null;

                        // With 7 or 8 players, the players are fetched in the index order listed,
                        // alternating outward from the middle seats, and drawn in that order. Any
                        // other count uses GetAllPlayers as it comes.
                        switch (_TotalPlayers)
                        {
                            case 7:
                                int[] index7 = { 3, 4, 2, 5, 1, 6, 7 };
                                players = GetPlayersForIndexes(index7);
                                break;
                            case 8:
                                int[] index8 = { 4, 5, 3, 6, 2, 7, 1, 8 };
                                players = GetPlayersForIndexes(index8);
                                break;
                            default:
                                players = GetAllPlayers();
                                break;
                        }

                        // All player hands share one sprite batch with BackToFront sorting, so
                        // layer depth decides overlap, and begin and end happen once per frame
                        // rather than once per player.
                        SharedCode.Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                        foreach (Player player in players)
                        {
                            DrawSprite_PlayerCards(player);
                        }
                        SharedCode.Shared.mSpriteBatch.End();
                        #endregion

                        #region Player AFK/Disconnected
                        // Only the host decides who is not responding. Clients learn of it through
                        // the PlayerNotResponding message and show their own caption from
                        // _indexesNotResponding.
                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            // Filled by GetDelayedGamer through ref, then passed to the waiting
                            // caption.
                            int outTime = 0;

                            NetworkGamer delayedGamer = _networkHelper.ServerMessages.Requests.GetDelayedGamer(gameTime,
                                ref outTime);

                            bool outAFKHasChanged = false;

                            // Cleared every frame, so the list built below holds only the indexes
                            // newly flagged this frame, for example "2,5,".
                            Server._indexesNotResponding = "";
                            if (delayedGamer != null)
                            {
                                // When any gamer is delayed, every remote gamer whose Tag holds a
                                // Player not yet flagged is marked, not only the delayed gamer.
                                // Each of them is appended to the comma-terminated index list.
                                foreach (NetworkGamer gamer in delayedGamer.Session.RemoteGamers)
                                {
                                    if (gamer.Tag != null && !(gamer.Tag as Player).m_notResponding)
                                    {
                                        (gamer.Tag as Player).m_notResponding = true;

                                        outAFKHasChanged = true;

                                        Server._indexesNotResponding += (gamer.Tag as Player).m_index + ",";
                                    }
                                }

                                // The message is queued only when a flag changed this frame, so a
                                // long stall sends one reliable message instead of one per frame.
                                if (outAFKHasChanged)
                                    _networkHelper.ServerMessages.Add(new ServerMessage(
                                        NetworkMessage.MessageType.PlayerNotResponding,
                                        SendDataOptions.Reliable, Server._indexesNotResponding));

                                DrawCaption_WaitingForPlayer(delayedGamer, outTime);

                                // _waitingForConsole makes Update_Deck skip card updates.
                                // _pauseTime is refreshed to the current game time on every frame
                                // of the stall.
                                Server._waitingForConsole = true;

                                _pauseTime = _gameTime.TotalGameTime;
                            }
                            else if (Server._waitingForConsole) //unpause
                            {
                                Server._waitingForConsole = false;
                                _pauseTime = new TimeSpan();

                                foreach (Player player in GetAllPlayers())
                                    player.m_notResponding = false;

                                _networkHelper.ServerMessages.Add(new ServerMessage(
                                    NetworkMessage.MessageType.PlayerNotResponding,
                                    SendDataOptions.Reliable, Server._indexesNotResponding));
                            }
                        }
                        else if (Server._indexesNotResponding != "")
                            DrawCaption_WaitingForPlayer_ClientSide();
                        #endregion

                        #region draw team totals
                        // Team totals are shown when player 1 exists and is on a team; that player
                        // is taken as the sign that the match uses teams.
                        if (GetPlayerForIndex(1) != null && GetPlayerForIndex(1).m_team != Player.Team.None)
                            DrawDialog_TeamScores();
                        #endregion

                        #region draw arrows: deal, play dir; wild
                        // The deal and direction arrows are hidden while the last-card pattern
                        // buttons are on screen.
                        if (!this._ShowLastCardButtons)
                            DrawSprite_Arrows();
                        #endregion

                        #region draw high card wild joker
                        if (QueueExists("ShowHighCardCaption"))
                            DrawCaption_Highcarding();
                        #endregion

                        #region lighten up disabled cards
                        // Cards are dimmed during the deal. During play they are dimmed while
                        // dealt cards or a played card are moving, a last card has been called, or
                        // a suit is being chosen. Tally and round-over states pass false. The
                        // remaining states leave the colours as they were.
                        switch (_enum_gameState)
                        {
                            case GameState.Deal:
                                ChangeCardColors(true);
                                break;

                            case GameState.Play:
                                ChangeCardColors((_deck._DealCardsMoving > 0 ||
                                    _deck._cardMoving != null || Server._LastCardCalled || QueueExists("ChooseSuit")));
                                break;

                            case GameState.TallyPoints:
                                ChangeCardColors(false);
                                break;

                            case GameState.RoundOver_MatchOver:
                                ChangeCardColors(false);
                                break;

                            case GameState.RoundOver:
                                ChangeCardColors(false);
                                break;

                            case GameState.InitializeHighCard:
                                break;

                            case GameState.CreateHighCard:
                                break;

                            case GameState.DisplayHighCard:
                                break;

                            case GameState.CheckHighCard:
                                break;

                            case GameState.DrawRoundNumber:
                                break;

                            case GameState.PrepForDeal:
                                break;
                        }
                        #endregion

                        #region draw card hints
                        // Hints are shown only when the deck exists and no dealt or played card is
                        // in motion.
                        if (_deck != null && _deck._DealCardsMoving <= 0 && _deck._cardMoving == null)
                            DrawCaption_CardHints();
                        #endregion

                        #region draw new record caption
                        DrawDialog_NewRecord(gameTime);
                        #endregion

                        #region draw fade away text
                        DrawCaption_FadeAwayText(gameTime);
                        #endregion

                        #region draw chat buttons
                        if (_enum_sessionType == SessionType.network)
                            DrawSprite_ChatIcons();
                        #endregion

                        #region draw synchronizing, waiting for all consoles
                        // Synchronizing new players takes precedence over waiting for consoles, so
                        // at most one of the two centred messages is shown.
                        if (JoiningGamers.IsConsoleSynchronizing)
                        {
                            DrawDialog_CenteredMessage("Synchronizing New Players");
                        }
                        else if (SynchronizingAllConsoles())
                        {
                            DrawDialog_CenteredMessage("Waiting For All Consoles");
                        }
                        #endregion

                        #region round countdown
                        if (_enum_gameState == GameState.Play)
                            DrawCaption_RoundCountdown();
                        #endregion

                        #region round number
                        if (_enum_gameState == GameState.DrawRoundNumber)
                        {
                            DrawCaption_RoundNumber();
                        }
                        #endregion

                        #region sudden death
                        if (_enum_gameState == GameState.DrawSuddenDeath)
                            DrawCaption_SuddenDeath();
                        #endregion

                        #region draw last card diolog
                        // The last-card and choose-suit dialogs appear only in the Play state,
                        // with no card moving and no card count in motion.
                        if (_deck != null &&
                            _deck._cardMoving == null && _deck._numCardsMoving == 0 &&
                            _enum_gameState == GameState.Play)
                        {
                            // A last card must have been played, and the button list must have
                            // exactly the number of buttons set by the difficulty. With difficulty
                            // Off that number is -1, which a list count never equals, so the
                            // dialog never opens.
                            if (Server._lastCardPlayedBy > 0 && _LastCardButtons.Count == _NumLastCardPatternButtons)
                            {
                                DrawDialog_LastCard();
                            }
                            else if (_PlayerOfJoker != null)
                            {
                                // Suit choice is offered only on a console where the joker's
                                // player is local, or where that player's team is the local team.
                                // It stops once the ChooseSuit queue exists, which marks that a
                                // suit has been picked.
                                if (Globals.IsIndexLocal(_PlayerOfJoker.m_index) ||
                                    (_PlayerOfJoker.m_team != Player.Team.None && _PlayerOfJoker.m_team == Globals.localTeam))
                                {
                                    if (!QueueExists("ChooseSuit"))
                                    {
                                        DrawDialog_ChooseSuit(gameTime.TotalGameTime);
                                    }
                                }
                            }
                        }
                        #endregion

                        #region last card patterns
                        if (this._ShowLastCardButtons)
                        {
                            DrawSprite_LastCardPatterns();
                        }
                        #endregion

                        #region draw round over
                        // The round-over, summary, winner and match-stats calls run every frame
                        // during play, whatever the game state.
                        DrawCaption_RoundOver();
                        #endregion

                        #region show round summary
                        DrawScreen_RoundSummary();
                        #endregion

                        #region match winner dialog
                        DrawDialog_MatchWinner();
                        #endregion

                        #region draw game records after a game
                        DrawScreen_MatchStats();
                        #endregion

                        #region draw tutorial hints
                        if (_enum_GameType == GameType.Tutorial)
                            if (_enum_TutorialTips != TutorialTips.None)
                                DrawDialog_Tutorial(gameTime);
                        #endregion

                        #region draw pause and game start
                        // While paused, the controls screen wins over the rules screen, which wins
                        // over the pause menu.
                        if (_GamePaused)
                        {
                            if (this._ShowControlsScreen)
                                DrawScreen_GameControls();
                            else if (this._ShowRulesScreen)
                                DrawScreen_Directions();
                            else
                                DrawDialog_PauseMenu();
                        }
                        #endregion

                        #region draw stuff always last
                        // The game log and player records come last in this branch, so they
                        // overlay every other gameplay layer.
                        DrawDialog_GameLog();

                        DrawDialog_PlayerRecords();
                        #endregion
                    }
                    #endregion
                }
                #endregion
                #region else show first page
                else if (this._ShowMatchStats)
                    DrawScreen_MatchStats();
                #endregion

                #region draw guests not allowed in vs computer game
                else if (this._ShowGuestsNotAllowed)
                    DrawScreen_ErrorMessage("Multiple local players are not allowed in Deathmatch or Elimination!\n" +
                        "Choose a different match type or remove local " +
                        "players at the Choose Players menu."); //draw error message box
                #endregion

                #region lost connection
                else if (_ShowLostConnection)
                    DrawScreen_ErrorMessage("Lost connection to the host."); //draw error message box
                #endregion

                #region lost connection to internet
                else if (_ShowLostConnectionToInternet)
                    DrawScreen_ErrorMessage("Lost connection to the network."); //draw error message box
                #endregion

				#region join failed
                else if (this._ShowJoinFailed)
                    DrawScreen_ErrorMessage("All signed in profiles must be xbox Live enabled."); //draw error message box
				#endregion

				#region join failed, reason unknown
                else if (this._ShowJoinFailed_ReasonUnknown)
                    DrawScreen_ErrorMessage("An error occurred while attempting to join this session.\n" +
                        "The session may have become unavailable before you joined."); //draw error message box
				#endregion

				#region removed by host
                else if (_ShowRemovedByHost)
                    DrawScreen_ErrorMessage("You were removed from the game by the host.");
				#endregion

				#region removed by host for guests
                else if (_ShowRemovedForGuests)
                    DrawScreen_ErrorMessage("Multiple local players are not allowed in Deathmatch or Elimination!\n" +
                        "Choose a different match type or remove local players at the Choose Players menu.");
				#endregion

				#region joining
                else if (this._ShowJoining)
                    DrawScreen_Joining();
				#endregion

				#region session unavailable
                else if (this._ShowSessionUnavailable)
                    DrawScreen_ErrorMessage("The session is no longer available.");
				#endregion

                #region available sessions
                else if (_networkHelper.AvailableSessions != null)
                {
                    DrawScreen_AvailableSessions_XboxLive();
                }
                #endregion

                #region create new session
                else if (this._ShowSearching)
                {
                    DrawScreen_Searching();
                }
                #endregion

                #region records screen
                else if (this._ShowRecords_Pregame)
                    DrawScreen_PlayerRecords_Pregame();
                #endregion

                #region how to play screen
                else if (this._ShowRulesScreen)
                    DrawScreen_Directions();
                #endregion

                #region credits screen
                else if (this._ShowCredits)
                    DrawScreen_Credits();
                #endregion

                #region controls screen
                else if (this._ShowControlsScreen)
                    DrawScreen_GameControls();
                #endregion
                
                #region show choose local players
                else if (this._showChooseLocalPlayers)
                    DrawDialog_ChooseLocalPlayers();
                #endregion

                #region show title menu
                else if (this._ShowTitleMenu)
                    DrawDialog_TitleMenu();
                #endregion

                #region draw title screen
                else if (!this._ShowCustomOptions)
                    DrawScreen_Title();
                #endregion

				// Particles are drawn after the chosen screen so they appear on top of it. The 3D
				// fireworks are drawn after the 2D sprite batch has ended.
				DrawEZFX2DParticles();

				DrawEZFX3DParticles();

				// Exception text goes last so it covers everything else in the frame.
				Debugging.DrawExceptions(Shared.mSpriteBatch);
			}
			catch (Exception ex)
			{
				Error.Write_Ex(ex);
			}
			finally
			{
				base.Draw(gameTime);
			}
		}
        #region partcicle effects
        /// <summary>
        /// Draws every 2D emitter inside one sprite batch. The batch's blend mode is taken from the
        /// first smoke emitter's settings, so _smokeEmitter must hold at least one emitter. End
        /// sits in finally so the batch is closed even if an emitter throws.
        /// </summary>
        void DrawEZFX2DParticles()
        {
            try
            {
                // The shared batch is passed by ref to each emitter, so all of them draw into this
                // one Begin/End pair.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, _smokeEmitter[0].Settings.m_SpriteBlendMode);
                for (int i = 0; i < _smokeEmitter.Length; ++i)
                    _smokeEmitter[i].Draw(ref Shared.mSpriteBatch);

                for (int i = 0; i < _flameEmitter.Length; ++i)
                    _flameEmitter[i].Draw(ref Shared.mSpriteBatch);

                for (int i = 0; i < _embersEmitter.Length; ++i)
                    _embersEmitter[i].Draw(ref Shared.mSpriteBatch);

                for (int i = 0; i < _firePlumes.Length; ++i)
                    _firePlumes[i].Draw(ref Shared.mSpriteBatch);

                _menuFlameEmitter.Draw(ref Shared.mSpriteBatch);
                _rotatingFlameEmitter.Draw(ref Shared.mSpriteBatch);

                _particleSystem_explosion_mini_nuke.Draw(ref Shared.mSpriteBatch);
                _particleSystem_smoke_mini_nuke.Draw(ref Shared.mSpriteBatch);

                _fireRing.Draw();
                _rocketTrail.Draw();

                for (int i = 0; i < _fireworks.Length; ++i)
                    _fireworks[i].Draw2DEffects();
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
        /// <summary>
        /// The fireworks' 3D effects are drawn outside any sprite batch. Errors are logged so a
        /// failing firework does not stop the frame.
        /// </summary>
        void DrawEZFX3DParticles()
        {
            try
            {
                for (int i = 0; i < _fireworks.Length; ++i)
                    _fireworks[i].Draw3DEffects();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion

        #region string build
        /// <summary>
        /// Word-wraps a line into chunks that end in '\n' and adds 20 to yOffset for each resulting
        /// line. The method works by splitting on single spaces. Words are added, each with a
        /// trailing space, and the chunk is flushed once its length reaches splitIndex, so a chunk
        /// can run past splitIndex by the last word added. For splitIndex 10 and "aaa bbb ccc dd",
        /// it returns "aaa bbb ccc \ndd \n" and yOffset grows by 40.
        /// </summary>
        string SplitAtIndex(string line, int splitIndex, ref int yOffset, ref int lines)
        {
            try
            {
                line = line.Trim();

                // Spaces become '|' before splitting, so any '|' already in the text also acts as
                // a word break.
                line = line.Replace(" ", "|");

                string[] words = line.Split('|');

                string str = "", tmp = "";

                foreach (string word in words)
                {
                    // lines is incremented once per word read, not once per output line.
                    lines++;

                    tmp += word + " ";

                    if (tmp.Length >= splitIndex)
                    {
                        str += tmp + "\n";

                        // A chunk containing a run of 40 dashes ends processing, and any words
                        // after it are dropped.
                        if (tmp.Contains("----------------------------------------"))
                            break;

                        tmp = "";
                    }
                }

                // After the loop, tmp holds the unfinished last chunk. The length check keeps a
                // chunk that ended the loop through the dash break from being appended twice,
                // because that chunk already reached splitIndex and was added.
                if (tmp != "" && tmp.Length < splitIndex)
                    str += tmp + "\n";

                int indexOf = 0;

                // Steps through the newlines, adding 20 per step, until the newline found is the
                // last one. For newlines at 12 and 16, the first pass lands on 12, the second on
                // 16, and the loop stops after 40.
                do
                {
                    yOffset += 20;
                    indexOf = str.IndexOf('\n', indexOf + 1);
                }
                while (str.IndexOf('\n', indexOf) != str.LastIndexOf('\n'));

                return str;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return line;
        }
        #endregion

        /// <summary>
        /// Reacts to the event flags returned by one card's sprite update, as called from
        /// Update_Deck for each card every frame. It sets the rumble location, fires the penalty
        /// explosion, handles the discard pile landing, drives the single rocket trail, re-sorts
        /// hands and passes the turn.
        /// </summary>
        void Handle_CardEvents(GameTime gameTime, Cards.CardEvents events, Cards card)
        {
            try
            {
                //rumble
                if (events.Rumble && this._background.vibrateOn)
                {
                    // Only the rumble location is recorded here; nothing in this method starts the
                    // vibration itself.
                    _enum_locationToSetRumble = Globals.Location.Pile;
                }

                //explosion
                if (events.CardOnHand && events.CardStop && !card.moving && events.IsPenalty)
                    ShowExplosion_MiniNuke(Shared.Coordinates_ScreenToPixels_Vector2(card.position));

                //card landed on discard pile
                if (events.CardOnPile)
                    OnCardOnPile(card, gameTime);

                //update rocket card effect
                if (events.IsMoving && card.moving && card.location != Globals.Location.Pile &&
                    !Globals.IsLocationInDeck(card.location) && card.shitOnCard)
                {
                    // The trail follows one card at a time. A flagged card moving outside the pile
                    // and deck takes the trail only when it is free, and taking it resets the old
                    // particles.
                    if (this._rocketTrail.m_card == null)
                    {
                        this._rocketTrail.Reset();
                        this._rocketTrail.m_card = card;
                    }
                }
                if (this._rocketTrail.m_card != null)
                {
                    // The trail is released once its card stops, which frees it for the next
                    // flagged card.
                    if (!this._rocketTrail.m_card.moving)
                        this._rocketTrail.m_card = null;

                    if (this._rocketTrail.m_card == card)   //no else because the card could get set to null in the first part
                    {
                        this._rocketTrail.AddParticles(Shared.Coordinates_ScreenToPixels_Vector2(card.position));
                    }
                }

                //sort cards in hand
                if (events.CardStop)
                {
                    // Order IDs are renumbered for the current turn's hand before the cards are
                    // rearranged, so the layout uses the new order.
                    _deck.ReorderOrderIDs(Server._turn);
                    _deck.ReArrangeCards(Server._turn);
                }

                //switch turn
                if (events.SwitchTurn)
                {
                    // The frame counter restarts for the new turn, and the turn moves on in the
                    // deck's current direction.
                    this._cardFrameSwitch = 0;
                    Globals.SwitchTurn(_deck._clockwise, false);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #region get/set data

        #region generate current tip
        /// <summary>
        /// Random.Next has an exclusive upper bound, so adding 1 lets every tip from 0 to _maxTip
        /// inclusive be picked. For example, _maxTip 9 gives 0 to 9.
        /// </summary>
        void GenerateCurrentTip()
        {
            try
            {
                this._currentTip = this._randNumAI.Next(0, this._maxTip + 1);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion

        #region initialize last card difficulty
        /// <summary>
        /// Maps the difficulty to the number of last-card pattern buttons. Off gives -1, which no
        /// button count matches, so the last-card dialog is never shown. Expert and Insane both
        /// give 6. A value not listed leaves the previous count.
        /// </summary>
        public void Initialize_LastCardDifficulty()
        {
            try
            {
                switch (_enum_LastCardDifficulty)
                {
                    case LastCardDifficulty.Off:
                        _NumLastCardPatternButtons = -1;
                        break;

                    case LastCardDifficulty.Newbie:
                        _NumLastCardPatternButtons = 2;
                        break;

                    case LastCardDifficulty.Easy:
                        _NumLastCardPatternButtons = 3;
                        break;

                    case LastCardDifficulty.Normal:
                        _NumLastCardPatternButtons = 4;
                        break;

                    case LastCardDifficulty.Hard:
                        _NumLastCardPatternButtons = 5;
                        break;

                    case LastCardDifficulty.Expert:
                        _NumLastCardPatternButtons = 6;
                        break;

                    case LastCardDifficulty.Insane:
                        _NumLastCardPatternButtons = 6;
                        break;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion

        #region sets
        #region reset new game
        /// <summary>
        /// Clears match-wide state before a new game: HUD position, logs, queues, match data, deck
        /// seed, last-card state and Server flags. Gameplay input starts disabled and the turn
        /// starts at player 1.
        /// </summary>
        void Reset_NewGame()
        {      
            try
            {    
                //reset position of hud
                this._hudYPosition_Current = _hudYPosition_Min;

                // The button count is recomputed here so a difficulty changed between games
                // applies before the first last-card check.
                Initialize_LastCardDifficulty();

                _fadeTextQueue.Clear();

                this._gameLogLineIndex = 0;

                this._packetLogLineIndex_Sent = 0;

                this._packetLogLineIndex_Received = 0;

                _LogTextLines.Clear();

                _GameQueues.Clear();

                _RoundTimeLeft = 0;

                #region reset players
                Match.Reset();
                #endregion

                #region reset deck
                //reset seed
                Server._deckSeed = 0;
                #endregion
                #region reset last card
                Server._LastCardCalled = false;

                Server._lastCardPattern.Clear();

                Server._lastCardPlayedBy = 0;
                #endregion
                #region reset stuff
                Server._sendRecordsToClients = false;

                Server._lastAICardSelected = new TimeSpan();

                Server._ClientReadyStateSent = false;

                Server._EnableGameplayInput = false;

                Server._AIDelay = -1;

                Server._turn = 1;
                #endregion
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
        #region reset new round
        /// <summary>
        /// Prepares every player and the team totals for the next round. It also bumps play
        /// counters and saves the stats.
        /// </summary>
        void Reset_NewRound()
        {
            try
            {
                //tutorial tips        
                if (_enum_GameType == GameType.Tutorial)
                    _tutorialTipsShown = new bool[16];

                #region match
                // Matches played are counted only when round 1 starts, so each match counts once
                // per player.
                if (_RoundNumber == 1)
                {
                    foreach (Player player in GetAllPlayers())
                    {
                        Records_SetMatchesPlayed(player);
                    }
                }
                #endregion

                #region player
                foreach (Player player in GetAllPlayers())
                {
                    player.m_BonusBlocks = 0;

                    //Reset round points
                    player.m_roundStats.Reset();

                    player.m_lastCard_Called = false;

                    player.m_lastCard_Pattern.Clear();

                    // Each player's match score is saved before the round, so points gained during
                    // the round can be measured against it.
                    player.m_matchScoreLastRound = player.m_matchStats.Score;

                    player.m_eliminated = false;

                    Records_SetRoundsPlayed(player);
                }
                #endregion
                #region team
                //reset team scores for the round
                _blueTeamScore_ThisRound = 0;

                _redTeamScore_ThisRound = 0;

                _blueTeam_PointsAdded = 0;

                _redTeam_PointsAdded = 0;
                #endregion

                #region records
                // Saving runs after the played counters above have been incremented, so the stored
                // stats already include this round and, in round 1, this match.
                PlayerStats_Save();
                #endregion

                #region last card
                this._numLastCardsThisRound = 0;

                _Rumbles.Clear();
                this._tallyFadeTextCards.Clear();

                // The last-card state is cleared to match Reset_NewGame, and the last-card timer
                // goes back to zero.
                Server._lastCardPlayedBy = 0;

                this._lastCardTimer = new TimeSpan();

                _LastCardButtons.Clear();

                Server._LastCardCalled = false;
                this._ShowLastCardButtons = false;
                #endregion

                #region hud
                _fadeTextQueue.Clear();
                #endregion

                #region draw queues
                _PlayerOfJoker = null;
                this._tallySwitchOn = false;
                #endregion
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion

        #region records
        /// <summary>
        /// Each Records_Set counter adds 1 to one profile statistic. A null player throws inside
        /// try, so the error is logged and nothing changes.
        /// </summary>
        void Records_SetRoundsPlayed(Player player)
        {
            try
            {
                player.m_profileStats.Rounds_Played++;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        void Records_SetRoundsWon(Player player)
        {
            try
            {
                player.m_profileStats.Rounds_Won++;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        void Records_SetMatchesPlayed(Player player)
        {
            try
            {
                player.m_profileStats.Matches_Played++;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        void Records_SetMatchesWon(Player player)
        {
            try
            {
                player.m_profileStats.Matches_Won++;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        void Records_SetLastCardsPlayed(Player player)
        {
            try
            {
                player.m_profileStats.LastCard_Played++;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        void Records_SetLastCardsWon(Player player)
        {
            try
            {
                player.m_profileStats.LastCard_Won++;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Records a last-card call speed for both the match best and the profile best, and returns
        /// the milliseconds used. A milliseconds value of zero or less is replaced by the time
        /// since _lastCardTimer: a timer at 10.0 s and game time at 11.25 s gives 1250. A call that
        /// beats both bests adds 2 to RecordsBroken.
        /// </summary>
        int Records_SetFastestLastCardCalled(Player player, GameTime gameTime, int milliseconds)
        {
            try
            {
                // The match-level best is checked first and computes the same elapsed time from
                // the same inputs on its own.
                Records_Match_SetFastestLastCardCalled(player, gameTime, milliseconds);

                TimeSpan timeSpanDiff = gameTime.TotalGameTime.Subtract(_lastCardTimer);

                if (milliseconds <= 0)
                    milliseconds = Player.TimeSpanToMilliseconds(timeSpanDiff);

                // A stored best of 0 means none is set yet, so the first call always sets the
                // match-stat fastest time.
                if (milliseconds < player.m_matchStats.FastestLastCard || player.m_matchStats.FastestLastCard == 0)
                    player.m_matchStats.FastestLastCard = milliseconds;

                // Custom stats never touch the profile. The call is shown as a no-record call with
                // its speed.
                if (_enum_statsType == StatsType.Custom)
                {
                    player.m_newRecord.type = Player.NewRecordType.LastCard_NoRecord;
                    player.m_newRecord.started = gameTime.TotalGameTime;
                    player.m_lastCardCallSpeed = milliseconds;
                    return milliseconds;
                }

                // A profile fastest call of 0 counts as unset, so the first call sets a record.
                if (Player.MillisecondsToTimeSpan(player.m_profileStats.LastCard_FastestCall) == new TimeSpan() ||
                    milliseconds < player.m_profileStats.LastCard_FastestCall)
                {
                    player.m_profileStats.LastCard_FastestCall = milliseconds;
                    player.m_newRecord.type = Player.NewRecordType.LastCard;
                    player.m_newRecord.started = gameTime.TotalGameTime;

                    player.m_matchStats.RecordsBroken++;
                }
                else
                {
                    player.m_newRecord.type = Player.NewRecordType.LastCard_NoRecord;
                    player.m_newRecord.started = gameTime.TotalGameTime;

                    player.m_lastCardCallSpeed = milliseconds;
                }

                return milliseconds;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return 0;
        }
        /// <summary>
        /// Keeps the fastest last-card call of the whole match, and which player made it. A stored
        /// 0 counts as unset, so the first call always wins.
        /// </summary>
        int Records_Match_SetFastestLastCardCalled(Player player, GameTime gameTime, int milliseconds)
        {
            try
            {
                TimeSpan timeSpanDiff = gameTime.TotalGameTime.Subtract(_lastCardTimer);

                if (milliseconds <= 0)
                    milliseconds = Player.TimeSpanToMilliseconds(timeSpanDiff);

                if (Player.MillisecondsToTimeSpan(Match.m_fastestLastCard) == new TimeSpan() ||
                    milliseconds < Match.m_fastestLastCard)
                {
                    Match.m_fastestLastCard = milliseconds;
                    Match.m_fastestLastCard_Player = player;
                    player.m_newRecord.started = gameTime.TotalGameTime;

                    player.m_matchStats.RecordsBroken++;
                }

                return milliseconds;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return 0;
        }
        /// <summary>
        /// Stores the round's elapsed time as the player's fastest win when it beats the profile
        /// best. Untimed rounds (_RoundMinutes 0) and custom stats are skipped.
        /// </summary>
        void Records_SetFastestRoundWon(Player player, GameTime gameTime)
        {
            try
            {
                if (_RoundMinutes == 0)
                    return;

                if (_enum_statsType == StatsType.Custom)
                    return;

                int minutes = 0;
                int seconds = 0;

                // The elapsed time is the round length in seconds minus the time left. For
                // example, 5 minutes with 170 left gives 130, which is 2 minutes 10 seconds. An
                // elapsed time of zero or less stays at 0:00.
                if (60 * _RoundMinutes - _RoundTimeLeft > 0)
                    minutes = (60 * _RoundMinutes - _RoundTimeLeft) / 60;

                if (60 * _RoundMinutes - _RoundTimeLeft > 0)
                    seconds = (60 * _RoundMinutes - _RoundTimeLeft) % 60;

                TimeSpan timeSpanRound = new TimeSpan(0, 0, minutes, seconds);

                // A stored zero counts as no record, so the first win is always stored.
                if (Player.MillisecondsToTimeSpan(player.m_profileStats.Rounds_FastestWin) == new TimeSpan() ||
                    (timeSpanRound < Player.MillisecondsToTimeSpan(player.m_profileStats.Rounds_FastestWin)))
                    player.m_profileStats.Rounds_FastestWin = Player.TimeSpanToMilliseconds(timeSpanRound);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// The same rule applies to a whole match, with the time taken from Server._totalMatchTime
        /// in seconds: 754 becomes 12 minutes 34 seconds. This is skipped when rounds are untimed
        /// or stats are custom.
        /// </summary>
        void Records_SetFastestMatchWon(Player player)
        {
            try
            {
                if (_RoundMinutes == 0)
                    return;

                if (_enum_statsType == StatsType.Custom)
                    return;

                int minutes = 0;
                int seconds = 0;

                if (Server._totalMatchTime > 0)
                {
                    minutes = Server._totalMatchTime/ 60;
                    seconds = Server._totalMatchTime % 60;
                }

                TimeSpan timeSpanMatch = new TimeSpan(0, 0, minutes, seconds);

                if (Player.MillisecondsToTimeSpan(player.m_profileStats.Matches_FastestWin) == new TimeSpan() ||
                    (timeSpanMatch < Player.MillisecondsToTimeSpan(player.m_profileStats.Matches_FastestWin)))
                    player.m_profileStats.Matches_FastestWin = Player.TimeSpanToMilliseconds(timeSpanMatch);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion

        #region get records
        /// <summary>
        /// Each getter returns one profile statistic. A null player is logged and gives 0.
        /// </summary>
        int Records_GetRoundsWon(Player player)
        {
            try
            {

                return player.m_profileStats.Rounds_Won;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return 0;
            }
        }
        int Records_GetRoundsPlayed(Player player)
        {
            try
            {
                return player.m_profileStats.Rounds_Played;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return 0;
            }
        }
        int Records_GetMatchesWon(Player player)
        {
            try
            {
                return player.m_profileStats.Matches_Won;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return 0;
            }
        }
        int Records_GetMatchesPlayed(Player player)
        {
            try
            {
                return player.m_profileStats.Matches_Played;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return 0;
            }
        }
        int Records_GetLastCardsWon(Player player)
        {
            try
            {
                return player.m_profileStats.LastCard_Won;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return 0;
            }
        }
        int Records_GetLastCardsPlayed(Player player)
        {
            try
            {
                return player.m_profileStats.LastCard_Played;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return 0;
            }
        }
        /// <summary>
        /// Stored milliseconds are turned back into a TimeSpan. An error gives a zero TimeSpan, the
        /// same value used for "no record".
        /// </summary>
        public TimeSpan Records_GetLastCardFastestCall(Player player)
        {
            try
            {
                return Player.MillisecondsToTimeSpan(player.m_profileStats.LastCard_FastestCall);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return new TimeSpan();
            }
        }
        TimeSpan Records_GetFastestRound(Player player)
        {
            try
            {
                return Player.MillisecondsToTimeSpan(player.m_profileStats.Rounds_FastestWin);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return new TimeSpan();
            }
        }
        TimeSpan Records_GetFastestMatch(Player player)
        {
            try
            {
                return Player.MillisecondsToTimeSpan(player.m_profileStats.Matches_FastestWin);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
                return new TimeSpan();
            }
        }
        #endregion
        #endregion
        #endregion

        #region Updates
        /// <summary>
        /// Advances every card sprite each frame and passes each card's events to
        /// Handle_CardEvents. Everything is skipped while the deck is missing, the game is halted,
        /// or the host's Draw has set _waitingForConsole, so cards freeze during a stall.
        /// </summary>
        void Update_Deck(GameTime gameTime, TimeSpan elapsedTime)
        {
            try
            {
                if (_deck != null && !Server.GameHalted && !Server._waitingForConsole)
                {
                    foreach (Cards card in _deck._cards)
                    {
                        // At tally and round over, every visible face-down card is turned up so
                        // the remaining hands can be seen.
                        if (_enum_gameState == GameState.TallyPoints || _enum_gameState == GameState.RoundOver)
                        {
                            if (card.visible && !card.faceUp)
                                card.faceUp = true;
                        }

                        // The deck is passed by ref, so a card's update works on the deck field
                        // itself rather than a separate reference.
                        Handle_CardEvents(gameTime, card.UpdateSprite(gameTime, elapsedTime, ref _deck), card);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
    }
}
