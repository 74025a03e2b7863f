/*
 * Holds one sprite draw that the font's draw pass has queued: the font texture plus the glyph's
 * source rectangle, position, tint, depth, rotation, origin, scale and effects. Its fields match
 * the arguments the draw pass gives to SpriteBatch.Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FontShared
{
    class TextToRender
    {
        public Texture2D texture;
        public Rectangle sourceRect;
        public Vector2 position;
        public Color color;
        public float layerDepth;
        public float rotation;
        public Vector2 origin;
        public Vector2 scale;
        public SpriteEffects effects;

        /// <summary>
        /// The parameter order differs from FontCharacter's constructor: here layerDepth and
        /// rotation come before origin and scale.
        /// </summary>
        public TextToRender(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects)
        {
            this.texture = texture;
            this.sourceRect = sourceRect;
            this.position = position;
            this.color = color;
            this.layerDepth = layerDepth;
            this.rotation = rotation;
            this.origin = origin;
            this.scale = scale;
            this.effects = effects;
        }
    }
}
