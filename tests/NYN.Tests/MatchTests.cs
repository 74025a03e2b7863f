using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using NORBETRO;
using Xunit;

namespace NYN.Tests
{
    [Collection("Game")]
    public class MatchTests
    {
        readonly GameDriver m_game;

        public MatchTests(GameDriver game)
        {
            m_game = game;
        }

        // title menu -> local game -> choose players -> create -> lobby -> ready -> start: the match is dealt
        void StartLocalMatch()
        {
            m_game.ToTitleMenu();
            Main._enum_GameType = Main.GameType.LocalGame;
            m_game.Press(Buttons.A);
            m_game.Seconds(1.1);
            if (m_game.Get<bool>("_showChooseLocalPlayers"))
            {
                m_game.Press(Buttons.Start);
                m_game.Press(Buttons.A);
            }
            m_game.Press(Buttons.A);
            m_game.Seconds(1.1);
            Assert.Equal(NetworkSessionState.Lobby, Main._networkHelper.NetworkSession.SessionState);
            m_game.Press(Buttons.A); // ready
            m_game.Press(Buttons.A); // the host starts the match
            Assert.True(m_game.Until(() => Main._enum_gameState == Main.GameState.Play, 40), Main._enum_gameState.ToString());
        }

        [Fact]
        public void LocalMatch_IsDealtAndCpuPlayersTakeTheirTurns()
        {
            StartLocalMatch();

            Assert.Equal(Main._TotalPlayers, Main.GetAllPlayers().Count);
            Assert.All(Main.GetAllPlayers(), p => Assert.Equal(Main._CardsPerPlayer, Main._deck.GetCardCounts(p.m_index)));

            // the turn passes round the table, through the CPU players
            int turnsSeen = 0;
            int lastTurn = Server._turn;
            m_game.Until(() =>
            {
                if (Server._turn != lastTurn && Main.GetPlayerForIndex(lastTurn).m_isComputer)
                    turnsSeen++;
                lastTurn = Server._turn;
                return turnsSeen >= 3;
            }, 90);
            Assert.True(turnsSeen >= 3, "CPU turns taken: " + turnsSeen);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }
    }
}
