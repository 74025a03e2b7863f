/*
 * Exercises the game's networking against XNA network sessions inside one process, where a session
 * created or joined from the test plays the part of another console. The tests cover four paths: a
 * played card carried in a packet from a host NetworkHelper to a client one, a search that finds
 * nothing, a search that lists and joins one session, and a remote gamer leaving mid-match. Tests
 * that swap Main._networkHelper, switch trial mode off or open sessions put these back or dispose
 * them in finally.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using NORBETRO;
using Xunit;

namespace NYN.Tests
{
    [Collection("Game")]
    public class NetworkTests
    {
        readonly GameDriver m_game;

        public NetworkTests(GameDriver game)
        {
            SharedCode.Error._XBOXErrorLog.Clear(); // each test looks at the errors of its own run
            m_game = game;
            // Every test here starts from the title menu, which the constructor reaches before the
            // test body runs.
            m_game.ToTitleMenu();
        }

        /// <summary>
        /// Asks for index + 1 sign-in panes so that a profile exists at the wanted index, then
        /// returns that profile. First throws if no signed-in gamer has that index.
        /// </summary>
        static SignedInGamer SignIn(PlayerIndex index)
        {
            Guide.ShowSignIn((int)index + 1, false);
            return Gamer.SignedInGamers.First(g => g.PlayerIndex == index);
        }

        // the profile of a gamer on another console: not signed in on this one
        static SignedInGamer OtherConsoleGamer()
        {
            // PlayerIndex.One is only the constructor's argument. The gamertag "Visitor" is what
            // later asserts look for as the host's name.
            return new SignedInGamer(PlayerIndex.One) { Gamertag = "Visitor" };
        }

        [Fact]
        public void HostedSession_CarriesAPlayedCardFromTheHostsPacketToTheOtherConsolesGame()
        {
            NetworkHelper host = new NetworkHelper();
            // The host creates a System Link session for up to 8 gamers with one signed-in
            // profile. This uses a helper kept apart from the game's own.
            host.NetworkSession = NetworkSession.Create(NetworkSessionType.SystemLink, new[] { SignIn(PlayerIndex.One) }, 8, 0, new NetworkSessionProperties());
            // BeginFind is closed at once by EndFind, so the search has finished before Single
            // takes the one session found.
            AvailableNetworkSessionCollection found = NetworkSession.EndFind(
                NetworkSession.BeginFind(NetworkSessionType.SystemLink, new[] { OtherConsoleGamer() }, new NetworkSessionProperties(), null, null));
            NetworkHelper client = new NetworkHelper();
            client.NetworkSession = NetworkSession.Join(found.Single());
            // Each session is pumped once after the join, before any packet is sent.
            host.NetworkSession.Update();
            client.NetworkSession.Update();

            // The game's helper is kept so finally can restore it, since Main._networkHelper is
            // swapped between host and client below.
            NetworkHelper mainHelper = Main._networkHelper;
            try
            {
                Deck.PlayerCardCounts.Clear();
                // A fresh deck with the per-player counts cleared. Player 2 is dealt three cards,
                // and the second of them is the one played.
                Main._deck = Deck.GetNewDeck();
                Main._deck.DealCards_ToPlayer(2, 3);
                Cards card = Main._deck.GetAllCardsForIndex(2)[1];
                // One second of total time with a 1/60 s frame, passed to both helpers'
                // Update_Begin.
                GameTime time = new GameTime(System.TimeSpan.FromSeconds(1), System.TimeSpan.FromSeconds(1.0 / 60));

                // the host writes the card it played into a packet to every other console...
                Main._networkHelper = host;
                // The queued PlayCard message names player 2 and the card by its identity.
                host.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayCard, 0, SendDataOptions.ReliableInOrder, 2, card.identity));
                host.Update_Begin(time, m_game.Game);

                // ...and the console that joined reads it and plays that card in its own game
                Main._networkHelper = client;
                client.Update_Begin(time, m_game.Game);

                // Uses reference equality, so the client must put that very Cards object from
                // Main._deck on the pile. The message lists any logged errors to explain a
                // failure.
                Assert.True(card == Main._deck._cardOnPile, string.Join("\n", GameDriver.UnexpectedErrors()));
                Assert.Equal(Globals.Location.Pile, card.location);
                Assert.True(GameDriver.UnexpectedErrors().Length == 0, string.Join("\n", GameDriver.UnexpectedErrors()));
            }
            finally
            {
                // Restores the game's helper before the test's sessions are disposed, client
                // first.
                Main._networkHelper = mainHelper;
                client.NetworkSession.Dispose();
                host.NetworkSession.Dispose();
            }
        }

        [Fact]
        public void Search_WithNoSessionsOpenShowsThatNoneWereFound()
        {
            Guide.IsTrialMode = false;
            try
            {
                Main._enum_GameType = Main.GameType.SystemLink;
                m_game.Press(Buttons.A);
                // Entering the System Link lobby puts the selection on Quick Match, so the second
                // A starts a search.
                Assert.Equal(Main.LobbyAction.QuickMatch, Main._enum_lobbyAction);
                m_game.JoinIfAsked();
                m_game.Press(Buttons.A);
                Assert.True(m_game.Get<bool>("_ShowSearching"));

                // Until's result must be true, meaning the searching screen closed within the
                // limit of 20.
                Assert.True(m_game.Until(() => !m_game.Get<bool>("_ShowSearching"), 20));
                Assert.NotNull(Main._networkHelper.AvailableSessions);
                // A search that found nothing leaves an empty list that is not null, and no
                // session is joined.
                Assert.Empty(Main._networkHelper.AvailableSessions);
                Assert.Null(Main._networkHelper.NetworkSession);
                Assert.Empty(GameDriver.UnexpectedErrors());

                m_game.Press(Buttons.B);
                // Leaving with B must clear the list back to null.
                Assert.Null(Main._networkHelper.AvailableSessions);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    
        [Fact]
        public void GamerLeavingMidMatch_IsPlayedOnByTheComputer()
        {
            Guide.IsTrialMode = false;
            // Held outside try so finally can dispose the second console's session wherever the
            // test stops.
            NetworkSession secondConsole = null;
            try
            {
                // this console hosts a System Link game...
                Main._enum_GameType = Main.GameType.SystemLink;
                m_game.Press(Buttons.A);
                m_game.JoinIfAsked();
                Main._enum_lobbyAction = Main.LobbyAction.Create;
                m_game.Press(Buttons.A);
                // Create is chosen directly, and 1.1 seconds of frames pass before the session is
                // expected to be in the lobby state.
                m_game.Seconds(1.1);
                Assert.Equal(NetworkSessionState.Lobby, Main._networkHelper.NetworkSession.SessionState);

                // ...that a second console finds and joins
                AvailableNetworkSessionCollection found = NetworkSession.EndFind(
                    NetworkSession.BeginFind(NetworkSessionType.SystemLink, new[] { OtherConsoleGamer() }, new NetworkSessionProperties(), null, null));
                // The second console's search finishes at once, and it joins the single session
                // found and pumps it once.
                secondConsole = NetworkSession.Join(found.Single());
                secondConsole.Update();
                m_game.Seconds(1);
                // After a second of the host's frames the host must see exactly one remote gamer,
                // which the game has tagged with a Player.
                NetworkGamer visitor = Main._networkHelper.NetworkSession.RemoteGamers.Single();
                Assert.IsType<Player>(visitor.Tag);

                // The remote gamer is marked ready from its own console. On this console the first
                // A marks the local gamer ready and the second starts the match.
                secondConsole.LocalGamers[0].IsReady = true;
                m_game.Press(Buttons.A); // ready
                m_game.Press(Buttons.A); // start
                // Waits with a limit of 40 for the Play state, whose name is printed if the wait
                // fails.
                Assert.True(m_game.Until(() => Main._enum_gameState == Main.GameState.Play, 40), Main._enum_gameState.ToString());
                Player seat = (Player)visitor.Tag;
                // The seat taken by the remote gamer starts out as a human player.
                Assert.False(seat.m_isComputer);

                // Disposing the second console's session removes its gamer from the host's
                // session.
                secondConsole.Dispose();
                m_game.Frames(5);

                // Within five frames the same seat must be handed to the computer and the leaving
                // logged, while the session stays in the Playing state rather than ending.
                Assert.True(seat.m_isComputer);
                Assert.Contains(Main._LogTextLines._lines, line => line.pairs.Any(p => p.text.Contains("left the Match")));
                Assert.Equal(NetworkSessionState.Playing, Main._networkHelper.NetworkSession.SessionState);
            }
            finally
            {
                Guide.IsTrialMode = true;
                if (secondConsole != null)
                    secondConsole.Dispose();
            }
        }
    
        [Fact]
        public void Search_ListsTheOpenSessionAndJoinsTheOneChosen()
        {
            Guide.IsTrialMode = false;
            NetworkSession otherConsole = null;
            try
            {
                // another console hosts a System Link game with the settings it publishes
                NetworkSessionProperties properties = new NetworkSessionProperties();
                // Eight session properties are published by index. The test later expects the
                // value at index 2 as the total players and the value at index 5 as the round
                // minutes on the joining console.
                int[] published = { (int)Main.MatchType.DeathMatch, (int)Main.StatsType.Custom, 4, 5, (int)Main.LastCardDifficulty.Easy, 10, 9, 0 };
                for (int i = 0; i < published.Length; i++)
                    properties[i] = published[i];
                // Hosted from this process with the other console's profile, so the host's
                // gamertag is "Visitor".
                otherConsole = NetworkSession.Create(NetworkSessionType.SystemLink, new[] { OtherConsoleGamer() }, 8, 0, properties);

                Main._enum_GameType = Main.GameType.SystemLink;
                m_game.Press(Buttons.A);
                m_game.JoinIfAsked();
                m_game.Press(Buttons.A);
                // The list must exist and the searching screen be gone within the limit of 20, and
                // exactly one session hosted by "Visitor" is expected.
                Assert.True(m_game.Until(() => Main._networkHelper.AvailableSessions != null && !m_game.Get<bool>("_ShowSearching"), 20));
                Assert.Equal("Visitor", Main._networkHelper.AvailableSessions.Single().HostGamertag);

                m_game.Seconds(1.1);
                m_game.Press(Buttons.A);
                // A on the listed session shows the joining screen, and the join must finish
                // within the limit of 2.
                Assert.True(m_game.Get<bool>("_ShowJoining"));
                Assert.True(m_game.Until(() => Main._networkHelper.NetworkSession != null, 2));

                NetworkSession joined = Main._networkHelper.NetworkSession;
                Assert.NotNull(joined);
                Assert.False(joined.IsHost);
                Assert.Equal(NetworkSessionState.Lobby, joined.SessionState);
                Assert.Equal("Visitor", joined.Host.Gamertag);
                Assert.Equal(4, Main._TotalPlayers);          // the host's settings
                Assert.Equal(10, Main._RoundMinutes);
                // Pumping the other console once lets it count this console's gamer, two gamers in
                // all.
                otherConsole.Update();
                Assert.Equal(2, otherConsole.AllGamers.Count);
                Assert.Empty(GameDriver.UnexpectedErrors());
            }
            finally
            {
                Guide.IsTrialMode = true;
                // Returns to the title menu before the other console's session is disposed, so the
                // next test starts there.
                m_game.ToTitleMenu();
                if (otherConsole != null)
                    otherConsole.Dispose();
            }
        }
    }
}
