/*
 * Gives the Main game class its computer card choice, on-screen captions and end-of-round card
 * tally. GetBestCard sorts a seat's playable cards into rank buckets and walks a fixed preference
 * order. That order depends on match type, the other seats' hand sizes and the round clock, and
 * uses GetMatchingFours, CountCardsWithSuit and GetHighestCard, which reads card counts through
 * _deck and a neighbour's options through DoesPlayerHavePlayableCard. Frame counters
 * (_cardFrameSwitch, _titleMenuSwitch, _fadeTextCaptionSwitch, _lastCardDialogSwitch,
 * _RoundCountdown_frameSwitch) step as these methods run and drive the blinking colours.
 * DrawCaption_FadeAwayText and DrawCaption_RoundCountdown each begin and end their own SpriteBatch
 * pass, while DrawCaption_LastCardBackground draws into one already open. CreateCardTally moves
 * Server._turn to order the hands and fills _tallyFadeTextCards, and nearly every method logs
 * exceptions through Error.Write_Ex and returns a default instead of throwing.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using SharedCode;
using Fonts;

namespace NORBETRO
{
    public partial class Main : GameBase
    {
        #region Game Logic Methods

        /// <summary>
        /// Chooses the card a computer-controlled seat plays, returning either a single card or a
        /// Four that pairs with it. It works through three tiers in order: an aggressive tier that
        /// spends Jokers, Twos, Aces and Sevens; a tier that reacts when some player is down to
        /// fewer than three cards; and a Four tier. Only if none of them returns does it fall back
        /// to GetHighestCard. Returns null only when an exception is logged.
        /// </summary>
        private Cards GetBestCard(List<Cards> playableCards, int turn, Deck deck)
        {
            try
            {
                // Number of cards held at the turn seat's location. Every matching-Four shortcut
                // below is taken only when this is 2 or less, so a seat holding three or more
                // cards plays the single card instead. Example: holding a Joker and a Four with 2
                // cards gives the Four; with a third card the Joker is returned.
                int counterForSinglesOverDoubles = GetCardsForLocation(Globals.GetLocationForIndex(turn)).Count;

                // Rank buckets are filled in playableCards order, so index 0 of each is the first
                // such card offered. Fives hit an empty case and, like every rank without a
                // bucket, are not collected.
                List<Cards> jokerCards = new List<Cards>();
                List<Cards> twoCards = new List<Cards>();
                List<Cards> aceCards = new List<Cards>();
                List<Cards> sevenCards = new List<Cards>();
                List<Cards> fourCards = new List<Cards>();

                //Separate wild cards
                foreach (Cards cards in playableCards)
                {
                    switch (cards.rank)
                    {
                        case Globals.Rank.Ace:
                            aceCards.Add(cards);
                            break;
                        case Globals.Rank.Five:
                            break;
                        case Globals.Rank.Four:
                            fourCards.Add(cards);
                            break;
                        case Globals.Rank.Joker:
                            jokerCards.Add(cards);
                            break;
                        case Globals.Rank.Seven:
                            sevenCards.Add(cards);
                            break;
                        case Globals.Rank.Two:
                            twoCards.Add(cards);
                            break;
                    }
                }

                //Use wild cards aggressively wether you have teammates or not
                if (_enum_MatchType == MatchType.EliminationMatch || _enum_MatchType == MatchType.HeadsUpEliminationMatch || _enum_MatchType == MatchType.TeamEliminationMatch &&
                //protect team from being attacked
                GetPlayerForIndex(Globals.GetNextPlayerID(turn, deck._clockwise, false)) != null && GetPlayerForIndex(Globals.GetNextPlayerID(turn, deck._clockwise, false)).m_team != GetPlayerForIndex(Server._turn).m_team
                || this.GetNextNeighborsCardCount(turn, deck) < 3
                //or protect yourself from being attacked
                || GetPlayerForIndex(Globals.GetNextPlayerID(turn, deck._clockwise, false)).m_BonusBlocks > 2
                //or you are low on time and need to finish it off
                || Main._RoundMinutes > 0 && Main._RoundTimeLeft < 60)
                {
                    // The condition above binds && tighter than ||. The tier runs outright in
                    // Elimination or HeadsUpElimination matches, and in TeamElimination only when
                    // the next seat holds someone not on the Server._turn player's team. In any
                    // match it also runs when the next seat has fewer than 3 cards or more than 2
                    // bonus blocks, or when a timed round has under 60 seconds left. Preference
                    // here is Joker, Two, Ace, Seven.
                    if (jokerCards.Count > 0)
                    {
                        // Only the first Joker is tried for a partner Four; since GetMatchingFours
                        // accepts any Four for a Joker, any Four in hand qualifies. The lookup
                        // runs twice, once to test and once to return.
                        if (GetMatchingFours(playableCards, jokerCards[0]) != null && counterForSinglesOverDoubles <= 2)
                            return GetMatchingFours(playableCards, jokerCards[0]);
                        else
                            return jokerCards[0];
                    }
                    else if (twoCards.Count > 0)
                    {
                        // Each Two is tried in turn for a Four of its suit before falling back to
                        // the first Two in the bucket.
                        foreach (Cards cards in twoCards)
                            if (GetMatchingFours(playableCards, cards) != null && counterForSinglesOverDoubles <= 2)
                                return GetMatchingFours(playableCards, cards);

                        return twoCards[0];
                    }
                    else if (aceCards.Count > 0)
                    {
                        // Same pattern for Aces: the first Ace with a same-suit Four yields that
                        // Four, else the first Ace.
                        foreach (Cards cards in aceCards)
                            if (GetMatchingFours(playableCards, cards) != null && counterForSinglesOverDoubles <= 2)
                                return GetMatchingFours(playableCards, cards);

                        return aceCards[0];
                    }
                    else if (sevenCards.Count > 0)
                    {
                        // Same pattern for Sevens, the last choice in this tier.
                        foreach (Cards cards in sevenCards)
                            if (GetMatchingFours(playableCards, cards) != null && counterForSinglesOverDoubles <= 2)
                                return GetMatchingFours(playableCards, cards);

                        return sevenCards[0];
                    }
                }

                // Second tier: the smallest hand among all players, as reported by
                // GetLowestCardCount, is below 3 cards.
                if (GetLowestCardCount() < 3)
                {
                    // In team modes, when the seat with the fewest cards is on the turn seat's
                    // team, an Ace (or its same-suit Four) is played before anything else.
                    if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                    {
                        Player player = GetPlayerWithLowestCardCount();

                        // GetPlayerWithLowestCardCount yields a single player, so only that one
                        // seat's team is compared even when several seats share the low count.
                        if (player != null && player.m_team == GetPlayerForIndex(turn).m_team)
                        {
                            if (aceCards.Count > 0)
                            {
                                foreach (Cards cards in aceCards)
                                    if (GetMatchingFours(playableCards, cards) != null && counterForSinglesOverDoubles <= 2)
                                        return GetMatchingFours(playableCards, cards);

                                return aceCards[0];
                            }
                        }
                    }

                    // Outside that team case the order in this tier is Joker, Ace, Two; Sevens are
                    // not tried here.
                    if (jokerCards.Count > 0)
                    {
                        if (GetMatchingFours(playableCards, jokerCards[0]) != null && counterForSinglesOverDoubles <= 2)
                            return GetMatchingFours(playableCards, jokerCards[0]);
                        else
                            return jokerCards[0];
                    }
                    else if (aceCards.Count > 0)
                    {
                        foreach (Cards cards in aceCards)
                            if (GetMatchingFours(playableCards, cards) != null && counterForSinglesOverDoubles <= 2)
                                return GetMatchingFours(playableCards, cards);

                        return aceCards[0];
                    }
                    else if (twoCards.Count > 0)
                    {
                        foreach (Cards cards in twoCards)
                            if (GetMatchingFours(playableCards, cards) != null && counterForSinglesOverDoubles <= 2)
                                return GetMatchingFours(playableCards, cards);

                        return twoCards[0];
                    }
                }

                // Third tier: a Four is played alone only when CountCardsWithSuit finds more than
                // one card of its suit or wild among playableCards, and the Four counts itself.
                // Example: Four of spades plus Nine of spades gives 2, so the Four is played; Four
                // of spades plus Nine of hearts gives 1, so it is skipped.
                if (fourCards.Count > 0 && counterForSinglesOverDoubles <= 2)
                {
                    foreach (Cards fourCard in fourCards)
                        if (CountCardsWithSuit(playableCards, fourCard.suit, true) > 1)
                            return fourCard;
                }

                //no wild cards to use, so get best card
                return GetHighestCard(playableCards, true, true);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            // Reached only after an exception is logged, because every path through the try
            // returns first.
            return null;
        }

        /// <summary>
        /// Returns the first Four in playableCards that can accompany cardToMatch: any Four when
        /// cardToMatch is a Joker or Jack, otherwise only a Four of the same suit. Returns null
        /// when none fits.
        /// </summary>
        private Cards GetMatchingFours(List<Cards> playableCards, Cards cardToMatch)
        {
            try
            {
                foreach (Cards cards in playableCards)
                {
                    if (cards.rank == Globals.Rank.Four && ((cardToMatch.rank == Globals.Rank.Joker || cardToMatch.rank == Globals.Rank.Jack) || cards.suit == cardToMatch.suit))
                        return cards;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return null;
        }

        /// <summary>
        /// Picks the card with the most points; on ties the earlier card in the list is kept.
        /// excludeWildCards skips Jacks and Jokers. excludeSevensIfNoMatch, in a team match with
        /// more than one playable card, lets a Seven compete only if the next seat can answer it.
        /// </summary>
        private Cards GetHighestCard(List<Cards> playableCards, bool excludeWildCards, bool excludeSevensIfNoMatch)
        {
            Cards highestCard = null;

            try
            {
                // Team play is judged from the Server._turn player: any team other than
                // Player.Team.None counts as a team match.
                bool teamMatch = false;
                if (GetPlayerForIndex(Server._turn).m_team != Player.Team.None)
                    teamMatch = true;

                foreach (Cards card in playableCards)
                {
                    if (excludeWildCards == true && (card.rank == Globals.Rank.Jack || card.rank == Globals.Rank.Joker))
                        continue;

                    if (excludeSevensIfNoMatch == true && teamMatch == true && card.rank == Globals.Rank.Seven && playableCards.Count > 1)
                    {
                        // The next seat is looked up with true as the third argument, unlike
                        // GetNextNeighborsCardCount, which passes false.
                        if (DoesPlayerHavePlayableCard(Globals.GetNextPlayerID(Server._turn, _deck._clockwise, true), card))
                        {
                            if (highestCard == null)
                                highestCard = card;
                            else if (card.points > highestCard.points)
                                highestCard = card;
                        }
                    }
                    else if (highestCard == null)
                        highestCard = card;
                    else if (card.points > highestCard.points)
                        highestCard = card;
                }

                //incase there are no cards that match, do this
                if (highestCard == null)
                {
                    // Fallback when the first pass picked nothing: with excludeWildCards set, the
                    // highest-point card among all playable cards is taken, wilds and Sevens
                    // included. Example: a hand of only a Jack and a Joker yields nothing in the
                    // first pass, and this pass returns whichever scores more. With
                    // excludeWildCards false nothing is retried and null is returned.
                    if (excludeWildCards == true)
                    {
                        foreach (Cards card in playableCards)
                        {
                            if (highestCard == null)
                                highestCard = card;
                            else if (card.points > highestCard.points)
                                highestCard = card;
                        }
                    }
                }


            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return highestCard;
        }

        /// <summary>
        /// Asks GetPlayableCards for the given seat and returns true at the first card that shares
        /// suit or rank with cardToMatch or is a Jack or Joker. Returns false when nothing matches
        /// or when an exception is logged.
        /// </summary>
        private bool DoesPlayerHavePlayableCard(int turn, Cards cardToMatch)
        {
            try
            {
                List<Cards> playableCards = GetPlayableCards(turn);

                foreach (Cards card in playableCards)
                {
                    if (card.suit == cardToMatch.suit || card.rank == cardToMatch.rank || card.rank == Globals.Rank.Jack || card.rank == Globals.Rank.Joker)
                        return true;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return false;
        }

        /// <summary>
        /// Counts cards of the given suit; with countWildCards set, Jacks and Jokers are counted
        /// too, whatever their suit. The counter is named wildCardRank but holds this total.
        /// </summary>
        private int CountCardsWithSuit(List<Cards> cardsToSearch, Globals.Suit suit, bool countWildCards)
        {
            int wildCardRank = 0;

            try
            {
                if (countWildCards == true)
                {
                    foreach (Cards card in cardsToSearch)
                    {
                        if (card.suit == suit || card.rank == Globals.Rank.Jack || card.rank == Globals.Rank.Joker)
                            wildCardRank++;
                    }
                }
                else
                {
                    foreach (Cards card in cardsToSearch)
                    {
                        if (card.suit == suit)
                            wildCardRank++;
                    }
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return wildCardRank;
        }

        /// <summary>
        /// Card count of the seat after turn in the deck's current direction. 0 is returned if the
        /// lookup throws, which GetBestCard then reads as fewer than 3 cards.
        /// </summary>
        private int GetNextNeighborsCardCount(int turn, Deck deck)
        {
            try
            {
                return deck.GetCardCounts(Globals.GetNextPlayerID(turn, deck._clockwise, false));
            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return 0;
        }

        /// <summary>
        /// Smallest card count over GetAllPlayers, read from _deck. Zero doubles as the not-yet-set
        /// marker, so the first player's count always seeds lowInt, and with no players the result
        /// is 0.
        /// </summary>
        private int GetLowestCardCount()
        {
            int lowInt = 0;

            try
            {
                foreach (Player player in GetAllPlayers())
                {
                    if (_deck.GetCardCounts(player.m_index) < lowInt || lowInt == 0)
                        lowInt = _deck.GetCardCounts(player.m_index);
                }

            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return lowInt;
        }

        /// <summary>
        /// Same scan as GetLowestCardCount, but it returns the Player. A later player with an equal
        /// nonzero count does not replace the earlier one, and the result is null when there are no
        /// players.
        /// </summary>
        private Player GetPlayerWithLowestCardCount()
        {
            Player player = null;
            int lowInt = 0;

            try
            {
                foreach (Player p in GetAllPlayers())
                {
                    if (_deck.GetCardCounts(p.m_index) < lowInt || lowInt == 0)
                    {
                        player = p;
                        lowInt = _deck.GetCardCounts(p.m_index);
                    }
                }

            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return player;
        }
        #endregion

        #region Menu/Title
        /// <summary>
        /// Advances _cardFrameSwitch, the frame counter behind the card frame animation, only for a
        /// seat that is not local. The seat is the Joker player's when _PlayerOfJoker is set,
        /// otherwise Server._turn.
        /// </summary>
        private void Update_CardFrame()
        {
            //activate cardFrame when more than 1 card in the deck
            try
            {
                int _turn = Server._turn;
                if (Main._PlayerOfJoker != null) _turn = Main._PlayerOfJoker.m_index;
                if (Globals.IsIndexLocal(_turn))
                    return;


                // Wrapping before the increment keeps the counter at 1 to 60 while it runs: 59
                // becomes 60, and on the next frame 60 resets to 0 and steps to 1. While the game
                // is halted or consoles are syncing, the reset still happens but the increment
                // does not, so it can rest at 0.
                if (_deck != null && _hideCardFrame == false)
                {
                    //smoothing animation
                    if (_cardFrameSwitch >= 60)
                        _cardFrameSwitch = 0;

                    //switch animation only when game is active
                    if (Server.GameHalted == false && Server._waitingForConsole == false && JoiningGamers.IsConsoleSynchronizing == false)
                        _cardFrameSwitch++;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Steps _titleMenuSwitch once per call and wraps it, so it cycles through 0 to max-1. For
        /// example, max 30 gives a 30-call cycle for flashing menu options.
        /// </summary>
        private void Update_MenuSwitch(int max)
        {
            //Controls GUI flashing options
            try
            {
                _titleMenuSwitch++;

                if (_titleMenuSwitch >= max)
                    _titleMenuSwitch = 0;
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Formats score with comma separators; values from -999 to 999 come back unchanged from
        /// ToString. Positions are read from oldScore while commas go into newScore, walking from
        /// the right end, with x counting commas already inserted. Examples: 1234 gets a comma at
        /// index 1, giving "1,234"; 123456 at index 3, giving "123,456"; -1234 at index 2, giving
        /// "-1,234".
        /// </summary>
        private string InsertCommasInScore(int score)
        {
            string newScore = score.ToString();
            string oldScore = score.ToString();

            try
            {
                int x = 0;

                if (score > 999 || score < -999)
                {
                    for (int i = oldScore.Length; i > 0; i--)
                    {
                        if (i > 0 && i < oldScore.Length)
                        {
                            // (oldScore.Length - i) is the number of characters to the right of
                            // position i, so a comma is placed where a multiple of three lie to
                            // its right. The i < Length test keeps one from being added at the
                            // very end.
                            if ((oldScore.Length - i) % 3 == 0)
                            {
                                newScore = newScore.Insert(i - x, ",");
                                x++;
                            }
                        }
                    }
                }

            }
            catch (Exception ex) { Error.Write_Ex(ex); }

            return newScore;
        }
        #endregion

        #region Update/Draw Captions
        /// <summary>
        /// Draws the InfoBox image, sized like the scaled IconFrame, centred on the player's
        /// caption position at layer depth 0.1. It calls Draw without Begin, so the caller must
        /// already have the SpriteBatch open.
        /// </summary>
        private void DrawCaption_LastCardBackground(Player player)
        {
            try
            {
                Vector2 captionPosition = new Vector2(player.GetCaptionPosition(true).X - (ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale) / 2, player.GetCaptionPosition(true).Y - (ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale) / 2);
                Shared.mSpriteBatch.Draw(_textures.m_Images,
                  new Rectangle((int)captionPosition.X, (int)captionPosition.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), (int)(ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale)),
                  ImageRectangles.NYN_Images.InfoBox,
                  Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Draws every queued FadeText for this frame in one SpriteBatch pass (BackToFront sorting,
        /// non-premultiplied alpha), which the finally block ends even after an error. Expired
        /// entries are removed before drawing, and the same predicate runs again once CheckEnd has
        /// been called on each entry.
        /// </summary>
        public void DrawCaption_FadeAwayText(GameTime time)
        {
            try
            {
                _fadeTextQueue.RemoveAll(Predicate_KillFadeText);

                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

                // _fadeTextCaptionSwitch runs from 0 to 30 and back to 0, a 31-frame cycle.
                // Blinking texts show one colour while it is below 15 and the other for the rest.
                if (_fadeTextCaptionSwitch < 30)
                    _fadeTextCaptionSwitch++;
                else
                    _fadeTextCaptionSwitch = 0;

                if (_fadeTextQueue != null && _deck != null)
                {
                    Color color = Color.White;

                    Vector2 textPosition = new Vector2();
                    Vector2 imagePosition = new Vector2();

                    // Colour is chosen in priority order. Text containing "gold" blinks white and
                    // gold; draw, departure, lost-connection, join and points messages are red.
                    // "Dealer" and the SafeFromLastCard and SavedBy backgrounds blink gold and
                    // white, and all other text is white with alpha 255 minus
                    // _lastCardDialogSwitch.
                    foreach (FadeText fadeText in _fadeTextQueue)
                    {
                        if (fadeText.m_hidden)
                            color = Color.White;
                        else
                            color = fadeText.m_color;

                        if (fadeText.m_text.Contains("gold"))
                        {
                            if (_fadeTextCaptionSwitch < 15)
                                color = Color.White;
                            else
                                color = Color.Gold;
                        }
                        else if (fadeText.m_text.Contains("Draws") || fadeText.m_text.Contains("Left the Match") || fadeText.m_text.Contains("Lost Connection") || fadeText.m_text.Contains("Joined the Match") || fadeText.m_text.Contains("points"))
                            color = Color.Red;
                        else if (fadeText.m_text == "Dealer" ||
                            fadeText.m_background == FadeText.Background.SafeFromLastCard ||
                            fadeText.m_background == FadeText.Background.SavedBy)
                        {
                            if (_fadeTextCaptionSwitch < 15)
                                color = Color.Gold;
                            else
                                color = Color.White;
                        }
                        else
                            color = new Color((byte)255, (byte)255, (byte)255, (byte)(255 - _lastCardDialogSwitch));

                        // doubleTextCount is the number of active Twos, floored at 1, and it
                        // shortens the blink for pile text. The first colour shows while
                        // _lastCardDialogSwitch is below 20 - 2n, and the counter wraps after
                        // reaching 40 - 2n. Example: 3 active Twos show the first colour for
                        // values 0 to 13 and reset once it reaches 34.
                        int doubleTextCount = _deck._numActiveTwos;
                        if (doubleTextCount == 0)
                            doubleTextCount = 1;

                        bool largeText = false;
                        // Text placed exactly at the pile location is drawn large with Arial72. It
                        // blinks gold and yellow when Fours are active or the text contains "+",
                        // and red and white otherwise.
                        if (fadeText.m_position == Globals.GetLocationPosition(Globals.Location.Pile))
                        {
                            largeText = true;
                            if (_lastCardDialogSwitch < (20 - (doubleTextCount * 2)))
                            {
                                if (_deck._numActiveFours > 0 || fadeText.m_text.Contains("+"))
                                    color = Color.Gold;
                                else
                                    color = Color.Red;
                            }
                            else
                            {
                                if (_deck._numActiveFours > 0 || fadeText.m_text.Contains("+"))
                                    color = Color.Yellow;
                                else
                                    color = Color.White;
                            }

                            // This counter advances once per pile text per frame. The same field
                            // sets the alpha of the plain white captions above, so those fade in
                            // step with it.
                            if (_lastCardDialogSwitch < (40 - (doubleTextCount * 2)))
                                this._lastCardDialogSwitch++;
                            else
                                this._lastCardDialogSwitch = 0;
                        }


                        textPosition = Shared.Coordinates_ScreenToPixels_Vector2(fadeText.m_position);
                        // imagePosition centres a box the size of the scaled IconFrame on the text
                        // point; the SavedBy case recomputes it after moving the text up.
                        imagePosition = new Vector2(textPosition.X - (ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale) / 2, textPosition.Y - (ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale) / 2);
                        string[] textLines;

                        if (largeText)
                        {
                            // Pile text is forced to scale 1.0 and, when centre-aligned, is placed
                            // with Globals.CenterSpriteFont measured on the Arial72 font.
                            fadeText.m_size = 1.0f;
                            if (fadeText.m_align == FontShared.Align.Center)
                                textPosition = Globals.CenterSpriteFont(textPosition, fadeText.m_text, this._spriteFont_Arial72, true, fadeText.m_size);

                            Shared.mSpriteBatch.DrawString(this._spriteFont_Arial72, fadeText.m_text, Shared.Coordinates_ScreenToPixels_Vector2(textPosition), color, 0, Vector2.Zero, fadeText.m_size, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            // Each background kind has its own text layout and an InfoBox image at
                            // layer depth 0.1. Text drawn with DrawString at depth 0 sorts in
                            // front of the box in this BackToFront batch.
                            switch (fadeText.m_background)
                            {
                                case FadeText.Background.InfoBox:
                                    // Raising the text by half its measured height centres it
                                    // vertically on the caption point.
                                    textPosition.Y -= 0.5f * _font_Accidental_Presidency_20.MeasureText(fadeText.m_text, new Vector2(fadeText.m_size, fadeText.m_size), Fonts.Accidental_Presidency_20.FontStyle.Regular).Y;
                                    _font_Accidental_Presidency_20.DrawText(fadeText.m_text, textPosition, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, fadeText.m_align, new Vector2(fadeText.m_size, fadeText.m_size), 0f, 0f);
                                    Shared.mSpriteBatch.Draw(this._textures.m_Images,
                                      new Rectangle((int)imagePosition.X, (int)imagePosition.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), (int)(ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale)),
                                      ImageRectangles.NYN_Images.InfoBox,
                                      color, 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
                                    break;
                                case FadeText.Background.None:
                                    // This case draws no box, and it passes m_position to the font
                                    // as-is rather than the converted textPosition,
                                    // centre-aligned.
                                    this._font_Lucida_Console_100.DrawText(fadeText.m_text, fadeText.m_position, Fonts.Lucida_Console_100.FontStyle.Regular, color, FontShared.Align.Center, new Vector2(fadeText.m_size, fadeText.m_size));
                                    break;
                                case FadeText.Background.PlayerTransition:
                                    // PlayerTransition text carries two lines separated by '|'.
                                    // Any other number of parts draws nothing for this entry.
                                    textLines = fadeText.m_text.Split('|');
                                    if (textLines.Length == 2)
                                    {
                                        // Both lines blink white and red with the caption cycle
                                        // and sit 22 pixels apart. Each is centred by using half
                                        // its measured size as the origin, and the box behind them
                                        // is a fixed 70 pixels tall.
                                        Color color2 = Color.Red;
                                        if (_fadeTextCaptionSwitch < 15)
                                            color2 = Color.White;

                                        string str = textLines[0];
                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, str, textPosition, color2, 0, _spriteFont_lucidaConsole.MeasureString(str) * 0.5f, 0.8f, SpriteEffects.None, 0);
                                        textPosition.Y += 22;
                                        str = textLines[1];
                                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, str, textPosition, color2, 0, _spriteFont_lucidaConsole.MeasureString(str) * 0.5f, 0.8f, SpriteEffects.None, 0);
                                        Shared.mSpriteBatch.Draw(this._textures.m_Images,
                                          new Rectangle((int)imagePosition.X, (int)imagePosition.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), 70),
                                          ImageRectangles.NYN_Images.InfoBox,
                                          color2, 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
                                    }
                                    break;
                                case FadeText.Background.TallyCardPoints:
                                    textPosition.Y -= 0.5f * _font_Accidental_Presidency_20.MeasureText(fadeText.m_text, new Vector2(fadeText.m_size, fadeText.m_size), Fonts.Accidental_Presidency_20.FontStyle.Regular).Y;
                                    _font_Accidental_Presidency_20.DrawText(fadeText.m_text, textPosition, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, fadeText.m_align, new Vector2(fadeText.m_size, fadeText.m_size), 0f, 0f);
                                    // The box is the InfoBox source scaled to 8% of its width and
                                    // 10% of its height. Shifting left by half that scaled width
                                    // and then right by 5 pixels sets its left edge relative to
                                    // the text point.
                                    textPosition.X -= (ImageRectangles.NYN_Images.InfoBox.Width * 0.08f) / 2;
                                    textPosition.X += 5;
                                    Shared.mSpriteBatch.Draw(this._textures.m_Images, textPosition,
                                      ImageRectangles.NYN_Images.InfoBox,
                                      color, 0.0f, Vector2.Zero, new Vector2(0.08f, 0.1f), SpriteEffects.None, 0.1f);
                                    break;
                                case FadeText.Background.SafeFromLastCard:
                                    // This background ignores m_text and always shows the fixed
                                    // caption.
                                    string textLine = "Called Last Card";
                                    textPosition.Y -= 0.5f * _font_Accidental_Presidency_20.MeasureText(textLine, new Vector2(fadeText.m_size, fadeText.m_size), Fonts.Accidental_Presidency_20.FontStyle.Regular).Y;
                                    _font_Accidental_Presidency_20.DrawText(textLine, textPosition, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, fadeText.m_align, new Vector2(fadeText.m_size, fadeText.m_size), 0f, 0f);
                                    Shared.mSpriteBatch.Draw(this._textures.m_Images,
                                      new Rectangle((int)imagePosition.X, (int)imagePosition.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), (int)(ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale)),
                                      ImageRectangles.NYN_Images.InfoBox,
                                    color, 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
                                    break;
                                case FadeText.Background.SavedBy:
                                    // Net offsets from the original point: the box is centred 20
                                    // pixels up, the header line sits 10 pixels up and m_text 20
                                    // pixels down. The box is a fixed 100 pixels tall.
                                    textPosition.Y -= 20;
                                    imagePosition = new Vector2(textPosition.X - (iconFrameScale * ImageRectangles.NYN_Images.IconFrame.Width) * 0.5f, textPosition.Y - (ImageRectangles.NYN_Images.IconFrame.Height * iconFrameScale) * 0.5f);
                                    textPosition.Y += 10;
                                    string savedByText = "Saved By Teammate";
                                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, savedByText, textPosition, color, 0, _spriteFont_lucidaConsole.MeasureString(savedByText) * 0.5f, 0.9f, SpriteEffects.None, 0);
                                    textPosition.Y += 10;
                                    savedByText = fadeText.m_text;
                                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, savedByText, new Vector2(textPosition.X, textPosition.Y + 20), color, 0, _spriteFont_lucidaConsole.MeasureString(savedByText) * 0.5f, 0.9f, SpriteEffects.None, 0);
                                    Shared.mSpriteBatch.Draw(this._textures.m_Images,
                                      new Rectangle((int)imagePosition.X, (int)imagePosition.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * iconFrameScale), 100),
                                      ImageRectangles.NYN_Images.InfoBox,
                                      color, 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
                                    break;
                            }
                        }

                        // Each entry receives this frame's GameTime after it is drawn, before the
                        // queue is filtered again.
                        fadeText.CheckEnd(time);
                    }

                    _fadeTextQueue.RemoveAll(Predicate_KillFadeText);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally
            {
                Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Shows the seconds left in large text in the upper middle of the screen during the last
        /// 10 seconds of a timed round. The early return sits outside the try, so the finally never
        /// calls End on a batch that was never begun.
        /// </summary>
        private void DrawCaption_RoundCountdown()
        {
            if (Main._RoundMinutes == 0)
                return;

            try
            {
                Shared.mSpriteBatch.Begin();

                int switchMax = 15;
                Color color = Color.Red;
                if (Main._RoundTimeLeft <= 10 && Main._RoundTimeLeft > 0)
                {
                    // The counter is incremented first, so values 1 to 14 draw red and 15 to 29
                    // white. On reaching 30 it resets to 0 and that frame keeps the default red.
                    this._RoundCountdown_frameSwitch++;
                    if (_RoundCountdown_frameSwitch < switchMax)
                        color = Color.Red;
                    else if (_RoundCountdown_frameSwitch < (switchMax * 2))
                        color = Color.White;
                    else
                        this._RoundCountdown_frameSwitch = 0;


                    // RoundTimeLeft % 60 gives the seconds part; inside this branch the value is 1
                    // to 10, so it equals RoundTimeLeft. The text is centred horizontally at scale
                    // 1.8 and drawn 100 pixels above the one-third height line.
                    Vector2 textDimensions = Globals.CenterSpriteFont(new Vector2(Shared.mBounds2D_Screen.Width / 2f, Shared.mBounds2D_Screen.Height / 3f), (Main._RoundTimeLeft % 60).ToString(), this._spriteFont_Arial72, false, 1.8f);
                    Shared.mSpriteBatch.DrawString(this._spriteFont_Arial72, (Main._RoundTimeLeft % 60).ToString(), new Vector2(textDimensions.X - 5, (Shared.mBounds2D_Screen.Height / 3f) - 100), color, 0, Vector2.One, 1.8f, SpriteEffects.None, 0.01f);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }
        #endregion

        #region Card Tally
        /// <summary>
        /// Prepares the end-of-round tally. It fixes the order in which players' hands are counted,
        /// queues each card of those hands into _tallyFadeTextCards in orderIndex order, and turns
        /// the tally on. Server._turn is moved as a side effect.
        /// </summary>
        private void CreateCardTally(GameTime gameTime)
        {
            try
            {
                float transitionMessageDuration = 0.85f;
                List<int> temp_playerIndexes = new List<int>();

                // A positive _winnerCCIndex marks a winner. The turn is set to the winner's seat,
                // and the following SwitchTurn moves on before any seat is listed.
                if (_winnerCCIndex > 0)
                    Server._turn = _winnerCCIndex;

                Globals.SwitchTurn(_deck._clockwise, false);

                // The winner gets a " Winner " caption over their hand that lasts
                // transitionMessageDuration seconds.
                if (_winnerCCIndex > 0)
                    _fadeTextQueue.Add(new FadeText(0, 0, 0, " Winner ", Color.OrangeRed, GetPlayerForIndex(_winnerCCIndex).GetCenterHandPosition(), gameTime, transitionMessageDuration, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center));

                foreach (Player p in GetAllPlayers())
                    p.m_eliminated = false;

                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    // The number of seats to list is _TotalPlayers, less one when there is a
                    // winner; for example, 4 players with a winner gives 3 seats. In team modes
                    // SwitchTurn is called with false once half the seats are listed and with true
                    // otherwise. The inner loop then steps past the winner and any seat already
                    // listed.
                    while (temp_playerIndexes.Count < _TotalPlayers - (_winnerCCIndex > 0 ? 1 : 0))
                    {
                        temp_playerIndexes.Add(Server._turn);

                        if (temp_playerIndexes.Count == _TotalPlayers / 2)
                            Globals.SwitchTurn(_deck._clockwise, false);
                        else
                            Globals.SwitchTurn(_deck._clockwise, true);

                        while ((Server._turn == _winnerCCIndex || (temp_playerIndexes.Contains(Server._turn))) && temp_playerIndexes.Count < _TotalPlayers - (_winnerCCIndex > 0 ? 1 : 0))
                        {
                            Globals.SwitchTurn(_deck._clockwise, false);
                        }
                    }
                }
                else
                {
                    // Other modes list seats in plain turn order, starting from the seat the turn
                    // moved to.
                    while (temp_playerIndexes.Count < _TotalPlayers - (_winnerCCIndex > 0 ? 1 : 0))
                    {
                        temp_playerIndexes.Add(Server._turn);
                        Globals.SwitchTurn(_deck._clockwise, false);
                    }
                }

                // The cards of all listed players are pooled into one list that the next loop
                // scans.
                List<Cards> cards = new List<Cards>();
                foreach (int playerIndex in temp_playerIndexes)
                    cards.AddRange(_deck.GetAllCardsForIndex(playerIndex).ToArray());

                int temp_count = 0;
                int temp_orderIndex = 0;
                // Each listed seat's cards are picked out in orderIndex order 1, 2, 3, and so on,
                // by rescanning the pool until the seat's card count is reached. Example: with
                // that seat's cards pooled as orderIndex 2, 1, 3, the first pass takes only 1 and
                // the second pass takes 2 and then 3.
                foreach (int playerIndex in temp_playerIndexes)
                {
                    temp_count = _deck.GetCardCounts(playerIndex);
                    temp_orderIndex = 1;

                    while (temp_count > 0)
                    {
                        foreach (Cards card in cards)
                        {
                            if (temp_count <= 0)
                                break;

                            // A card belongs to the seat when Globals.GetIndexForLocation of its
                            // location equals the seat index.
                            if (card.orderIndex == temp_orderIndex && playerIndex == Globals.GetIndexForLocation(card.location))
                            {
                                _tallyFadeTextCards.Add(card);
                                temp_count--;
                                temp_orderIndex++;
                            }
                        }
                    }
                }

                // _tallyFadeTextCards is appended to, not cleared, so _tallyFadeTextCount counts
                // every card in the list, including any left from before.
                if (_tallyFadeTextCards.Count > 0)
                {
                    _tallySwitchOn = true;
                    _tallyFadeTextCount = _tallyFadeTextCards.Count;
                    _currentTallyItem = null;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        #endregion
    }
}
