/*
 * Drives the game's title, options and lobby menus through the shared GameDriver fixture. Each
 * test presses gamepad buttons, then reads the game's private fields by name to check which screen
 * or selection the press led to. Every test starts from the title menu. Tests that need the full
 * game's menus switch Guide.IsTrialMode off and set it back to true in finally, so the next test
 * finds trial mode on again.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NORBETRO;
using Xunit;

namespace NYN.Tests
{
    /// <summary>
    /// Sharing the "Game" collection puts these tests in sequence with the other classes that use
    /// the one GameDriver, so two tests never change the game's static state at once.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameDriver m_game;

        public MenuTests(GameDriver game)
        {
            SharedCode.Error._XBOXErrorLog.Clear(); // each test looks at the errors of its own run
            m_game = game;
        }

        /// <summary>
        /// Reaches the options menu from the title menu. The selection is put on Tutorial so that
        /// one DPadDown lands on Options, which the assert confirms before A opens it. A change to
        /// the title menu's order therefore fails here rather than in the callers.
        /// </summary>
        void ToOptionsMenu()
        {
            m_game.ToTitleMenu();
            Main._enum_GameType = Main.GameType.Tutorial;
            m_game.Press(Buttons.DPadDown);
            Assert.Equal(Main.GameType.Options, Main._enum_GameType);
            m_game.Press(Buttons.A);
            Assert.Equal(Main.TitleMenus.OptionsMenu, m_game.Get<Main.TitleMenus>("_enum_titleMenu"));
        }

        [Fact]
        public void Options_OpenControlsRulesAndCreditsAndGoBack()
        {
            ToOptionsMenu();
            // Starts the walk on the first entry, so the array below follows the options from
            // Controls downwards.
            m_game.Set("_enum_GameOptions", Main.GameOptions.Controls);

            // Holds one entry per option in menu order, where null marks an option this test steps
            // past without opening. After the four DPadDown presses the selection has come round
            // to Controls again, which the last assert checks.
            string[] screens = { "_ShowControlsScreen", "_ShowRulesScreen", null, "_ShowCredits" };
            foreach (string screen in screens)
            {
                if (screen != null)
                {
                    m_game.Press(Buttons.A);
                    // The field name doubles as the assert's message, so a failure names the
                    // screen that did not open or close.
                    Assert.True(m_game.Get<bool>(screen), screen);
                    m_game.Press(Buttons.B);
                    Assert.False(m_game.Get<bool>(screen), screen);
                }
                m_game.Press(Buttons.DPadDown);
            }
            Assert.Equal(Main.GameOptions.Controls, m_game.Get<Main.GameOptions>("_enum_GameOptions"));
        }

        [Fact]
        public void Options_SoundsTurnsTheMusicOffAndOn()
        {
            ToOptionsMenu();
            m_game.Set("_enum_GameOptions", Main.GameOptions.Sounds);
            // The starting value is read rather than assumed, so the test holds whether music
            // begins on or off: two A presses must flip it and then flip it back.
            bool musicOff = m_game.Get<bool>("_disableMusic");

            m_game.Press(Buttons.A);
            Assert.Equal(!musicOff, m_game.Get<bool>("_disableMusic"));
            m_game.Press(Buttons.A);
            Assert.Equal(musicOff, m_game.Get<bool>("_disableMusic"));
        }

        [Fact]
        public void ViewStats_ShowsTheSignedInProfilesAndOpensTheChosenProfilesRecords()
        {
            // Trial mode is switched off for this test and turned on again in finally, whatever
            // the asserts do.
            Guide.IsTrialMode = false;
            try
            {
                m_game.ToTitleMenu();
                // Two profiles are signed in so that the records screen has a second one to
                // choose.
                Guide.ShowSignIn(2, false);
                Main._enum_GameType = Main.GameType.LocalGame;
                m_game.Press(Buttons.A);
                m_game.JoinIfAsked();
                m_game.Press(Buttons.DPadDown);
                // One DPadDown from the lobby's first item is expected to land on View Stats.
                Assert.Equal(Main.LobbyAction.ViewStats, Main._enum_lobbyAction);
                m_game.Press(Buttons.A);
                Assert.True(m_game.Get<bool>("_ShowRecords_Pregame"));

                // the profiles to choose from are drawn
                m_game.Seconds(0.5);
                // Half a second of frames lets the profile list draw, and any error logged while
                // drawing fails the test here.
                Assert.Empty(GameDriver.UnexpectedErrors());

                // the second profile is chosen and its records open
                m_game.Press(Buttons.DPadRight);
                m_game.Press(Buttons.A);
                // DPadRight moves from the first profile to the second, index 1 in SignedInGamers,
                // whose gamertag must be the name on the records' player.
                Assert.Equal(Gamer.SignedInGamers[1].Gamertag, m_game.Get<Player>("_rankedStats_PlayerObject").m_name);
                m_game.Seconds(0.5);
                Assert.Empty(GameDriver.UnexpectedErrors());

                m_game.Press(Buttons.B);
                m_game.Press(Buttons.B);
                // Two B presses must back out of the records completely, leaving the flag off.
                Assert.False(m_game.Get<bool>("_ShowRecords_Pregame"));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void LobbyMenus_DownAndUpStepThroughTheItemsAsTheyStandOnScreen()
        {
            Guide.IsTrialMode = false;
            try
            {
                m_game.ToTitleMenu();
                Main._enum_GameType = Main.GameType.SystemLink;
                m_game.Press(Buttons.A);
                m_game.JoinIfAsked();
                Assert.Equal(Main.TitleMenus.XboxLiveLobbyActionMenu, m_game.Get<Main.TitleMenus>("_enum_titleMenu"));

                // The System Link lobby menu opens on Quick Match, so Down steps Create, Search,
                // Quick Match. Up from Quick Match then walks back through Search and Create and
                // wraps from Create to Quick Match.
                Main.LobbyAction[] down = { Main.LobbyAction.Create, Main.LobbyAction.Search, Main.LobbyAction.QuickMatch };
                foreach (Main.LobbyAction expected in down)
                {
                    m_game.Press(Buttons.DPadDown);
                    Assert.Equal(expected, Main._enum_lobbyAction);
                }
                Main.LobbyAction[] up = { Main.LobbyAction.Search, Main.LobbyAction.Create, Main.LobbyAction.QuickMatch };
                foreach (Main.LobbyAction expected in up)
                {
                    m_game.Press(Buttons.DPadUp);
                    Assert.Equal(expected, Main._enum_lobbyAction);
                }

                // the Xbox LIVE menu: Up from Create is Quick Match
                m_game.Press(Buttons.B);
                Main._enum_GameType = Main.GameType.XboxLiveGame;
                m_game.Press(Buttons.A);
                m_game.JoinIfAsked();
                // The selection is forced to Create so that only the upward wrap from Create is
                // checked on the Xbox LIVE menu.
                Main._enum_lobbyAction = Main.LobbyAction.Create;
                m_game.Press(Buttons.DPadUp);
                Assert.Equal(Main.LobbyAction.QuickMatch, Main._enum_lobbyAction);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void Trial_SystemLinkShowsTheFeatureDisabledScreenAndTheMarketplaceDeclines()
        {
            // Runs with trial mode on, as the other tests leave it: System Link must show the
            // feature-disabled screen and open no network session.
            m_game.ToTitleMenu();
            Main._enum_GameType = Main.GameType.SystemLink;
            m_game.Press(Buttons.A);
            Assert.True(m_game.Get<bool>("_ShowTrialFeatureDisabled"));
            Assert.Null(Main._networkHelper.NetworkSession);

            m_game.Press(Buttons.B);
            Assert.False(m_game.Get<bool>("_ShowTrialFeatureDisabled"));

            m_game.ToTitleMenu();
            m_game.Press(Buttons.Y);
            // Y on the title menu is expected to end in a refused purchase whose message contains
            // "not authorized to purchase". A dismisses it, leaving the error text empty.
            Assert.Contains("not authorized to purchase", m_game.Get<string>("_errorMessage"));
            m_game.Press(Buttons.A);
            Assert.Equal("", m_game.Get<string>("_errorMessage"));
        }
    }
}
