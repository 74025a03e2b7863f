/*
 * Draws two overlay screens for the Main game class, controls and credits, and supplies ordinal
 * place labels. Both draw methods open the shared sprite batch and lay out textures and text
 * relative to the current screen bounds. Each then draws a B-button BACK prompt and closes the
 * batch in a finally block, so every Begin is matched by an End. Exceptions from any method are
 * passed to SharedCode.Error.Write_Ex instead of propagating.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace NORBETRO
{
    #region MAIN
    
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : SharedCode.GameBase
    {

        #region VARIABLES				
        #region GAMELOOP
        #region LOAD

        /// <summary>
        /// Maps a zero-based finishing index to its ordinal label, 0 to "1ST" through 7 to "8TH".
        /// Any index outside 0–7 matches no case and falls through to the empty string returned at
        /// the end.
        /// </summary>
        private string GetPlaceName(int placeIndex)
        {
            try
            {
                switch (placeIndex)
                {
                    case 0:
                        return "1ST";
                    case 1:
                        return "2ND";
                    case 2:
                        return "3RD";
                    case 3:
                        return "4TH";
                    case 4:
                        return "5TH";
                    case 5:
                        return "6TH";
                    case 6:
                        return "7TH";
                    case 7:
                        return "8TH";
                }
    
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return "";
        }

        #endregion
        #region TEXTURES
        #endregion
        #region SCREENS
     
  

        #endregion
        #region MESSAGEBOX

     
        #endregion
        #region UPDATE

    
        #endregion
        #endregion
        #region DRAW

        #region GAMECONTROLS
        /// <summary>
        /// Draws the controls reference screen in three layers: a translucent black bar stretched
        /// over the whole screen, the controls image scaled to 0.7 and centred, then a BACK prompt
        /// at the position GetMenuPosition returns.
        /// </summary>
        private void DrawScreen_GameControls()
        {
            try
            {
                SharedCode.Shared.mSpriteBatch.Begin();
                // Alpha 240 of 255 leaves whatever is behind faintly visible through the bar.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, 0, SharedCode.Shared.mBounds2D_Screen.Width, SharedCode.Shared.mBounds2D_Screen.Height), ImageRectangles.NYN_Images.BlackBar, new Color(255, 255, 255, 240), 0, Vector2.Zero, SpriteEffects.None, 1f);
                float scale = .7f;
                // Centring subtracts half the scaled image size from the screen centre: on a
                // 1280-wide screen with an 800-wide image, X = 640 - 800*0.7*0.5 = 360. The
                // literal .7 passed as the draw scale must stay equal to scale, or the offset no
                // longer centres the image.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * .5f - (((float)ImageRectangles.NYN_Images.Controls.Width) * scale) * .5f, (SharedCode.Shared.mBounds2D_Screen.Height * .5f - (((float)ImageRectangles.NYN_Images.Controls.Height) * scale) * .5f)), ImageRectangles.NYN_Images.Controls, Color.White, 0, Vector2.Zero, .7f, SpriteEffects.None, 1f);
                float locX = GetMenuPosition().X;
                float locY = GetMenuPosition().Y;
                Draw_Button(Buttons.B, new Vector2(locX, locY), "BACK");
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            finally
            {
                // End runs in finally so the shared batch is closed even when a draw call throws,
                // leaving it ready for the next Begin.
                SharedCode.Shared.mSpriteBatch.End();
            }
        }
        #endregion
        #region CREDITS
        private void DrawScreen_Credits()
        {
            try
            {
                SharedCode.Shared.mSpriteBatch.Begin();
                // The panel is inset 10% from each edge and is 80% of the screen's width and
                // height, e.g. at 128,72 sized 1024x576 on a 1280x720 screen.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Backgrounds, new Rectangle((int)(SharedCode.Shared.mBounds2D_Screen.Width * .1f), (int)(SharedCode.Shared.mBounds2D_Screen.Height * .1f), (int)(SharedCode.Shared.mBounds2D_Screen.Width * .8f), (int)(SharedCode.Shared.mBounds2D_Screen.Height * .8f)), ImageRectangles.Backgrounds.HelpBG, new Color(255, 255, 255, 240), 0, Vector2.Zero, SpriteEffects.None, 1f);
                Vector2 locS = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * .69f, SharedCode.Shared.mBounds2D_Screen.Height * .11f);
                Vector2 scaleS = new Vector2(.8f, .8f);
                string strText = "";

                strText = "Version " + version + "\nCopyright       2008-" + DateTime.Now.Year + "  Bright Lantern \nGames.  All rights reserved.\n" +
                    "\nVisit www.brightlanterngames.example and\nbecome a member to receive email\nnotifications for updates to this game\nand new releases from Bright Lantern\ngames.";

                Rectangle tmpS = _font_Accidental_Presidency_20.DrawText(strText, new Vector2((int)(SharedCode.Shared.mBounds2D_Screen.Width * .32f), 255), Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.Black, FontShared.Align.Left, scaleS, 0, 0, SpriteEffects.None, new int[1]);
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(tmpS.X + _font_Accidental_Presidency_20.MeasureText("Copyright   ", scaleS, Fonts.Accidental_Presidency_20.FontStyle.Regular).X - ((float)ImageRectangles.NYN_Images.Copyright.Width) * .5f * .5f, 271), ImageRectangles.NYN_Images.Copyright, Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);

                
                // The column is anchored at 69% of width and 11% of height, centre aligned, with
                // the title at 1.5 scale. Each heading is followed by a name, and the Y increments
                // set the vertical spacing, so a new entry needs matching increments.
                _font_Shortcut_20.DrawText("Credits", locS, Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, new Vector2(1.5f, 1.5f), 0, .01f, SpriteEffects.None);
                locS.Y += 55;
                _font_Shortcut_20.DrawText("Developed by", locS, Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS, 0, .01f, SpriteEffects.None);
                locS.Y += 25;
                strText = "Jordan Reyes";
                _font_Accidental_Presidency_20.DrawText(strText, locS, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS);
                locS.Y += 35;
                _font_Shortcut_20.DrawText("Additional Art", locS, Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS, 0, .01f, SpriteEffects.None);
                locS.Y += 25;
                strText = "Sam Porter";
                _font_Accidental_Presidency_20.DrawText(strText, locS, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS);
                locS.Y += 40;
                _font_Shortcut_20.DrawText("Additional Music", locS, Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS, 0, .01f, SpriteEffects.None);
                locS.Y += 25;
                strText = "Casey Morgan";
                _font_Accidental_Presidency_20.DrawText(strText, locS, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS);
                locS.Y += 50;
                strText = " Thanks to Microsoft and the XNA team for all\n the time and money they've spent to provide\n indie developers this opportunity.\n\n Thanks to my family and friends for their\n patience and encouragement.  Thanks to\n Dana for being a worthy opponent and to\n Robin for putting up with a year of late\n nights and long hours.\n\n Special thanks to the Morgan family for\n introducing me to a bad ass game that\n paved the way for Nuke Your Neighbor.";
                // scaleS shrinks only after all its other uses, so the closing paragraph alone is
                // drawn at 0.7.
                scaleS = new Vector2(.7f, .7f);
                _font_Accidental_Presidency_20.DrawText(strText, locS, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, scaleS);

                // locX takes its value from screen height and locY from screen width. The Vector2
                // below puts locY first, so the button lands at X = width*0.62+30, Y =
                // height*0.817, e.g. 823.6, 588.24 on 1280x720.
                float locX = (float)(SharedCode.Shared.mBounds2D_Screen.Height * .817f);
                float locY = (float)(SharedCode.Shared.mBounds2D_Screen.Width * .62f);
                locY += 30;
                Draw_Button(Buttons.B, new Vector2(locY, locX), "BACK", Color.Black);
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            finally
            {
                SharedCode.Shared.mSpriteBatch.End();
            }
        }
        #endregion
        #endregion
        #endregion
    }
    #endregion
}
