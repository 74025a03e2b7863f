/*
 * Holds three fixed static Rectangles, each given as x, y, width and height, naming background
 * regions.
 */
using Microsoft.Xna.Framework;

namespace ImageRectangles
{
    public static class Backgrounds2
    {
        public static Rectangle MainBG = new Rectangle(0, 3, 1024, 768);
        public static Rectangle smokeBG = new Rectangle(0, 779, 960, 540);
        public static Rectangle RadioActiveBG_Border = new Rectangle(0, 1322, 690, 633);
    }
}
