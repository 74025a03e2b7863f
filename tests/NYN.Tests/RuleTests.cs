/*
 * Checks the game's card rules and record keeping directly through its own classes rather than
 * through menus. It covers deck size and seeded shuffling, dealing, which cards may go on the
 * pile, turn order with and without skips, and fastest-win records saved to storage and loaded
 * back. The tests set static game values such as Main._CardsPerPlayer, Main._TotalPlayers and
 * Server._turn directly, and put some of them back afterwards. The storage test points
 * NYN_STORAGE_ROOT at a new temporary folder and checks its saves there.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using NORBETRO;
using Xunit;

namespace NYN.Tests
{
    /// <summary>
    /// The rules the game's jobs rest on, through the game's own classes
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        readonly GameDriver m_game;

        public RuleTests(GameDriver game)
        {
            SharedCode.Error._XBOXErrorLog.Clear(); // each test looks at the errors of its own run
            m_game = game;
            game.ToTitleMenu();
        }

        [Fact]
        public void Deck_HoldsThreePacksWithJokersAndShufflesTheSameForTheSameSeed()
        {
            Main._CardsPerPlayer = 7;
            Deck first = Deck.GetNewDeck();
            Deck second = Deck.GetNewDeck();

            // With 7 cards per player the deck is three packs of 54, or 162 cards. That gives two
            // jokers to a pack, and every card has its own identity.
            Assert.Equal(3 * 54, first._cards.Count);
            Assert.Equal(6, first._cards.Count(c => c.rank == Globals.Rank.Joker));
            Assert.Equal(first._cards.Count, first._cards.Select(c => c.identity).Distinct().Count());

            first.ShuffleAllCards(1234);
            second.ShuffleAllCards(1234);
            // Shuffling both decks with seed 1234 must give the same order.
            Assert.Equal(first._cards.Select(c => c.identity), second._cards.Select(c => c.identity));
            // The sorted identities must be exactly 1 to 162, and the shuffled order must differ
            // from that sorted run.
            Assert.Equal(Enumerable.Range(1, 162), first._cards.Select(c => c.identity).OrderBy(i => i));
            Assert.NotEqual(Enumerable.Range(1, 162), first._cards.Select(c => c.identity));

            Main._CardsPerPlayer = 8;
            // At 8 cards per player the deck grows to six packs, 324 cards. The value is set back
            // to 7 for later tests.
            Assert.Equal(6 * 54, Deck.GetNewDeck()._cards.Count);
            Main._CardsPerPlayer = 7;
        }

        [Fact]
        public void Deck_DealsTheCardsToThePlayersLocation()
        {
            Deck deck = Deck.GetNewDeck();
            deck.ShuffleAllCards(99);
            // Counted after the shuffle, so the deal alone accounts for the 5 cards that leave.
            int inDeck = deck.GetDeckCards().Count;

            deck.DealCards_ToPlayer(3, 5);

            Assert.Equal(5, deck.GetAllCardsForIndex(3).Count);
            Assert.Equal(inDeck - 5, deck.GetDeckCards().Count);
            // Dealing sets each card's location to the player's own, Player3 for index 3.
            Assert.All(deck.GetAllCardsForIndex(3), c => Assert.Equal(Globals.Location.Player3, c.location));
        }

        [Fact]
        public void Cards_PlayableOnThePile()
        {
            Deck deck = new Deck(1);
            // A five of hearts on the pile; each case below differs from it in suit, rank or both.
            deck._cardOnPile = new Cards(Globals.Rank.Five, Globals.Suit.Hearts);

            Assert.True(new Cards(Globals.Rank.Nine, Globals.Suit.Hearts).IsCardPlayable(deck, false));   // same suit
            Assert.True(new Cards(Globals.Rank.Five, Globals.Suit.Clubs).IsCardPlayable(deck, false));    // same rank
            Assert.False(new Cards(Globals.Rank.Nine, Globals.Suit.Clubs).IsCardPlayable(deck, false));   // neither
            Assert.True(new Cards(Globals.Rank.Nine, Globals.Suit.Clubs).IsCardPlayable(deck, true));     // forced
            Assert.True(new Cards(Globals.Rank.Jack, Globals.Suit.Clubs).IsCardPlayable(deck, false));    // jacks go on anything
            Assert.True(new Cards(Globals.Rank.Joker, Globals.Suit.NoSuit).IsCardPlayable(deck, false));  // so do jokers

            deck._numActiveTwos = 1;                                                                       // a two must be answered by a two
            Assert.True(new Cards(Globals.Rank.Two, Globals.Suit.Clubs).IsCardPlayable(deck, false));
            // While a two is active even a jack, which otherwise goes on anything, is refused.
            Assert.False(new Cards(Globals.Rank.Five, Globals.Suit.Clubs).IsCardPlayable(deck, false));
            Assert.False(new Cards(Globals.Rank.Jack, Globals.Suit.Hearts).IsCardPlayable(deck, false));

            deck._numActiveTwos = 0;                                                                       // after a joker, the suit chosen
            deck._cardOnPile = new Cards(Globals.Rank.Joker, Globals.Suit.NoSuit);
            // After a joker only the chosen suit counts: spades are accepted and hearts refused,
            // whatever the rank.
            deck._suitChosen = Globals.Suit.Spades;
            Assert.True(new Cards(Globals.Rank.Three, Globals.Suit.Spades).IsCardPlayable(deck, false));
            Assert.False(new Cards(Globals.Rank.Three, Globals.Suit.Hearts).IsCardPlayable(deck, false));
        }

        [Fact]
        public void Globals_NextPlayerInEachDirectionAndWithSkips()
        {
            // Eight seats numbered 1 to 8. The third argument of GetNextPlayerID skips one player.
            Main._TotalPlayers = 8;

            // Forward from 3 is 4 and from 8 wraps to 1; backward from 3 is 2 and from 1 wraps to
            // 8.
            Assert.Equal(4, Globals.GetNextPlayerID(3, true));
            Assert.Equal(1, Globals.GetNextPlayerID(8, true));
            Assert.Equal(2, Globals.GetNextPlayerID(3, false));
            Assert.Equal(8, Globals.GetNextPlayerID(1, false));
            // With a skip, forward 3 goes to 5, 7 to 1 and 8 to 2; backward 2 goes to 8 and 1 to
            // 7.
            Assert.Equal(5, Globals.GetNextPlayerID(3, true, true));
            Assert.Equal(1, Globals.GetNextPlayerID(7, true, true));
            Assert.Equal(2, Globals.GetNextPlayerID(8, true, true));
            Assert.Equal(8, Globals.GetNextPlayerID(2, false, true));
            Assert.Equal(7, Globals.GetNextPlayerID(1, false, true));

            // SwitchTurn moves Server._turn the same way: from 8 forward to 1, then from 1
            // backward with a skip to 7.
            Server._turn = 8;
            Globals.SwitchTurn(true);
            Assert.Equal(1, Server._turn);
            Globals.SwitchTurn(false, true);
            Assert.Equal(7, Server._turn);
        }

        [Fact]
        public void Records_SavedThroughStorageAreLoadedAgainAfterARestart()
        {
            // the fastest wins are replaced by faster ones only, minutes and all
            Player winner = new Player(false, 1);
            // Both records start at 90000, which the comment reads as 1:30 in milliseconds.
            winner.m_profileStats.Rounds_FastestWin = winner.m_profileStats.Matches_FastestWin = 90000;    // 1:30
            Main._enum_statsType = Main.StatsType.Ranked;
            Main._RoundMinutes = 6;
            // A 6-minute round with 50 seconds left took 360 − 50 = 310 seconds, 5:10 like the
            // match time. That is slower than 1:30, so neither record may change.
            Main._RoundTimeLeft = 50;
            Server._totalMatchTime = 310;                                                                  // 5:10
            // Private methods of the game, called by name through the driver.
            m_game.Call("Records_SetFastestRoundWon", winner, new GameTime());
            m_game.Call("Records_SetFastestMatchWon", winner);
            Assert.Equal(90000, winner.m_profileStats.Rounds_FastestWin);
            Assert.Equal(90000, winner.m_profileStats.Matches_FastestWin);
            // With 300 seconds left the round took 360 − 300 = 60 seconds, and the match took 60
            // seconds. Both are faster than 1:30, so each record becomes 60000.
            Main._RoundTimeLeft = 300;
            Server._totalMatchTime = 60;                                                                   // 1:00
            m_game.Call("Records_SetFastestRoundWon", winner, new GameTime());
            m_game.Call("Records_SetFastestMatchWon", winner);
            Assert.Equal(60000, winner.m_profileStats.Rounds_FastestWin);
            Assert.Equal(60000, winner.m_profileStats.Matches_FastestWin);
            // Round minutes go back to 5 for the tests that follow.
            Main._RoundMinutes = 5;

            // A new temporary folder per run, named with a new GUID and handed over through
            // NYN_STORAGE_ROOT. Finally clears the variable again.
            string root = Path.Combine(Path.GetTempPath(), "nyn-records-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("NYN_STORAGE_ROOT", root);
            try
            {
                // The device selector is opened and closed at once for player one.
                StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
                Player.SaveGameData stats = new Player.SaveGameData();
                stats.Rounds_Won = 3;
                stats.Matches_Played = 2;
                stats.LastCard_FastestCall = 1250;

                // a trial saves nothing
                Player.ProfileStats_SaveToXML(device, stats, false, "Record Keeper");
                // In trial mode the save must leave no files in the game's folder under the root;
                // a missing folder counts as nothing saved.
                Assert.False(Directory.Exists(Path.Combine(root, "NukeYourNeighbor")) &&
                    Directory.GetFiles(Path.Combine(root, "NukeYourNeighbor")).Length > 0);

                Guide.IsTrialMode = false;
                Player.ProfileStats_SaveToXML(device, stats, false, "Record Keeper");

                // The new Player carries the same name as the save's last argument, and loading
                // must bring back all three saved values.
                Player again = new Player(false, 1);
                again.m_name = "Record Keeper";
                again.ProfileStats_Load(device);

                Assert.Equal(3, again.m_profileStats.Rounds_Won);
                Assert.Equal(2, again.m_profileStats.Matches_Played);
                Assert.Equal(1250, again.m_profileStats.LastCard_FastestCall);
            }
            finally
            {
                Guide.IsTrialMode = true;
                Environment.SetEnvironmentVariable("NYN_STORAGE_ROOT", null);
            }
        }
    }
}
