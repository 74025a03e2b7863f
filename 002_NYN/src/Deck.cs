/*
 * Holds every card of a multi-pack game in one list and moves cards between deck, pile and player
 * locations by changing each card's location, position and animation flags, not by moving them
 * between collections. The order of _cards is the draw order. ShuffleAllCards rebuilds it from a
 * seed, DealCards_Round and HighCard take cards from its front, and GetNextDeckCard and
 * DealCards_ToPlayer take the first cards still in a deck location. Hand sizes are tracked in the
 * static _playerCardCounts through UpdateCardCounts, while ReorderOrderIDs and GetCardCounts
 * recount from the list itself. When the deck runs low, pile cards under the top card go back to
 * the deck locations before drawing.
 */
using System;
using System.Collections.Generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NORBETRO
{
	public class Deck
	{
		/// <summary>
		/// Master list of every card. Its order is the order cards are dealt and drawn, and within
		/// this class only the constructor and ShuffleAllCards set that order.
		/// </summary>
		public List<Cards> _cards;
		public int _numCardsMoving;
		/// <summary>
		/// The card left in place when the pile is returned to the deck; DealCards_Round sets it to
		/// the first card after the hands.
		/// </summary>
		public Cards _cardOnPile;
		/// <summary>
		/// Set to the first card dealt in a round and cleared by the shuffle and pile-return
		/// methods.
		/// </summary>
		public Cards _cardMoving;
		public int _numActiveTwos;
		public int _numActiveFours;
		public bool _reorderOnEnd;
		/// <summary>
		/// Number of cards handled by the last round deal; while it is above zero, ReorderOrderIDs
		/// returns at once so hands don't slide during the deal animation.
		/// </summary>
		public int _DealCardsMoving;
		/// <summary>
		/// Seed from the last full shuffle, passed on when pile cards are returned to the deck.
		/// </summary>
		private int _roundSeed;
		/// <summary>
		/// Play direction set by HighCard; DealCards_Round uses it to choose the order in which
		/// hands are dealt.
		/// </summary>
		public bool _clockwise = true;
		public TimeSpan _delayStartTime = TimeSpan.Zero;
		public TimeSpan _lastDealCardStopped = TimeSpan.Zero;
		/// <summary>
		/// Player index of the dealer; HighCard sets it to the holder of the highest card.
		/// </summary>
		public int _dealer = 1;
		public Globals.Suit _suitChosen = Globals.Suit.NoSuit;
		/// <summary>
		/// Static, so every Deck instance shares it; each entry holds one location and how many
		/// cards UpdateCardCounts has given it.
		/// </summary>
		public static List<CardCounts> _playerCardCounts = new List<CardCounts>();

		public static List<CardCounts> PlayerCardCounts
		{
			get
			{
				return _playerCardCounts;
			}
		}

		/// <summary>
		/// Builds Quantity packs of 54 cards: thirteen ranks (cast from 1 to 13) in each of four
		/// suits (cast from 0 to 3), then two suitless jokers, so Quantity 3 gives 162 cards.
		/// Identities run from 1 to the card count in creation order, so they stay unique across
		/// packs even though rank and suit repeat.
		/// </summary>
		public Deck(int Quantity)
		{
			try
			{
				_cards = new List<Cards>();

				for (int q = 0; q < Quantity; q++)
				{
					for (int s = 0; s < 4; s++)
					{
						for (int o = 1; o < 14; o++)
						{
							_cards.Add(new Cards((Globals.Rank)o, (Globals.Suit)s));
						}
					}
					_cards.Add(new Cards(Globals.Rank.Joker, Globals.Suit.NoSuit));
					_cards.Add(new Cards(Globals.Rank.Joker, Globals.Suit.NoSuit));
				}

				// Assign identity numbers
				for (int i = 0; i < _cards.Count; i++)
				{
					_cards[i].identity = i + 1;
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Uses three packs, or six when players hold more than seven cards; GetTempCardsArray must
		/// follow the same rule so its buffer fits the list.
		/// </summary>
		public static Deck GetNewDeck()
		{
			int q = 3;
			if (Main._CardsPerPlayer > 7)
			{
				q = 6;
			}

			return new Deck(q);
		}

		private Cards[] GetTempCardsArray()
		{
			int q = 3;
			if (Main._CardsPerPlayer > 7)
			{
				q = 6;
			}
			// Buffer for q packs of 54, so 6 packs give 324 slots. ShuffleAllCards fills exactly
			// _cards.Count slots, so the two counts must match.
			return new Cards[q * 54];
		}

		/// <summary>
		/// Returns the first card in list order that is still in a deck location, without moving
		/// it. When fewer than 17 deck cards remain, pile cards other than the top one go back to
		/// the deck first. Returns null if the deck is still empty after that or if an exception
		/// was logged.
		/// </summary>
		public Cards GetNextDeckCard()
		{
			try
			{
				// Check if we need to shuffle pile cards back in to the deck
				if (GetDeckCards().Count < 17)
				{
					this.ShufflePileCards(_roundSeed);
					Main._LogTextLines.Add(new LogTextLine(new LogTextPair("Shuffling Cards!", Color.Gold)));
				}
				if (GetDeckCards().Count > 0)
				{
					return GetDeckCards()[0];
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
			return null;
		}

		/// <summary>
		/// Hides every visible pile card except cardOnPile, so only the top card shows; the
		/// reference is only compared, never reassigned.
		/// </summary>
		public void HideLastPileCard(ref Cards cardOnPile)
		{
			try
			{
				foreach (var card in _cards)
				{
					if (card.location == Globals.Location.Pile && card.visible && card != cardOnPile)
					{
						card.visible = false;
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Deals the first _TotalPlayers cards face up, one per player, starting at Server._turn
		/// and advancing the turn after each card, and makes the holder of the highest value the
		/// dealer. On a tie the earlier card wins, because the test is strictly greater than. It
		/// then sets the direction by comparing the cards held by the dealer's two neighbours.
		/// </summary>
		public void HighCard(bool clockwise)
		{
			try
			{
				int handledDealCards = 0;
				int highCard = 0;
				// Kept as the dealer if no card has a value above zero.
				int highCardPlayerIndex = Server._turn;
				foreach (var card in _cards)
				{
					if (handledDealCards >= Main._TotalPlayers)
					{
						break;
					}

					card.faceUp = true;
					card.location = GetCardLocation(clockwise);
					Globals.SwitchTurn(clockwise, false);
					card.moving = true;
					++handledDealCards;

					if (card.value > highCard)
					{
						// Read after the card's location is set, so it maps to the player who just
						// received the card.
						highCardPlayerIndex = Globals.GetIndexForLocation(card.location);
						highCard = card.value;
					}
				}

				_dealer = highCardPlayerIndex;

				// sort the clockwise check
				highCard = 0;
				handledDealCards = 0;
				int nextValue = 0;
				int previousValue = 0;
				foreach (var card in _cards)
				{
					if (handledDealCards >= Main._TotalPlayers)
					{
						break;
					}
					++handledDealCards;

					if (card.location == Globals.GetLocationForIndex(Globals.GetNextPlayerID(highCardPlayerIndex, true, false)))
					{
						nextValue = card.value;
					}

					if (card.location == Globals.GetLocationForIndex(Globals.GetNextPlayerID(highCardPlayerIndex, false, false)))
					{
						previousValue = card.value;
					}
				}

				// Clockwise when the next player's card is lower than the previous player's: next
				// 5 and previous 9 give true, and equal values give false.
				_clockwise = nextValue < previousValue;
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Deals _CardsPerPlayer cards to each player from the front of _cards, puts the following
		/// card on the pile, and reveals the card after that as the new top of the deck. With 4
		/// players and 7 cards each, cards 0 to 27 go to hands, card 28 goes to the pile, card 29
		/// becomes visible, and _DealCardsMoving ends at 29.
		/// </summary>
		public void DealCards_Round(Main main)
		{
			try
			{
				// log
				_lastDealCardStopped = TimeSpan.Zero;
				Main._LogTextLines.Add(new LogTextLine(new LogTextPair("Dealing Cards!", Color.Gold)));

				int handledDealCards = 0;
				int amountToDeal = Main._TotalPlayers * Main._CardsPerPlayer;

				// empty cardcounts
				PlayerCardCounts.Clear();

				// Advancing the turn once from the dealer means the first card goes to the player
				// after the dealer, and the dealer receives the last card of each pass.
				Server._turn = _dealer;
				Globals.SwitchTurn(_clockwise, false);
				foreach (var card in _cards)
				{
					if (handledDealCards == amountToDeal) // done dealing
					{
						// Turn returns to the dealer, and the pile card is not counted in any
						// hand.
						Server._turn = _dealer;
						_cardOnPile = card;
						card.location = Globals.Location.Pile;
						card.moving = true;
					}
					else if (handledDealCards == amountToDeal + 1)
					{
						card.visible = true;
						break;
					}
					else
					{
						Cards lastCard = card;

						card.location = GetCardLocation(_clockwise);
						Globals.SwitchTurn(_clockwise, false);
						card.moving = true;

						if (handledDealCards == 0)
						{
							_cardMoving = card;
						}

						// Raises the hand's count and gives the card the new count as its 1-based
						// slot.
						UpdateCardCounts(lastCard, true);
					}

					++handledDealCards;
				}

				// The break skips the increment, so when the deck is large enough this equals
				// amountToDeal + 1.
				_DealCardsMoving = handledDealCards;
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		public void DealCards_ToPlayer(int recipient, int numCardsToDeal)
		{
			DealCards_ToPlayer(recipient, numCardsToDeal, false);
		}

		/// <summary>
		/// Sends the next numCardsToDeal deck cards to one player, flags each with shitOnCard and
		/// lastCardPenalty, and then reveals the next deck card. The deck is first topped up from
		/// the pile when it holds 18 or fewer cards. If fewer cards remain than requested, all of
		/// them are sent and none is revealed. _numCardsMoving and _reorderOnEnd are left for the
		/// caller to act on once the cards stop moving.
		/// </summary>
		public void DealCards_ToPlayer(int recipient, int numCardsToDeal, bool lastCardPenalty)
		{
			try
			{
				// Check if we need to shuffle pile cards back in to the deck
				if (GetDeckCards().Count <= 18)
				{
					this.ShufflePileCards(_roundSeed);
					Main._LogTextLines.Add(new LogTextLine(new LogTextPair("Shuffling Cards!", Color.Gold)));
				}

				// Reorder all the cards of the recipient.
				//	This will update the cardcounts
				ReorderOrderIDs(recipient);

				int handledDealCards = 0;
				// GetDeckCards returns a new list, so changing a card's location inside this loop
				// does not disturb the enumeration.
				foreach (var card in GetDeckCards())
				{
					if (handledDealCards == numCardsToDeal)
					{
						card.visible = true;
						break;
					}

					Cards lastCard = card;

					card.shitOnCard = true;
					card.location = Globals.GetLocationForIndex(recipient);
					card.moving = true;
					card.lastCardPenalty = lastCardPenalty;
					card.acceleration = 1;
					++handledDealCards;

					// Slots continue from the hand's tracked count, so a hand of 5 gives two new
					// cards slots 6 and 7.
					UpdateCardCounts(lastCard, true);
				}

				_numCardsMoving = handledDealCards;
				_reorderOnEnd = true;
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Snaps each stationary card of a player to the position and rotation of its orderIndex
		/// slot; moving cards are left where they are.
		/// </summary>
		public void ReArrangeCards(int index)
		{
			try
			{
				List<Cards> cardsForLocation = GetAllCardsForIndex(index);
				foreach (var card in cardsForLocation)
				{
					if (!card.moving)
					{
						card.position = Globals.GetLocationPosition(card.location, card.orderIndex);
						card.rotation = Globals.GetLocationRotation(card.location, card.orderIndex);
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// With bAdd, counts the card into its location's entry, creating an entry with count 1 if
		/// none exists, and uses the new count as its 1-based orderIndex; cards at a local location
		/// are also turned face up. Without bAdd, decrements that entry and clears the card's slot
		/// and depth.
		/// </summary>
		public void UpdateCardCounts(Cards card, bool bAdd)
		{
			try
			{
				int playerIndex = 0;

				if (bAdd)
				{
					if (Globals.IsLocationLocal(card.location))
					{
						card.faceUp = true;
					}

					// locate the playerindex or add the location for a new index
					bool bAddIndex = true;
					foreach (var item in _playerCardCounts)
					{
						if (item.location == card.location)
						{
							bAddIndex = false;
							break;
						}
						++playerIndex;
					}

					if (bAddIndex)
					{
						_playerCardCounts.Add(new CardCounts(card.location, 1));
						playerIndex = _playerCardCounts.Count - 1;
						card.orderIndex = _playerCardCounts[playerIndex].count;
					}
					else
					{
						_playerCardCounts[playerIndex].count++;
						card.orderIndex = _playerCardCounts[playerIndex].count;
					}
					// Each later card draws 0.001 lower, so the third card sits at
					// DefaultLayerDepth - 0.003.
					card.layerDepth = Globals.DefaultLayerDepth - (float)(_playerCardCounts[playerIndex].count * 0.001);
				}
				else
				{
					foreach (var item in _playerCardCounts)
					{
						if (item.location == card.location)
						{
							break;
						}
						++playerIndex;
					}
					// When no entry matches, playerIndex ends equal to the list count; the
					// decrement runs only for an index below 8.
					if (playerIndex < 8)
					{
						_playerCardCounts[playerIndex].count--;
					}
					card.orderIndex = 0;
					// Fixed depth for a card leaving a hand.
					card.layerDepth = 0.8f;
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Renumbers the stationary cards at a player's location from 1 in list order and
		/// recomputes their depths, so the slots become contiguous again. It leaves
		/// _playerCardCounts unchanged.
		/// </summary>
		public void ReorderOrderIDs(int index)
		{
			try
			{
				// prevent sliding while dealing
				if (_DealCardsMoving > 0)
					return;

				int orderCount = 0;

				Globals.Location location = Globals.GetLocationForIndex(index);
				foreach (var card in _cards)
				{
					if (card.location == location && !card.moving)
					{
						orderCount++;
						card.orderIndex = orderCount;
						card.layerDepth = Globals.DefaultLayerDepth - (float)(card.orderIndex * 0.001);
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Gives the location for Server._turn; callers advance the turn themselves with
		/// Globals.SwitchTurn.
		/// </summary>
		public Globals.Location GetCardLocation(bool clockwise)
		{
			Globals.Location location = Globals.GetLocationForIndex(Server._turn);

			return (location);
		}

		/// <summary>
		/// Reorders _cards from rand in five passes. Each pass repeatedly takes the card at rand %
		/// remaining count out of the list and appends it to the buffer, so the same seed and the
		/// same starting order always give the same result. Each card is also laid out on the
		/// shuffle locations in rotation, with its slot counter wrapping at 54. rand must be
		/// non-negative, because a negative remainder is not a valid index.
		/// </summary>
		public void ShuffleAllCards(int rand)
		{
			try
			{
				// keep track of seed
				_roundSeed = rand;

				// n-times faster with manual Array implmentation. xD
				Cards[] tempCards = GetTempCardsArray();
				int cardsCount = _cards.Count;

				Globals.Location nextHomeLocation = Globals.Location.Shuffle_1;
				int arrayOffset = 0;
				int numAddedCards = 0;

				// Round 1
				while (_cards.Count > 0)
				{
					// With rand 100 and 162 cards this picks index 100, then index 100 again out
					// of 161; once fewer than 101 cards remain, for example 60, it picks 40.
					int index = rand % _cards.Count;

					// move the card into the next column
					tempCards[arrayOffset] = _cards[index];
					tempCards[arrayOffset].location = nextHomeLocation;

					tempCards[arrayOffset].position = Globals.GetLocationPosition(nextHomeLocation, numAddedCards);
					tempCards[arrayOffset].rotation = Globals.GetLocationRotation(nextHomeLocation, numAddedCards);

					// The location rotation carries on across passes, because nextHomeLocation is
					// not reset between them.
					nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

					// remove card from list
					_cards.RemoveAt(index);

					++arrayOffset;
					++numAddedCards;
					if (numAddedCards >= 54)
					{
						numAddedCards = 0;
					}
				}

				// Remind yourself that cards is equal to tempCards
				_cards = new List<Cards>(tempCards);

				// Round 2
				arrayOffset = 0;
				numAddedCards = 0;
				// Repeats the same draw on the result of the previous pass.
				while (_cards.Count > 0)
				{
					int index = rand % _cards.Count;

					// move the card into the next column
					tempCards[arrayOffset] = _cards[index];
					tempCards[arrayOffset].location = nextHomeLocation;

					tempCards[arrayOffset].position = Globals.GetLocationPosition(nextHomeLocation, numAddedCards);
					tempCards[arrayOffset].rotation = Globals.GetLocationRotation(nextHomeLocation, numAddedCards);

					nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

					// remove card from list
					_cards.RemoveAt(index);

					++arrayOffset;
					++numAddedCards;
					if (numAddedCards >= 54)
					{
						numAddedCards = 0;
					}
				}

				// Remind yourself that cards is equal to tempCards
				_cards = new List<Cards>(tempCards);

				// Round 3
				arrayOffset = 0;
				numAddedCards = 0;
				while (_cards.Count > 0)
				{
					int index = rand % _cards.Count;

					// move the card into the next column
					tempCards[arrayOffset] = _cards[index];
					tempCards[arrayOffset].location = nextHomeLocation;

					tempCards[arrayOffset].position = Globals.GetLocationPosition(nextHomeLocation, numAddedCards);
					tempCards[arrayOffset].rotation = Globals.GetLocationRotation(nextHomeLocation, numAddedCards);

					nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

					// remove card from list
					_cards.RemoveAt(index);

					++arrayOffset;
					++numAddedCards;
					if (numAddedCards >= 54)
					{
						numAddedCards = 0;
					}
				}

				// Remind yourself that cards is equal to tempCards
				_cards = new List<Cards>(tempCards);

				// Round 4
				arrayOffset = 0;
				numAddedCards = 0;
				while (_cards.Count > 0)
				{
					int index = rand % _cards.Count;

					// move the card into the next column
					tempCards[arrayOffset] = _cards[index];
					tempCards[arrayOffset].location = nextHomeLocation;

					tempCards[arrayOffset].position = Globals.GetLocationPosition(nextHomeLocation, numAddedCards);
					tempCards[arrayOffset].rotation = Globals.GetLocationRotation(nextHomeLocation, numAddedCards);

					nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

					// remove card from list
					_cards.RemoveAt(index);

					++arrayOffset;
					++numAddedCards;
					if (numAddedCards >= 54)
					{
						numAddedCards = 0;
					}
				}

				// Remind yourself that cards is equal to tempCards
				_cards = new List<Cards>(tempCards);

				// Round 5
				arrayOffset = 0;
				numAddedCards = 0;
				while (_cards.Count > 0)
				{
					int index = rand % _cards.Count;

					// move the card into the next column
					tempCards[arrayOffset] = _cards[index];
					tempCards[arrayOffset].location = nextHomeLocation;

					tempCards[arrayOffset].position = Globals.GetLocationPosition(nextHomeLocation, numAddedCards);
					tempCards[arrayOffset].rotation = Globals.GetLocationRotation(nextHomeLocation, numAddedCards);

					nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

					// remove card from list
					_cards.RemoveAt(index);

					++arrayOffset;
					++numAddedCards;
					if (numAddedCards >= 54)
					{
						numAddedCards = 0;
					}
				}

				// Remind yourself that cards is equal to tempCards
				_cards = new List<Cards>(tempCards);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Returns every card to a face-down, visible, stationary state across the shuffle
		/// locations, clears any suit a joker holds, and then shuffles with rand. ShuffleAllCards
		/// sets location, position and rotation again, so only the other resets made here last.
		/// </summary>
		public void ShuffleAndResetCards(int rand)
		{
			try
			{
				_roundSeed = rand;

				Globals.Location nextHomeLocation = Globals.Location.Shuffle_1;

				foreach (var card in _cards)
				{
					card.visible = true;
					card.orderIndex = 0;
					card.location = nextHomeLocation;
					card.position = Globals.GetLocationPosition(card.location);
					card.rotation = Globals.GetLocationCenterRotation(card.location);
					card.velocity = Vector2.Zero;
					card.layerDepth = Globals.DefaultLayerDepth;
					card.faceUp = false;
					card.color = Color.White;
					card.moving = false;
					card.lastCardPenalty = false;

					nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

					if (card.rank == Globals.Rank.Joker)
					{
						card.suit = Globals.Suit.NoSuit;
					}
				}

				_cardMoving = null;

				// now shuffle all the cards
				this.ShuffleAllCards(rand);
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Moves every pile card except _cardOnPile back to the shuffle locations, face down,
		/// visible and stationary, with jokers suitless again. It leaves the order of _cards
		/// unchanged, so returned cards are drawn from their existing list positions.
		/// </summary>
		public void ShufflePileCards(int rand)
		{
			try
			{
				List<Cards> pileCards = GetCardsForLocation(Globals.Location.Pile);
				Globals.Location nextHomeLocation = Globals.Location.Shuffle_1;

				foreach (var card in pileCards)
				{
					if (card != _cardOnPile)
					{
						card.visible = true;
						card.orderIndex = 0;
						card.location = nextHomeLocation;
						card.position = Globals.GetLocationPosition(card.location);
						card.rotation = Globals.GetLocationCenterRotation(card.location);
						card.velocity = Vector2.Zero;
						card.layerDepth = Globals.DefaultLayerDepth;
						card.faceUp = false;
						card.color = Color.White;
						card.moving = false;
						card.lastCardPenalty = false;

						nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

						if (card.rank == Globals.Rank.Joker)
						{
							card.suit = Globals.Suit.NoSuit;
						}

						if (card == pileCards[pileCards.Count - 1])
						{
							card.visible = true;
						}
					}
				}

				_cardMoving = null;
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}


		/// <summary>
		/// Shuffles all cards with rand but keeps the last pile card in list order on the pile. The
		/// pile snapshot, position and rotation are read before ShuffleAllCards, because afterwards
		/// no card is at the pile. The other pile cards go back to the deck face down and visible,
		/// and an empty pile leaves nothing to restore.
		/// </summary>
		public void ShuffleDeck(int rand)
		{
			try
			{
				List<Cards> pileCards = GetCardsForLocation(Globals.Location.Pile);
				Vector2 activePosition = pileCards.Count > 0 ? pileCards[pileCards.Count - 1].position : Vector2.Zero;
				float activeRotation = pileCards.Count > 0 ? pileCards[pileCards.Count - 1].rotation : 0f;

				// first shuffle all the cards
				this.ShuffleAllCards(rand);
					
				Globals.Location nextHomeLocation = Globals.Location.Shuffle_1;

				int i = 0;
				foreach (var card in pileCards)
				{
					if (i < pileCards.Count - 1) // Skip card in pile... Should be the one thats potentially active in the pile. (#idiotproof)
					{
						card.visible = true;
						card.orderIndex = 0;
						card.location = nextHomeLocation;
						card.position = Globals.GetLocationPosition(card.location);
						card.rotation = Globals.GetLocationCenterRotation(card.location);
						card.layerDepth = Globals.DefaultLayerDepth;
						card.faceUp = false;
						card.color = Color.White;
						card.moving = false;
						card.lastCardPenalty = false;

						nextHomeLocation = Globals.GetNextDeckLocation(nextHomeLocation);

						if (card.rank == Globals.Rank.Joker)
						{
							card.suit = Globals.Suit.NoSuit;
						}
					}
					else
					{
						card.location = Globals.Location.Pile;
						card.position = activePosition;
						card.rotation = activeRotation;
					}
					++i;
				}

				_cardMoving = null;
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Collects the cards at one location, in list order, into a new list, so callers may
		/// change card locations while iterating it.
		/// </summary>
		public List<Cards> GetCardsForLocation(Globals.Location location)
		{
			List<Cards> cards = new List<Cards>();

			try
			{
				foreach (var card in _cards)
				{
					if (card.location == location)
					{
						cards.Add(card);
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return cards;
		}

		/// <summary>
		/// Collects the cards whose location Globals counts as deck, in list order, so index 0 is
		/// the next card to draw.
		/// </summary>
		public List<Cards> GetDeckCards()
		{
			List<Cards> cards = new List<Cards>();

			try
			{
				foreach (var card in _cards)
				{
					if (Globals.IsLocationInDeck(card.location))
					{
						cards.Add(card);
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return cards;
		}

		/// <summary>
		/// Cards in the turn player's hand that are visible and that IsCardPlayable accepts for
		/// this deck, in list order.
		/// </summary>
		public List<Cards> FindAllPlayableCards(int turn, bool forcePlayable)
		{
			Globals.Location location = Globals.GetLocationForIndex(turn);

			List<Cards> cards = new List<Cards>();

			try
			{
				foreach (var card in _cards)
				{
					if (location == card.location && card.IsCardPlayable(this, forcePlayable) && card.visible)
					{
						cards.Add(card);
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return cards;
		}

		/// <summary>
		/// Cards at the given players' locations, or at the turn player's location when the list is
		/// null or empty, that match the selected suit or are jacks or jokers.
		/// </summary>
		public List<Cards> FindAllPlayableCards_ChooseSuit(int turn, List<Player> playersToSearch)
		{
			List<Cards> cards = new List<Cards>();

			try
			{
				if (playersToSearch != null && playersToSearch.Count > 0)
				{
					List<Globals.Location> locationsToSearch = new List<Globals.Location>();
					foreach (var player in playersToSearch)
					{
						locationsToSearch.Add(player.GetLocation());
					}

					foreach (var card in _cards)
					{
						foreach (var location in locationsToSearch)
						{
							if (location == card.location)
							{
								if (card.suit == Main.GetSelectedSuit() || card.rank == Globals.Rank.Jack || card.rank == Globals.Rank.Joker)
								{
									cards.Add(card);
								}
							}
						}
					}
				}
				else
				{
					Globals.Location location = Globals.GetLocationForIndex(turn);
					foreach (var card in _cards)
					{
						if (location == card.location)
						{
							if (card.suit == Main.GetSelectedSuit() || card.rank == Globals.Rank.Jack || card.rank == Globals.Rank.Joker)
							{
								cards.Add(card);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return cards;
		}

		/// <summary>
		/// All cards at a player's location in list order, whether moving or not.
		/// </summary>
		public List<Cards> GetAllCardsForIndex(int index)
		{
			Globals.Location location = Globals.GetLocationForIndex(index);

			List<Cards> cards = new List<Cards>();

			try
			{
				foreach (var card in _cards)
				{
					if (location == card.location)
					{
						cards.Add(card);
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return cards;
		}

		/// <summary>
		/// Acts on visible cards only: hides those in deck locations and turns the rest face up,
		/// except pile cards, which are left as they are.
		/// </summary>
		public void FlipAllCards()
		{
			try
			{
				foreach (var card in _cards)
				{
					if (card.visible)
					{
						if (Globals.IsLocationInDeck(card.location))
						{
							card.visible = false;
						}
						else if (card.location != Globals.Location.Pile)
						{
							card.faceUp = true;
						}
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}
		}

		/// <summary>
		/// Counts directly from _cards, not from _playerCardCounts, and includes cards that are
		/// still moving.
		/// </summary>
		public int GetCardCounts(int index)
		{
			int returnVal = 0;

			try
			{
				Globals.Location location = Globals.GetLocationForIndex(index);

				foreach (var card in _cards)
				{
					if (card.location == location)
					{
						returnVal++;
					}
				}
			}
			catch (Exception exception)
			{
				SharedCode.Error.Write_Ex(exception);
			}

			return returnVal;
		}
	}

	/// <summary>
	/// One entry of the shared hand-size table: a location and the number of cards counted for it.
	/// </summary>
	public class CardCounts
	{
		public int count;
		public Globals.Location location;

		public CardCounts(Globals.Location location, int count)
		{
			this.location = location;
			this.count = count;
		}
	}
}
