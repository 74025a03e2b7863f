/*
 * Holds one queued background draw: the texture, destination rectangle, tint, scale, rotation and
 * layer depth. The font class's draw pass passes these to SpriteBatch.Draw. The constructor's
 * depth parameter is stored in layerDepth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FontShared
{
    class BackgroundsToRender
    {
        public Texture2D texture;
        public Rectangle position;
        public Color color;
        public float scale;
        public float rotation;
        public float layerDepth;

        public BackgroundsToRender(Texture2D texture, Rectangle position, Color color, float scale, float rotation, float depth)
        {
            this.color = color;
            this.position = position;
            this.scale = scale;
            this.texture = texture;
            this.rotation = rotation;
            this.layerDepth = depth;
        }
    }
}
