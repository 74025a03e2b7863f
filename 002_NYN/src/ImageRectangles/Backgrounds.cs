/*
 * Fixed source rectangles for background panels, held in public static fields that any code may
 * reassign.
 */
using Microsoft.Xna.Framework;

namespace ImageRectangles
{
    public static class Backgrounds
    {
        public static Rectangle HelpBG = new Rectangle(6, 9, 960, 686);
        public static Rectangle menuDescriptionBox = new Rectangle(0, 706, 465 , 205);
        public static Rectangle RoundSummary = new Rectangle(11, 919, 859, 577);
    }
}
