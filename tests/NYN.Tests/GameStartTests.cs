/*
 * Checks the game right after startup through the GameDriver that the "Game" collection shares.
 * The driver's constructor has already started the game, so this test reads the loaded textures,
 * fonts and ember settings, and the title-screen flag and error list recorded at start.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace NYN.Tests
{
    [Collection("Game")]
    public class GameStartTests
    {
        readonly GameDriver m_game;

        public GameStartTests(GameDriver game)
        {
            m_game = game;
        }

        [Fact]
        public void Start_LoadsAllContentAndShowsTheTitleScreen()
        {
            NORBETRO.Main.Textures textures = m_game.Get<NORBETRO.Main.Textures>("_textures");
            Assert.NotNull(textures.m_Cards);
            Assert.NotNull(textures.m_Cards2);
            Assert.NotNull(textures.m_CTRL_DPad_Down);
            Assert.NotNull(m_game.Get<SpriteFont>("_spriteFont_Accidental_Presidency18"));
            Assert.NotNull(m_game.Get<Fonts.Shortcut_20>("_font_Shortcut_20"));
            Assert.NotNull(m_game.Get<EZFX.EZFX2D.ParticleEmitter2D[]>("_embersEmitter")[0].Settings);
            Assert.True(m_game.TitleScreenAtStart);
            Assert.Empty(m_game.ErrorsAtStart);
        }
    }
}
