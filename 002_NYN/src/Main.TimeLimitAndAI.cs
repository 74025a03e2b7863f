/*
 * Runs the per-turn timer, paces the computer players and applies the effects of a card that lands
 * on the pile. Update_PlayerTimeLimit measures time from _TimeLimit_Player_StartTime. When the
 * limit runs out, the host either ends a pending suit choice or forces a move through
 * AutoPlayCard. OnCardOnPile restarts that same timer after it resolves a played card's rank
 * effect. Update_AI uses Server._AIDelay (-1 meaning no pacing cycle has started) and
 * Server._lastAICardSelected to move a computer player's highlighted card one step per delay
 * through Update_AI_SelectedCard. Only the host then plays the card, so all clients share
 * Server._turn, the Main._deck counters and _PlayerOfJoker through this path.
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
using Microsoft.Xna.Framework.Net;
using String = System.String;
using Microsoft.Xna.Framework.Input.Touch;
using SharedCode;
using EZFX;

namespace NORBETRO
{
	public partial class Main : GameBase
	{
		/// <summary>
		/// Called every frame; only the host acts on an expired limit, while the countdown sound
		/// and rumble play wherever the code runs.
		/// </summary>
		private void Update_PlayerTimeLimit(GameTime gameTime)
		{
			try
			{
				// The elapsed time is measured from _TimeLimit_Player_StartTime, which this method
				// and OnCardOnPile both reset.
				TimeSpan gameTimeSpan = gameTime.TotalGameTime;

                // Seconds is the whole-seconds component of the TimeSpan, not TotalSeconds, so
                // this fires on frames where elapsed time is from 15.000 up to 15.999 seconds; the
                // reset below stops it firing on the next frame.
                if (gameTimeSpan.Subtract(_TimeLimit_Player_StartTime).Seconds == 15) // player time limit, time's up
				{
					// Only the host resolves the timeout, so the forced move happens once for the
					// session rather than on every client.
					if (_networkHelper.NetworkSession.IsHost)
					{
						// A non-null _PlayerOfJoker means a Joker was just played and its player
						// still owes a suit choice, so the timeout closes that choice instead of
						// playing a card.
						if (Main._PlayerOfJoker != null)	// for whom selecting a suit
						{
							HandleEvent_ChooseSuitEnded(gameTime);
						}
						else
						{
							// Server._turn is passed by reference to AutoPlayCard, which plays the
							// best playable card or draws one for that player.
							AutoPlayCard(ref Server._turn, gameTime);
						}
					}

					// reset
					_TimeLimit_Player_StartTime = gameTime.TotalGameTime;
				}
                else if (gameTimeSpan.Subtract(_TimeLimit_Player_StartTime).Seconds > 9) // time limit is less than 6 seconds
				{
                    // The Milliseconds component is zero only on a frame that lands exactly on a
                    // whole second. For example, an elapsed 12.000 s gives Seconds 12 (above 9)
                    // and Milliseconds 0, so the countdown tick plays for that second.
                    if (gameTimeSpan.Subtract(_TimeLimit_Player_StartTime).Milliseconds == 0)
					{
						// The countdown belongs to whoever must act. That is the turn player
						// normally, or the Joker player while a suit is being chosen.
						int whichTurnForCountDown = Server._turn;
						if (Main._PlayerOfJoker != null)	// for whom selecting a suit
						{
							whichTurnForCountDown = Main._PlayerOfJoker.m_index;
						}

						// The sound plays on every machine, but the rumble below goes only to a
						// controller on this machine.
						_sound.Play("countDown");

						// GetGamerForIndex can return null, for example for a slot without a
						// network gamer, so it is checked before IsLocal is read.
						if (GetGamerForIndex(whichTurnForCountDown) != null)
						if (GetGamerForIndex(whichTurnForCountDown).IsLocal == true)
						{
							PlayerIndex playerIndex = GetPlayerIndexForIndex(whichTurnForCountDown);
							// Queues a vibration on the local controller of the player who must
							// act, at full strength on both motors (1,1), with 500 as its length
							// in the Rumble's millisecond interval.
							_Rumbles.Add(new Rumble(playerIndex, new Vector2(1, 1), Rumble.Internval.Milliseconds, 500, Rumble.OrderType.sequential));
						}
					}
				}
			}
			catch (Exception exc) { Error.Write_Ex(exc); }
		}

		/// <summary>
		/// Called per frame for a computer player. Each call either starts a pacing cycle, moves
		/// the highlighted choice one step once the delay has passed, or, when the choice is final,
		/// has the host commit it. Server._AIDelay returns to -1 after each commit so the next turn
		/// starts a fresh cycle.
		/// </summary>
		public void Update_AI(GameTime gameTime, TimeSpan elapsedTime, Player player, bool disableServerEvents = false)
		{
			try
			{
				// not allowed
				if (Main._deck._cardMoving != null) return;
				// Nothing runs while a card is still animating, when the caller disables server
				// events, or while a "ChooseSuit" game queue queued by a Joker in OnCardOnPile is
				// still pending.
				if (disableServerEvents == true) return;
                if (QueueExists("ChooseSuit")) return;

                // While a Joker is awaiting its suit, only the Joker's player acts; everyone else
                // waits, even the player whose turn it now is.
                if (Main._PlayerOfJoker != null)
                {
                    if (Main._PlayerOfJoker.m_index == player.m_index)
                    {
                        bool bDone = false;
                        // A delay of -1 means no cycle has started. The first call only records
                        // start times and sets a fixed 500 ms wait, without choosing a suit yet.
                        if (Server._AIDelay == -1 && disableServerEvents == false)
                        {
                            Main._deck._delayStartTime = gameTime.TotalGameTime;
                            Server._lastAICardSelected = gameTime.TotalGameTime;
                            Server._AIDelay = 500;
                        }
                        else if (gameTime.TotalGameTime.Subtract(Server._lastAICardSelected).Milliseconds >= Server._AIDelay)
                        {
                            // Returns true once the suit choice is settled. The restarted timer
                            // and new random delay below pace the next step if it is not settled.
                            bDone = Update_AI_SelectedSuitIndex(player.m_index);

                            // reset
                            Server._lastAICardSelected = gameTime.TotalGameTime;
                            // Random.Next excludes its upper bound, so the next wait is from 500
                            // to 749 ms, which keeps the computer from moving at a fixed rhythm.
                            Server._AIDelay = _randNumAI.Next(500, 750);
                        }

                        if (bDone)
                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            // Ending the suit choice clears the Joker state for the session.
                            // Setting the delay to -1 makes the next computer turn begin a fresh
                            // cycle.
                            HandleEvent_ChooseSuitEnded(gameTime);
                            Server._AIDelay = -1;
                        }
                    }
                }
                else
                {
                    // Outside a Joker choice, only the player whose turn it is acts.
                    if (player.m_index == Server._turn)
                    {
                        bool bDone = false;
                        if (Server._AIDelay == -1 && disableServerEvents == false)
                        {
                            Main._deck._delayStartTime = gameTime.TotalGameTime;
                            Server._lastAICardSelected = gameTime.TotalGameTime;
                            // On the first call the random wait is set and a card is highlighted
                            // at once. The result is ignored, so even a final choice is played
                            // only on a later delayed step.
                            Server._AIDelay = _randNumAI.Next(500, 750);

                            // select the best card right away for the first round
                            Update_AI_SelectedCard(player);
                        }
                        else if (gameTime.TotalGameTime.Subtract(Server._lastAICardSelected).Milliseconds >= Server._AIDelay)
                        {
                            // Each delayed step moves the highlight one card closer to the best
                            // card. It returns true when the highlight already sits on the best
                            // card or no better choice exists.
                            bDone = Update_AI_SelectedCard(player);

                            // reset
                            Server._lastAICardSelected = gameTime.TotalGameTime;
                            Server._AIDelay = _randNumAI.Next(500, 750);
                        }

                        if (bDone)
                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            // The host plays through AutoPlayCard, which asks GetBestCard again
                            // rather than reading m_selectedCard. The highlight therefore only
                            // shows what is about to be played.
                            AutoPlayCard(ref Server._turn, gameTime);
                            // Clearing the selection makes the next Update_AI_SelectedCard call
                            // start from the first playable card.
                            player.m_selectedCard = null;
                            Server._AIDelay = -1;
                        }
                    }
                }
			}
			catch (Exception exc) { Error.Write_Ex(exc); }
		}

        /// <summary>
        /// Moves player.m_selectedCard one position toward the card GetBestCard prefers, wrapping
        /// around the list. It returns true when no further move is needed and false after a step.
        /// The list is built for Server._turn, so the player passed in is expected to be the turn
        /// player, as Update_AI ensures.
        /// </summary>
        private bool Update_AI_SelectedCard(Player player)
        {
            try
            {
                List<Cards> playableCards = new List<Cards>();
                // The cards are copied into a new list so the index arithmetic below works on a
                // fixed snapshot.
                playableCards.AddRange(GetPlayableCards(Server._turn));

                // evaluate best card
                if (playableCards.Count > 0)
                {
                    Cards card = GetBestCard(playableCards, Server._turn, Main._deck);

                    // If there is no best card or nothing is highlighted yet, the first playable
                    // card is taken as final.
                    if (card == null || player.m_selectedCard == null)
                    {
                        player.m_selectedCard = playableCards[0];
                        return true;
                    }
                    // Cards are compared by reference, so the highlight counts as correct only
                    // when it is the very same object GetBestCard returned.
                    if (card != player.m_selectedCard)
                    {
                        bool isInList = false;
                        foreach (Cards nxtCard in playableCards)
                        {
                            if (nxtCard == player.m_selectedCard)
                            {
                                isInList = true;
                            }
                        }
                        // A highlight left over from an earlier state, such as a card already
                        // played, is replaced by the first playable card before stepping.
                        if (isInList == false)
                        {
                            player.m_selectedCard = playableCards[0];
                        }
                        int forwardJumps = 0;
                        int backwardJumps = 0;
                        int orderIndex = 0;
                        // the computer can't always pick the best like humans can, so force a seemingly random card to be selected
                        orderIndex = 0;
                        // Finds the highlight's position by comparing orderIndex values, and stops
                        // at Count if no card matches.
                        for (; orderIndex < playableCards.Count; orderIndex++)
                        {
                            if (playableCards[orderIndex].orderIndex == player.m_selectedCard.orderIndex)
                            {
                                break;
                            } 
                        }

                        // no matching card found, simply pick the first card
                        if (orderIndex > playableCards.Count - 1)
                        {
                            orderIndex = 0;
                        }

                        // The highlight's position is the starting point for counting steps to the
                        // best card in both directions around the list.
                        int index = orderIndex;

                        try
                        {
                            // Counts forward steps with wraparound. For example, with 5 cards, the
                            // highlight at 1 and the best card at 4, forward takes 3 steps
                            // (1→2→3→4).
                            while (playableCards[index].orderIndex != card.orderIndex)
                            {
                                if (index < playableCards.Count - 1)
                                {
                                    index++;
                                }
                                else
                                {
                                    index = 0;
                                }
                                forwardJumps++;
                            }
                            index = orderIndex;
                            // Counts backward steps from the same start. In the same example,
                            // backward takes 2 steps (1→0→4), so the shorter backward direction is
                            // chosen.
                            while (playableCards[index].orderIndex != card.orderIndex)
                            {
                                if (index > 0)
                                {
                                    index--;
                                }
                                else
                                {
                                    index = playableCards.Count - 1;
                                }
                                backwardJumps++;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // A tie moves forward. Only one step is taken per call, so the cursor
                        // visibly walks toward the best card over several delayed calls.
                        if (forwardJumps <= backwardJumps)
                        {
                            if (orderIndex < playableCards.Count - 1)
                            {
                                orderIndex++;
                            }
                            else
                            {
                                orderIndex = 0;
                            }

                            // The selection sound plays only if this player is on this machine, or
                            // on a real team that is local.
                            if (Globals.IsIndexLocal(player.m_index) == true || 
                                (Globals.IsTeamLocal(player.m_team) == true && player.m_team != Player.Team.None))
                            {
                                _sound.Play("CardSelect");
                            }

                            player.m_selectedCard = playableCards[orderIndex];
                        }
                        else
                        {
                            if (orderIndex > 0)
                            {
                                orderIndex--;
                            }
                            else
                            {
                                orderIndex = playableCards.Count - 1;
                            }

                            player.m_selectedCard = playableCards[orderIndex];

                            if (Globals.IsIndexLocal(player.m_index) == true || 
                                (Globals.IsTeamLocal(player.m_team) == true && player.m_team != Player.Team.None))
                            {
                                _sound.Play("CardSelect");
                            }
                        }

                        // False tells Update_AI that the highlight moved and another delayed step
                        // is still needed.
                        return false;
                    }
                    else
                    {
                        // The highlight already matches the best card, so the choice is final.
                        return true;
                    }
                }
                else
                {
                    // With no playable card there is nothing to highlight, so Update_AI lets
                    // AutoPlayCard draw instead.
                    return true;
                }
            }
            catch (Exception exc) { Error.Write_Ex(exc); }

            // Reached only after an exception, so a failed step counts as unfinished and is
            // retried on the next delay.
            return false;
        }

        /// <summary>
        /// The last-card check runs by default.
        /// </summary>
        public void OnCardOnPile(Cards card, GameTime gameTime)
        {
            OnCardOnPile(card, gameTime, false);
        }
        /// <summary>
        /// Resolves the card now on Main._deck._cardOnPile for the player in Server._turn. It logs
        /// the play, handles a last-card claim, applies the rank effect and advances the turn.
        /// Finally it restarts the per-turn timer.
        /// </summary>
        public void OnCardOnPile(Cards card, GameTime gameTime, bool ignoreLastCard)
        {
            try
            {
                Vector2 centerPosition = Globals.GetLocationCenterPosition(Globals.Location.Pile);

                // The player who played is recorded before any SwitchTurn call moves Server._turn
                // on. Rank effects below credit this player and target whoever holds the turn
                // after the switch.
                _bonusPoints.cardPlayedBy = Server._turn;

                int cardValue = card.points;

                if (Main._deck._numActiveFours > 0)
                {
                    if (card.rank != Globals.Rank.Four)
                    {
                        cardValue = 1;
                        for (int i = 0; i < Main._deck._numActiveFours; i++)
                        {
                            cardValue *= 4;
                        }
                        cardValue *= card.points;
                    }
                }

                // kill spent fade texts
                foreach (FadeText oText in Main._fadeTextQueue)
                {
                    // Old floating texts at the pile centre are removed so a new multiplier or
                    // caption does not stack on them.
                    oText.KillWherePosition(centerPosition);
                }

                // The log text is built from the pile's top card rather than the card argument,
                // using "an" for Ace and Eight and "a" for every other rank.
                LogTextLine logTextLine = new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(Server._turn).m_name, Color.White),
                    new LogTextPair("plays " + (Main._deck._cardOnPile.rank == Globals.Rank.Ace || Main._deck._cardOnPile.rank == Globals.Rank.Eight ? "an" : "a") + " " + Main._deck._cardOnPile.rank.ToString(), Color.LightBlue));

                // Jokers are logged without a suit.
                if (Main._deck._cardOnPile.rank != Globals.Rank.Joker)
                {
                    logTextLine.pairs[1].text += " of " + Main._deck._cardOnPile.suit;
                }


                // The last-card rule is skipped when the caller passes ignoreLastCard or the
                // difficulty setting is Off.
                if (ignoreLastCard == false && _enum_LastCardDifficulty != LastCardDifficulty.Off)
                {
                    // on last card
                    if (GetCardCounts(Server._turn, false) == 1 && Server._lastCardPlayedBy == 0)
                    {
                        // 4 gives skipped turn rights, but you must try to legally place a four on the pile, or play your last card
                        // if there is no legal card, and you don't want to play the four, you have to draw as usual
                        if (Main._deck._cardOnPile.rank == Globals.Rank.Four)
                        {
                            // A Four played as the second-to-last card does not set
                            // _lastCardPlayedBy. Instead it shows and logs a last-card call for
                            // that player, and the Four's extra turn applies below.
                            Main._fadeTextQueue.Add(new FadeText(2, 0, 0,
                                Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_name, Color.Gold,
                                Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).GetCenterHandPosition(), Main._gameTime,
                                0.7f, new Vector2(0f, 0f), FadeText.Background.SafeFromLastCard, FontShared.Align.Center, null));
                            Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_name, Color.White),
                                new LogTextPair("called last card with a Four!", Color.LightBlue)));

                            // Ring plays when the player is local or on a local real team; every
                            // other player hears the missed sound.
                            if ((Globals.IsTeamLocal(Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_team) == true
                            && Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_team != Player.Team.None)
                            || Globals.IsIndexLocal(_bonusPoints.cardPlayedBy) == true)
                            {
                                Main._sound.Play("Ring");
                            }
                            else
                            {
                                _sound.Play("lastCardMissed");
                            }
                        }
                        else
                        {
                            // Any other card played with one card left records that player as
                            // having a last card pending.
                            Server._lastCardPlayedBy = Server._turn;
                        }
                    }

                    // While a last card is pending, nothing after this runs on this call: no log
                    // entry, no rank effect, no turn switch and no timer reset. A player index of
                    // 0 means nothing is pending, so player indexes are taken as starting at 1.
                    if (Server._lastCardPlayedBy > 0)
                    {
                        return;
                    }
                }

                if (logTextLine != null)
                Main._LogTextLines.Add(logTextLine);
                logTextLine = null;

                // Resets the computer's pacing so the next player's Update_AI begins a fresh
                // cycle.
                Server._AIDelay = -1;

                Vector2 toPosition2 = Globals.GetLocationPosition(Globals.Location.Pile);
                toPosition2 = new Vector2(toPosition2.X - 3.0f / 100.0f, toPosition2.Y - 17.5f / 100.0f);

                if (Main._deck._cardOnPile.faceUp == false)
                {
                    Main._deck._cardOnPile.faceUp = true;
                }

                // The pile card is placed at order 0 and depth 0.8 so it sorts in the pile rather
                // than in the hand it came from.
                Main._deck._cardOnPile.orderIndex = 0;
                Main._deck._cardOnPile.layerDepth = 0.8f;

                // Each rank decides how the turn moves. Most ranks call SwitchTurn once, a Seven
                // calls it twice and a Four not at all.
                switch (Main._deck._cardOnPile.rank)
                {
                    case Globals.Rank.Ace:
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.Played_Aces++;

                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_Aces++;

                        Main._sound.Play("Reverse");

                        Main._fadeTextQueue.Add(new FadeText(1, 0, 25,
                        "Reverses Direction", Color.White,
                        Main.GetPlayerForIndex(Server._turn).GetCaptionPosition(), gameTime,
                        Main._captionFontSize, new Vector2(0f, 0f), FadeText.Background.InfoBox, FontShared.Align.Center));

                        Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(Server._turn).m_name, Color.White),
                        new LogTextPair("reverses direction", Color.Orange)));

                        // The direction is flipped before the switch, so the turn goes to the
                        // neighbour on the other side.
                        Main._deck._clockwise = !Main._deck._clockwise;
                        Globals.SwitchTurn(Main._deck._clockwise);
                        break;
                    case Globals.Rank.Joker:
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.Played_Jokers++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_roundStats.Played_Jokers++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.CardsDumped += 5;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_roundStats.PlayersNuked++;

                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_Jokers++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_CardsDumped += 5;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_PlayersNuked++;


                        // Server._turn is still the Joker's player here, so that player gains a
                        // bonus block unless eliminated.
                        if (Main.GetPlayerForIndex(Server._turn).m_eliminated == false)
                        {
                            Main.GetPlayerForIndex(Server._turn).m_BonusBlocks++;
                        }
                        // light his icon frame on fire
                        if (Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_BonusBlocks == 3)
                        {
                            // The fire cue array is indexed by player index minus one; reaching
                            // exactly 3 blocks starts the fire and records when it began.
                            Main._sound.m_cueFire[_bonusPoints.cardPlayedBy - 1] = Main._sound.GetCue("fire 2");
                            Main._sound.m_cueFire[_bonusPoints.cardPlayedBy - 1]?.Play();

                            Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_wildModeStarted = gameTime.TotalGameTime;
                        }

                        // This "ChooseSuit" queue entry makes Update_AI return early until the
                        // queue no longer has it.
                        Main._GameQueues.Add(new GameQueue("ChooseSuit", gameTime.TotalGameTime, SharedCode.Shared.Interval.Milliseconds, 200 * 10, 1, Server._turn));
                        // _PlayerOfJoker marks who must pick a suit; the timer and Update_AI both
                        // check it.
                        _PlayerOfJoker = Main.GetPlayerForIndex(Server._turn);

                        if (Main.GetPlayerForIndex(Server._turn).m_isComputer)
                        {
                            // Random.Next(3, 5) gives 3 or 4.
                            Server._AIDelay = _randNumAI.Next(3, 5);
                        }

                        // The turn passes to the next player, who is the target of the Joker's
                        // five-card draw.
                        Globals.SwitchTurn(Main._deck._clockwise);

                        ShowExplosion_Nuke(GetPlayerForIndex(Server._turn).GetNetworkGamer());

                        Main._deck.DealCards_ToPlayer(Server._turn, 5);

						// In the three elimination match types, being hit by a Joker eliminates
						// the target player.
						if (Main._enum_MatchType == MatchType.EliminationMatch ||
							Main._enum_MatchType == MatchType.TeamEliminationMatch ||
							Main._enum_MatchType == MatchType.HeadsUpEliminationMatch)
						{
							GetPlayerForIndex(Server._turn).m_eliminated = true;
						} 
						
						Main._fadeTextQueue.Add(new FadeText(1, 0, 25,
                        "Draws 5 Cards", Color.White,
                        Main.GetPlayerForIndex(Server._turn).GetCaptionPosition(), gameTime,
                        Main._captionFontSize, new Vector2(0f, 0f), FadeText.Background.InfoBox, FontShared.Align.Center));

                        // A target on fire (3 or more blocks) loses it. Its cue stops, the seconds
                        // component of its burn time is added to TimeOnFire, and the plume at its
                        // icon frame is put out.
                        if (Main.GetPlayerForIndex(Server._turn).m_BonusBlocks >= 3)
                        {
                            Main._sound.m_cueFire[Server._turn - 1]?.Stop(AudioStopOptions.Immediate);

                            Main.GetPlayerForIndex(Server._turn).m_matchStats.TimeOnFire +=
                                gameTime.TotalGameTime.Subtract(Main.GetPlayerForIndex(Server._turn).m_wildModeStarted).Seconds;

                            Vector2 iconFrameOffset = Shared.Coordinates_ScreenToPixels_Vector2(GetPlayerForIndex(Server._turn).GetIconFramePosition());
                            Rectangle iconFrameLocation = new Rectangle(
                                (int)(iconFrameOffset.X),
                                (int)(iconFrameOffset.Y),
                                (int)(ImageRectangles.NYN_Images.IconFrame.Width * Main.iconFrameScale),
                                (int)(ImageRectangles.NYN_Images.IconFrame.Height * Main.iconFrameScale));
                            Main.GetPlayerForIndex(Server._turn).m_firePlume.Extinguish(iconFrameLocation);
                        }

                        // The target's bonus blocks always drop to zero after a Joker, whether or
                        // not it was on fire.
                        Main.GetPlayerForIndex(Server._turn).m_BonusBlocks = 0;
                        Main.GetPlayerForIndex(Server._turn).m_profileStats.Total_NukedByOthers++;
						
						Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(Server._turn).m_name, Color.White),
                        new LogTextPair("draws 5 cards", Color.Orange)));
                        break;
                    // A Jack advances the turn once, as the default case does, and only adds its
                    // stats.
                    case Globals.Rank.Jack:
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.Played_Jacks++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_Jacks++;

                        Globals.SwitchTurn(Main._deck._clockwise);
                        break;
                    case Globals.Rank.Seven:
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.Played_Sevens++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_Sevens++;

                        Main._sound.Play("Skip");

						// The first switch lands on the skipped player, who gets the "Skipped"
						// caption and log entry. The second switch passes the turn past that
						// player.
						Globals.SwitchTurn(Main._deck._clockwise);

						Main._fadeTextQueue.Add(new FadeText(1, 0, 25,
                        "Skipped", Color.White,
                        Main.GetPlayerForIndex(Server._turn).GetCaptionPosition(), gameTime,
                        Main._captionFontSize, new Vector2(0f, 0f), FadeText.Background.InfoBox, FontShared.Align.Center));

                        Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_name, Color.White),
                        new LogTextPair("skipped " + Main.GetPlayerForIndex(Server._turn).m_name, Color.Orange)));

                        // skip a turn
                        Globals.SwitchTurn(Main._deck._clockwise);
                        break;
                    case Globals.Rank.Four:
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.Played_Fours++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_Fours++;

                        // No turn switch follows, so the same player plays again. The counter
                        // stays until a non-Four card is played, as checked after the switch.
                        Main._deck._numActiveFours++;

                        Main._fadeTextQueue.Add(new FadeText(1, 0, 25,
                        "Play Another Card", Color.White,
                        Main.GetPlayerForIndex(Server._turn).GetCaptionPosition(), gameTime,
                        Main._captionFontSize, new Vector2(0f, 0f), FadeText.Background.InfoBox, FontShared.Align.Center));

                        Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(Server._turn).m_name, Color.White),
                        new LogTextPair("gets another turn", Color.Orange)));
                        break;
                    // Twos stack. Each Two adds to _numActiveTwos and passes the turn, and the
                    // penalty falls on the first player who cannot answer.
                    case Globals.Rank.Two:
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.Played_Twos++;
                        Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_Twos++;

                        Main._deck._numActiveTwos++;
                        Globals.SwitchTurn(Main._deck._clockwise);
                        // The next player has no playable card, so the stack is paid in full. For
                        // example, three stacked Twos make that player draw 2 × 3 = 6 cards.
                        if (GetPlayableCards(Server._turn).Count <= 0)
                        {
                            Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_BonusBlocks++;

                            // The player who played the last Two gets a bonus block and credit for
                            // every card dumped by the whole stack.
                            Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_matchStats.CardsDumped += (2 * Main._deck._numActiveTwos);
                            Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_roundStats.PlayersNuked++;
                            Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_CardsDumped += (2 * Main._deck._numActiveTwos);
                            Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_profileStats.Total_PlayersNuked++;

                            // light his icon frame on fire
                            if (Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_BonusBlocks == 3)
                            {
                                Main._sound.m_cueFire[_bonusPoints.cardPlayedBy - 1] = Main._sound.GetCue("fire 2");
                                Main._sound.m_cueFire[_bonusPoints.cardPlayedBy - 1]?.Play();

                                Main.GetPlayerForIndex(_bonusPoints.cardPlayedBy).m_wildModeStarted = gameTime.TotalGameTime;
                            }

                            Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(Server._turn).m_name, Color.White),
                            new LogTextPair("doesn't have a Two", Color.Orange)));
                            Main._LogTextLines.Add(new LogTextLine(new LogTextPair(Main.GetPlayerForIndex(Server._turn).m_name, Color.White),
                            new LogTextPair("draws " + (2 * Main._deck._numActiveTwos) + " cards", Color.Orange)));

                            Main._deck.DealCards_ToPlayer(Server._turn, 2 * Main._deck._numActiveTwos);

							if (Main._enum_MatchType == MatchType.EliminationMatch || 
								Main._enum_MatchType == MatchType.TeamEliminationMatch ||
								Main._enum_MatchType == MatchType.HeadsUpEliminationMatch)
							{
								GetPlayerForIndex(Server._turn).m_eliminated = true;
							}

							// The caption is built with the stack count as its first argument, and
							// it shows the same 2 × count total as the draw.
							Main._fadeTextQueue.Add(new FadeText(Main._deck._numActiveTwos, 0, 25,
							"Draws " + (2 * Main._deck._numActiveTwos) + " Cards", Color.White,
							Main.GetPlayerForIndex(Server._turn).GetCaptionPosition(), gameTime,
							Main._captionFontSize, new Vector2(0f, 0f), FadeText.Background.InfoBox, FontShared.Align.Center));

                            if (Main.GetPlayerForIndex(Server._turn).m_BonusBlocks >= 3)
                            {
                                Main._sound.m_cueFire[Server._turn - 1]?.Stop(AudioStopOptions.Immediate);

                                Main.GetPlayerForIndex(Server._turn).m_matchStats.TimeOnFire +=
                                    gameTime.TotalGameTime.Subtract(Main.GetPlayerForIndex(Server._turn).m_wildModeStarted).Seconds;

                                Vector2 iconFrameOffset = Shared.Coordinates_ScreenToPixels_Vector2(GetPlayerForIndex(Server._turn).GetIconFramePosition());
                                Rectangle iconFrameLocation = new Rectangle(
                                    (int)(iconFrameOffset.X),
                                    (int)(iconFrameOffset.Y),
                                    (int)(ImageRectangles.NYN_Images.IconFrame.Width * Main.iconFrameScale),
                                    (int)(ImageRectangles.NYN_Images.IconFrame.Height * Main.iconFrameScale));
                                Main.GetPlayerForIndex(Server._turn).m_firePlume.Extinguish(iconFrameLocation);
                            }

                            // As with a Joker, the player who drew loses all bonus blocks. The
                            // stack count then resets to 0.
                            Main.GetPlayerForIndex(Server._turn).m_BonusBlocks = 0;
                            Main.GetPlayerForIndex(Server._turn).m_profileStats.Total_NukedByOthers++;
						
							// reset
							Main._deck._numActiveTwos = 0;
						}
                        else
                        {
                            // The next player can answer, so the running penalty, such as "4x"
                            // after two Twos, is shown at the pile centre.
                            Main._fadeTextQueue.Add(new FadeText(0, 0, 0,
                            (Main._deck._numActiveTwos * 2) + "x", Color.Red, centerPosition, gameTime,
                            2f, new Vector2(0, 0), FadeText.Background.None, FontShared.Align.Center));
                        }
                        break;
                    default:
                        Globals.SwitchTurn(Main._deck._clockwise);
                        break;
                }

                // A played non-Four card ends any run of Fours, so extra turns do not carry over.
                if (Main._deck._numActiveFours > 0 && card.rank != Globals.Rank.Four)
                {
                    Main._deck._numActiveFours = 0;
                }

                // reset
                _TimeLimit_Player_StartTime = gameTime.TotalGameTime;
            }
            catch (Exception exc) { Error.Write_Ex(exc); }
        }

        /// <summary>
        /// Linear search of the deck by identity. It returns null if there is no deck, no card
        /// matches or the search throws.
        /// </summary>
        public Cards GetCardForIdentity(int identity)
        {
            try
            {
                if (Main._deck != null)
                {
                    foreach (Cards oCard in Main._deck._cards)
                    {
                        if (oCard.identity == identity)
                        {
                            return oCard;
                        }
                    }
                }
            }
            catch (Exception exc) { Error.Write_Ex(exc); }

            return null;
        }

		/// <summary>
		/// Makes a move for the player at index turn: it plays the best playable card, or the first
		/// playable card if there is no best one. With no playable card, it either ends a halted
		/// turn or draws from the deck.
		/// </summary>
		private void AutoPlayCard(ref int turn, GameTime gameTime)
		{
			try{
            List<Cards> playableCards = new List<Cards>();
            playableCards.AddRange(GetPlayableCards(turn));

            // autoplay card
			if (playableCards.Count > 0)
			{
				Player.Team playingTeam = GetPlayerForIndex(turn).m_team;
				// Special case for a player on their last card with no Two stack pending. The
				// player draws instead of playing out when their team holds more cards than the
				// other team.
				if (GetCardCounts(turn, false) == 1 && _deck._numActiveTwos == 0)
				{
					switch (playingTeam)
					{
						case Player.Team.Blue:
                            // Jokers count extra on the playing team's side only. Players with no
                            // team skip this check and play normally.
                            if (GetCardCountsForTeam(Player.Team.Blue, true) > GetCardCountsForTeam(Player.Team.Red, false))
							{
								_deck.GetNextDeckCard().DrawCard(turn);
								return;
							}
							break;
						case Player.Team.Red:
                            if (GetCardCountsForTeam(Player.Team.Red, true) > GetCardCountsForTeam(Player.Team.Blue, false))
							{
								_deck.GetNextDeckCard().DrawCard(turn);
								return;
							}
							break;
					}
				}

                // The halt flag is cleared before a card is played, so the turn is left to the
                // card's own effect in OnCardOnPile.
                _HaltSwitchTurn = false;
				Cards card = GetBestCard(playableCards, turn, _deck);
				if (card != null)
				{
					card.PlaySpecificCard(turn);
				}
				else
				{
					// If GetBestCard returns null, the first playable card is played so the turn
					// still moves on.
					playableCards[0].PlaySpecificCard(turn);
				}
			}
			else if(_HaltSwitchTurn == true)
            {
                // No playable card while the turn is halted, so the halt is cleared and the turn
                // moves on without a draw.
                _HaltSwitchTurn = false;
                Globals.SwitchTurn(Main._deck._clockwise);
            }
			else
			{
				// With no playable card and no halt, the player draws the next deck card.
				_deck.GetNextDeckCard().DrawCard(turn);
			}
			}
			catch (Exception exc) { Error.Write_Ex(exc); }
		}

		/// <summary>
		/// Adds up GetCardCounts for every player on the team, passing bCountJokersAsExtra through
		/// to each count.
		/// </summary>
		private int GetCardCountsForTeam(Player.Team team, bool bCountJokersAsExtra)
		{
			int count = 0;
			try{
			List<Player> DA_TEAM = GetAllPlayersForTeam(team);

			foreach (Player nxtPlayer in DA_TEAM)
				{
					count += GetCardCounts(nxtPlayer.m_index, bCountJokersAsExtra);
				}
			}
			catch (Exception exc) { Error.Write_Ex(exc); }

			// If an exception is caught, the sum gathered before it is returned.
			return count;
		}
	}
}
