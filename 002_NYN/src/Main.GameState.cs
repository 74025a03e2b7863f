/*
 * Drives one console's round flow every frame, plus the input and rule checks around it.
 * Update_GameState first does shared per-frame work: deck animation, a one-shot controller rumble,
 * pause toggling, and game log and debug packet log scrolling. It then runs the stage named by
 * _enum_gameState: shuffling, a high-card draw that supplies the dealer and dealing direction, the
 * deal, play, tallying and the round or match summaries. Several stages only add a named timed
 * GameQueue, guarded by QueueExists so repeated frames add it once, and never set _enum_gameState
 * themselves. Server._deckSeed must be positive before any shuffle and grows by 37 before each
 * reshuffle; the remaining methods cover summary sorting, trial screens, pausing, admitting
 * joining consoles, match-over and lowest-score winner rules and stepwise AI suit choice, each
 * logging and swallowing its own exceptions.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using EZFX;

using Point = Microsoft.Xna.Framework.Point;

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        /// <summary>
        /// Called once per frame. Housekeeping runs first, then only the case for the current
        /// stage. Any exception is written by SharedCode.Error.Write_Ex and swallowed, so the rest
        /// of that frame's work is skipped and the next frame simply tries again from the same
        /// stage.
        /// </summary>
        private void Update_GameState(GameTime gameTime)
        {
            try
            {
                // elapsedTime is the time since the last frame and feeds the tally and fade text
                // animation. totalTime is the time since the game began and is used as a
                // timestamp, as the pause time and the player time-limit start.
                TimeSpan elapsedTime = gameTime.ElapsedGameTime;
                TimeSpan totalTime = gameTime.TotalGameTime;
                // The deck is advanced before any stage check, so the moving-card counters read
                // below (_cardMoving, _numCardsMoving, _DealCardsMoving) reflect this frame.
                Update_Deck(gameTime, elapsedTime);
                if (_rocketTrail != null)
                {
                    _rocketTrail.Update(SharedCode.Shared.mGameTime);
                }
                // _enum_locationToSetRumble works as a one-shot request, with Pile meaning "none".
                // A player location queues one rumble on that player's controller, and the reset
                // to Pile right after keeps it from being queued again next frame.
                if (_enum_locationToSetRumble != Globals.Location.Pile)
                {
                    PlayerIndex playerIndex = GetPlayerIndexForIndex(Globals.GetIndexForLocation(_enum_locationToSetRumble));
                    _Rumbles.Add(new Rumble(playerIndex, Vector2.One, Rumble.Internval.Milliseconds, 75, Rumble.OrderType.sequential));
                    _enum_locationToSetRumble = Globals.Location.Pile;
                }
                // Start is not read while the loading screen is up, so the game cannot be paused
                // during loading.
                if (!_ShowLoading)
                {
                    Toggle_PauseMenu(totalTime);
                }
                // Pause menu input is handled here, but the stage switch below still runs while
                // paused. Stages that must stop test Server.GameHalted, which PauseGame ties to
                // the pause only in local sessions.
                if (_GamePaused)
                {
                    HandleInput_PauseMenu(gameTime);
                }
                Update_GameLogPosition(gameTime);
                HandleInput_GameLog();
                // Debug packet log scrolling uses the same stick buttons as the round summary
                // sort, so it is only read when _showDebug is on.
                if (_showDebug)
                {
                    Update_PacketLogPosition();
                }
                switch (_enum_gameState)
                {

                    // Waits until a positive seed exists. Once it does, a fresh deck is made and a
                    // four-second "ShuffleCards" queue is added, and QueueExists keeps later
                    // frames from adding another. Without a seed, only the host creates one;
                    // clients keep waiting for it.
                    case GameState.InitializeSprites:
                        {
                            #region ShuffleCards

                            if (!QueueExists("ShuffleCards"))
                            {
                                // Throughout this switch, a _deckSeed above zero means "the seed
                                // is known"; zero or below means shuffling must not happen yet.
                                if (Server._deckSeed > 0)
                                {
                                    _deck = Deck.GetNewDeck();
                                    _deck._cardMoving = null;
                                    if (_deck != null)
                                    {
                                        _GameQueues.Add(new GameQueue("ShuffleCards", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 4, 1, null));
                                    }
                                }
                                else if (_networkHelper.NetworkSession.IsHost && !_networkHelper.ServerMessages.MessageExists(NetworkMessage.MessageType.DeckSeed))
                                {
                                    GenerateRandomSeed();
                                    GenerateLastCard_Pattern();
                                }
                            }

                            #endregion
                        }break;
                    // Does its work only while the loading screen is shown. Example: seed 100
                    // becomes 137, the deck is shuffled with 137, and the stage moves to
                    // ShuffleCards_End within the same frame.
                    case GameState.ShuffleCards:
                        {
                            #region ShuffleCards

                            if (_ShowLoading == true)
                            {
                                Server._deckSeed = Server._deckSeed + 37;
                                _deck.ShuffleAllCards(Server._deckSeed);
                                _enum_gameState = GameState.ShuffleCards_End;
                            }

                            #endregion
                        }break;
                    // Adds a 100 millisecond "InitializeHighCard" queue once. While the game is
                    // halted, nothing is queued and the stage waits.
                    case GameState.ShuffleCards_End:
                        {
                            #region ShuffleCards_End

                            if (!Server.GameHalted)
                            {
                                if (!QueueExists("InitializeHighCard"))
                                {
                                    _GameQueues.Add(new GameQueue("InitializeHighCard", gameTime.TotalGameTime, SharedCode.Shared.Interval.Milliseconds, 100, 1, null));

                                }
                            }

                            #endregion
                        }break;
                    // Waits until no storage load is pending and the seed is known. The setup
                    // block runs only while no "CreateHighCard" queue exists, and it adds that
                    // queue itself, so the round counter goes up once per entry to this stage and
                    // not once per frame.
                    case GameState.InitializeHighCard:
                        {
                            #region InitializeHighCard

                            if (!_storageDevice_LoadRequested)
                            {
                                if (Server._deckSeed > 0)
                                {
                                    if (!QueueExists("CreateHighCard"))
                                    {
                                        _ShowLoading = false;
                                        // The current track is stopped immediately before the
                                        // gameplay track starts, so the two never overlap.
                                        Sound_StopMusic(AudioStopOptions.Immediate);
                                        Sound_StartMusic(_music_gameplayFile);
                                        // The increment must come before the _RoundNumber == 1
                                        // test below, so the caption queue is added only when
                                        // entering the first round.
                                        _RoundNumber++;
                                        Reset_NewRound();
                                        Initialize_LastCardDifficulty();
                                        // Per-player card counts and any leftover cards from the
                                        // previous round are cleared before the high-card deck is
                                        // built.
                                        Deck.PlayerCardCounts.Clear();
                                        if (_deck != null)
                                        {
                                            _deck._cards.Clear();
                                        }
                                        if (_RoundNumber == 1)
                                        {
                                            _GameQueues.Add(new GameQueue("ShowHighCardCaption", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 2, 1, null));
                                        }
                                        _GameQueues.Add(new GameQueue("CreateHighCard", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 2, 1, null));
                                    }
                                }
                            }

                            #endregion
                        }break;
                    // Builds a fresh deck, advances the seed, shuffles and deals the high card. If
                    // GetNewDeck returns null, nothing changes and the same attempt repeats on the
                    // next frame.
                    case GameState.CreateHighCard:
                        {
                            #region CreateHighCard

                            SetTutorial_Tip(TutorialTips.Highcarding);
                            _deck = Deck.GetNewDeck();
                            if (_deck != null)
                            {
                                _ShowLoading = false;
                                _deck._cardMoving = null;
                                Server._deckSeed = Server._deckSeed + 37;
                                _deck.ShuffleAllCards(Server._deckSeed);
                                _deck.HighCard(true);
                                // Disabling gameplay input here is what makes the Play stage run
                                // its ready handshake again for this round.
                                Server._EnableGameplayInput = false;
                                // Every gamer with a Player is marked not ready, so Play waits
                                // until each console reports ready after the deal. Gamers whose
                                // Tag is still null are skipped.
                                foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                                {
                                    if (networkGamer.Tag != null)
                                    {
                                        (networkGamer.Tag as Player).m_clientConsoleReady = false;
                                    }
                                }

                                _enum_gameState = GameState.DisplayHighCard;
                            }

                            #endregion
                        }break;
                    // The first frame adds a one-second "CheckHighCard" queue. Later frames, once
                    // no card is moving, show a "Dealer" caption over the dealer's seat.
                    // FadeTextExists keeps it to one caption at a time, and none is shown while
                    // halted.
                    case GameState.DisplayHighCard:
                        {
                            #region DisplayHighCard

                            if (!QueueExists("CheckHighCard"))
                            {
                                _GameQueues.Add(new GameQueue("CheckHighCard", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1, null));

                            }
                            else
                            {
                                if (_deck._cardMoving == null)
                                {
                                    if (!FadeTextExists("Dealer"))
                                    {
                                        if (!Server.GameHalted)
                                        {
                                            _fadeTextQueue.Add(new FadeText(2, 0, 25, "Dealer", Color.White, GetPlayerForIndex(_deck._dealer).GetCaptionPosition(), gameTime, _captionFontSize, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center, new object[0]));

                                        }
                                    }
                                }
                            }

                            #endregion
                        }break;
                    // Waits until no card is moving. The log gets a leading blank entry when it is
                    // empty. The round header and the dealer's direction line, for example "ROUND
                    // 2" and "<name> deals clockwise", are written in the same block that adds
                    // "PrepForDeal", so they appear once per entry.
                    case GameState.CheckHighCard:
                        {
                            #region CheckHighCard

                            if (_deck._cardMoving == null)
                            {
                                if (_LogTextLines.Count() == 0)
                                {
                                    _LogTextLines.Add(new LogTextLine(new LogTextPair("", Color.White)));
                                }
                                
                                if (!QueueExists("PrepForDeal"))
                                {
                                    _GameQueues.Add(new GameQueue("PrepForDeal", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1, null));
                                    _LogTextLines.Add(new LogTextLine(new LogTextPair("ROUND " + _RoundNumber, Color.Silver)));
                                    _LogTextLines.Add(new LogTextLine(new LogTextPair(GetPlayerForIndex(_deck._dealer).m_name + " deals " + (_deck._clockwise ? "clockwise" : "counterclockwise"), Color.Yellow)));
                                }
                                
                            }

                            #endregion
                        }break;
                    // Replaces the high-card deck with a fresh one for the deal. The dealer and
                    // direction decided by the high card are copied from the old deck. The seed is
                    // advanced and the cards shuffled before moving to DrawRoundNumber.
                    case GameState.PrepForDeal:
                        {
                            #region PrepForDeal

                            if (Server._deckSeed > 0)
                            {
                                // The old deck is kept in a local because _deck is cleared and
                                // replaced below, while its _clockwise and _dealer are still
                                // needed after the new deck exists.
                                Deck deck = _deck;
                                if (_deck != null)
                                {
                                    if (_deck._cards != null)
                                    {
                                        _deck._cards.Clear();
                                        _deck._cards = null;
                                    }
                                    _deck._cardMoving = null;
                                    _deck = null;
                                }
                                _deck = Deck.GetNewDeck();
                                if (_deck != null)
                                {
                                    _deck._clockwise = deck._clockwise;
                                    _deck._dealer = deck._dealer;
                                    Server._deckSeed = Server._deckSeed + 37;
                                    _deck.ShuffleAllCards(Server._deckSeed);
                                    _enum_gameState = GameState.DrawRoundNumber;
                                }
                            }

                            #endregion
                        }break;
                    // Adds a one-second "Deal" queue once and then waits.
                    case GameState.DrawRoundNumber:
                        {
                            #region DrawRoundNumber

                            if (!QueueExists("Deal"))
                            {
                                _GameQueues.Add(new GameQueue("Deal", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1, null));
                            }

                            #endregion
                        }break;
                    // Deals only with a deck, a known seed and an unhalted game. The current seed
                    // is used without adding 37, and the state moves to Play in the same frame.
                    case GameState.Deal:
                        {
                            #region Deal

                            SetTutorial_Tip(TutorialTips.Dealing);
                            if ((_deck != null && Server._deckSeed > 0) && !Server.GameHalted)
                            {
                                _deck.ShuffleAndResetCards(Server._deckSeed);
                                _deck.DealCards_Round(this);
                                // The per-player turn timer starts when the cards are dealt.
                                // Update_PlayerTimeLimit only runs once this start time is set.
                                _TimeLimit_Player_StartTime = totalTime;
                                // A round limit of zero or less means the round is untimed.
                                // Otherwise the round clock starts now; for example, _RoundMinutes
                                // of 3 sets _RoundTimeLeft to 180.
                                if (_RoundMinutes > 0)
                                {
                                    _TimeLimit_RoundLimit_CurrentTime = totalTime;
                                    _RoundTimeLeft = 60 * _RoundMinutes;
                                }
                                _enum_gameState = GameState.Play;
                            }

                            #endregion
                        }break;
                    // Has two phases keyed on Server._EnableGameplayInput. While it is false,
                    // consoles run a ready handshake after the deal. While it is true, the actual
                    // turn logic runs.
                    case GameState.Play:
                        {
                            #region Play

                            if (!Server._EnableGameplayInput)
                            {
                                // Once all deal animations have finished, each local player is
                                // marked ready and its controller state equalized.
                                // _ClientReadyStateSent makes this happen once per handshake; the
                                // flag is cleared after input is enabled.
                                if (((_deck._DealCardsMoving == 0 && _deck._numCardsMoving == 0) && !Server._ClientReadyStateSent))
                                {
                                    foreach (LocalNetworkGamer networkGamer in _networkHelper.NetworkSession.LocalGamers)
                                    {
                                        if (networkGamer.Tag != null)
                                        {
                                            (networkGamer.Tag as Player).m_clientConsoleReady = true;
                                            (networkGamer.Tag as Player).m_controllerState.EqualizeStates();
                                        }
                                    }
                                    Server._ClientReadyStateSent = true;
                                }
                                // The host decides when play starts. In a network session, a gamer
                                // with a Player that is not ready blocks the start, while gamers
                                // without a Tag do not. When every player is ready, a reliable
                                // EnableGameplay message is added and joining is closed. A local
                                // session simply enables input directly.
                                if (_networkHelper.NetworkSession.IsHost)
                                {
                                    if (_enum_sessionType == SessionType.network)
                                    {
                                        bool readyToStart = true;
                                        foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                                        {
                                            if (networkGamer.Tag != null)
                                            {
                                                (networkGamer.Tag as Player).m_controllerState.EqualizeStates();
                                                if ((networkGamer.Tag as Player).m_clientConsoleReady == false)
                                                {
                                                    readyToStart = false;
                                                }
                                            }
                                        }
                                        if (readyToStart == true)
                                        {
                                            _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.EnableGameplay, 0, SendDataOptions.Reliable, true));
                                            _networkHelper.NetworkSession.AllowJoinInProgress = false;
                                        }
                                    }
                                    else
                                    {
                                        Server._EnableGameplayInput = true;
                                    }
                                }
                            }
                            else
                            {
                                // Clearing the flag lets the ready handshake run again the next
                                // time CreateHighCard disables input.
                                Server._ClientReadyStateSent = false;
                                if (_GamePaused == false)
                                {
                                    Update_FirePlume(gameTime);
                                }
                                // All turn logic pauses while the game is halted, the server waits
                                // for a console, or a joining console is still synchronizing.
                                if (!(Server.GameHalted || Server._waitingForConsole || JoiningGamers.IsConsoleSynchronizing))
                                {
                                    // Only the host of a network game with Custom stats reopens
                                    // joining during play. It is closed again by the ready
                                    // handshake, by TallyPoints and by ProcessJoiningConsoles
                                    // before a join.
                                    if (((_enum_statsType == StatsType.Custom && _enum_sessionType == SessionType.network) && _networkHelper.NetworkSession.IsHost))
                                    {
                                        _networkHelper.NetworkSession.AllowJoinInProgress = true;
                                    }
                                    // After a last-card call, only the host resolves the end of
                                    // it, and only once someone has actually played
                                    // (_lastCardPlayedBy above zero). Without a call, the turn
                                    // time limit runs only when its start time is set and the
                                    // last-card buttons are hidden.
                                    if (Server._LastCardCalled)
                                    {
                                        if (Server._lastCardPlayedBy > 0)
                                        {
                                            if (_networkHelper.NetworkSession.IsHost)
                                            {
                                                HandleEvent_LastCardEnded(gameTime);
                                            }
                                        }
                                    }
                                    else if ((_TimeLimit_Player_StartTime != default(TimeSpan) && !_ShowLastCardButtons) && _enum_gameState == GameState.Play)
                                    {
                                        Update_PlayerTimeLimit(gameTime);
                                    }
                                    // Fade texts are animated here only during unhalted play, and
                                    // hidden ones are skipped.
                                    if (_fadeTextQueue != null)
                                    {
                                        foreach (FadeText fadeText in _fadeTextQueue)
                                        {
                                            if (!fadeText.m_hidden)
                                            {
                                                fadeText.Update(gameTime, elapsedTime);
                                            }
                                        }
                                    }
                                    // The winner check waits until no card is moving. When someone
                                    // has won, the fire sound cues are stopped, the cards are
                                    // flipped and sorted, and the stage moves to TallyPoints.
                                    if (((_deck._cardMoving == null && _deck._numCardsMoving == 0)))
                                    {
                                        if (CheckForWinner(gameTime))
                                        {
                                            foreach (Player player in GetAllPlayers())
                                            {
                                                // Player indices start at 1 and the cue array at 0,
                                                // so player 1 uses m_cueFire[0]. Index 0 and indices
                                                // past the array are skipped; for example, with four
                                                // slots, player 5 is ignored.
                                                if ((((player.m_index - 1) < _sound.m_cueFire.Length && player.m_index > 0)) && _sound.m_cueFire[(player.m_index - 1)] != null)
                                                {
                                                    _sound.m_cueFire[(player.m_index - 1)].Stop(AudioStopOptions.Immediate);
                                                    // The cue is disposed and its slot set to null, so
                                                    // later code sees no cue rather than a disposed one.
                                                    _sound.m_cueFire[(player.m_index - 1)].Dispose();
                                                    _sound.m_cueFire[(player.m_index - 1)] = null;
                                                }
                                            }
                                            _deck.FlipAllCards();
                                            SortAllPlayersCards();
                                            _enum_gameState = GameState.TallyPoints;
                                        }

                                        // Tutorial tips are checked only during quiet play:
                                        // nothing is moving or being dealt and no fade text is
                                        // pending. A true result from SetTutorial_Tip returns from
                                        // Update_GameState at once, so the checks run in order and
                                        // the first true result ends the frame.
                                        if (_enum_GameType == GameType.Tutorial)
                                        {
                                            if (((((_enum_gameState == GameState.Play && !Server.GameHalted) && (_deck._cardMoving == null && _deck._numCardsMoving == 0) && 
                                                (_deck._DealCardsMoving == 0 && _fadeTextQueue.Count == 0)))))
                                            {
                                                // The playing and drawing tips apply only on a local
                                                // player's plain turn, with no joker choice pending,
                                                // no active twos or fours, and no last card played.
                                                if (((Globals.IsIndexLocal(Server._turn) && _PlayerOfJoker == null && (_deck._numActiveTwos == 0 && _deck._numActiveFours == 0)) 
                                                    && Server._lastCardPlayedBy == 0))
                                                {
                                                    if (SetTutorial_Tip(TutorialTips.PlayingCards))
                                                    {
                                                        return;
                                                    }
                                                    // The && order means the DrawingCards tip is tried
                                                    // only when the player has no playable card.
                                                    if ((GetPlayableCards(Server._turn).Count == 0 && SetTutorial_Tip(TutorialTips.DrawingCards)))
                                                    {
                                                        return;
                                                    }
                                                }
                                                if (Server._lastCardPlayedBy > 0)
                                                {
                                                    if (SetTutorial_Tip(TutorialTips.LastCard))
                                                    {
                                                        return;
                                                    }
                                                }
                                                // The WildMode tip concerns the first player with
                                                // three or more bonus blocks. The loop ends at that
                                                // player whether the tip was set (return) or not
                                                // (break).
                                                foreach (Player player in GetAllPlayers())
                                                {
                                                    if (player.m_BonusBlocks >= 3)
                                                    {
                                                        if (!SetTutorial_Tip(TutorialTips.WildMode))
                                                        {
                                                            break;
                                                        }
                                                        return;
                                                    }
                                                }
                                               
                                            }
                                        }
                                    }
                                }
                            }

                            #endregion
                        }break;
                    // The Scoring tip is set only while no "RoundOver" or "MatchOver" queue exists
                    // and neither the times-up nor the round-over texture is showing. The host
                    // closes joining for the whole tally.
                    case GameState.TallyPoints:
                        {
                            #region TallyPoints

                            if (((!QueueExists("RoundOver") && !QueueExists("MatchOver")) && (!_ShowTimesUpTexture && !_ShowRoundOverTexture))) { SetTutorial_Tip(TutorialTips.Scoring); }
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                _networkHelper.NetworkSession.AllowJoinInProgress = false;
                            }
                            if (Server.GameHalted == false)
                            {
                                // With _tallySwitchOn, the existing tally is animated under the
                                // same quiet conditions as the tip. Without it, and with no
                                // round-end or match-end queue, CreateCardTally is called.
                                if (_tallySwitchOn)
                                {
                                    if ((!QueueExists("RoundOver") && !QueueExists("MatchOver")) && (!_ShowTimesUpTexture && !_ShowRoundOverTexture))
                                    {
                                        Update_CardTally(gameTime, elapsedTime);
                                    }
                                }
                                else if (!QueueExists("RoundOver") && !QueueExists("MatchOver"))
                                {
                                    // Only the host makes the seed and last-card pattern for the
                                    // next round, using the same calls as the first round.
                                    if (_networkHelper.NetworkSession.IsHost)
                                    {
                                        GenerateRandomSeed();
                                        GenerateLastCard_Pattern();
                                    }
                                    CreateCardTally(gameTime);
                                }
                            }

                            #endregion
                        }break;
                    // Reads the sort-column input every frame, but updates the summary only once
                    // both the times-up and round-over textures are gone.
                    case GameState.RoundOver:
                        {
                            #region RoundSummary

                            HandleInput_RoundSummary();
                            if (((_ShowTimesUpTexture == false && _ShowRoundOverTexture == false)))
                            {
                                Update_RoundSummary(gameTime);
                            }

                            #endregion
                        }
                        break;
                    // Handled the same way as RoundOver.
                    case GameState.RoundOver_MatchOver:
                        {
                            #region RoundSummary

                            HandleInput_RoundSummary();
                            if (((_ShowTimesUpTexture == false && _ShowRoundOverTexture == false)))
                            {
                                Update_RoundSummary(gameTime);
                            }

                            #endregion
                        }break;
                    // Unlike the two cases above, no sort-column input is read here; only the
                    // summary is updated once the textures are gone.
                    case GameState.MatchOver:
                        {
                            #region MatchOver

                            if (((_ShowTimesUpTexture == false && _ShowRoundOverTexture == false)))
                            {
                                Update_RoundSummary(gameTime);
                            }

                            #endregion
                        }break;
                }
            }
            catch (Exception e)
            {
                // Logging without rethrowing keeps the game loop running after a failed stage.
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Player one's thumbsticks step the summary sort column, wrapping at the ends. Left from
        /// Score goes to LastCardPercentage, and right from LastCardPercentage goes to Score. This
        /// relies on Score and LastCardPercentage being the lowest and highest values used, with
        /// the columns between them stepped by one. Left is checked first, and the click sound
        /// plays on every accepted press.
        /// </summary>
        private void HandleInput_RoundSummary()
        {
            try
            {
                #region 360 input
                if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickLeft))
                {
                    if (_enum_RoundSummarySortColumn > Main.RoundSummarySortColumns.Score)
                    {
                        _enum_RoundSummarySortColumn--;
                    }
                    else if (_enum_RoundSummarySortColumn == Main.RoundSummarySortColumns.Score)
                    {
                        _enum_RoundSummarySortColumn = Main.RoundSummarySortColumns.LastCardPercentage;
                    }
                    _sound.Play("MenuClick2");
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickRight))
                {
                    if (_enum_RoundSummarySortColumn < Main.RoundSummarySortColumns.LastCardPercentage)
                    {
                        _enum_RoundSummarySortColumn = _enum_RoundSummarySortColumn + 1;
                    }
                    else if (_enum_RoundSummarySortColumn == Main.RoundSummarySortColumns.LastCardPercentage)
                    {
                        _enum_RoundSummarySortColumn = Main.RoundSummarySortColumns.Score;
                    }
                    _sound.Play("MenuClick2");
                }
                #endregion
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Debug scrolling through the sent and received packet logs. The left stick scrolls the
        /// sent log and the right stick the received log; only one of the four presses is handled
        /// per frame. The host shows server messages sent and client messages received, and a
        /// client shows the reverse.
        /// </summary>
        private void Update_PacketLogPosition()
        {
            try
            {
                // A scroll press holds the chosen position for 700 frames without any of the four
                // presses. When the hold counter reaches zero, the index snaps back to the newest
                // entry.
                int rate = 700;
                if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp))
                {
                    if (_networkHelper.NetworkSession.IsHost)
                    {
                        // Up moves toward the newest entry and stops at Count - 1.
                        if (_packetLogLineIndex_Sent < _networkHelper._serverMessagesSent.Count - 1)
                        {
                            _packetLogLineIndex_Sent++;
                        }
                    }
                    else
                    {
                        if (_packetLogLineIndex_Sent < _networkHelper._clientMessagesSent.Count - 1)
                        {
                            _packetLogLineIndex_Sent++;
                        }
                    }
                    _resetPacketLogLineIndex_Sent = rate;
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown))
                {
                    // Down stops at 20; for example, 21 becomes 20 and further presses do nothing.
                    // A snap to a short list can still leave the index below 20.
                    if (_packetLogLineIndex_Sent > 20)
                    {
                        _packetLogLineIndex_Sent--;
                    }
                    _resetPacketLogLineIndex_Sent = rate;
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp))
                {
                    if (_networkHelper.NetworkSession.IsHost)
                    {
                        if (_packetLogLineIndex_Received < _networkHelper._clientMessagesReceived.Count - 1)
                        {
                            _packetLogLineIndex_Received++;
                        }
                    }
                    else
                    {
                        if (_packetLogLineIndex_Received < _networkHelper._serverMessagesReceived.Count - 1)
                        {
                            _packetLogLineIndex_Received++;
                        }
                    }
                    _resetPacketLogLineIndex_Received = rate;
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown))
                {
                    if (_packetLogLineIndex_Received > 20)
                    {
                        _packetLogLineIndex_Received--;
                    }
                    _resetPacketLogLineIndex_Received = rate;
                }
                else
                {
                    // Both counters count down only on frames with none of the four presses.
                    // Scrolling one stick therefore also freezes the other log's countdown.
                    if (_resetPacketLogLineIndex_Sent > 0)
                    {
                        _resetPacketLogLineIndex_Sent--;
                    }
                    if (_resetPacketLogLineIndex_Received > 0)
                    {
                        _resetPacketLogLineIndex_Received--;
                    }
                }
                if (_networkHelper.NetworkSession.IsHost)
                {
                    if (_resetPacketLogLineIndex_Sent == 0)
                    {
                        // With an empty list, the snap sets the index to -1.
                        _packetLogLineIndex_Sent = _networkHelper._serverMessagesSent.Count - 1;
                    }
                    if (_resetPacketLogLineIndex_Received == 0)
                    {
                        _packetLogLineIndex_Received = _networkHelper._clientMessagesReceived.Count - 1;
                    }
                }
                else
                {
                    if (_resetPacketLogLineIndex_Sent == 0)
                    {
                        _packetLogLineIndex_Sent = _networkHelper._clientMessagesSent.Count - 1;
                    }
                    if (_resetPacketLogLineIndex_Received == 0)
                    {
                        _packetLogLineIndex_Received = _networkHelper._serverMessagesReceived.Count - 1;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// The D-pad pages the game log by six lines. Up adds 6 while that stays below Count() - 1,
        /// and otherwise clamps to the last index; with 20 lines, 10 goes to 16 and then to 19.
        /// Down subtracts 6 only while the index is above 6, so 10 becomes 4 but 5 stays 5.
        /// </summary>
        private void HandleInput_GameLog()
        {
            try
            {
                int recordsPerPage = 6;
                if (_State_PlayerOne.IsButtonPressed(Buttons.DPadUp))
                {
                    // The arrow in the pressed direction is shown yellow and the other white. Idle
                    // frames set both back to white while the hold counter runs.
                    _GameLog_DownArrowColor = Color.White;
                    _GameLog_UpArrowColor = Color.Yellow;
                    if (_gameLogLineIndex + recordsPerPage < _LogTextLines.Count() - 1)
                    {
                        _gameLogLineIndex += recordsPerPage;
                    }
                    else if (_gameLogLineIndex < _LogTextLines.Count() - 1)
                    {
                        _gameLogLineIndex = _LogTextLines.Count() - 1;
                    }
                    // A press holds the page for 400 idle frames. Once the counter is zero, every
                    // frame snaps the index to the last line.
                    _resetLogLineIndex = 400;
                }
                else if (_State_PlayerOne.IsButtonPressed(Buttons.DPadDown))
                {
                    _GameLog_DownArrowColor = Color.Yellow;
                    _GameLog_UpArrowColor = Color.White;
                    if (_gameLogLineIndex > recordsPerPage)
                    {
                        _gameLogLineIndex -= recordsPerPage;
                    }
                    _resetLogLineIndex = 400;
                }
                else if (_resetLogLineIndex > 0)
                {
                    _GameLog_DownArrowColor = Color.White;
                    _GameLog_UpArrowColor = Color.White;
                    _resetLogLineIndex--;
                }
                if (_resetLogLineIndex == 0)
                {
                    _gameLogLineIndex = _LogTextLines.Count() - 1;
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Input is ignored while the system Guide is open. A opens the marketplace and B exits the
        /// game.
        /// </summary>
        private void HandleInput_TrialOver()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                    {
                        ShowMarketplace();
                    }
                    else if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                    {
                        Exit();
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// The same as the trial-over screen, except that B only dismisses the notice instead of
        /// exiting.
        /// </summary>
        private void HandleInput_TrialFeatureDisabled()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    if (_State_PlayerOne.IsButtonPressed(Buttons.A))
                    {
                        ShowMarketplace();
                    }
                    else if (_State_PlayerOne.IsButtonPressed(Buttons.B))
                    {
                        _ShowTrialFeatureDisabled = false;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Start toggles the pause. Pausing preselects Tutorial, and unpausing closes the rules and
        /// controls screens so they do not reappear on the next pause. PauseGame then assigns the
        /// menu item again by match type.
        /// </summary>
        public void Toggle_PauseMenu(TimeSpan time)
        {
            try
            {
                if (_State_PlayerOne.IsButtonPressed(Buttons.Start))
                {
                    if (_GamePaused == false)
                    {
                        _enum_PauseMenuItem = PauseMenuItems.Tutorial;
                    }
                    else
                    {
                        _ShowRulesScreen = false;
                        _ShowControlsScreen = false;
                    }
                    PauseGame(!_GamePaused, time);

                }
                else if (Guide.IsVisible == true)
                {
                    // In team matches with Custom stats and joining open, GuestSignIn is chosen;
                    // in every other case, GuestSignIn is moved back to Tutorial.
                    if ((_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch))
                    {
                        if ((_enum_statsType == StatsType.Custom && _networkHelper.NetworkSession.AllowJoinInProgress == true))
                        {
                            _enum_PauseMenuItem = PauseMenuItems.GuestSignIn;
                        }
                        else
                        {
                            if (_enum_PauseMenuItem == PauseMenuItems.GuestSignIn)
                            {
                                _enum_PauseMenuItem = PauseMenuItems.Tutorial;
                            }
                        }
                    }
                    else
                    {
                        if (_enum_PauseMenuItem == PauseMenuItems.GuestSignIn)
                        {
                            _enum_PauseMenuItem = PauseMenuItems.Tutorial;
                        }
                    }

                    PauseGame(true, time);
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Returns true only when, for each remote gamer, the first gamer on that gamer's machine
        /// already has a Player tag. An empty remote list gives true, and so does an exception
        /// after it has been logged.
        /// </summary>
        private bool IsAllJoiningGamersAdded()
        {
            try
            {
                foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.RemoteGamers)
                {
                    if (!(networkGamer.Machine.Gamers[0].Tag is Player))
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            return true;
        }

        /// <summary>
        /// Lets at most one joining console move forward per call, and only at a quiet point in
        /// play. That means no last-card buttons or last-card play, no joker choice pending, a card
        /// on the pile, nothing moving, no active twos, no "EndmLastCardCalled" queue, and every
        /// joining gamer already has a Player. Gamers that have left are dropped first.
        /// </summary>
        private void ProcessJoiningConsoles()
        {
            try
            {
                JoiningGamers.ClearMissingGamers();

                if (JoiningGamers.Gamers.Count > 0 // there are players still joining
                    && _LastCardButtons.Count == 0 // not already showing last card buttons
                    && Server._lastCardPlayedBy <= 0 && !_ShowLastCardButtons && _PlayerOfJoker == null && _deck != null && _deck._cardOnPile != null && _deck._cardMoving == null && _deck._numCardsMoving == 0 && _deck._numActiveTwos == 0 
                    && !QueueExists("EndmLastCardCalled") && IsAllJoiningGamersAdded())
                {
                    // Synchronization takes priority over initialization, and each started action
                    // returns at once, so one gamer's step is taken per frame.
                    JoiningGamers.JoiningGamer nextGamer;

                    // Look for a gamer that needs an update

                    nextGamer = JoiningGamers.GetNextGamer((int)JoiningGamers.TimerType.SynchReady, JoiningGamers.GamerState.PendingSync);
                    if (nextGamer != null)
                    {
                        // ok to start a console sync
                        NetworkSession_SynchronizeJoiningConsole(nextGamer.m_gamer, true);
                        JoiningGamers.SetState(nextGamer.m_gamer, JoiningGamers.GamerState.Synchronizing);
                        return;
                    }

                    // Look for a gamer that needs to be added to the session

                    nextGamer = JoiningGamers.GetNextGamer((int)JoiningGamers.TimerType.InitInProgress, JoiningGamers.GamerState.PendingInit);
                    if (nextGamer != null)
                    {
                        // Joining is closed before initialization and stays closed even if
                        // NetworkSession_InitializeJoiningConsole fails. A failed gamer stays
                        // PendingInit and is tried again on a later call.
                        _networkHelper.NetworkSession.AllowJoinInProgress = false;

                        // ok to initialize them
                        if (NetworkSession_InitializeJoiningConsole(nextGamer.m_gamer) == true)
                        {
                            JoiningGamers.SetState(nextGamer.m_gamer, JoiningGamers.GamerState.Initializing);
                        }
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Static, so other code can pause without an instance. Each call resets the pause menu
        /// selection: GuestSignIn for team matches, Tutorial otherwise. Only local sessions halt
        /// the server with the pause; in network sessions Server.GameHalted is left as it is. The
        /// pause time is recorded only when pausing, and the fire plume rectangle is reset on every
        /// call.
        /// </summary>
        public static void PauseGame(bool paused, TimeSpan time)
        {
            try
            {
                _GamePaused = paused;
                if ((_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch))
                {
                    _enum_PauseMenuItem = PauseMenuItems.GuestSignIn;
                }
                else
                {
                    _enum_PauseMenuItem = PauseMenuItems.Tutorial;
                }
                if (_enum_sessionType == SessionType.local)
                {
                    Server.GameHalted = _GamePaused;
                }
                if (_GamePaused)
                {
                    _pauseTime = time;
                }
                _menuFirePlumeRectangle = default(Rectangle);
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// The first player's team decides the mode. With Team.None, the match ends when any single
        /// player's rounds won reach _RoundsToWinMatch. Otherwise, rounds won are summed per team;
        /// for example, with a target of 3, red players with 1 and 2 wins make 3 and end the match.
        /// Players outside Red and Blue do not count in team mode. An empty player list throws, is
        /// logged, and gives false.
        /// </summary>
        private bool IsMatchOver()
        {
            try
            {
                if (GetAllPlayers()[0].m_team == Player.Team.None)
                {
                    foreach (Player player in GetAllPlayers())
                    {
                        if (player.m_roundsWon >= _RoundsToWinMatch)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    int red = 0;
                    int blue = 0;
                    foreach (Player player in GetAllPlayers())
                    {
                        if (player.m_team == Player.Team.Red)
                        {
                            red = red + player.m_roundsWon;
                        }
                        else if (player.m_team == Player.Team.Blue)
                        {
                            blue = blue + player.m_roundsWon;
                        }
                    }
                    if (blue >= _RoundsToWinMatch)
                    {
                        return true;
                    }
                    else if (red >= _RoundsToWinMatch)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            return false;
        }

        /// <summary>
        /// The winner is the player with the lowest m_score, with -1 marking that no score has been
        /// seen yet. The strict &lt; keeps the first of tied players; scores 40, 25, 25 pick the
        /// second player. With no players, the method returns null.
        /// </summary>
        private Player GetMatchWinner_SinglePlayer()
        {
            try
            {
                int[] scores = new int[2];
                scores[0] = -1;
                foreach (Player player in GetAllPlayers())
                {
                    if (player.m_score < scores[0] || scores[0] == -1)
                    {
                        scores[0] = player.m_score;
                        scores[1] = player.m_index;
                    }
                }
                foreach (Player player in GetAllPlayers())
                {
                    if (scores[1] == player.m_index)
                    {
                        return player;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            return null;
        }

        /// <summary>
        /// Returns {team, total} with the lower team total as the winner; for example, red 50 and
        /// blue 70 give {Red, 50}. A tie gives {None, total}, and an exception gives {None, 0}.
        /// Callers unbox element 0 as Player.Team and element 1 as int.
        /// </summary>
        private object[] GetMatchWinner_Teams()
        {
            try
            {
                int red = 0;
                int blue = 0;

                foreach (Player player in GetAllPlayers())
                {
                    if (player.m_team == Player.Team.Red)
                    {
                        red = red + player.m_score;
                    }
                    else if (player.m_team == Player.Team.Blue)
                    {
                        blue = blue + player.m_score;
                    }
                }

                if (red < blue)
                {
                    return new object[] { Player.Team.Red, red };
                }
                else if (blue < red)
                {
                    return new object[] { Player.Team.Blue, blue };
                }
                else
                {
                    return new object[] { Player.Team.None, blue };
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            return new object[] { Player.Team.None, 0 };
        }

        /// <summary>
        /// For each player, the order IDs are renumbered before the hand is rearranged. Play calls
        /// this right after FlipAllCards when a winner is found.
        /// </summary>
        public void SortAllPlayersCards()
        {
            try
            {
                foreach (Player player in GetAllPlayers())
                {
                    _deck.ReorderOrderIDs(player.m_index);
                    _deck.ReArrangeCards(player.m_index);
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Returns a suit index from 0 to 3 in the order Clubs, Hearts, Spades, Diamonds. In team
        /// games, the next player's hand in the current direction is used instead of the given
        /// player's.
        /// </summary>
        private int GetMostCommonSuitIndex(int turn)
        {
            try
            {
                int[] _suitCounts = new int[4];
                if (GetPlayerForIndex(turn).m_team != Player.Team.None)
                {
                    turn = Globals.GetNextPlayerID(turn, _deck._clockwise, true);
                }
                // If GetHighestCard finds a card, its suit decides at once. Suit counting is used
                // only when it returns null.
                Cards cardHighest = GetHighestCard(GetAllCardsForLocation(Globals.GetLocationForIndex(turn)), true, false);
                if (cardHighest != null)
                {
                    switch (cardHighest.suit)
                    {
                        case Globals.Suit.Clubs:
                            return 0;
                        case Globals.Suit.Hearts:
                            return 1;
                        case Globals.Suit.Spades:
                            return 2;
                        case Globals.Suit.Diamonds:
                            return 3;
                    }
                }
                foreach (Cards card in _deck.GetAllCardsForIndex(turn))
                {
                    switch (card.suit)
                    {
                        case Globals.Suit.Clubs:
                            _suitCounts[0]++;
                            break;
                        case Globals.Suit.Hearts:
                            _suitCounts[1]++;
                            break;
                        case Globals.Suit.Spades:
                            _suitCounts[2]++;
                            break;
                        case Globals.Suit.Diamonds:
                            _suitCounts[3]++;
                            break;
                    }
                }
                // Counting uses a strict >, so ties go to the lowest index and an empty hand gives
                // 0 (Clubs). For example, counts {2, 3, 3, 1} give 1 (Hearts).
                int SuitIndex = 0;
                int highest = 0;
                for (int i = 0; i < _suitCounts.Length; i++)
                {
                    if (_suitCounts[i] > highest)
                    {
                        SuitIndex = i;
                        highest = _suitCounts[i];
                    }
                }
                return SuitIndex;
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
                return 0;
            }
        }

        /// <summary>
        /// Moves _SelectedSuitToChoose one step per call toward the suit from
        /// GetMostCommonSuitIndex. It returns true only when the selection is already there, so the
        /// caller must call it repeatedly; from 0 toward 2, the calls give false, false, then true.
        /// The target is recomputed on every call, and an exception gives false.
        /// </summary>
        private bool Update_AI_SelectedSuitIndex(int turn)
        {
            try
            {
                int suitIndex = GetMostCommonSuitIndex(turn);
                if (_SelectedSuitToChoose == suitIndex)
                {
                    return true;
                }
                else if (_SelectedSuitToChoose > suitIndex)
                {
                    _SelectedSuitToChoose = _SelectedSuitToChoose - 1;
                }
                else if (_SelectedSuitToChoose < suitIndex)
                {
                    _SelectedSuitToChoose = _SelectedSuitToChoose + 1;
                }
                // The selection sound plays on each step only when the turn belongs to a local
                // player or to a local team other than Team.None.
                if ((Globals.IsIndexLocal(turn) || (Globals.IsTeamLocal(GetPlayerForIndex(turn).m_team) == true && GetPlayerForIndex(turn).m_team != Player.Team.None)))
                {
                    _sound.Play("CardSelect");
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            return false;
        }
    }
}
