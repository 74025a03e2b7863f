/*
 * Draws one texture through the refraction effect, with a second texture as the displacement map
 * in texture slot 1. DrawEffect runs its own Begin and End on Shared.mSpriteBatch, so it must not
 * be called while that batch is already begun.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Texture2DEffects
{
    /// <summary>
    /// Draws a texture displaced by another one (the refraction shader); plainly when the shader is absent
    /// </summary>
    public class Refraction
    {
        Effect refractionEffect;

        public void LoadContent()
        {
            try
            {
                refractionEffect = Shared.Content.Load<Effect>("Texture2DEffects\\refraction");
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void DrawEffect(Texture2D displacementTexture, Texture2D targetTexture, Rectangle outputRectangle, Rectangle? sourceRectangle,
            Color textureColor, float intensity, float rotation, Vector2 origin, SpriteEffects spriteEffects, float layerDepth)
        {
            try
            {
                if (refractionEffect != null)
                {
                    // the displacement scrolls in a circle over time
                    refractionEffect.Parameters["DisplacementScroll"].SetValue(Shared.MoveInCircle(intensity));
                }

                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, refractionEffect);
                // Set after Begin but before End: in Deferred mode the sprite is drawn at End, so
                // the effect samples this texture at that point.
                Shared.mGame.GraphicsDevice.Textures[1] = displacementTexture;

                Shared.mSpriteBatch.Draw(targetTexture, outputRectangle, sourceRectangle, textureColor, rotation, origin, spriteEffects, layerDepth);

                Shared.mSpriteBatch.End();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
