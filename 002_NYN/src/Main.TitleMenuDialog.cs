/*
 * Draws the title screen's menu dialog for one frame: a scrolling backdrop, three black bands
 * edged with thin rules, a heading that depends on the current menu, a stack of menu entries, and
 * a row of controller prompts on the bottom band. _enum_titleMenu decides which entries appear.
 * The entry shown in red is the one that matches _enum_GameType, _enum_lobbyAction or
 * _enum_GameOptions, depending on the menu. Entries climb from a base row at 61% of screen height
 * in fixed 42-pixel steps. The highlighted entry's area is stored in _menuFirePlumeRectangle so it
 * outlives the call. All drawing sits between one Begin and one End on the shared sprite batch,
 * with End in a finally block.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using Fonts;
using ImageRectangles;
using FontShared;

namespace NORBETRO
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : GameBase
    {
        #region DrawDialogs
        /// <summary>
        /// Opens and closes Shared.mSpriteBatch itself, so it must be called while that batch is
        /// not already begun, since XNA's SpriteBatch rejects a second Begin. The menu and
        /// selection fields must be set before the draw pass, because this method only reads them,
        /// apart from writing _menuFirePlumeRectangle.
        /// </summary>
        private void DrawDialog_TitleMenu()
        {
            try
            {
                // The parameterless Begin uses deferred sorting, so sprites draw in call order and
                // the layer depth arguments below do not change which sprite covers which; to
                // restack sprites, reorder the calls.
                Shared.mSpriteBatch.Begin();

                // Top edge of the title band, 22% down the screen; every band below is placed
                // relative to it. On a 720-pixel-high screen this is 158.4, truncated to 158 where
                // it becomes a rectangle edge.
                Vector2 pos = new Vector2(0, Shared.mBounds2D_Screen.Height * .22f);
                // Stays empty if _enum_titleMenu matches none of the cases in the heading switch,
                // and an empty heading is then drawn.
                string title = "";
                // Opaque white tint, so the atlas pieces keep their own colours.
                Color color = new Color(Color.White, 255);

                // Drawn first so that, under deferred sorting, every band drawn after it covers
                // it.
                DrawBackground_Scrolling(false);

                // Band heights as fractions of screen height. With 720 pixels, iheight is 61,
                // iblackbg1 is 252 and iblackbg2 is 54 once the int casts drop the fractions.
                int iheight = (int)(Shared.mBounds2D_Screen.Height * .085f);
                int iblackbg1 = (int)(Shared.mBounds2D_Screen.Height * .35f);
                int iblackbg2 = (int)(Shared.mBounds2D_Screen.Height * .075f);

                // Title band at full screen width, spanning pos.Y to pos.Y + iheight.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)pos.Y, Shared.mBounds2D_Screen.Width, iheight), ImageRectangles.NYN_Images.BlackBar, color, 0, Vector2.Zero, SpriteEffects.None, .5f);

                // Two-pixel rules along the top and bottom edges of the title band; the second
                // uses the same iheight offset so it sits exactly on the band's lower edge.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)pos.Y, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, .5f);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)pos.Y + iheight, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, .5f);

                //CENTER BLACK BOX
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(pos.Y + Shared.mBounds2D_Screen.Height * .10f), Shared.mBounds2D_Screen.Width, iblackbg1), ImageRectangles.NYN_Images.BlackBar, color, 0, Vector2.Zero, SpriteEffects.None, .5f);

                // Rules framing the center box, which starts 10% of screen height below pos.Y.
                // With 720 pixels its top is (int)(158.4 + 72) = 230 and its lower rule is at 230
                // + 252 = 482.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(pos.Y + Shared.mBounds2D_Screen.Height * .10f), Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, .5f);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(pos.Y + Shared.mBounds2D_Screen.Height * .10f) + iblackbg1, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, .5f);

                //BOTTOM BLACK BOX
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(pos.Y + (iblackbg1 + Shared.mBounds2D_Screen.Height * .115f)), Shared.mBounds2D_Screen.Width, iblackbg2), ImageRectangles.NYN_Images.BlackBar, color, 0, Vector2.Zero, SpriteEffects.None, .5f);

                // Rules framing the bottom box. Its top is pos.Y + iblackbg1 + 11.5% of screen
                // height, which leaves a 1.5% gap below the center box. With 720 pixels that is
                // (int)(158.4 + 252 + 82.8) = 493, with the lower rule at 547. The button prompts
                // at the end reuse this same top edge.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(pos.Y + (iblackbg1 + Shared.mBounds2D_Screen.Height * .115f)), Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, .5f);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(pos.Y + (iblackbg1 + Shared.mBounds2D_Screen.Height * .115f)) + iblackbg2, Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, .5f);


                // Picks the heading text. The lobby action menu shows the system link heading only
                // when the chosen game type is SystemLink; any other game type gets the Xbox live
                // heading.
                switch (_enum_titleMenu)
                {
                    case TitleMenus.MainMenu:
                        title = "Main Menu";
                        break;
                    case TitleMenus.OptionsMenu:
                        title = "Options Menu";
                        break;

                    case TitleMenus.XboxLiveLobbyActionMenu:
                        if (_enum_GameType == GameType.SystemLink)
                        {
                            title = "system link";
                        }
                        else
                        {
                            title = "Xbox live";
                        }
                        break;

                    case TitleMenus.LocalLobbyActionMenu:
                        title = "local";
                        break;
                }

                float depth = .49f;

                Vector2 textPosition = pos;
                // The heading is drawn at 1.5 times the font's size, while menu entries use scale1
                // at normal size.
                Vector2 titleScale = new Vector2(1.5f, 1.5f);
                Vector2 textScale = new Vector2(1, 1);

                //INCREASE TITLE POSITION WITH UN SCALED FONT
                textPosition.Y += 10 * 1;
                // Heading is centered on the screen's horizontal midpoint, 10 pixels below the top
                // of the title band; with 720 pixels that is y = 168.4.
                _font_Shortcut_20.DrawText(title, new Vector2(Shared.mBounds2D_Screen.Width * .5f, textPosition.Y), Shortcut_20.FontStyle.Regular, Color.White, Align.Center, titleScale, 0f, .49f);

                int toolTipWidth = Shared.mBounds2D_Screen.Width;
                Color color_help_text = Color.Yellow;
                Vector2 help_text_scale = new Vector2(version, .8f);
                Vector2 text_scale = new Vector2(.8f, version);


                Color colorButton2 = Color.DarkGray;

                IsGuestsPresent();

                //MENU LIST
                textPosition.X = Shared.mBounds2D_Screen.Width * .2f;
                textPosition.Y += Shared.mBounds2D_Screen.Height * .1f;

                // Every entry uses this same atlas piece as its backdrop, stretched by scale2.
                // Backdrop widths, the centering shift and the fire plume rectangle all derive
                // from ButtonBack2's size.
                Rectangle imageRect = ImageRectangles.NYN_Images.ButtonBack2;
                // Subtracted from each entry's anchor so the backdrop starts 35 pixels left of and
                // 10 pixels above the text anchor row.
                Vector2 imageAdjust = new Vector2(35, 10);

                // Base row for the lists: the first entry of the main menu sits at 61% of screen
                // height (439.2 on a 720-pixel screen), and later entries climb upward from it.
                Vector2 pos_menu = new Vector2(Shared.mBounds2D_Screen.Width * .5f, Shared.mBounds2D_Screen.Height * .61f);
                Vector2 scale1 = new Vector2(1f, 1f);
                // Backdrop stretch: 1.3 times the atlas piece's width and .69 times its height.
                Vector2 scale2 = new Vector2(1.3f, .69f);
                Vector2 help_scale2 = new Vector2(1.2f, 1.2f);
                depth = .97f;
                // Depths passed with the entry backdrops, .98 when highlighted and .99 otherwise.
                // Under the deferred Begin they do not reorder drawing.
                float _depthLoselection = .99f;
                float _depthSelection = .98f;
                // Entry labels are centered on the screen midpoint regardless of pos_menu.X, which
                // only places backdrops and the fire plume rectangle.
                float _menuXPos = Shared.mBounds2D_Screen.Width * 0.5f;
                // Vertical step between entries in raw pixels. Unlike the band positions above, it
                // does not scale with screen size.
                int _menuItemSpacing = 42;

                // Moves the backdrop anchor left by half the stretched backdrop width, then right
                // by 35, which imageAdjust.X takes back off when drawing, so each backdrop ends up
                // centered on the screen midpoint. Example: a 1280-wide screen and a 200-pixel
                // atlas piece give pos_menu.X = 640 - 130 + 35 = 545, so the backdrop runs from
                // 510 to 770, centered on 640.
                pos_menu.X -= imageRect.Width * scale2.X * .5f;
                pos_menu.X += 35; //arrows raw width

                // Each case draws a backdrop and then a label per entry, colouring both red when
                // the entry matches the current selection field, and stores the highlighted
                // entry's area. In every menu the topmost entry ends five spacings above the base
                // row, so all lists share the same top line, and shorter lists start higher
                // instead of at the base row.
                switch (_enum_titleMenu)
                {
                    case TitleMenus.MainMenu:

                        // EXIT GAME is the bottom entry, at the base row. When it is selected, the
                        // plume rectangle starts 30 pixels left of the anchor and 10 below it. It
                        // is 95% of the stretched backdrop width and 40% of its height; with a
                        // 200-pixel-wide piece that width is 200 * 1.3 * .95 = 247.
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameType == GameType.ExitGame ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameType == GameType.ExitGame ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("EXIT GAME", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameType == GameType.ExitGame ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        // _menuFirePlumeRectangle is written only for a highlighted entry. If the
                        // selection field matches none of the listed entries, it keeps whatever
                        // value it held before.
                        if (_enum_GameType == GameType.ExitGame)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        // Each step moves up 42 pixels. With a 720-pixel screen the main menu rows
                        // fall at 439.2, 397.2, 355.2, 313.2, 271.2 and 229.2, from EXIT GAME up
                        // to LOCAL MATCH.
                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameType == GameType.Options ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameType == GameType.Options ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("OPTIONS", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameType == GameType.Options ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameType == GameType.Options)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameType == GameType.Tutorial ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameType == GameType.Tutorial ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("TUTORIAL", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameType == GameType.Tutorial ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameType == GameType.Tutorial)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameType == GameType.SystemLink ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameType == GameType.SystemLink ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("SYSTEM LINK", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameType == GameType.SystemLink ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameType == GameType.SystemLink)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameType == GameType.XboxLiveGame ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameType == GameType.XboxLiveGame ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("XBOX LIVE", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameType == GameType.XboxLiveGame ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameType == GameType.XboxLiveGame)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameType == GameType.LocalGame ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameType == GameType.LocalGame ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("LOCAL MATCH", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameType == GameType.LocalGame ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameType == GameType.LocalGame)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;

                        // Draws the menu description after the entries. The same call also ends
                        // both lobby menus, but the options menu does not make it.
                        DrawDialog_MenuDescription(_menuItemSpacing);
                        break;

                    case TitleMenus.XboxLiveLobbyActionMenu:

                        // Both branches skip the two lowest rows, so SEARCH, CREATE and Quick
                        // Match keep the same positions either way. RANKED STATS is drawn only for
                        // XboxLiveGame; otherwise its row stays blank.
                        if (_enum_GameType == GameType.XboxLiveGame)
                        {
                            pos_menu.Y -= (_menuItemSpacing * 2);
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_lobbyAction == LobbyAction.ViewStats ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_MatchType == MatchType.TeamMatch ? _depthSelection : _depthLoselection));
                            _font_Shortcut_20.DrawText("RANKED STATS", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_lobbyAction == LobbyAction.ViewStats ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                            if (_enum_lobbyAction == LobbyAction.ViewStats)
                            {
                                _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                            }
                        }
                        else
                        {
                            pos_menu.Y -= (_menuItemSpacing * 2);

                        }

                        pos_menu.Y -= _menuItemSpacing;
                        // SEARCH, CREATE and Quick Match take the next three rows up, 313.2, 271.2
                        // and 229.2 on a 720-pixel screen.
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_lobbyAction == LobbyAction.Search ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_lobbyAction == LobbyAction.Search ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("SEARCH", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_lobbyAction == LobbyAction.Search ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_lobbyAction == LobbyAction.Search)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_lobbyAction == LobbyAction.Create ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_lobbyAction == LobbyAction.Create ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("CREATE", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_lobbyAction == LobbyAction.Create ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_lobbyAction == LobbyAction.Create)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_lobbyAction == LobbyAction.QuickMatch ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_lobbyAction == LobbyAction.Search ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("Quick Match", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_lobbyAction == LobbyAction.QuickMatch ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_lobbyAction == LobbyAction.QuickMatch)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }


                        pos_menu.Y -= _menuItemSpacing;

                        DrawDialog_MenuDescription(_menuItemSpacing);
                        break;


                    case TitleMenus.LocalLobbyActionMenu:
                        // The local lobby has only two entries, so it skips four rows. That puts
                        // RANKED STATS at 271.2 and CREATE at 229.2 on a 720-pixel screen, on the
                        // same top row as the other menus.
                        pos_menu.Y -= (_menuItemSpacing * 4);

                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_lobbyAction == LobbyAction.ViewStats ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_lobbyAction == LobbyAction.ViewStats ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("RANKED STATS", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_lobbyAction == LobbyAction.ViewStats ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_lobbyAction == LobbyAction.ViewStats)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_lobbyAction == LobbyAction.Create ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_lobbyAction == LobbyAction.Create ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("CREATE", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_lobbyAction == LobbyAction.Create ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_lobbyAction == LobbyAction.Create)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;

                        DrawDialog_MenuDescription(_menuItemSpacing);
                        break;

                    case TitleMenus.OptionsMenu:
                        // Options entries start two rows up. With 720 pixels, Credits sits at
                        // 355.2 and Controls at 229.2.
                        pos_menu.Y -= (_menuItemSpacing * 2);
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameOptions == GameOptions.Credits ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameOptions == GameOptions.Credits ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("Credits", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameOptions == GameOptions.Credits ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameOptions == GameOptions.Credits)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameOptions == GameOptions.Sounds ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameOptions == GameOptions.Sounds ? _depthSelection : _depthLoselection));
                        // The label names the action the entry would take: ENABLE MUSIC while
                        // _disableMusic is true, DISABLE MUSIC otherwise.
                        _font_Shortcut_20.DrawText((_disableMusic ? "ENABLE" : "DISABLE") + " MUSIC", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameOptions == GameOptions.Sounds ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameOptions == GameOptions.Sounds)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameOptions == GameOptions.Directions ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameOptions == GameOptions.Directions ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("Directions", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameOptions == GameOptions.Directions ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameOptions == GameOptions.Directions)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(pos_menu.X - imageAdjust.X, pos_menu.Y - imageAdjust.Y), imageRect, (_enum_GameOptions == GameOptions.Controls ? Color.Red : Color.White), 0, Vector2.Zero, scale2, SpriteEffects.None, (_enum_GameOptions == GameOptions.Controls ? _depthSelection : _depthLoselection));
                        _font_Shortcut_20.DrawText("Controls", new Vector2(_menuXPos, pos_menu.Y), Shortcut_20.FontStyle.Regular, (_enum_GameOptions == GameOptions.Controls ? Color.Red : Color.White), Align.Center, scale1, 0f, depth);
                        if (_enum_GameOptions == GameOptions.Controls)
                        {
                            _menuFirePlumeRectangle = new Rectangle((int)(pos_menu.X - 30), (int)(pos_menu.Y + 10), (int)(imageRect.Width * scale2.X * .95f), (int)(imageRect.Height * scale2.Y * .4f));
                        }

                        pos_menu.Y -= _menuItemSpacing;
                        break;
                }


                //BUTTON CONTROLS ***********************************************************
                float offsetY = (int)(pos.Y + (iblackbg1 + Shared.mBounds2D_Screen.Height * .115f)) + 15; //DrawDialog_TitleMenu LowerBack

                //width of button controls
                float offsetX = Shared.mBounds2D_Screen.Width * .31f;

                // Prompts sit 15 pixels below the top of the bottom box (508 on a 720-pixel
                // screen) and start from 31% of screen width. In trial mode a BUY prompt goes in
                // 60 pixels left of that start and the rest move 40 pixels right in total. On a
                // 1280-wide screen BUY then sits at 336.8 and PLAYERS at 416.8 instead of 376.8.
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    offsetX -= 60;
                    Draw_Button(Buttons.Y, new Vector2(offsetX, offsetY), "BUY");
                    offsetX += 100;
                }

                // PLAYERS is drawn gray on the main and options menus and white on both lobby
                // menus. It is placed 20 pixels left of the running offset, while the 150-pixel
                // advance that follows still counts from the unshifted value.
                Draw_Button(Buttons.X, new Vector2(offsetX - 20, offsetY), "PLAYERS", (_enum_titleMenu == TitleMenus.MainMenu || _enum_titleMenu == TitleMenus.OptionsMenu ? Color.Gray : Color.White));
                offsetX += 150;

                bool placeHolder = false;

                // ACCEPT and BACK follow at 150-pixel steps, at 546.8 and 696.8 on a 1280-wide
                // screen outside trial mode.
                Draw_Button(Buttons.A, new Vector2(offsetX, offsetY), "ACCEPT", (placeHolder == false ? Color.White : Color.Gray));
                offsetX += 150;

                Draw_Button(Buttons.B, new Vector2(offsetX, offsetY), "BACK", Color.White);
            }
            catch (Exception ex)
            {
                // Exceptions from any drawing step are logged here and not rethrown, so the caller
                // carries on while the rest of this dialog's draws for the frame are skipped.
                Error.Write_Ex(ex);
            }
            finally
            {
                // End sits in finally so the batch is closed whether or not drawing threw, which
                // keeps the next Begin on the shared batch from failing because a batch is still
                // open.
                Shared.mSpriteBatch.End();
            }
        }
        #endregion
    }
}
