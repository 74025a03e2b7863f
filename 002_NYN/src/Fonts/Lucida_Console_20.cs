using Microsoft.Xna.Framework.Graphics;

namespace Fonts
{
    /// <summary>
    /// The 20-point Lucida Console bitmap font: Lucida_Console_100's glyph layout on its own texture
    /// </summary>
    public class Lucida_Console_20 : Lucida_Console_100
    {
        /// <summary>
        /// Adds nothing of its own; layout and drawing come from Lucida_Console_100, using the
        /// texture passed in.
        /// </summary>
        public Lucida_Console_20(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
            : base(texture, ref spriteBatch, backgroundImage)
        {
        }
    }
}
