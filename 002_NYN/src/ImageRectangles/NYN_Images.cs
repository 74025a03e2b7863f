/*
 * Holds named pixel regions as XNA Rectangles, each read by name through the static class. The
 * fields are public, static and not readonly, so an assignment anywhere changes the region that
 * every later reader sees. Nothing here pairs them with a texture, so the caller chooses the
 * texture they are read from.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ImageRectangles
{
    public static class NYN_Images
    {
        /// <summary>
        /// Rectangle takes X, Y, width and height, so this region starts at (0, 830) and spans 1024
        /// by 200 pixels.
        /// </summary>
        public static Rectangle BlackBar = new Rectangle(0, 830, 1024, 200);
        public static Rectangle CPUIcon = new Rectangle(404, 556, 64, 64);
        public static Rectangle MenuBox = new Rectangle(1029, 778, 300, 200);
        public static Rectangle InfoBox = new Rectangle(0, 557, 400, 200);
        public static Rectangle LogBox = new Rectangle(0, 1039, 500, 107);
        public static Rectangle CrossOut = new Rectangle(404, 625, 78, 78);
        public static Rectangle ArrowLeft = new Rectangle(529, 673, 26, 18);
        public static Rectangle ArrowRight = new Rectangle(495, 671, 26, 18);
        public static Rectangle ArrowUp = new Rectangle(570, 593, 18, 26);
        public static Rectangle ArrowDown = new Rectangle(570, 562, 18, 26);
        public static Rectangle coins_group1 = new Rectangle(526, 703, 41, 30);
        public static Rectangle IconFrame = new Rectangle(14, 1154, 340, 80);
        public static Rectangle ProgressBlock = new Rectangle(570, 672, 15, 19);
        public static Rectangle ButtonBG = new Rectangle(489, 624, 100, 40);
        public static Rectangle RadioActiveBG = new Rectangle(0, 0, 600, 550);
        public static Rectangle SmallRadioactive = new Rectangle(405, 709, 50, 50);
        public static Rectangle SmallRadioactive_Black = new Rectangle(463, 709, 50, 50);
        public static Rectangle horizontalRule = new Rectangle(0, 778, 1024, 20);
        public static Rectangle whiteBar = new Rectangle(0, 803, 1024, 20);
        public static Rectangle ChatBox = new Rectangle(473, 554, 89, 62);
        /// <summary>
        /// At 1024 by 768 pixels, this is the largest region here.
        /// </summary>
        public static Rectangle Controls = new Rectangle(616, 0, 1024, 768);
        public static Rectangle BonusBlockExample = new Rectangle(1421, 984, 212, 51);
        public static Rectangle ButtonBack = new Rectangle(1310, 1055, 230, 65);
        public static Rectangle LastCardExample = new Rectangle(1334, 777, 362, 198);
        public static Rectangle Copyright = new Rectangle(1340, 983, 60, 60);
        /// <summary>
        /// A square region, 240 by 240 pixels.
        /// </summary>
        public static Rectangle processingIcon = new Rectangle(510, 1039, 240, 240);
        public static Rectangle ButtonBack_Selected = new Rectangle(1311, 1126, 230, 65);
        public static Rectangle LobbyPlayerBar = new Rectangle(773, 1043, 192, 68);
        public static Rectangle WhiteBox = new Rectangle(22, 1289, 1024, 200);
        public static Rectangle ButtonBack2 = new Rectangle(771, 1132, 230, 65);
        public static Rectangle whiteButton = new Rectangle(1061, 1207, 500, 150);
    }
}
