/*
 * Provides drawing hooks for game tests. Draw only checks that the game is in the Play state,
 * inside a try block that reports any exception through SharedCode.Error.Write_Ex.
 * Draw_LastCardNonRecordCaption draws, near the current turn's player, a caption with that
 * player's fastest last-card call time over an info-box frame, using the shared SpriteBatch.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SharedCode;

namespace NORBETRO
{
    public class UnitTest
    {
        #region constructor

        /// <summary>
        ///
        /// he very unit test class
        /// 
        /// statered random tests...
        /// 
        /// </summary>
        public UnitTest()
        {

        }

        #endregion

        /// <summary>
        /// Draw
        /// 
        /// draws things related to theunit test
        /// if there is anythign like that
        /// 
        /// </summary>
        /// <param name="main"></param>
        /// <param name="gameTime"></param>
        public void Draw(Main main, GameTime gameTime)
        {
            #region try block
            try
            {
                #region we're only concerned with the Play state
                // Outside the Play state it returns at once; in the Play state nothing more
                // follows either.
                if (Main._enum_gameState != Main.GameState.Play) return;
                #endregion
            }
            #region catch exception
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Draw_LastCardNonRecordCaption
        /// 
        /// </summary>
        /// <param name="main"></param>
        void Draw_LastCardNonRecordCaption(Main main)
        {
            // Nothing is drawn while the game is being initialized.
            if (Main._enum_gameState == Main.GameState.InitializeGame) return;

            string _time = "";

            Player _player = Main.GetPlayerForIndex(Server._turn);
            Vector2 _position = _player.GetNewRecordPosition(true);

            // The box's top-left corner sits half the scaled icon-frame width left of the caption
            // point and 15 pixels above it, so the box is horizontally centered on that point.
            Vector2 _background = new Vector2(
                _position.X - ImageRectangles.NYN_Images.IconFrame.Width * Main.iconFrameScale / 2,
                _position.Y - 15);

            // Moves the caption point down by half the scaled icon-frame height.
            _position.Y += (float)(ImageRectangles.NYN_Images.IconFrame.Height * Main.iconFrameScale / 2);

            _time = " LAST CARD\n" + main.Records_GetLastCardFastestCall(_player).Seconds + "." + main.Records_GetLastCardFastestCall(_player).Milliseconds + " seconds";

            // Using half the measured string size as the origin centers the two-line text on the
            // caption point. It is drawn at 0.8 scale and depth 0.2.
            Shared.mSpriteBatch.DrawString(main._spriteFont_lucidaConsole, _time, _position, Color.White, 0, main._spriteFont_lucidaConsole.MeasureString(_time) * 0.5f, 0.8f, SpriteEffects.None, 0.2f);

            // The box is as wide as the scaled icon frame and 100 pixels high, drawn at depth 0.1.
            // Whether the text at 0.2 appears above it depends on the batch's sort mode.
            Shared.mSpriteBatch.Draw(main._textures.m_Images, new Rectangle((int)_background.X, (int)_background.Y, (int)(ImageRectangles.NYN_Images.IconFrame.Width * Main.iconFrameScale), 100), ImageRectangles.NYN_Images.InfoBox, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
        }
    }
}
