/*
 * Horizontal alignment options; DrawText shifts glyphs only for Right and Center.
 */
using Microsoft.Xna.Framework;

namespace FontShared
{
    public enum Align
    {
        Left,
        Right,
        Center,
    }
}
