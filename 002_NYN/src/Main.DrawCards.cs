/*
 * After a round, hand cards are tallied one at a time, each card's points credited to its owner
 * and team with a running caption. The file also draws deck, pile and hand card sprites, the hint
 * caption for the selected card and the grey/white playable highlighting, plus small counting
 * helpers. Update_CardTally consumes _tallyFadeTextCards from the front, one card per
 * _cardTallyDelay, and feeds the pending team totals that UpdateTeamPoints drains one point per
 * call. When the list is empty it posts the last total, records per-round stats, clears
 * _tallySwitchOn and queues "RoundOver". The draw methods read the color and sizeOverride set by
 * ChangeCardColors, and also change faceUp and sizeOverride themselves.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;

namespace NORBETRO
{
	public partial class Main : GameBase
	{
		#region Slash Queen Specific Methods

		/// <summary>
		/// Each call first advances the team scores by one point, then takes one of three paths:
		/// start with the first card when _currentTallyItem is null, flip the next card once the
		/// delay has passed, or finish when the list is empty. Points are grouped by owner:
		/// _totalPointsLost keeps adding while consecutive cards belong to the same player index
		/// (_lastIndex), and an orange-red total is posted over that player's hand when the owner
		/// changes.
		/// </summary>
		private void Update_CardTally(GameTime gameTime, TimeSpan elapsedTime)
		{
			try
			{
				// Runs on every call, so the shown team score counts up toward the amounts queued
				// by IncrementTeamPoints, one point per call.
				UpdateTeamPoints();

				float z = 0.85f;//sprites after 0.9 on the z axis seem to not get rendered...

				if (_tallyFadeTextCards.Count > 0)
				{
					if (_currentTallyItem != null)
					{
						// Elapsed milliseconds are rebuilt from the Seconds and Milliseconds parts
						// of the span; for example 1 s 250 ms gives 1250, which passes a 500 ms
						// delay.
						if (gameTime.TotalGameTime.Subtract(_CardTallyTimer).Seconds * 1000 + gameTime.TotalGameTime.Subtract(_CardTallyTimer).Milliseconds >= _cardTallyDelay)
						{
							_sound.Play("CardFlip2");

							_CardTallyTimer = gameTime.TotalGameTime;

							// The previous card shrinks back to default size before the next card
							// is enlarged, so only the card being counted stands out.
							_currentTallyCard.sizeOverride = Vector2.Zero;

							Cards cardFadedText = _tallyFadeTextCards[0];
							cardFadedText.sizeOverride = _cardSprite_OverrideSize;

							_currentTallyCard = cardFadedText;

							Vector2 position = cardFadedText.position;
							// The points label sits 0.07 screen units below the card, in the same
							// coordinate space as card.position.
							position.Y += 0.07f;
							_currentTallyItem = new FadeText(0, 0, 0, cardFadedText.points.ToString(), Color.White, position, gameTime, z, Vector2.Zero, FadeText.Background.TallyCardPoints, FontShared.Align.Center);

							// Every queued caption gets KillWhereNotColor with OrangeRed, the
							// colour used only by the per-player totals posted here.
							foreach (FadeText fadedText in _fadeTextQueue)
							{
								fadedText.KillWhereNotColor(Color.OrangeRed);
							}

							// Example: cards worth 5 and 10 belong to player 1, then a 3 belongs
							// to player 2. When the 3 is reached, "15 points" is posted over
							// player 1's hand, the total is reset, and then the 3 is added.
							if (_lastIndex != Globals.GetIndexForLocation(cardFadedText.location))
							{
								_fadeTextQueue.Add(new FadeText(0, 0, 0, " " + InsertCommasInScore(_totalPointsLost) + " points", Color.OrangeRed, GetPlayerForIndex(_lastIndex).GetCenterHandPosition(), gameTime, z, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center));
								_totalPointsLost = 0;
							}
							_totalPointsLost += cardFadedText.points;
							_lastIndex = Globals.GetIndexForLocation(cardFadedText.location);
							// Points go both to the player's m_pointsEarned and to the pending
							// team total, which is shown gradually.
							GetPlayerForIndex(_lastIndex).m_pointsEarned += cardFadedText.points;
							IncrementTeamPoints(GetPlayerForIndex(_lastIndex), cardFadedText.points);
							// Removing from the front moves the tally on; once the list is empty,
							// the finishing branch runs on later calls.
							_tallyFadeTextCards.RemoveAt(0);
						}
					}
					else
					{
						// The first card is shown at once with no wait, and it sets the timer and
						// the starting total for the delayed path above.
						Cards cardFadedText = _tallyFadeTextCards[0];
						cardFadedText.sizeOverride = _cardSprite_OverrideSize;
						_currentTallyCard = cardFadedText;
						Vector2 position = cardFadedText.position;
						position.Y += 0.07f;
						_currentTallyItem = new FadeText(0, 0, 0, cardFadedText.points.ToString(), Color.White, position, gameTime, z, Vector2.Zero, FadeText.Background.None, FontShared.Align.Center);
						_totalPointsLost = cardFadedText.points;
						_lastIndex = Globals.GetIndexForLocation(cardFadedText.location);
						GetPlayerForIndex(_lastIndex).m_pointsEarned += cardFadedText.points;
						IncrementTeamPoints(GetPlayerForIndex(_lastIndex), cardFadedText.points);
						_tallyFadeTextCards.RemoveAt(0);
						_CardTallyTimer = gameTime.TotalGameTime;
						_sound.Play("CardFlip2");
					}
				}
				else
				{
					// Only the Milliseconds part of the elapsed span is compared here.
					if (gameTime.TotalGameTime.Subtract(_CardTallyTimer).Milliseconds >= _cardTallyDelay)
					{
						_CardTallyTimer = gameTime.TotalGameTime;
						_tallySwitchOn = false;
						_currentTallyCard.sizeOverride = Vector2.Zero;
						foreach (FadeText fadedText in _fadeTextQueue)
						{
							fadedText.KillWhereNotColor(Color.OrangeRed);
						}
						// The last group's total is posted here, because the owner-change check
						// only fires when a later card exists.
						_fadeTextQueue.Add(new FadeText(0, 0, 0, " " + InsertCommasInScore(_totalPointsLost) + " points", Color.OrangeRed, GetPlayerForIndex(_lastIndex).GetCenterHandPosition(), gameTime, z, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center));

						// Each player gets one entry per round in each list (a score of 0 plus the
						// current last-card wins and losses), which keeps the three lists aligned
						// by round.
						foreach (Player player in GetAllPlayers())
						{
							player.m_roundScores.Add(0);
							player.m_roundLastCardWins.Add(player.m_roundStats.LastCard_Wins);
							player.m_roundLastCardLosses.Add(player.m_roundStats.LastCard_Losses);
						}
						_enum_RoundSummarySortColumn = RoundSummarySortColumns.Score;
						// Sorting the summary by score and queuing "RoundOver" hand control to the
						// game queue; _tallySwitchOn was cleared above.
						_GameQueues.Add(new GameQueue("RoundOver", gameTime.TotalGameTime, Shared.Interval.Seconds, 2, 1, null));
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		/// <summary>
		/// Points are only queued here; UpdateTeamPoints moves them into the round score. A player
		/// on neither Blue nor Red adds nothing.
		/// </summary>
		private void IncrementTeamPoints(Player player, int points)
		{
			try
			{
				if (player.m_team == Player.Team.Blue)
				{
					_blueTeam_PointsAdded += points;
				}
				else if (player.m_team == Player.Team.Red)
				{
					_redTeam_PointsAdded += points;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		/// <summary>
		/// Moves at most one pending point per team per call; a pending 3 takes three calls to
		/// raise a round score from 10 to 13.
		/// </summary>
		private void UpdateTeamPoints()
		{
			try
			{
				if (_blueTeam_PointsAdded > 0)
				{
					_blueTeam_PointsAdded--;
					_blueTeamScore_ThisRound++;
				}

				if (_redTeam_PointsAdded > 0)
				{
					_redTeam_PointsAdded--;
					_redTeamScore_ThisRound++;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		#endregion

		#region Sprite Draw Methods
		/// <summary>
		/// Draws every visible card that is on the pile, in a deck location, or not at its resting
		/// slot position. Cards resting in a hand slot are left to DrawSprite_PlayerCards.
		/// BackToFront sorting sends a larger depth further back, so the offsets below put face-up
		/// or moving cards (-0.1) in front and face-down cards (+0.1) behind. Nothing is drawn in
		/// ShuffleCards_End, and End in finally always matches the Begin.
		/// </summary>
		private void DrawSprite_Cards()
		{
			try
			{
				Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

				if (_deck != null)
				{
					if (_enum_gameState != GameState.ShuffleCards_End)
					{
						float offset = 0;
						Rectangle rectangle;
						Vector2 spriteSize;
						Vector2 spriteOrigin = (new Vector2(ImageRectangles.Cards.Back.Width * 0.5f, ImageRectangles.Cards.Back.Height * 0.5f));
						Vector2 screenTargetPosition = Vector2.Zero;

						//only update hand cards
						foreach (Cards card in _deck._cards)
						{
							if (card.visible)
							{
								if (card.location == Globals.Location.Pile ||
									Globals.IsLocationInDeck(card.location) ||
									card.position != Globals.GetLocationPosition(card.location, card.orderIndex))
								{
									Color drawColor = card.color;
									// A face-down card outside the deck area is turned face up
									// when its owner's team is the local team.
									if (!Globals.IsPositionInDeck(card.position) && !card.faceUp)
									{
										if (Globals.localTeam != Player.Team.None && GetPlayerForIndex(Globals.GetIndexForLocation(card.location)).m_team == Globals.localTeam)
										{
											card.faceUp = true;
										}
									}

									if (Globals.IsPositionInDeck(card.position))
									{
										offset = 0.05f;
									}
									else if (card.faceUp || card.moving)
									{
										offset = -0.1f;
									}
									else
									{
										offset = 0.1f;
									}

									// Face-down, deck and pile cards lose any enlargement, so only
									// face-up hand cards keep the size set by ChangeCardColors.
									if (!card.faceUp || Globals.IsPositionInDeck(card.position) || card.location == Globals.Location.Pile)
									{
										card.sizeOverride = Vector2.Zero;
									}

									// In heads-up matches, a deck card shows its back unless it is
									// the card being moved; every other card is forced face up.
									// The break inside the if leaves the switch early. In other
									// matches, the back is shown only for a deck-position card
									// that is not moving while in Play.
									switch (_enum_MatchType)
									{
										case MatchType.HeadsUpMatch:
										case MatchType.HeadsUpEliminationMatch:

											if (Globals.IsLocationInDeck(card.location) || Globals.IsPositionInDeck(card.position))
											{
												//if moving the card we still need to draw the front so we can see the movement
												if (card != _deck._cardMoving)
												{
													card.faceUp = false;
													rectangle = ImageRectangles.Cards.Back;
													break;
												}
											}
											card.faceUp = true;
											rectangle = GetSourceRect(card);
											break;

										default:

											if (Globals.IsPositionInDeck(card.position) && card != _deck._cardMoving && _enum_gameState == GameState.Play)
											{
												rectangle = ImageRectangles.Cards.Back;
											}
											else
											{
												rectangle = GetSourceRect(card);
											}
											break;
									}

									// A zero sizeOverride means the default _cardSprite_Size
									// scale.
									spriteSize = card.sizeOverride != Vector2.Zero ? card.sizeOverride : _cardSprite_Size;
									screenTargetPosition = Shared.Coordinates_ScreenToPixels_Vector2(card.position);

									// An active Two on the pile blinks. The shared counter runs 0
									// to 20 and then wraps, and the card is red while the counter
									// is below 10. The counter advances once for each such card
									// drawn here or in DrawSprite_PlayerCards, so the blink rate
									// follows how often these run.
									if (card.location == Globals.Location.Pile && card.rank == Globals.Rank.Two && _deck._numActiveTwos > 0)
									{
										if (_activeTwoOnPileSwitch < 20)
										{
											_activeTwoOnPileSwitch++;
										}
										else
										{
											_activeTwoOnPileSwitch = 0;
										}

										if (_activeTwoOnPileSwitch < 10)
										{
											drawColor = Color.Red;
										}
									}

									// The origin is the centre of the card back and is used for
									// every source rectangle. The extra 0.001 is added on top of
									// each card's own layerDepth.
									Shared.mSpriteBatch.Draw(
										_textures.m_Cards,
										screenTargetPosition,
										rectangle,
										drawColor,
										card.rotation,
										spriteOrigin,
										spriteSize,
										SpriteEffects.None,
										card.layerDepth + offset + 0.001f);
								}
							}
						}

						// The card frame is updated inside this same batch, only during Play.
						if (_enum_gameState == GameState.Play)
						{
							Update_CardFrame();
						}
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			finally { Shared.mSpriteBatch.End(); }
		}
		/// <summary>
		/// Draws the player's info and then the visible cards of that player's hand that sit at
		/// their slot position. It calls Draw without Begin or End, so it must run inside a batch
		/// begun by its caller. Face-up cards get offset 0 here instead of -0.1.
		/// </summary>
		private void DrawSprite_PlayerCards(Player player)
		{
			try
			{
				DrawSprite_PlayerInfo(player);

				if (_deck != null)
				{
					float offset = 0;
					Rectangle rectangle;
					Vector2 spriteSize;
					Vector2 screenTargetPosition = Vector2.Zero;
					bool framing = true;

					// The frame follows the current turn, or the joker's player while
					// _PlayerOfJoker is set.
					int index = Server._turn;

					if (_PlayerOfJoker != null)//the back frame needs to change with whose moving the card
					{
						index = _PlayerOfJoker.m_index;
					}

					//the back frame is lighter when the turn is NOT local to the index
					framing = !Globals.IsIndexLocal(index) && _cardFrameSwitch < 30 && _enum_gameState == GameState.Play && _deck._cardMoving == null;

					foreach (Cards card in GetCardsForLocation(player.GetLocation()))
					{
						if (card.visible && card.position == Globals.GetLocationPosition(card.location, card.orderIndex))
						{
							Color drawColor = card.color;
							if (Globals.localTeam != Player.Team.None && GetPlayerForIndex(Globals.GetIndexForLocation(card.location)).m_team == Globals.localTeam)
							{
								card.faceUp = true;
							}

							if (Globals.IsPositionInDeck(card.position))
							{
								offset = 0.05f;
							}
							else if (card.faceUp || card.moving)
							{
								offset = 0f;
							}
							else
							{
								offset = 0.1f;
							}

							if (!card.faceUp || Globals.IsPositionInDeck(card.position) || card.location == Globals.Location.Pile)
							{
								card.sizeOverride = Vector2.Zero;
							}

							switch (_enum_MatchType)
							{
								case MatchType.HeadsUpMatch:
								case MatchType.HeadsUpEliminationMatch:

									if (Globals.IsLocationInDeck(card.location) || Globals.IsPositionInDeck(card.position))
									{
										//if moving the card we still need to draw the front so we can see the movement
										if (card != _deck._cardMoving)
										{
											card.faceUp = false;
											rectangle = ImageRectangles.Cards.Back;
											break;
										}
									}
									card.faceUp = true;
									rectangle = GetSourceRect(card);
									break;

								default:

									if (Globals.IsPositionInDeck(card.position) && card != _deck._cardMoving && _enum_gameState == GameState.Play)
									{
										rectangle = ImageRectangles.Cards.Back;
									}
									else
									{
										rectangle = GetSourceRect(card);
									}
									break;
							}

							spriteSize = card.sizeOverride != Vector2.Zero ? card.sizeOverride : _cardSprite_Size;
							screenTargetPosition = Shared.Coordinates_ScreenToPixels_Vector2(card.position);

							if (card.location == Globals.Location.Pile && card.rank == Globals.Rank.Two && _deck._numActiveTwos > 0)
							{
								if (_activeTwoOnPileSwitch < 20)
								{
									_activeTwoOnPileSwitch++;
								}
								else
								{
									_activeTwoOnPileSwitch = 0;
								}

								if (_activeTwoOnPileSwitch < 10)
								{
									drawColor = Color.Red;
								}
							}

							// Framed cards use Back_Frame3 in plain white in place of their normal
							// image. Framing needs Play state, no card moving, a non-local turn
							// index and _cardFrameSwitch below 30.
							if (framing && card.location == Globals.GetLocationForIndex(index) && !card.faceUp)
							{
								Shared.mSpriteBatch.Draw(
									_textures.m_Cards,
									screenTargetPosition,
									ImageRectangles.Cards.Back_Frame3,
									Color.White,
									card.rotation,
									new Vector2((rectangle.Width * 0.5f), (rectangle.Height * 0.5f)),
									spriteSize,
									SpriteEffects.None,
									card.layerDepth + offset + 0.001f);
							}
							else
							{
								Shared.mSpriteBatch.Draw(
									_textures.m_Cards,
									screenTargetPosition,
									rectangle,
									drawColor,
									card.rotation,
									new Vector2((rectangle.Width * 0.5f), (rectangle.Height * 0.5f)),
									spriteSize,
									SpriteEffects.None,
									card.layerDepth + offset + 0.001f);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		/// <summary>
		/// Counts cards whose location matches, or that sit at the location's centre position; a
		/// card matching both is counted once. With no deck the result is 0.
		/// </summary>
		private int GetDeckCounts(Globals.Location location)
		{
			int numCards = 0;
			try
			{
				if (_deck != null)
				{
					foreach (Cards card in _deck._cards)
					{
						if (card.location == location ||
							card.position == Globals.GetLocationCenterPosition(location))
						{
							numCards++;
						}
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return numCards;
		}

		/// <summary>
		/// The early return before Begin skips End. The returns inside try still reach finally,
		/// which ends the batch begun there.
		/// </summary>
		private void DrawCaption_CardHints()
		{
			if (!Globals.IsIndexLocal(Server._turn))
			{
				return;
			}

			try
			{
				Shared.mSpriteBatch.Begin();

				Cards selectedCard = GetPlayerForIndex(Server._turn).m_selectedCard;
				if (selectedCard != null && _deck._cardOnPile != null)
				{
					// No hint is shown when the turn player has no playable card, when the
					// selected card is not in that player's hand, or when hints are off.
					if (GetPlayableCards(Server._turn).Count <= 0)
					{
						return;
					}

					if (selectedCard.location != Globals.GetLocationForIndex(Server._turn) ||
						!GetPlayerForIndex(Server._turn).m_showCardHints)
					{
						return;
					}

					//selected card has values
					if (selectedCard != null && _deck._cardOnPile != null)
					{
						Vector2 position = selectedCard.position;
						string actions = selectedCard.actions;

						string wildText = "";
						string ltText = "";

						// With more than 2 bonus blocks, no active Twos and a card that is not a
						// Jack, the card is shown as Wild; a Four also gets a second line.
						// Otherwise only a Joker is Wild and a Four calls last card.
						if (GetPlayerForIndex(Server._turn).m_BonusBlocks > 2 && _deck._numActiveTwos == 0 && selectedCard.rank != Globals.Rank.Jack)
						{
							if (selectedCard.rank == Globals.Rank.Four)
							{
								wildText = "Calls Last Card";
								ltText = "Wild";
							}
							else
							{
								wildText = "Wild";
							}
						}
						else if (selectedCard.rank == Globals.Rank.Joker)
						{
							wildText = "Wild";
						}
						else if (selectedCard.rank == Globals.Rank.Four)
						{
							wildText = "Calls Last Card";
						}

						Point pointPosition = Shared.Vector2ToPoint(position, Shared.mBounds2D_Screen);
						// The width is the measured width of whichever text has more characters,
						// actions or "N points", plus 30 pixels. For example, "Skip" (4) against
						// "10 points" (9) measures "10 points". The height is the points line
						// height plus the actions line height.
						Point rectSize = new Point(((("").Length + actions.Length + ("").Length) > (selectedCard.points.ToString().Length + " points".Length) ? (int)_spriteFont_lucidaConsole.MeasureString(actions).X : (int)_spriteFont_lucidaConsole.MeasureString(selectedCard.points + " points").X) + 30, (int)(_spriteFont_lucidaConsole.MeasureString(selectedCard.points.ToString()).Y + _spriteFont_lucidaConsole.MeasureString(actions).Y));

						position.Y += 0.025f;
						rectSize.Y += 5;

						if (wildText != "")
						{
							// Each extra hint line adds half its measured height to the box.
							rectSize.Y += (int)(_spriteFont_lucidaConsole.MeasureString(wildText).Y * 0.5f);
						}

						if (ltText != "")
						{
							rectSize.Y += (int)(_spriteFont_lucidaConsole.MeasureString(ltText).Y * 0.5f);
						}

						// The box is centred on the card horizontally with its top at the card's
						// shifted position, and it is drawn 15 pixels taller than rectSize.Y.
						Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(pointPosition.X - (rectSize.X / 2), pointPosition.Y, rectSize.X, rectSize.Y + 15), ImageRectangles.NYN_Images.InfoBox, Color.White);
						position.Y += 0.005f;
						// The points line sits 0.03 below the card, and each further line is 0.025
						// lower.
						Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, selectedCard.points + " points", Shared.Coordinates_ScreenToPixels_Vector2(position), Color.LightBlue, 0, _spriteFont_lucidaConsole.MeasureString(selectedCard.points + " points") * 0.5f, _captionFontSize, SpriteEffects.None, 0);
						position.Y += 0.025f;

						if (actions != "")
						{
							Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, actions, Shared.Coordinates_ScreenToPixels_Vector2(position), Color.Gold, 0, _spriteFont_lucidaConsole.MeasureString(actions) * 0.5f, _captionFontSize, SpriteEffects.None, 0);
							position.Y += 0.025f;
						}

						if (wildText != "")
						{
							Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, wildText, Shared.Coordinates_ScreenToPixels_Vector2(position), Color.Gold, 0, _spriteFont_lucidaConsole.MeasureString(wildText) * 0.5f, _captionFontSize, SpriteEffects.None, 0);
							position.Y += 0.025f;
						}

						if (ltText != "")
						{
							Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, ltText, Shared.Coordinates_ScreenToPixels_Vector2(position), Color.Gold, 0, _spriteFont_lucidaConsole.MeasureString(ltText) * 0.5f, _captionFontSize, SpriteEffects.None, 0);
						}
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			finally { Shared.mSpriteBatch.End(); }
		}

		/// <summary>
		/// Outside Play, every card is reset to white. In Play with a card on the pile, the
		/// playable cards for the turn index (or the joker's player) are found, and all face-up,
		/// non-moving hand cards turn gray and lose their size. Unless disableAll is set, the
		/// playable cards plus all deck and pile cards turn white again. This happens only when the
		/// index is local, on the local team, or in a heads-up match.
		/// </summary>
		private void ChangeCardColors(bool disableAll)  //ChangeCardColors
		{
			try
			{
				int index = Server._turn;

				if (_PlayerOfJoker != null)
				{
					index = _PlayerOfJoker.m_index;
				}

				//turn off ALL color because it isn't ours to play.
				//for some reason the color is black/shadow in shuffle mode.
				//just set to white to make that go away
				if (_enum_gameState != GameState.Play)
				{
					foreach (Cards card in _deck._cards)
					{
						card.color = Color.White;
					}
					return;
				}

				//We should never attempt to change card color with an empty pile =0
				if (_deck._cardOnPile == null)
				{
					return;
				}

				//this is bad practice, but I am running out of time so I have to do it...
				{

					List<Cards> playableCards = new List<Cards>();

					//if we haven't activated Jack
					if (_PlayerOfJoker == null)
					{
						playableCards.AddRange(GetPlayableCards(index));
					}
					else
					{
						// While a joker's suit is being chosen, the candidate players are all
						// players in heads-up, the joker player's team in team matches, and null
						// otherwise.
						switch (_enum_MatchType)
						{
							case MatchType.HeadsUpMatch:
							case MatchType.HeadsUpEliminationMatch:
								{
									playableCards.AddRange(_deck.FindAllPlayableCards_ChooseSuit(index, GetAllPlayers()));
									break;
								}
							case MatchType.TeamMatch:
							case MatchType.TeamEliminationMatch:
								{
									playableCards.AddRange(_deck.FindAllPlayableCards_ChooseSuit(index, GetAllPlayersForTeam(_PlayerOfJoker.m_team)));
									break;
								}
							default:
								playableCards.AddRange(_deck.FindAllPlayableCards_ChooseSuit(index, null));
								break;
						}
					}

					//first set the color of all cards to gray so we can then color the
					//selected cards that the player can play
					foreach (Cards card in _deck._cards)
					{
						if (card.visible)
						{
							if (!card.moving)
							{
								if (card.faceUp && !Globals.IsLocationInDeck(card.location) && card.location != Globals.Location.Pile)
								{
									card.sizeOverride = Vector2.Zero;
									card.color = Color.Gray;
								}
							}
						}
					}

					if (!disableAll)
					{
						//last set the cards for local index, else don't
						if (Globals.IsIndexLocal(index) || GetPlayerForIndex(index).m_team == Globals.localTeam || _enum_MatchType == MatchType.HeadsUpMatch || _enum_MatchType == MatchType.HeadsUpEliminationMatch)
						{
							foreach (Cards targetCard in _deck._cards)
							{
								if (targetCard.visible)
								{
									foreach (Cards card in playableCards)
									{
										if (card == targetCard)
										{
											targetCard.color = Color.White;
										}
									}

									if (Globals.IsLocationInDeck(targetCard.location) || targetCard.location == Globals.Location.Pile)
									{
										targetCard.color = Color.White;
									}
								}
							}

							// Enlargement uses the Server._turn hand even when the index came from
							// the joker's player.
							if (GetPlayableCards(index).Count > 0)
							{
								foreach (Cards card in _deck._cards)
								{
									if (card.location == Globals.GetLocationForIndex(Server._turn))
									{
										card.sizeOverride = _cardSprite_OverrideSize;
									}
								}

								foreach (Cards card in _deck._cards)
								{
									if (card == GetPlayerForIndex(Server._turn).m_selectedCard)//we almost always have a selected card
									{
										// The selected card's scale is the enlarged size
										// multiplied by _hudYPosition_Min.
										card.sizeOverride = _cardSprite_OverrideSize * _hudYPosition_Min;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		/// <summary>
		/// With the flag set, a Joker counts as three cards; a hand of 4 cards holding one Joker
		/// gives 6.
		/// </summary>
		private int GetCardCounts(int index, bool bCountJokersAsExtra)
		{
			int numCards = 0;
			try
			{
				foreach (Cards card in _deck._cards)
				{
					if (card.location == Globals.GetLocationForIndex(index))
					{
						numCards++;
						if (bCountJokersAsExtra && card.rank == Globals.Rank.Joker)
						{
							numCards += 2;
						}
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return numCards;
		}

		/// <summary>
		/// Returns the m_score of the first player with a matching m_index, or 0 when none matches.
		/// </summary>
		private int GetPlayerPointCounts(int index)
		{
			try
			{
				foreach (Player player in GetAllPlayers())
				{
					if (player.m_index == index)
					{
						return player.m_score;
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return 0;
		}

		/// <summary>
		/// Cards come back in deck order. The list is empty, not null, when nothing matches.
		/// </summary>
		private List<Cards> GetCardsForLocation(Globals.Location location)
		{
			List<Cards> cardSearch = new List<Cards>();
			try
			{
				foreach (Cards card in _deck._cards)
				{
					if (card.location == location)
					{
						cardSearch.Add(card);
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return cardSearch;
		}

		/// <summary>
		/// Sums card.points over the cards in the index's hand location.
		/// </summary>
		private int GetPointsInHand(int index)
		{
			int points = 0;
			try
			{
				List<Cards> cards = new List<Cards>();
				cards = GetCardsForLocation(Globals.GetLocationForIndex(index));

				foreach (Cards card in cards)
				{
					points += card.points;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			return points;
		}

		/// <summary>
		/// Starts from the first player's score and keeps the smaller value on each strict
		/// comparison.
		/// </summary>
		private int GetLowestScore()
		{
			try
			{
				int lowest = GetAllPlayers()[0].m_score;

				foreach (Player player in GetAllPlayers())
				{
					if (lowest > player.m_score) lowest = player.m_score;
				}
				return lowest;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return 0;
		}

		/// <summary>
		/// Ties go to the earliest player, because only a strictly lower score replaces the current
		/// one; scores 5, 3, 3 return the second player.
		/// </summary>
		private Player GetPlayerWithLowestScore()
		{
			Player _player = null;

			try
			{
				int lowest = GetAllPlayers()[0].m_score;
				_player = GetAllPlayers()[0];
				foreach (Player player in GetAllPlayers())
				{
					if (lowest > player.m_score)
					{
						lowest = player.m_score;
						_player = player;
					}
				}

				return _player;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return _player;
		}
		#endregion
	}
}
