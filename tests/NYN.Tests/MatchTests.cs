/*
 * Plays the game end to end through a GameDriver shared by the "Game" test collection. Each test
 * presses simulated buttons, waits for game states with bounded polling and checks static Main,
 * Server and Globals state, sometimes reading or writing Main fields by name. Most tests begin
 * with StartLocalMatch, which walks from the title menu to a dealt local match and fails if Play
 * is not reached. Most tests also end by asserting that GameDriver.UnexpectedErrors is empty,
 * which works because each test clears the shared error log in its constructor.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using NORBETRO;
using Xunit;

namespace NYN.Tests
{
    /// <summary>
    /// The collection gives the tests one shared GameDriver, and xUnit does not run tests of the
    /// same collection in parallel; they all change static game state.
    /// </summary>
    [Collection("Game")]
    public class MatchTests
    {
        readonly GameDriver m_game;

        public MatchTests(GameDriver game)
        {
            SharedCode.Error._XBOXErrorLog.Clear(); // each test looks at the errors of its own run
            m_game = game;
        }

        // title menu -> local game -> choose players -> create -> lobby -> ready -> start: the match is dealt
        void StartLocalMatch(int cardsPerPlayer = 7, int roundMinutes = 5, int roundsToWin = 3, System.Action inLobby = null)
        {
            m_game.ToTitleMenu();
            Main._enum_GameType = Main.GameType.LocalGame;
            m_game.Press(Buttons.A);
            m_game.JoinIfAsked();
            m_game.Press(Buttons.A);
            m_game.Seconds(1.1);
            Assert.Equal(NetworkSessionState.Lobby, Main._networkHelper.NetworkSession.SessionState);
            // Rounds to win is set in every case. When inLobby is given it replaces the card and
            // minute assignments, so the defaults are not applied and the settings come only from
            // what the callback does in the lobby.
            Main._RoundsToWinMatch = roundsToWin;
            if (inLobby != null)
            {
                inLobby();
            }
            else
            {
                Main._CardsPerPlayer = cardsPerPlayer;
                Main._RoundMinutes = roundMinutes;
            }
            m_game.Press(Buttons.A); // ready
            m_game.Press(Buttons.A); // the host starts the match
            // On failure the message is the name of the state actually reached.
            Assert.True(m_game.Until(() => Main._enum_gameState == Main.GameState.Play, 40), Main._enum_gameState.ToString());
        }

        [Fact]
        public void LocalMatch_IsDealtAndCpuPlayersTakeTheirTurns()
        {
            StartLocalMatch();

            // Every seat is filled, and each player, CPU or human, holds exactly the number of
            // cards dealt.
            Assert.Equal(Main._TotalPlayers, Main.GetAllPlayers().Count);
            Assert.All(Main.GetAllPlayers(), p => Assert.Equal(Main._CardsPerPlayer, Main._deck.GetCardCounts(p.m_index)));

            // in an elimination match, a skip that lands on an eliminated player goes on to the next player
            Main.MatchType matchType = Main._enum_MatchType;
            // With player 3 eliminated, the skip from player 1 goes on to 4. The match type and
            // the flag are restored afterwards, so the rest of the test plays the real match.
            Main._enum_MatchType = Main.MatchType.EliminationMatch;
            Main.GetPlayerForIndex(3).m_eliminated = true;
            Assert.Equal(4, Globals.GetNextPlayerID(1, true, true));
            Main.GetPlayerForIndex(3).m_eliminated = false;
            Main._enum_MatchType = matchType;

            // the turn passes round the table, through the CPU players
            int turnsSeen = 0;
            // A turn is counted only when Server._turn moves away from a seat held by a computer
            // player, so three counts mean three finished CPU turns.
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

        [Fact]
        public void PlayerTimeLimit_PlaysForThePlayerWhoWaits()
        {
            StartLocalMatch();
            // Single also asserts that exactly one human sits in the local match.
            Player human = Main.GetAllPlayers().Single(p => !p.m_isComputer);

            // the turn comes to the player, who does nothing
            Assert.True(m_game.Until(() => Main._deck._cardMoving == null && Main._deck._numCardsMoving == 0 && Main._PlayerOfJoker == null, 30));
            // After the wait for no moving cards and no joker player, the turn is forced onto the
            // human and the player timer restarts, so the limit is measured from now.
            Server._turn = human.m_index;
            m_game.Set("_TimeLimit_Player_StartTime", m_game.Now);
            int cards = Main._deck.GetCardCounts(human.m_index);
            // The turn has to stay with the human for the whole 14-unit wait. The card count
            // change within 3 more shows that the game played or drew for them.
            Assert.False(m_game.Until(() => Server._turn != human.m_index, 14));
            // a card is played or drawn for the player (a playable card drawn leaves the turn with the player)
            Assert.True(m_game.Until(() => Main._deck.GetCardCounts(human.m_index) != cards, 3));
        }

        [Fact]
        public void RoundEnd_TalliesTheCardsAndStartsTheNextRound()
        {
            StartLocalMatch(cardsPerPlayer: 3, roundMinutes: 0, roundsToWin: 3);
            // DrawEvery is raised to 10 for the long waits and set back to 1 before the final
            // checks.
            m_game.DrawEvery = 10;

            // the points of the cards left in each hand when the round ends
            int[] handPoints = null;
            // handPoints is overwritten on every Play frame, so it holds the hand totals from the
            // last frame before TallyPoints.
            Assert.True(m_game.Until(() =>
            {
                if (Main._enum_gameState == Main.GameState.Play)
                    handPoints = Main.GetAllPlayers().Select(p => Main._deck.GetAllCardsForIndex(p.m_index).Sum(c => c.points)).ToArray();
                return Main._enum_gameState == Main.GameState.TallyPoints;
            }, 1800));
            // Exactly one player has won a round, and that player has emptied their hand.
            Player winner = Main.GetAllPlayers().Single(p => p.m_roundsWon == 1);
            Assert.Equal(0, Main._deck.GetCardCounts(winner.m_index));

            Assert.True(m_game.Until(() => Main._enum_gameState == Main.GameState.RoundOver, 30));
            // After the tally, each player's earned points plus score equal the points left in
            // their hand, so the round winner ends at 0.
            Assert.Equal(handPoints, Main.GetAllPlayers().Select(p => p.m_pointsEarned + p.m_score).ToArray());
            Assert.Equal(0, winner.m_pointsEarned + winner.m_score);

            // The next round has begun: round 2 in Play.
            Assert.True(m_game.Until(() => m_game.Get<int>("_RoundNumber") == 2 && Main._enum_gameState == Main.GameState.Play, 60));
            m_game.DrawEvery = 1;
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void MatchEnd_ShowsTheWinnerAndTheStatsThenTheTitleMenu()
        {
            // With one round to win, the first round that ends also ends the match.
            StartLocalMatch(cardsPerPlayer: 3, roundMinutes: 0, roundsToWin: 1);
            m_game.DrawEvery = 10;
            bool winnerShown = false;

            bool fireworksFlew = false;
            Assert.True(m_game.Until(() =>
            {
                winnerShown |= Main._enum_gameState == Main.GameState.DrawMatchWinner;
                // A firework counts as launched once any trail emitter has fewer free particles
                // than its total.
                fireworksFlew |= m_game.Get<Fireworks[]>("_fireworks").Any(f => f.m_trailParticles.FreeParticleCount < f.m_trailParticles.ParticleCount);
                return m_game.Get<bool>("_ShowMatchStats");
            }, 1800));
            m_game.DrawEvery = 1;
            Assert.True(winnerShown);
            Assert.True(fireworksFlew);

            // After 1.1 seconds, A closes the stats: the session is gone and the title menu shows.
            m_game.Seconds(1.1);
            m_game.Press(Buttons.A);
            Assert.False(m_game.Get<bool>("_ShowMatchStats"));
            Assert.Null(Main._networkHelper.NetworkSession);
            Assert.True(m_game.Get<bool>("_ShowTitleMenu"));
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void PauseMenu_PausesResumesAndQuitsToTheTitleMenu()
        {
            StartLocalMatch();

            // Start pauses and B resumes. Start again, two moves down to Quit and A end the
            // session and leave the game unpaused.
            m_game.Press(Buttons.Start);
            Assert.True(Main._GamePaused);
            m_game.Press(Buttons.B);
            Assert.False(Main._GamePaused);

            m_game.Press(Buttons.Start);
            m_game.Hold(1, short.MaxValue, 2); // down to Controls
            m_game.Hold(1, short.MaxValue, 2); // down to Quit
            m_game.Press(Buttons.A);
            m_game.Frames(5);
            Assert.Null(Main._networkHelper.NetworkSession);
            Assert.False(Main._GamePaused);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void GameLog_SlidesUpWhileTheLeftTriggerIsHeld()
        {
            StartLocalMatch();
            // The hidden HUD position is the baseline. Holding the left trigger lowers the value
            // while the log has lines, and one second after release it is back to the baseline
            // exactly.
            float hidden = m_game.Get<float>("_hudYPosition_Current");

            m_game.Hold(4, short.MaxValue, 30);
            Assert.True(m_game.Get<float>("_hudYPosition_Current") < hidden);
            Assert.NotEqual(0, Main._LogTextLines.Count());
            m_game.Seconds(1);
            Assert.Equal(hidden, m_game.Get<float>("_hudYPosition_Current"));
        }
    
        [Fact]
        public void Tutorial_ShowsItsTipsInOrderAndEachIsDismissed()
        {
            m_game.ToTitleMenu();
            Main._enum_GameType = Main.GameType.Tutorial;
            m_game.Press(Buttons.A);
            m_game.JoinIfAsked();

            // The first tip is Highcarding, and Server.GameHalted stays set until it is closed.
            Assert.True(m_game.Until(() => Main._enum_TutorialTips != Main.TutorialTips.None, 30));
            Assert.Equal(Main.TutorialTips.Highcarding, Main._enum_TutorialTips);
            Assert.True(Server.GameHalted);

            m_game.Press(Buttons.A); // the whole page at once
            m_game.Press(Buttons.A); // the next page
            Assert.Equal(1, Main._tutorialTip_CurrentPage);
            m_game.Seconds(2);       // written out
            m_game.Press(Buttons.A); // closed
            Assert.Equal(Main.TutorialTips.None, Main._enum_TutorialTips);
            Assert.False(Server.GameHalted);

            // The second tip, Dealing, is dismissed with B in one press.
            Assert.True(m_game.Until(() => Main._enum_TutorialTips != Main.TutorialTips.None, 30));
            Assert.Equal(Main.TutorialTips.Dealing, Main._enum_TutorialTips);
            m_game.Press(Buttons.B);
            Assert.Equal(Main.TutorialTips.None, Main._enum_TutorialTips);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }
    
        [Fact]
        public void CustomSettings_ChangeTheMatchThatFollows()
        {
            StartLocalMatch(inLobby: () =>
            {
                m_game.Press(Buttons.Back);          // the host edits the settings
                Assert.True(m_game.Get<bool>("_EditSettings"));
                // The settings cursor is set straight to the MatchType row as the starting point
                // for the presses that follow.
                m_game.Set("_enum_CustomSettings", Main.CustomSettings.MatchType);
                m_game.Press(Buttons.DPadUp);        // statistics
                m_game.Press(Buttons.DPadRight);     // custom
                Assert.Equal(Main.StatsType.Custom, Main._enum_statsType);
                for (int i = 0; i < 4; i++)
                    m_game.Press(Buttons.DPadDown);  // cards dealt
                m_game.Press(Buttons.DPadLeft);
                m_game.Press(Buttons.DPadDown);      // round time limit
                m_game.Press(Buttons.DPadLeft);
                m_game.Press(Buttons.A);             // done
                Assert.False(m_game.Get<bool>("_EditSettings"));
            });

            // The left presses leave 6 cards per player and 0 round minutes. The deal uses 6, and
            // with no round limit _RoundTimeLeft is still 0 after 2 seconds.
            Assert.Equal(6, Main._CardsPerPlayer);
            Assert.Equal(0, Main._RoundMinutes);
            Assert.All(Main.GetAllPlayers(), p => Assert.Equal(6, Main._deck.GetCardCounts(p.m_index)));
            m_game.Seconds(2);
            Assert.Equal(0, Main._RoundTimeLeft);
            Assert.Empty(GameDriver.UnexpectedErrors());
        }

        [Fact]
        public void LastCard_ChallengeStartsAndEnds()
        {
            StartLocalMatch(cardsPerPlayer: 3, roundMinutes: 0, roundsToWin: 3);
            m_game.DrawEvery = 10;

            // A value of Server._lastCardPlayedBy above 0 is the seat of the player who called
            // last card, and that player holds one card. The full row of pattern buttons must
            // appear within 5.
            Assert.True(m_game.Until(() => Server._lastCardPlayedBy > 0, 300));
            int caller = Server._lastCardPlayedBy;
            Assert.Equal(1, Main._deck.GetCardCounts(caller));
            Assert.True(m_game.Until(() => m_game.Get<bool>("_ShowLastCardButtons") && Main._LastCardButtons.Count == Main._NumLastCardPatternButtons, 5));

            // The challenge ends when the seat goes back to 0, and the log then mentions either a
            // last card or the draw-2 penalty.
            Assert.True(m_game.Until(() => Server._lastCardPlayedBy == 0, 30));
            m_game.DrawEvery = 1;
            Assert.Contains(Main._LogTextLines._lines, line => line.pairs.Any(p => p.text.Contains("last card") || p.text.Contains("draw 2 cards")));
            Assert.Empty(GameDriver.UnexpectedErrors());
        }
    
        [Fact]
        public void SuddenDeath_WhenTheMatchEndsInATie()
        {
            StartLocalMatch(cardsPerPlayer: 3, roundMinutes: 0, roundsToWin: 1);
            m_game.DrawEvery = 10;
            // With one round to win, the first RoundOver would end the match.
            Assert.True(m_game.Until(() => Main._enum_gameState == Main.GameState.RoundOver, 600));

            // everybody ends the round with the same score
            foreach (Player player in Main.GetAllPlayers())
                player.m_score = player.m_pointsEarned = 0;

            // Zeroing every score forces a tie, so a sudden-death round 2 is played and the match
            // stats are not shown.
            Assert.True(m_game.Until(() => Main._enum_gameState == Main.GameState.DrawSuddenDeath, 30));
            Assert.True(m_game.Until(() => m_game.Get<int>("_RoundNumber") == 2 && Main._enum_gameState == Main.GameState.Play, 60));
            m_game.DrawEvery = 1;
            Assert.False(m_game.Get<bool>("_ShowMatchStats"));
            Assert.Empty(GameDriver.UnexpectedErrors());
        }
    }
}
