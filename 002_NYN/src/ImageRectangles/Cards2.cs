/*
 * Source rectangles in a sprite sheet: six 194 by 275 card images side by side on the top row, 195
 * pixels apart, with folder tab images below at y 276 and a 1024 by 640 folder image at y 341.
 */
using Microsoft.Xna.Framework;

namespace ImageRectangles
{
    public static class Cards2
    {
        public static Rectangle FirstPlace = new Rectangle(0, 0, 194, 275);
        public static Rectangle SecondPlace = new Rectangle(195, 0, 194, 275);
        public static Rectangle ThirdPlace = new Rectangle(390, 0, 194, 275);
        public static Rectangle winnerFrame = new Rectangle(585, 0, 194, 275);
        public static Rectangle winner = new Rectangle(780, 0, 194, 275);
        public static Rectangle loser = new Rectangle(975, 0, 194, 275);
        public static Rectangle FolderTab = new Rectangle(0, 276, 256, 64);
        public static Rectangle FolderTab_Top = new Rectangle(257, 276, 256, 64);
        public static Rectangle FileFolders = new Rectangle(0, 341, 1024, 640);
    }
}
