/*
 * Draws three text panels for the menus: a description of the selected pregame custom setting, a
 * description box for the highlighted main-menu or lobby-action entry, and a feed of recent lobby
 * activity lines. Each draw method places its panel using the shared screen or safe-area bounds.
 * It then draws a background image through the shared sprite batch and writes text with a bitmap
 * font helper. Because Draw and DrawText are called without Begin or End, a sprite batch pass must
 * already be open. Each method catches any exception and hands it to SharedCode.Error.Write_Ex, so
 * a failure skips that frame's panel instead of stopping the game.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        #region "Drawing Methods"
        /// <summary>
        /// Draws a centered "DESCRIPTION" heading and, beneath it, the ButtonBack2 image scaled up
        /// and right-aligned in the safe area. The text for the current custom setting is drawn on
        /// top of that image.
        /// </summary>
        private void DrawDialog_PregameMenuDescription()
        {
            try
            {
                Rectangle buttonRect_back = ImageRectangles.NYN_Images.ButtonBack2;
                // Only the Y of this vector is used below, putting the panel's top 130 px under
                // the safe area's top edge.
                Vector2 curLoc_background = new Vector2(SharedCode.Shared.mBounds2D_SafeArea.Center.X, SharedCode.Shared.mBounds2D_SafeArea.Top + 130);
                // Scale applied to the ButtonBack2 source rectangle: 1.6 times as wide and twice
                // as tall.
                Vector2 curSize_background = new Vector2(1.6f, 2);

                // Right-aligns the scaled image with a 30 px margin. For example, a 200 px wide
                // source scaled by 1.6 is 320 px, so with a safe-area right edge of 1200 the left
                // edge lands at 1200 - 320 - 30 = 850.
                Vector2 loc_background = new Vector2(SharedCode.Shared.mBounds2D_SafeArea.Right - (buttonRect_back.Width * curSize_background.X) - 30, curLoc_background.Y);

                //draw content title
                _font_Shortcut_20.DrawText("DESCRIPTION", new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.68f, SharedCode.Shared.mBounds2D_SafeArea.Top + 100), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1f), 0, 1f);

                //draw window background
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, loc_background, buttonRect_back, Color.White, 0, Vector2.Zero, curSize_background, SpriteEffects.None, 0);

                // The text is rebuilt on every call from the current enum state, so changing the
                // highlighted setting or its value shows up on the next frame.
                string strDescription = GetDescription_PregameMenuSettings();
                // Text is inset 15 px from the image's top-left corner and drawn at 70% scale. Its
                // line breaks come from the wrapping done while the string is built, not from the
                // font call.
                _font_Accidental_Presidency_20.DrawText(strDescription, loc_background + new Vector2(15, 15), Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, FontShared.Align.Left, new Vector2(0.7f, 0.7f), 0);
            }
            catch (Exception ex)
            {
                // Logs the exception and returns, so nothing more of this panel is drawn for the
                // frame.
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Collects one to three sentences for the current _enum_CustomSettings value, choosing
        /// among them by the related enum. Each sentence is then prefixed with "- " and wrapped.
        /// The result is "" when the setting matches no case. If an exception is thrown, whatever
        /// was built before it is returned.
        /// </summary>
        private string GetDescription_PregameMenuSettings()
        {
            string descriptionLabel = "";

            List<string> stringsList = new List<string>();
            try
            {
                // A setting value with no case here leaves the list empty, so the panel shows only
                // its background.
                switch (_enum_CustomSettings)
                {
                    case CustomSettings.DealCards:
                        stringsList.Add("The total number of cards each player will be dealt when a new round begins");
                        break;

                    case CustomSettings.LastCardDifficulty:
                        // Newbie through Insane each name a pattern length and a computer reaction
                        // speed. Any other difficulty value falls to the default, which is
                        // described as bypassing the last card sequence.
                        switch (_enum_LastCardDifficulty)
                        {
                            case LastCardDifficulty.Newbie:
                                stringsList.Add("Two button last card pattern with the slowest reaction time from the computer players");
                                break;

                            case LastCardDifficulty.Easy:
                                stringsList.Add("Three button last card pattern with a slower reaction time from the computer players");
                                break;

                            case LastCardDifficulty.Normal:
                                stringsList.Add("Four button last card pattern with a quick reaction time from the computer players");
                                break;

                            case LastCardDifficulty.Hard:
                                stringsList.Add("Five button last card pattern with a very fast reaction time from the computer players");
                                break;

                            case LastCardDifficulty.Expert:
                                stringsList.Add("Six button last card pattern with the fastest reaction time from the computer players");
                                break;

                            case LastCardDifficulty.Insane:
                                stringsList.Add("Six button last card pattern including directional buttons with the fastest reaction time from the computer players");
                                break;

                            default:
                                stringsList.Add("The last card sequence is bypassed");
                                break;
                        }
                        break;

                    case CustomSettings.MatchType:
                        // The online branch (Xbox Live or System Link) and the offline branch add
                        // the same strings for each match type. In either branch, a match type not
                        // listed adds nothing.
                        if (_enum_GameType == GameType.XboxLiveGame || _enum_GameType == GameType.SystemLink)
                        {
                            switch (_enum_MatchType)
                            {
                                case MatchType.DeathMatch:
                                    stringsList.Add("Play against up to 7 players where everyone is your enemy and the outcome depends on you");
                                    stringsList.Add("Competitive - No Guests");
                                    break;

                                case MatchType.TeamMatch:
                                    stringsList.Add("Team up with up to 3 players using communication and teamwork to win the match");
                                    stringsList.Add("Cooperative - Guests are Allowed");
                                    break;

                                case MatchType.EliminationMatch:
                                    stringsList.Add("Eliminate other players by playing 2's, Jokers and by calling last card");
                                    stringsList.Add("Competitive - No Guests");
                                    break;

                                case MatchType.TeamEliminationMatch:
                                    stringsList.Add("Eliminate other players by playing 2's, Jokers and by calling last card");
                                    stringsList.Add("Cooperative - Guests are Allowed");
                                    break;

                                case MatchType.HeadsUpMatch:
                                    stringsList.Add("A Deathmatch where everyone's cards are face up and all players can anticipate your next move");
                                    stringsList.Add("Competitive - Guests are Allowed");
                                    break;

                                case MatchType.HeadsUpEliminationMatch:
                                    stringsList.Add("An elimination match where everyone's cards are face up and all players can anticipate your next move");
                                    stringsList.Add("Competitive - Guests are Allowed");
                                    break;
                            }
                        }
                        else //game type is offline
                        {
                            // Offline game types get the same two lines per match type as the
                            // online branch: a summary, then whether the mode is competitive or
                            // cooperative and whether guests are allowed.
                            switch (_enum_MatchType)
                            {
                                case MatchType.DeathMatch:
                                    stringsList.Add("Play against up to 7 players where everyone is your enemy and the outcome depends on you");
                                    stringsList.Add("Competitive - No Guests");
                                    break;

                                case MatchType.TeamMatch:
                                    stringsList.Add("Team up with up to 3 players using communication and teamwork to win the match");
                                    stringsList.Add("Cooperative - Guests are Allowed");
                                    break;

                                case MatchType.EliminationMatch:
                                    stringsList.Add("Eliminate other players by playing 2's, Jokers and by calling last card");
                                    stringsList.Add("Competitive - No Guests");
                                    break;

                                case MatchType.TeamEliminationMatch:
                                    stringsList.Add("Eliminate other players by playing 2's, Jokers and by calling last card");
                                    stringsList.Add("Cooperative - Guests are Allowed");
                                    break;

                                case MatchType.HeadsUpMatch:
                                    stringsList.Add("A Deathmatch where everyone's cards are face up and all players can anticipate your next move");
                                    stringsList.Add("Competitive - Guests are Allowed");
                                    break;

                                case MatchType.HeadsUpEliminationMatch:
                                    stringsList.Add("An elimination match where everyone's cards are face up and all players can anticipate your next move");
                                    stringsList.Add("Competitive - Guests are Allowed");
                                    break;
                            }
                        }
                        break;

                    case CustomSettings.StatsType:
                        // Only Ranked gets the ranked text; every other stats type is described as
                        // a Custom match.
                        switch (_enum_statsType)
                        {
                            case StatsType.Ranked:
                                stringsList.Add("Player statistics are saved for each combination of match types and difficulty levels");
                                stringsList.Add("CANNOT be joined while in progress");
                                break;

                            default:
                                stringsList.Add("The match host can specify; the max number of players, the number of deal cards per hand and the max length of the match");
                                stringsList.Add("Player statistics are not saved in Custom matches");
                                stringsList.Add("May be joined while in progress");
                                break;
                        }
                        break;

                    case CustomSettings.TimeLimit:
                        stringsList.Add("The maximum amount of time a round will last");
                        stringsList.Add("If time is up before the round anyone goes out all players will be deducted points for the cards in their hand and no one will receive a win for the round");
                        break;

                    // Both lines are always shown for this setting, whatever the current match
                    // type.
                    case CustomSettings.TotalPlayers:
                        stringsList.Add("The maximum number of players in a match");
                        stringsList.Add("Team matches can have 4, 6, or 8 total players while all other match types can have 3 to 8 players");

                        break;
                }

                foreach (string str in stringsList)
                {
                    // Width 34 is passed with a continuation of newline plus two spaces. The two
                    // spaces match the width of the "- " prefix, so wrapped lines stay aligned
                    // under the text after the bullet. Every item ends in "\n", so a non-empty
                    // result carries a trailing newline.
                    descriptionLabel += "- " + SharedCode.Shared.FormatParagraph(str, 34, "\n  ") + "\n";
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }

            // Returns an empty string when nothing was added.
            return descriptionLabel;
        }
        /// <summary>
        /// Picks a label from _enum_titleMenu, then from the game type or lobby action, and sizes
        /// the box height per entry. It then draws the box horizontally centered at three quarters
        /// of the screen height, with the label inside. menuSpacingY only affects the box height
        /// here.
        /// </summary>
        private void DrawDialog_MenuDescription(float menuSpacingY)
        {
            try
            {
                Vector2 curLoc = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.4f, GetMenuPosition().Y);

                // Box width is half the screen. Its base height is three menu rows, which each
                // case below adjusts to fit its line count.
                Vector2 curSize = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.5f, menuSpacingY * 3);

                // Set only for game types with no case on the main menu, which suppresses both box
                // and text. Any title menu other than the ones handled leaves this false and the
                // label empty, so an empty box of base size is still drawn.
                bool menuHandled = false;
                Color menuColor = Color.White;

                string strPrimaryLabel = "";
                // Extra pixels added to the text's 25 px top padding. It is raised for taller
                // labels so the text sits lower in the box.
                int yOffset = 0;
                switch (_enum_titleMenu)
                {
                    case TitleMenus.MainMenu:
                        switch (_enum_GameType)
                        {
                            case GameType.LocalGame:
                                strPrimaryLabel = "- Play Offline against the computer either by yourself or\n  sign in up to 3 guests to join you in a Cooperative match\n- Practice in Custom or break your best records in Ranked";
                                yOffset = 2;
                                // Example: with menuSpacingY of 40, the base height is 120 and
                                // this three-line label gets a 110 px box.
                                curSize.Y -= 10;
                                curLoc.Y -= (menuSpacingY * 6);
                                break;

                            case GameType.XboxLiveGame:
                                // This label has four lines, so the box grows by 10 px and the
                                // text starts 5 px lower instead of 2.
                                strPrimaryLabel = "- Online Deathmatch with 3 to 8 players\n- Online Cooperative with teams of 2 to 4 players\n- Compare your stats in a Ranked game or design your own\n  match configuration in a Custom match";
                                yOffset = 5;
                                curSize.Y += 10;
                                curLoc.Y -= (menuSpacingY * 5);
                                break;

                            case GameType.SystemLink:
                                strPrimaryLabel = "- Play with multiple consoles over your local area network\n- Cooperative or Deatchmatch\n- Custom matches only";
                                yOffset = 2;
                                curSize.Y -= 10;
                                curLoc.Y -= (menuSpacingY * 4);
                                break;

                            case GameType.Tutorial:
                                // A single-line label, so the box shrinks by 40 px; with
                                // menuSpacingY of 40 that leaves 80 px.
                                strPrimaryLabel = "- Single player Deatchmatch with step by step instructions";
                                yOffset = 2;
                                curSize.Y -= 40;
                                curLoc.Y -= (menuSpacingY * 6);
                                break;

                            default:
                                menuHandled = true;
                                break;
                        }
                        break;

                    case TitleMenus.XboxLiveLobbyActionMenu:
                    case TitleMenus.LocalLobbyActionMenu:
                        // Both lobby action menus share these labels. Create, QuickMatch and
                        // ViewStats are matched explicitly, and any other action gets the
                        // search-for-matches text. Every branch reduces the box height by 30 px.
                        if (_enum_lobbyAction == LobbyAction.Create)
                        {
                            strPrimaryLabel = "- Start a new lobby where you control the match settings.";
                            curSize.Y = curSize.Y - 30;
                            curLoc.Y -= (menuSpacingY * 6);
                        }
                        else if (_enum_lobbyAction == LobbyAction.QuickMatch)
                        {
                            strPrimaryLabel = "- Search for and join the first available match found\n- If no match is found a custom match will be created";
                            curSize.Y = curSize.Y - 30;
                            curLoc.Y -= (menuSpacingY * 6);
                        }
                        else if (_enum_lobbyAction == LobbyAction.ViewStats)
                        {
                            strPrimaryLabel = "- View the all time player statistics of ranked matches for\n  currently signed in profiles";
                            curSize.Y = curSize.Y - 30;
                            curLoc.Y -= (menuSpacingY * 6);
                        }
                        else
                        {
                            strPrimaryLabel = "- Search for available matches of all types and difficulties\n  and jump right in";
                            curSize.Y = curSize.Y - 30;
                            curLoc.Y -= (menuSpacingY * 5);
                        }
                        break;
                }
                // Centers the box horizontally. On a 1280 px wide screen the box is 640 px wide,
                // so X = 640 - 320 = 320.
                curLoc.X = SharedCode.Shared.mBounds2D_Screen.Width * 0.5f - curSize.X * 0.5f;
                // The top edge is fixed at three quarters of the screen height, e.g. 540 on a 720
                // px screen.
                curLoc.Y = SharedCode.Shared.mBounds2D_Screen.Height * 0.75f;
                if (menuHandled == false)
                {
                    //draw window background
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Backgrounds, new Rectangle((int)curLoc.X, (int)curLoc.Y, (int)curSize.X, (int)curSize.Y), ImageRectangles.Backgrounds.menuDescriptionBox, new Color(Color.White, 225), 0, Vector2.Zero, SpriteEffects.None, 0.5f);

                    // Text starts 25 px plus yOffset below the box top and 45 px in from its left
                    // edge.
                    curLoc.Y += (yOffset + 25);
                    curLoc.X += 45f;

                    // The label's own "\n" breaks and two-space indents lay out its lines; it is
                    // drawn at 70% scale like the other panels.
                    _font_Accidental_Presidency_20.DrawText(strPrimaryLabel, curLoc, Fonts.Accidental_Presidency_20.FontStyle.Regular, menuColor, FontShared.Align.Left, new Vector2(0.7f, 0.7f), 0);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Draws a box 40% of the screen wide and 130 px tall. Its left edge sits at the horizontal
        /// center and its top 100 px above the menu position. Up to five lobby activity strings are
        /// listed inside.
        /// </summary>
        private void DrawDialog_LobbyActivity()
        {
            try
            {
                Vector2 curSize = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.4f, 130);

                Vector2 curLoc = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.5f, GetMenuPosition().Y - 100);

                Color menuColor = Color.DarkGray;

                string strPrimaryLabel = "";

                //draw window background
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Backgrounds, new Rectangle((int)curLoc.X, (int)curLoc.Y, (int)curSize.X, (int)curSize.Y), ImageRectangles.Backgrounds.menuDescriptionBox, new Color(Color.White, 225), 0, Vector2.Zero, SpriteEffects.None, 0.5f);

                // Padding between the box corner and the first line of text.
                curLoc.Y += 20;
                curLoc.X += 25;

                int count = 0;
                // Walks the list from its last element backward, so the last entry appears on top
                // and earlier entries follow below it.
                for (int i = _lobbyActivity.Count - 1; i >= 0; i--)
                {
                    strPrimaryLabel = _lobbyActivity[i];

                    // Only the last element in the list is drawn in white; the older lines are
                    // dark gray.
                    _font_Accidental_Presidency_20.DrawText(strPrimaryLabel, curLoc, Fonts.Accidental_Presidency_20.FontStyle.Regular, (i == _lobbyActivity.Count - 1 ? Color.White : menuColor), FontShared.Align.Left, new Vector2(0.7f, 0.7f), 0);
                    // Lines are 17 px apart, so the fifth line starts 20 + 4 × 17 = 88 px below
                    // the box top, within its 130 px height.
                    curLoc.Y += 17;

                    count++;

                    // Caps the feed at five lines however long the list is. An empty list draws
                    // only the background box.
                    if (count == 5)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception; the lines already drawn this frame remain.
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion
    }
}
