/*
 * Represents one playing card as both a rules object and an animated sprite. The constructor fixes
 * per-rank points, ordering value and action text, and IsCardPlayable applies the matching rules
 * against the deck's pile card. DrawCard and PlaySpecificCard retarget a card to a hand or the
 * pile, mark it moving and claim deck._cardMoving, and on the host they queue a network message.
 * UpdateSprite then advances the card each frame and, on arrival, releases that claim and reports
 * the outcome through CardEvents, using the deck's _DealCardsMoving and _numCardsMoving counters
 * to tell when dealing ends and when the turn may switch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using SharedCode;

namespace NORBETRO
{
    public class Cards
    {
        public Globals.Rank rank;
        public Globals.Suit suit;
        /// <summary>
        /// Ordering value set from rank in the constructor. Two through Ten map to 1 through 9,
        /// then Jack 11, Queen 12, King 13, Ace 14 and Joker 15; no rank gets 10.
        /// </summary>
        public int value;
        public Color color;
        /// <summary>
        /// Scoring points per rank: face value for Two through Ten, 10 for Jack, Queen and King, 20
        /// for Ace and 50 for Joker.
        /// </summary>
        public int points;
        public bool visible;       
        public Vector2 position;
        /// <summary>
        /// Set true when the card is played, but on a draw only when the destination hand is local.
        /// </summary>
        public bool faceUp;
        public bool dragging;
        public float rotation;
        public bool moving;
        /// <summary>
        /// Vector2.Zero means "not yet computed": UpdateSprite derives the velocity from the gap to
        /// the target on its next step, which is why drawing and playing reset it.
        /// </summary>
        public Vector2 velocity;
        public Vector2 targetposition;
        public Cards targetSprite;
        public float acceleration;
        /// <summary>
        /// Slot within the current location, passed with location to Globals to get the target
        /// position and final rotation. In a hand, the highest orderIndex is the card picked under
        /// the pointer.
        /// </summary>
        public int orderIndex;
        public float layerDepth = 0.8f;
        /// <summary>
        /// Destination of the card, so changing it retargets the animation that UpdateSprite runs.
        /// </summary>
        public Globals.Location location;
        /// <summary>
        /// Short rule text for ranks that have an effect; it stays empty for the other ranks.
        /// </summary>
        public string actions = "";

        /// <summary>
        /// Marks a penalty card. Such a card starts at speed factor 2 instead of 4 and then gains
        /// 10% speed each frame. On arrival it plays a different sound, can trigger rumble on a
        /// local hand and is reported as IsPenalty, after which the flag is cleared.
        /// </summary>
        public bool shitOnCard;
        /// <summary>
        /// While set, the arrival of the last moving card does not request a turn switch.
        /// </summary>
        public bool lastCardPenalty;

        /// <summary>
        /// Sent with the DrawCard and PlayCard network messages to identify this card.
        /// </summary>
        internal int identity;

        public Vector2 sizeOverride = Vector2.Zero;

        /// <summary>
        /// Every new card starts face down, visible, white and with zero velocity, at the Shuffle_1
        /// position and that location's center rotation. The switch then fills points, value and
        /// actions by rank; a rank outside the switch keeps 0 for both numbers and empty actions.
        /// </summary>
        public Cards(Globals.Rank rank, Globals.Suit suit)
        {
            try
            {
                this.rank = rank;
                this.suit = suit;
                this.location = Globals.Location.Shuffle_1;
                this.position = Globals.GetLocationPosition(this.location);
                this.visible = true;
                this.faceUp = false;
                this.dragging = false;
                this.rotation = Globals.GetLocationCenterRotation(this.location);
                this.velocity = Vector2.Zero;
                this.acceleration = 0.2f;
                this.color = Color.White;

                switch (rank)
                {
                    case Globals.Rank.Ace:
                        this.points = 20;
                        actions = "Reverses direction";
                        value = 14;
                        break;

                    case Globals.Rank.Eight:
                        this.points = 8;
                        value = 7;
                        break;

                    case Globals.Rank.Five:
                        this.points = 5;
                        value = 4;
                        break;

                    case Globals.Rank.Four:
                        actions = "Play another card";
                        this.points = 4;
                        value = 3;
                        break;

                    case Globals.Rank.Jack:
                        actions = "Wild";
                        this.points = 10;
                        value = 11;
                        break;

                    case Globals.Rank.Joker:
                        actions = "Neighbor draws 5";
                        value = 15;
                        this.points = 50;
                        break;

                    case Globals.Rank.King:
                        this.points = 10;
                        value = 13;
                        break;

                    case Globals.Rank.Nine:
                        this.points = 9;
                        value = 8;
                        break;

                    case Globals.Rank.Queen:
                        this.points = 10;
                        value = 12;
                        break;

                    case Globals.Rank.Seven:
                        actions = "Skips Neighbor";
                        this.points = 7;
                        value = 6;
                        break;

                    case Globals.Rank.Six:
                        this.points = 6;
                        value = 5;
                        break;

                    case Globals.Rank.Ten:
                        this.points = 10;
                        value = 9;
                        break;

                    case Globals.Rank.Three:
                        this.points = 3;
                        value = 2;
                        break;

                    case Globals.Rank.Two:
                        actions = "Neighbor plays a 2 or draws 2x";
                        this.points = 2;
                        value = 1;
                        break;
                }

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Per-call results of UpdateSprite, with all flags starting false. Only the arrival frame
        /// sets CardOnPile, CardOnHand, CardStop, IsPenalty, Rumble or SwitchTurn, while IsMoving
        /// marks a step that has not yet arrived.
        /// </summary>
        public struct CardEvents
        {
            public bool CardOnPile;
            public bool CardOnHand;
            public bool CardStop;
            public bool IsPenalty;
            public bool Rumble;
            public bool SwitchTurn;
            public bool IsMoving;
        }
        /// <summary>
        /// Advances this card one frame toward the slot given by location and orderIndex and
        /// reports what happened. It steps only when the card is away from its slot, is flagged
        /// moving, and deck._cardMoving is null or this card. Otherwise only the lock release and
        /// the bounds checks run. The deck is passed by ref, but the method changes its fields, not
        /// the reference.
        /// </summary>
        public CardEvents UpdateSprite(GameTime time, TimeSpan elapsedTime, ref Deck deck)
        {
            // Position before this update, used at the end to undo per-axis moves that fail the
            // screen bounds checks.
            var storeFace = this.position;

            var events = new CardEvents();

            try
            {
                if (!this.position.Equals(Globals.GetLocationPosition(this.location, this.orderIndex)))
                    if (deck._cardMoving == null || (deck._cardMoving != null && deck._cardMoving == this))
                        if (this.moving)
                        {
                            this.visible = true;
                            // Claiming the deck's single moving-card slot keeps other cards from
                            // stepping until this one arrives. Main._hideCardFrame stays set until
                            // then.
                            Main._hideCardFrame = true;
                                if (deck._cardMoving == null)
                                    deck._cardMoving = this;

                            if (elapsedTime.Seconds <= time.TotalGameTime.Seconds + .1f)
                            {                                
                                Vector2 vel;

                                // Speed factor: 16 while deal cards are in flight, 10 in game
                                // states before InitializeHighCard, and otherwise 2 for penalty
                                // cards and 4 for the rest.
                                if (deck._DealCardsMoving > 0)
                                    vel = new Vector2(16f);
                                else if (Main._enum_gameState < Main.GameState.InitializeHighCard)
                                    vel = new Vector2(10f);
                                else
                                {

                                    if (shitOnCard)
                                        vel = new Vector2(2.0f);
                                    else
                                        vel = new Vector2(4f);
                                }

                                // Velocity is computed once as the whole gap times the factor, so
                                // at constant speed the gap closes in 1/factor seconds. For
                                // example, a gap of (0.8, 0.4) with factor 4 gives velocity (3.2,
                                // 1.6); at 1/60 s per frame the card moves about (0.053, 0.027)
                                // per frame and arrives in roughly 15 frames.
                                if (this.velocity == Vector2.Zero)
                                {
                                    this.velocity = Vector2.Subtract(Globals.GetLocationPosition(this.location, this.orderIndex), position);
                                    this.velocity = Vector2.Multiply(this.velocity, vel);
                                }
                                else if (shitOnCard)
                                    this.velocity = Vector2.Multiply(this.velocity, 1.1f);

                                this.position += Vector2.Multiply(
                                    this.velocity, (float)elapsedTime.TotalSeconds);

                            

                                // Spins by half the speed factor per frame, for example 2 per
                                // frame at factor 4.
                                Spinning(.5f * vel.X);

                                // A card counts as arrived once it is within 0.04 of the target,
                                // and it is then snapped exactly onto its slot.
                                if (Vector2.Distance(this.position,
                                    Globals.GetLocationPosition(this.location, this.orderIndex)) < .04f)
                                {
                                    events.IsPenalty = shitOnCard;

                                    // Each dealt card that lands counts the deal down, and the
                                    // last one records in _lastDealCardStopped the time dealing
                                    // finished.
                                    if (deck._DealCardsMoving > 0)
                                    {
                                        deck._DealCardsMoving--;
                                        if (deck._DealCardsMoving == 0)
                                        {
                                            deck._lastDealCardStopped = time.TotalGameTime;
                                        }

                                    }

                                    // Every arrival restarts the deck's delay timer from the
                                    // current game time.
                                    deck._delayStartTime = time.TotalGameTime;

                                    this.position = Globals.GetLocationPosition(this.location,
                                        this.orderIndex);
                                    this.rotation = Globals.GetLocationRotation(this.location, this.orderIndex);
                                    this.moving = false;

                                    deck.HideLastPileCard(ref deck._cardOnPile);

                                    // The pile branch also requires that no deal is in progress; a
                                    // card landing during a deal is handled as a hand arrival even
                                    // at the pile.
                                    if (this.location == Globals.Location.Pile && deck._DealCardsMoving <= 0)
                                    {
                                        Main._sound.Play("cardPlayed");
                                        events.CardOnPile = true;
                                    }
                                    else
                                    {
                                        events.CardOnHand = true;

                                        if (!shitOnCard)
                                            Main._sound.Play("CardFlip1");
                                        else
                                            Main._sound.Play("RocketSwoosh1");
                                        

                                        if (shitOnCard && location.IsLocationLocal())
                                        {
                                            events.Rumble = true;
                                            Main._enum_locationToSetRumble = location;
                                        }

                                        // The counter is never taken below zero here, and reaching
                                        // zero means the last card of the current batch has
                                        // landed.
                                        if (deck._numCardsMoving > 0)
                                            deck._numCardsMoving--;

                                        if (deck._numCardsMoving == 0)
                                        {
                                            // A turn switch is requested only when no cards remain
                                            // moving and neither lastCardPenalty nor
                                            // Main._HaltSwitchTurn is set. DrawCard sets
                                            // Main._HaltSwitchTurn when the drawn card can be
                                            // played.
                                            if (!lastCardPenalty && !Main._HaltSwitchTurn)
                                            {
                                                events.SwitchTurn = true;                                                
                                            }
                                        }
                                    }

                                    shitOnCard = false;

                                    Main._hideCardFrame = false;
                                    // Releasing the slot lets the next waiting card start stepping
                                    // on its next update.
                                    deck._cardMoving = null;
                                    events.CardStop = true;
                                }
                                else
                                    events.IsMoving = true;
                                
                            }
                        }
                
                // Also frees the slot when this card holds it but already sits on its target or is
                // no longer moving, so a card that stops outside the arrival branch cannot block
                // all others.
                if (deck._cardMoving != null && deck._cardMoving == this && (this.position.Equals(Globals.GetLocationPosition(this.location, this.orderIndex)) || !this.moving))
                    deck._cardMoving = null;

                // X and Y are checked separately. When Shared.CheckBoundsX reports true for the
                // new position mapped into screen bounds, only X is restored to its pre-update
                // value, so the card can still move along Y.
                if (
                    Shared.CheckBoundsX(
                        Shared.PointToRect(
                        Shared.Vector2ToPoint(this.position, Shared.mBounds2D_Screen)),
                        Shared.mBounds2D_Screen))
                {
                    this.position.X = storeFace.X;
                }

                if (
                   Shared.CheckBoundsY(
                       Shared.PointToRect(
                       Shared.Vector2ToPoint(this.position, Shared.mBounds2D_Screen)),
                       Shared.mBounds2D_Screen))
                {
                    this.position.Y = storeFace.Y;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return events;
        }
        /// <summary>
        /// Picks the card under the point among those sharing this card's location. The pile never
        /// yields a card, and deck locations return the first visible match in deck._cards order.
        /// Any other location returns the match with the highest orderIndex, keeping the earlier
        /// one on a tie. The result is null when nothing matches or on an exception.
        /// </summary>
        private Cards GetHighestCardInMousePosition(Deck deck, Point mousePosition)
        {
            var possibleSprites = new List<Cards>();

            try
            {
                foreach (var sprite in deck._cards)
                {
                    if (sprite.IsPointInCard(mousePosition) && sprite.location == this.location)
                        possibleSprites.Add(sprite);
                }
                if (possibleSprites.Count > 0)
                {
                    switch (location)
                    {
                        case Globals.Location.Pile:
                            {
                                return null;
                            }
                        default:
                            {

                                if (location.IsLocationInDeck())
                                {
                                    foreach (var sprite in possibleSprites)
                                    {
                                        if (sprite.visible)
                                            return sprite;
                                    }
                                }
                                else
                                {
                                    Cards tSprite = null;
                                    foreach (var sprite in possibleSprites)
                                    {
                                        if (tSprite == null)
                                            tSprite = sprite;
                                        else
                                        if (sprite.orderIndex > tSprite.orderIndex)
                                            tSprite = sprite;
                                    }
                                    return tSprite;
                                }
                                return null;
                            }
                    }

                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return null;
        }

        /// <summary>
        /// Draws with the drawn card allowed to be played.
        /// </summary>
        public void DrawCard(int turn)
        {
            DrawCard(turn, true);
        }
        /// <summary>
        /// Sends this card from the deck to the hand of the player at index turn. Playability is
        /// tested before the card moves, with forcePlayable when that player's m_BonusBlocks
        /// exceeds 2. If the card is playable and allowed, Main._HaltSwitchTurn keeps UpdateSprite
        /// from requesting a turn switch when it lands.
        /// </summary>
        public void DrawCard(int turn, bool allowDrawnCardToBePlayed)
        {
            try
            {
                var clickedSprite = this;
                if (clickedSprite.IsCardPlayable(Main._deck, Main.GetPlayerForIndex(turn).m_BonusBlocks > 2))
                {
                    if (allowDrawnCardToBePlayed)
                    {
                        Main._HaltSwitchTurn = true;
                    }
                }

                // Zero velocity makes UpdateSprite recompute the path to the new hand slot, and
                // setting moving while claiming _cardMoving starts the animation.
                clickedSprite.velocity = Vector2.Zero;
                clickedSprite.visible = true;
                clickedSprite.moving = true;
                Main._deck._cardMoving = clickedSprite;
               
                clickedSprite.location = Globals.GetLocationForIndex(turn);

                // Passing true marks this as a draw; PlaySpecificCard passes false for a play.
                Main._deck.UpdateCardCounts(clickedSprite, true);

                // Only cards going to a local hand are shown face up.
                clickedSprite.faceUp = clickedSprite.location.IsLocationLocal();

                Main._deck.GetNextDeckCard().visible = true;

                Main._LogTextLines.Add(new LogTextLine(
                    new LogTextPair(Main.GetPlayerForIndex(turn).m_name,Microsoft.Xna.Framework.Color.White),
                    new LogTextPair("draws 1 card", Microsoft.Xna.Framework.Color.Orange)));

                Main._fadeTextQueue.Add(new FadeText(1, 0, 25, "Draws 1 Card", Color.White, 
                    Main.GetPlayerForIndex(turn).GetCaptionPosition(), 
                    Main._gameTime, Main._captionFontSize, Vector2.Zero, FadeText.Background.InfoBox, 
                    FontShared.Align.Center));

                // Only the host queues a reliable, in-order DrawCard message carrying the turn and
                // this card's identity.
                if (Main._networkHelper.NetworkSession.IsHost)
                {
                    Main._networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.DrawCard,
                        0, SendDataOptions.Reliable | SendDataOptions.InOrder, turn, identity));
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// An empty pile accepts any card. Otherwise the card moves only when IsCardPlayable allows
        /// it, and an unplayable card is left unchanged.
        /// </summary>
        public void PlayClickedCard(int turn, ref Deck deck, bool forcePlayable)
        {
            try
            {
                if (deck._cardOnPile == null)
                {
                    PlaySpecificCard(turn);

                    return;
                }
                else
                if (IsCardPlayable(deck, forcePlayable))
                {
                    PlaySpecificCard(turn);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Plays this card onto the pile without checking any rules; callers that need the rules go
        /// through PlayClickedCard.
        /// </summary>
        public void PlaySpecificCard(int turn)
        {
            try
            {
                // Clearing the halt lets the turn switch once this card lands.
                Main._HaltSwitchTurn = false;

                // Marks fade captions matching "Draw" and the countdown numbers 10 down to 1.
                // RemoveAll with Main.Predicate_KillFadeText then drops them after the loop,
                // because the list cannot change during the foreach.
                foreach (var fadetext in Main._fadeTextQueue)
                {
                    fadetext.KillWhereCaption("Draw");
                    fadetext.KillWhereCaption("10");
                    fadetext.KillWhereCaption("9");
                    fadetext.KillWhereCaption("8");
                    fadetext.KillWhereCaption("7");
                    fadetext.KillWhereCaption("6");
                    fadetext.KillWhereCaption("5");
                    fadetext.KillWhereCaption("4");
                    fadetext.KillWhereCaption("3");
                    fadetext.KillWhereCaption("2");
                    fadetext.KillWhereCaption("1");
                }
                Main._fadeTextQueue.RemoveAll(Main.Predicate_KillFadeText);
                
                var clickedSprite = this;
                // Card counts are updated while the card still has its hand location, before it
                // becomes Pile.
                Main._deck.UpdateCardCounts(clickedSprite, false);                
                
                // From here on, IsCardPlayable matches later cards against this one.
                Main._deck._cardOnPile = clickedSprite;
                clickedSprite.location = Globals.Location.Pile;
                clickedSprite.velocity = Vector2.Zero;
                clickedSprite.faceUp = true;
                clickedSprite.visible = true;
                clickedSprite.moving = true;
                Main._deck._cardMoving = clickedSprite;

                // Renumbers order IDs and rearranges the hand of the player at index turn after
                // the card leaves it.
                Main._deck.ReorderOrderIDs(turn);
                Main._deck.ReArrangeCards(turn);

                // Only the host queues a reliable, in-order PlayCard message carrying the turn and
                // this card's identity.
                if (Main._networkHelper.NetworkSession.IsHost)
                {
                    Main._networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayCard,
                        0, SendDataOptions.Reliable | SendDataOptions.InOrder, turn, identity));
                }

                // In tutorial games, playing a Two, Four, Seven, Jack, Ace or Joker shows the tip
                // for that rank; other ranks show none.
                if (Main._enum_GameType == Main.GameType.Tutorial)
                {
                    switch (clickedSprite.rank)
                    {
                        case Globals.Rank.Three:
                            break;
                        case Globals.Rank.Five:
                            break;
                        case Globals.Rank.Six:
                            break;
                        case Globals.Rank.Two:
                            Main.SetTutorial_Tip(Main.TutorialTips.Twos);
                            break;
                        case Globals.Rank.Four:
                            Main.SetTutorial_Tip(Main.TutorialTips.Fours);
                            break;
                        case Globals.Rank.Seven:
                            Main.SetTutorial_Tip(Main.TutorialTips.Sevens);
                            break;
                        case Globals.Rank.Jack:
                            Main.SetTutorial_Tip(Main.TutorialTips.Jacks);
                            break;
                        case Globals.Rank.Ace:
                            Main.SetTutorial_Tip(Main.TutorialTips.Aces);
                            break;
                        case Globals.Rank.Joker:
                            Main.SetTutorial_Tip(Main.TutorialTips.Jokers);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Checks run in order and the first match wins. While deck._numActiveTwos is above zero
        /// only a Two plays, even with forcePlayable; otherwise a Joker on the pile accepts the
        /// chosen suit, Jacks and Jokers always play, and a rank or suit match or forcePlayable
        /// plays. Example: with a Nine on the pile and no active twos, another Nine passes on rank,
        /// but with one active two it fails. Because this reads deck._cardOnPile, callers handle an
        /// empty pile first, as PlayClickedCard does.
        /// </summary>
        public bool IsCardPlayable(Deck deck, bool forcePlayable)
        {
            try
            {
                if (deck._numActiveTwos > 0)
                {
                    return ((this.rank == Globals.Rank.Two));
                }

                if (deck._cardOnPile.rank == Globals.Rank.Joker && this.suit == deck._suitChosen)
                    return true;
                if (this.rank == Globals.Rank.Jack)
                    return true;
                if (this.rank == Globals.Rank.Joker)
                    return true;
                if (deck._cardOnPile.rank == this.rank || deck._cardOnPile.suit == this.suit || forcePlayable)
                    return true;

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public bool IsPointInCard(Point mousePosition)
        {
            try
            {
                // The hit area is a fixed 65 by 75 rectangle at the card's position, mapped
                // through the screen bounds by Shared.IsPointInTarget.
                return Shared.IsPointInTarget(mousePosition, position, new Rectangle(0, 0, 65, 75), Shared.mBounds2D_Screen);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
       

        /// <summary>
        /// Adds rotationSpeed to rotation on each call until rotation reaches 12.48, then resets it
        /// to Globals.RotationDirection for Direction.Minimum. On arrival, UpdateSprite replaces
        /// this value with the slot's rotation.
        /// </summary>
        void Spinning(float rotationSpeed)
        {
            try
            {
                if (rotation < 12.48)
                    rotation += rotationSpeed;
                else
                    rotation = Globals.RotationDirection(Globals.Direction.Minimum);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
