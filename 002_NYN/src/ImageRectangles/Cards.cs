/*
 * Rectangle regions, one per named card image plus the back, suit markers, a joker and a blind
 * card, each 194 wide and 275 tall. Most regions sit on a grid whose columns start 195 apart and
 * whose rows start 276 apart, which leaves a one-unit gap between neighbours. The class only holds
 * these values and draws nothing.
 */
using Microsoft.Xna.Framework;

namespace ImageRectangles
{
    /// <summary>
    /// The fields are public, static and not readonly, so assigning one changes that region for
    /// every caller in the program.
    /// </summary>
    public static class Cards
    {
        /// <summary>
        /// Grid origin at column 0, row 0; its Right and Bottom are 194 and 275.
        /// </summary>
        public static Rectangle Clubs_Ace = new Rectangle(0, 0, 194, 275);
        /// <summary>
        /// Column 1 starts at x = 1 × 195, so x = 194 stays unused between this region and
        /// Clubs_Ace.
        /// </summary>
        public static Rectangle Clubs_Eight = new Rectangle(195, 0, 194, 275);
        public static Rectangle Clubs_Five = new Rectangle(390, 0, 194, 275);
        public static Rectangle Clubs_Four = new Rectangle(585, 0, 194, 275);
        public static Rectangle Clubs_Jack = new Rectangle(780, 0, 194, 275);
        public static Rectangle Clubs_King = new Rectangle(975, 0, 194, 275);
        public static Rectangle Clubs_Nine = new Rectangle(1170, 0, 194, 275);
        public static Rectangle Clubs_Queen = new Rectangle(1365, 0, 194, 275);
        public static Rectangle Clubs_Seven = new Rectangle(1560, 0, 194, 275);
        /// <summary>
        /// Field order does not follow grid order: this region lies in column 9, row 3 (1755 = 9 ×
        /// 195, 828 = 3 × 276), while Clubs_Ten below it is in column 9, row 0.
        /// </summary>
        public static Rectangle Clubs_Six = new Rectangle(1755, 828, 194, 275);
        public static Rectangle Clubs_Ten = new Rectangle(1755, 0, 194, 275);
        public static Rectangle Clubs_Three = new Rectangle(1365, 1104, 194, 275);
        /// <summary>
        /// Row 1 starts here at y = 276, one unit past Clubs_Ace's bottom edge of 275.
        /// </summary>
        public static Rectangle Clubs_Two = new Rectangle(0, 276, 194, 275);
        public static Rectangle Diamonds_Ace = new Rectangle(195, 276, 194, 275);
        public static Rectangle Diamonds_Eight = new Rectangle(390, 276, 194, 275);
        public static Rectangle Diamonds_Five = new Rectangle(585, 276, 194, 275);
        public static Rectangle Diamonds_Four = new Rectangle(780, 276, 194, 275);
        public static Rectangle Diamonds_Jack = new Rectangle(975, 276, 194, 275);
        public static Rectangle Diamonds_King = new Rectangle(1170, 276, 194, 275);
        public static Rectangle Diamonds_Nine = new Rectangle(1365, 276, 194, 275);
        public static Rectangle Diamonds_Queen = new Rectangle(1560, 276, 194, 275);
        public static Rectangle Diamonds_Seven = new Rectangle(1559, 1380, 194, 275);
        public static Rectangle Diamonds_Six = new Rectangle(1755, 276, 194, 275);
        public static Rectangle Diamonds_Ten = new Rectangle(1560, 1104, 194, 275);
        public static Rectangle Diamonds_Three = new Rectangle(0, 552, 194, 275);
        public static Rectangle Diamonds_Two = new Rectangle(195, 552, 194, 275);
        public static Rectangle Hearts_Ace = new Rectangle(390, 552, 194, 275);
        public static Rectangle Hearts_Eight = new Rectangle(585, 552, 194, 275);
        public static Rectangle Hearts_Five = new Rectangle(780, 552, 194, 275);
        public static Rectangle Hearts_Four = new Rectangle(975, 552, 194, 275);
        public static Rectangle Hearts_Jack = new Rectangle(1170, 552, 194, 275);
        public static Rectangle Hearts_King = new Rectangle(1365, 552, 194, 275);
        public static Rectangle Hearts_Nine = new Rectangle(1560, 552, 194, 275);
        /// <summary>
        /// The rightmost column, at x = 1755, ends at 1755 + 194 = 1949, the widest extent of any
        /// region.
        /// </summary>
        public static Rectangle Hearts_Queen = new Rectangle(1755, 1104, 194, 275);
        public static Rectangle Hearts_Seven = new Rectangle(1755, 552, 194, 275);
        public static Rectangle Hearts_Six = new Rectangle(1170, 1104, 194, 275);
        public static Rectangle Hearts_Ten = new Rectangle(0, 828, 194, 275);
        public static Rectangle Hearts_Three = new Rectangle(195, 828, 194, 275);
        public static Rectangle Hearts_Two = new Rectangle(390, 828, 194, 275);
        public static Rectangle Spades_Ace = new Rectangle(585, 828, 194, 275);
        public static Rectangle Spades_Eight = new Rectangle(780, 828, 194, 275);
        public static Rectangle Spades_Five = new Rectangle(975, 828, 194, 275);
        public static Rectangle Spades_Four = new Rectangle(1170, 828, 194, 275);
        public static Rectangle Spades_Jack = new Rectangle(1365, 828, 194, 275);
        public static Rectangle Spades_King = new Rectangle(1560, 828, 194, 275);
        public static Rectangle Spades_Nine = new Rectangle(1170, 1381, 194, 275);
        public static Rectangle Spades_Queen = new Rectangle(1365, 1381, 194, 275);
        public static Rectangle Spades_Seven = new Rectangle(975, 1105, 194, 275);
        public static Rectangle Spades_Six = new Rectangle(0, 1104, 194, 275);
        public static Rectangle Spades_Ten = new Rectangle(195, 1104, 194, 275);
        public static Rectangle Spades_Three = new Rectangle(390, 1104, 194, 275);
        public static Rectangle Spades_Two = new Rectangle(585, 1104, 194, 275);
        /// <summary>
        /// Row 4 (1104 = 4 × 276), column 4 (780 = 4 × 195).
        /// </summary>
        public static Rectangle Joker = new Rectangle(780, 1104, 194, 275);
        /// <summary>
        /// Row 5 at y = 1380 is the bottom row; Back ends at 1380 + 275 = 1655.
        /// </summary>
        public static Rectangle Back = new Rectangle(0, 1380, 194, 275);
        public static Rectangle Clubs = new Rectangle(195, 1380, 194, 275);
        public static Rectangle Hearts = new Rectangle(390, 1380, 194, 275);
        public static Rectangle Diamonds = new Rectangle(585, 1380, 194, 275);
        public static Rectangle Spades = new Rectangle(780, 1380, 194, 275);
        public static Rectangle Back_Frame3 = new Rectangle(975, 1380, 194, 275);
        public static Rectangle Blind = new Rectangle(1754, 1380, 194, 275);
    }
}
