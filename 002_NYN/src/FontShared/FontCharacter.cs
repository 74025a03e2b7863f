/*
 * Records one glyph laid out by a font's DrawText: its source rectangle in the glyph texture, pen
 * position, tint, origin, scale, layer depth, rotation and sprite effects. DrawText can still move
 * position for alignment before the draw pass copies the glyph into the render queue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FontShared
{
    class FontCharacter
    {
        /// <summary>
        /// Static switch shared by every font instance: when true, DrawText returns an empty
        /// rectangle at once and queues nothing.
        /// </summary>
        public static bool mBypassFonts;

        public Rectangle sourceRect;
        public Vector2 position;
        public Color color;
        public float layerDepth;
        public float rotation;
        public Vector2 origin;
        public Vector2 scale;
        public SpriteEffects effects;

        public
            FontCharacter(Rectangle sourceRect, Vector2 position, Color color, Vector2 origin, Vector2 scale, float layerDepth, float rotation, SpriteEffects effects)
        {
            this.sourceRect = sourceRect;
            this.position = position;
            this.color = color;
            this.origin = origin;
            this.scale = scale;
            this.layerDepth = layerDepth;
            this.rotation = rotation;
            this.effects = effects;
        }
    }
}
