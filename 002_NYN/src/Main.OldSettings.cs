/*
 * Holds Main's fonts, textures and the match settings that the settings dialog reads, as static
 * fields with defaults of five cards, four players, two-minute rounds, Trivial difficulty, a local
 * ranked deathmatch and no network helper yet.
 */
#region Usings

using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

#endregion

namespace NORBETRO
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : SharedCode.GameBase
    {
        #region Variables
        private const float version = 1.8f;

        private const int _numFireworks = 10;
        private Fonts.Accidental_Presidency_20 _font_Accidental_Presidency_20;
        private Fonts.Shortcut_20 _font_Shortcut_20;
        private Microsoft.Xna.Framework.Graphics.SpriteFont _spriteFont_Accidental_Presidency18;
        #endregion

        public Textures _textures;

        /// <summary>
        /// Static, so one set of settings is shared by every Main instance; the dialog grays
        /// several of these when Ranked.
        /// </summary>
        public static int _CardsPerPlayer = 5;
        public static int _TotalPlayers = 4;
        public static int _RoundMinutes = 2;
        public static LastCardDifficulty _enum_LastCardDifficulty = LastCardDifficulty.Trivial;
        /// <summary>
        /// The settings row drawn in yellow with arrows; DealCards is selected when the class is
        /// first initialized.
        /// </summary>
        private static CustomSettings _enum_CustomSettings = CustomSettings.DealCards;
        public static GameType _enum_GameType = GameType.LocalGame;
        public static MatchType _enum_MatchType = MatchType.DeathMatch;
        public static StatsType _enum_statsType = StatsType.Ranked;
        public static NetworkHelper _networkHelper = null;
    }
}
