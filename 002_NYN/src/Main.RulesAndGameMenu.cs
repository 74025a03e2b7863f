/*
 * Draws the multi-page rules screen and moves the pause-menu selection for the partial Main game
 * class. DrawScreen_Directions opens the shared sprite batch and draws a full-screen backdrop and
 * an inset help panel. It then picks one of twelve page layouts from _gameRules_CurrentPage, each
 * with a heading, an optional illustration and body text, and ends with a footer of paging arrows,
 * button hints and a page counter. SwitchGameMenuSelections steps _enum_PauseMenuItem up or down
 * with wrap-around, and the lowest item it can reach depends on match type, join-in-progress and
 * stats type. Both methods pass exceptions to SharedCode.Error.Write_Ex instead of rethrowing
 * them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Fonts;

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        /// <summary>
        /// Renders one frame of the rules pages from the current value of _gameRules_CurrentPage.
        /// Everything is drawn inside a single Begin/End pair on the shared sprite batch, so the
        /// caller must not already have that batch open.
        /// </summary>
        private void DrawScreen_Directions()
        {
            // The try block makes the finally clause run on every path, so End is always called
            // once Begin has succeeded and the batch is not left open for the next frame.
            try
            {
                // With the parameterless Begin, sprites are drawn in the order of the calls below,
                // so the backdrop must come first and the text and icons after it.
                SharedCode.Shared.mSpriteBatch.Begin();

                // The BlackBar source image is stretched to the full screen rectangle and tinted
                // white with alpha 240 of 255, so it nearly covers whatever was drawn before this
                // screen.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images,
                    new Rectangle(0, 0, SharedCode.Shared.mBounds2D_Screen.Width, SharedCode.Shared.mBounds2D_Screen.Height),
                    ImageRectangles.NYN_Images.BlackBar,
                    new Microsoft.Xna.Framework.Color(255, 255, 255, 240), 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);

                // The help panel is inset by 10% on each side and sized to 80% of the screen. On a
                // 1280x720 screen that gives the rectangle (128, 72, 1024, 576).
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Backgrounds,
                    new Rectangle((int)(SharedCode.Shared.mBounds2D_Screen.Width * 0.1f),
                        (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.1f),
                        (int)(SharedCode.Shared.mBounds2D_Screen.Width * 0.8f),
                        (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.8f)),
                    ImageRectangles.Backgrounds.HelpBG,
                    new Microsoft.Xna.Framework.Color(255, 255, 255, 240), 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);

                // Heading anchor, centred at 70% of the width and 12.5% of the height. On a
                // 1280x720 screen that is (896, 90). Page 1 later moves it down to place a second
                // heading.
                Vector2 _pageNum = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.7f, SharedCode.Shared.mBounds2D_Screen.Height * 0.125f);
                // Headings are drawn 20% larger than the font's native size.
                Vector2 _pageNumScale = new Vector2(1.2f, 1.2f);

                // Body text starts at 53% of the width, which puts it in the right-hand half of
                // the panel, and at a fixed Y of 60 pixels that every page then pushes down. The X
                // is truncated to an int so text lands on whole pixels, for example 678 on a
                // 1280-wide screen.
                Vector2 _pos = new Vector2((int)(SharedCode.Shared.mBounds2D_Screen.Width * 0.53f), 60);
                // Body text is drawn at 65% of font size. The point-value lines use this times
                // 1.2, which is 0.78.
                Vector2 _bodyScale = new Vector2(0.65f, 0.65f);

                // One string is reused for every block of text on the current page.
                string _str = "";
                // Vertical gap from the starting Y to the first body text on each page. With the
                // start of 60, the first text line sits at Y = 135.
                int _diff = 75;


                // Horizontal centre line for the illustration in the left half of the panel, at
                // 32% of the screen width. On a 1280-wide screen it is 409.6, and each image
                // subtracts half its drawn width from it.
                float cardOffSet = SharedCode.Shared.mBounds2D_Screen.Width * 0.32f;
                // Cases 1 to 12 each build one page. Any other value falls through with no page
                // content, and only the backdrop, panel and footer are drawn.
                switch (_gameRules_CurrentPage)
                {
                    case 1:
                        // Heading text uses Center alignment at _pageNum, a rotation of 0.0f and a
                        // layer depth of 0.01f.
                        _font_Shortcut_20.DrawText("Objective", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        // Only the top 55% of the Controls image is used as the source, drawn at
                        // 45% width and 50% height scale. X is centred on cardOffSet by
                        // subtracting half the scaled width, then shifted 10 pixels right. Y is
                        // 29% of the screen height.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(cardOffSet - ImageRectangles.NYN_Images.Controls.Width * 0.45f * 0.5f + 10,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), new Rectangle(ImageRectangles.NYN_Images.Controls.X, ImageRectangles.NYN_Images.Controls.Y, ImageRectangles.NYN_Images.Controls.Width,
                            (int)(ImageRectangles.NYN_Images.Controls.Height * 0.55f)), Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.45f, 0.5f), SpriteEffects.None, 0.0f);

                        // Moves the first body block from Y 60 down to Y 135.
                        _pos.Y += _diff;
                        _str = " - Get rid of all your cards first to win the round.\n\n" +
                               " - At the end of each round the point value of the\n" +
                               "     cards in each players hand will be added to\n" +
                               "     their score.\n\n" +
                               " - Once a player or team wins 3 rounds the match\n" +
                               "     is over.\n\n" + 
                               " - At the end of the match the player or team with\n" +
                               "     the lowest total score wins the match.";
                        // Line breaks and the leading spaces inside the string control the layout.
                        // The hanging indent of continuation lines is done with spaces, not by the
                        // font.
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);

                        // Moves past the first block: 135 + 230 = 365. The next step adds 30 more
                        // before the second block is drawn.
                        _pos.Y += 230;
                        // The second heading on page 1 reuses the heading vector, moved from the
                        // 12.5% height line down by 260 pixels. On a 720-high screen that goes
                        // from 90 to 350.
                        _pageNum.Y += 260;
                        _font_Shortcut_20.DrawText("Playing Cards", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _str = " - Each player must play a card that is either same\n" +
                               "     suit or rank as the card on the pile by pressing\n" +
                               "     the \"A\" button.\n\n" +
                               " - If a player does not have a playable card they\n" +
                               "     must draw a card from the deck by pressing the\n" +
                               "     \"X\" button.\n\n" +
                               " - If the drawn card is playable it can be played\n" +
                               "     immediately or saved for later use by pressing\n" +
                               "     the \"Y\" button to hold.";
                        // Adds the 30-pixel gap between the second heading and its text, so the
                        // second block starts at Y 395 with the numbers above.
                        _pos.Y += 30;
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                    break;
                    case 2:
                        // Pages 2 to 12 draw a single heading and a single body block, unlike page
                        // 1.
                        _font_Shortcut_20.DrawText("Last Cards", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // This example image is drawn at native size and centred on cardOffSet, at
                        // 32% of the screen height, with no scale or depth arguments.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(cardOffSet - ImageRectangles.NYN_Images.LastCardExample.Width * 0.5f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.32f), ImageRectangles.NYN_Images.LastCardExample, Microsoft.Xna.Framework.Color.White);

                        _str = " - When someone plays their 2nd to last card a\n" +
                               "     pattern will appear in the center of the\n" +
                               "     screen.\n\n" +
                               " - In order to call last card you must press all\n" +
                               "     the correct buttons in the pattern before\n" +
                               "     anyone else or before anyone on the other\n" +
                               "     team if the match is a team game.\n\n" +
                               " - If the player (or team mate) of the second to\n" +
                               "     last card calls last card successfully the\n" +
                               "     game will continue with the next players turn.\n\n" +
                               " - If the player (or team) of the second to last\n" +
                               "     card fails to call last card then the player\n" +
                               "     will be dealt 2 cards.\n\n" +
                               " - If everyone in the game fails to successfully\n" +
                               "     call last card then each player is dealt 2 cards.\n\n" +
                               " - There is a hidden time limit of 10 seconds to call\n" +
                               "     last card.";
                        // This block is longer than the others, which is why the illustration sits
                        // to the left and the text starts right at the shared 135 pixel line.
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                    break;
                    case 3:
                        _font_Shortcut_20.DrawText("Wild Mode", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        // The bonus block example is drawn lower than the other illustrations, at
                        // 40% of the screen height, centred on cardOffSet at native size.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(cardOffSet - ImageRectangles.NYN_Images.BonusBlockExample.Width * 0.5f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.4f), ImageRectangles.NYN_Images.BonusBlockExample, Microsoft.Xna.Framework.Color.White);

                        _pos.Y += _diff;

                        // Every line in this block is indented by two extra spaces compared with
                        // page 1, so the text starts slightly further right.
                        _str = "  - The red blocks in the right side of the player\n" +
                               "      icon box are called bonus blocks.\n\n" +
                               "  - Bonus blocks are earned by either nuking other\n" +
                               "      players with Jokers and Twos or by calling\n" +
                               "      last card.\n\n" +
                               "  - A players bonus blocks are lost when they get\n" +
                               "      nuked or fail to call their own last card.\n\n" +
                               "  - When a player reaches 3 bonus blocks they will\n" +
                               "      catch fire, this is called Wild Mode.\n\n" +
                               "  - While a player is in Wild Mode every card in\n" +
                               "      their hand is wild until they are nuked, fail\n" +
                               "      to call their own last card or the round has\n" +
                               "      ended.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                    break;
                    case 4:
                        _font_Shortcut_20.DrawText("JOKERS", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // Card art is scaled to 80%, so half its drawn width is Width * 0.5 * 0.8.
                        // Subtracting that from cardOffSet centres the card horizontally.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Joker, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        // The point-value line is drawn first at the body starting Y, 20% larger
                        // than the body text.
                        _str = "    (50 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        // Leaves a 30-pixel gap between the point-value line and the rule text
                        // below it.
                        _pos.Y += 30;

                        _str = "   - Jokers are the best cards in the deck.\n\n" +
                               "   - Jokers are wild meaning you can play them\n" +
                               "       any time its your turn except when the\n" +
                               "       player before you plays a Joker or a two.\n\n" +
                               "   - When a Joker is played the next player is\n" +
                               "       dealt 5 cards and loses their turn.\n\n" +
                               "   - The player who played the Joker then chooses\n" +
                               "       the suit that must be played by the next player.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 5:
                        _font_Shortcut_20.DrawText("ACES", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // The ace is placed with the same X formula, Y at 29% of the height and
                        // 0.8 scale as the Joker page, so the card sits at the same spot on each
                        // card page.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Spades_Ace, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        _str = "    (20 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        _pos.Y += 30;

                        _str = "   - Aces reverses the direction of the game.\n\n" +
                               "   - Aces are useful to prevent other players from\n" +
                               "       getting their turn or to give a player the\n" +
                               "       opportunity to Nuke their neighbor that would\n" +
                               "       be otherwise unreachable due to the direction\n" +
                               "       of the game.\n";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 6:
                        _font_Shortcut_20.DrawText("JACKS", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // Same position and scale as the other card pages, with the Hearts Jack as
                        // the source rectangle.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Hearts_Jack, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        _str = "    (10 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        _pos.Y += 30;

                        _str = "   - Jacks are wild.\n\n" +
                               "   - Jacks can be played any time its your turn\n" +
                               "       except when the player before you plays a\n" +
                               "       Joker or a two.\n";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 7:
                        _font_Shortcut_20.DrawText("SEVENS", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // Same position and scale as the other card pages, with the Clubs Seven as
                        // the source rectangle.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Clubs_Seven, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        _str = "    (7 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        _pos.Y += 30;

                        _str = "   - Sevens skip the next players turn.\n\n" +
                               "   - Sevens are useful to prevent other your\n" +
                               "       neighbors from having a chance to play\n" +
                               "       their cards.\n";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 8:
                        _font_Shortcut_20.DrawText("FOURS", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // Same position and scale as the other card pages, with the Diamonds Four
                        // as the source rectangle.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Diamonds_Four, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        _str = "    (4 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        _pos.Y += 30;

                        // This is the longest single card page, so the text relies on the panel
                        // height. Adding lines here can push text past the footer at 81.7% of the
                        // height.
                        _str = "   - Fours give the player of the four another turn.\n\n" +
                               "   - Playing a four as your second to last card will\n" +
                               "       automatically call last card. (Does not count\n" +
                               "       for match or player stats)\n\n" +
                               "   - Fours can be played continuously until the\n" +
                               "       player runs out of playable cards or plays\n" +
                               "       a card other than a four.\n\n" +
                               "   - If a four is played and then player of the four\n" +
                               "       does not have another playable card to follow\n" +
                               "       the four they will have to draw a card from\n" +
                               "       the deck.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 9:
                        _font_Shortcut_20.DrawText("TWOS", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // Same position and scale as the other card pages, with the Spades Two as
                        // the source rectangle.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Spades_Two, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        _str = "    (2 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        _pos.Y += 30;

                        _str = "   - Twos are the second best cards in the deck.\n\n" +
                               "   - When a Two is played the next player must\n" +
                               "       either play a two or will be dealt 2 cards\n" +
                               "       and lose their turn.\n\n" +
                               "   - If the next player plays a two then the\n" +
                               "       following player must play a two or will\n" +
                               "       be dealt 4 cards and so on until someone\n" +
                               "       who does not have a two is dealt the\n" +
                               "       accumulated penalty of cards.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 10:
                        _font_Shortcut_20.DrawText("OTHER CARDS", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // A King stands for all the remaining ranks and is drawn at the same spot
                        // and scale as the other card pages.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards, new Vector2(cardOffSet - ImageRectangles.Cards.Joker.Width * 0.5f * 0.8f,
                            SharedCode.Shared.mBounds2D_Screen.Height * 0.29f), ImageRectangles.Cards.Diamonds_King, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, new Vector2(0.8f, 0.8f), SpriteEffects.None, 0.0f);

                        // This point line is longer than on the other card pages, but it uses the
                        // same 1.2 scale on the body text size.
                        _str = "    (face value or 10 points)";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale * 1.2f);
                        _pos.Y += 30;

                        _str = "   - All other cards are playable based on the\n" +
                               "       suit and rank of the card on the pile.\n\n" +
                               "   - Kings and Queens are worth 10 points and\n" +
                               "       the rest are worth the face value.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 11:
                        _font_Shortcut_20.DrawText("HIGH CARDING", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // Pages 11 and 12 have no illustration, yet their text still starts at 53%
                        // of the width, so the left half of the panel stays empty.
                        _str = " - At the start of each match one card is dealt\n" +
                               "     to each player to determine the dealer and\n" +
                               "     the direction of the game.\n\n" +
                               " - The first player to receive the highest card\n" +
                               "     will be the dealer.\n\n" +
                               " - If the player sitting clockwise from the dealer\n" +
                               "     has a higher or equal card to the player sitting\n" +
                               "     counter-clockwise from the dealer then the\n" +
                               "     direction will be clockwise and vice versa.\n\n" +
                               " - At the end of the deal the next card on the deck\n" +
                               "     is flipped and placed on the pile, this card will\n" +
                               "     be counted as the dealers first card and the\n" +
                               "     turn will switch to the player sitting clockwise\n" +
                               "     or counter-clockwise from the dealer\n" +
                               "     depending on the direction of the game.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                        break;
                    case 12:
                        _font_Shortcut_20.DrawText("TIME LIMIT", _pageNum, Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, _pageNumScale, 0.0f, 0.01f, SpriteEffects.None);

                        _pos.Y += _diff;

                        // This is the shortest page. It uses the same start Y of 135 as every
                        // other page.
                        _str = " - If the time limit runs out the round will end and\n" +
                               "     no one will receive a win.\n\n" +
                               " - The sum of each players cards will be added to\n" +
                               "     their scores and a new round will begin.";
                        _font_Accidental_Presidency_20.DrawText(_str, _pos, Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.Black, FontShared.Align.Left, _bodyScale);
                    break;
                }

                // Footer baseline at 81.7% of the screen height, for example 588.24 on a 720-high
                // screen, just inside the panel, which ends at 90%.
                float _y = SharedCode.Shared.mBounds2D_Screen.Height * 0.817f;
                float _x = SharedCode.Shared.mBounds2D_Screen.Width * 0.1f;
                // Arrow icons are squeezed to 60% width and stretched to 160% height.
                Vector2 _iconScale = new Vector2(0.6f, 1.6f);
                Microsoft.Xna.Framework.Color _iconColor = Microsoft.Xna.Framework.Color.DarkGray;
                // Pushes both arrow icons 2 pixels below the footer baseline so they line up with
                // the button hint.
                int _leftRightIconOffset = 2;

                // The page hint sits at 54% of the width, 691.2 on a 1280-wide screen. The arrows
                // are placed relative to this X, 15 pixels to the left and 25 to the right.
                _x = SharedCode.Shared.mBounds2D_Screen.Width * 0.54f;
                // Draw_Button is given the left stick button, its position, a label and a text
                // colour. The spaces in the label leave room for the arrows drawn beside it.
                Draw_Button(Buttons.LeftStick, new Vector2(_x, _y), "  PAGE ",Color.Black);

                // The left arrow is drawn only when there is an earlier page. On page 1 it is
                // hidden, so the hint shows that paging back is not possible.
                if (_gameRules_CurrentPage > 1)
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Vector2(_x - 15, _y + _leftRightIconOffset),
                        ImageRectangles.NYN_Images.ArrowLeft,
                        _iconColor, 0.0f, Vector2.Zero, _iconScale, SpriteEffects.None, 0.01f);

                // The right arrow is drawn only while the current page is below
                // _gameRules_TotalPages, so it disappears on the last page.
                if (_gameRules_CurrentPage < _gameRules_TotalPages)
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Vector2(_x + 25, _y + _leftRightIconOffset),
                        ImageRectangles.NYN_Images.ArrowRight,
                        _iconColor, 0.0f, Vector2.Zero, _iconScale, SpriteEffects.None, 0.01f);

                // The back hint is placed at 75% of the width, 960 on a 1280-wide screen, to the
                // right of the page counter.
                _x = SharedCode.Shared.mBounds2D_Screen.Width * 0.75f;
                Draw_Button(Buttons.B, new Vector2(_x, _y), "BACK",Color.Black);

                // The page counter is centred at 70.5% of the width, 3 pixels below the baseline
                // and at 75% scale. On page 3 it reads "3 / " followed by the total page count.
                _font_Shortcut_20.DrawText("" + _gameRules_CurrentPage + " / " + _gameRules_TotalPages,
                    new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.705f, _y + 3), Shortcut_20.FontStyle.Regular,
                    Color.Black, FontShared.Align.Center, new Vector2(0.75f, 0.75f));
            }
            catch (Exception e)
            {
                // Exceptions raised while drawing are handed to the shared error writer and not
                // rethrown, so the rest of that page's drawing is skipped for this frame.
                SharedCode.Error.Write_Ex(e);
            }
            finally
            {
                // Ends the batch opened at the top whether drawing finished or threw. Without
                // this, the next Begin on the same batch would fail.
                SharedCode.Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Moves the pause-menu highlight one step with wrap-around. Up is true for one direction
        /// and false for the other, and the menu click sound plays on every call before the
        /// selection changes.
        /// </summary>
        private void SwitchGameMenuSelections(bool Up)
        {
            try
            {
                // The sound is played before the selection is computed, so it is heard even if the
                // update below throws.
                _sound.Play("MenuClick2");
                // The lowest reachable item is 0 only when the match is a team or team-elimination
                // match, the network session allows join-in-progress, and the stats type is
                // Custom. Otherwise it is 1, and item 0 is skipped.
                if (Up)
                {
                    // The condition uses the non-short-circuit & operator, so AllowJoinInProgress
                    // and the stats check are always evaluated, even when the match-type test is
                    // already false. While above the lowest item the selection steps down by one;
                    // at the lowest item it wraps to Quit.
                    if ((int)_enum_PauseMenuItem >
                        (((_enum_MatchType == MatchType.TeamMatch 
                            || _enum_MatchType == MatchType.TeamEliminationMatch) & _networkHelper.NetworkSession.AllowJoinInProgress 
                            & _enum_statsType == StatsType.Custom) ? 0 : 1))
                        _enum_PauseMenuItem--;
                    else
                        _enum_PauseMenuItem = PauseMenuItems.Quit;
                }
                else if (_enum_PauseMenuItem < PauseMenuItems.Quit)
                    _enum_PauseMenuItem++;
                else
                    _enum_PauseMenuItem = (PauseMenuItems)
                        (((_enum_MatchType == MatchType.TeamMatch 
                            || _enum_MatchType == MatchType.TeamEliminationMatch) & _networkHelper.NetworkSession.AllowJoinInProgress
                            & _enum_statsType == StatsType.Custom) ? 0 : 1);
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, and the selection keeps whatever value it
                // held when the exception was raised.
                SharedCode.Error.Write_Ex(e);
            }
        }
    }
}
