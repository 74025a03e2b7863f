/*
 * Draws a texture through a normal-mapping shader, with a light direction that moves over time.
 * LoadContent must load the effect before DrawEffect is used. Each DrawEffect call runs its own
 * SpriteBatch Begin and End.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SharedCode.Texture2DEffects
{
    public class NormalMapping
    {
        Effect normalmapEffect;
        
        public void LoadContent()
        {
            try
            {
                normalmapEffect = Shared.Content.Load<Effect>("Texture2DEffects\\normalmap");
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void DrawEffect(Texture2D normalMapTexture, Texture2D targetTexture, Rectangle outputRectangle, Color textureColor, float intensity)
        {
            try
            {
                // Must not be called while the shared SpriteBatch is already between Begin and
                // End.
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, normalmapEffect);
                // Slot 0 receives the drawn texture from SpriteBatch; the normal map goes into
                // slot 1.
                Shared.mGame.GraphicsDevice.Textures[1] = normalMapTexture;

                Vector2 moveAmount = Shared.MoveInCircle(intensity);
                double time = Shared.mGameTime.TotalGameTime.TotalSeconds;
                // Theta moves between 0.4 and 0.6 over time. It weights the circular offset
                // against the forward part before the light direction is normalized.
                float theta = 0.5f + (float)Math.Cos(time * 0.75) * 0.1f;
                Vector3 lightDirection = new Vector3(moveAmount * theta, 1 - theta);
                lightDirection.Normalize();
                normalmapEffect.Parameters["LightDirection"].SetValue(lightDirection);

                Shared.mSpriteBatch.Draw(targetTexture, outputRectangle, textureColor);

                // In Deferred mode drawing happens at End, so the texture and light set above
                // apply.
                Shared.mSpriteBatch.End();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

    }
}
