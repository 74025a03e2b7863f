/*
 * Draws the pre-match settings screen and one player's end-of-match result card, both through the
 * shared sprite batch. DrawDialog_GameSettings reads the static settings fields (game type, stats
 * type, match type, players, cards, difficulty, round minutes) and the currently selected setting.
 * From these it draws a banded background, a title, and a label/value row per setting, with a
 * yellow highlight and left/right arrows on the selected row, then the A and B button prompts. It
 * begins and ends the sprite batch itself, while DrawSprite_MatchWinnerCard draws into a batch the
 * caller has already begun. Both methods log any exception instead of letting it escape.
 */
#region Using Statements

using System;

#endregion

namespace NORBETRO
{
    public partial class Main
    {
        /// <summary>
        /// Only reads the settings fields and draws them; nothing in this method assigns a setting,
        /// so what is shown always mirrors the current static values.
        /// </summary>
        private void DrawDialog_GameSettings()
        {
            try
            {
                #region "variable"

                string caption = "";
                // Anchor for the whole layout: the top bar starts 30% down the screen, e.g. y =
                // 216 on a 720-pixel-high screen, and every bar and row below is placed relative
                // to this Y.
                Microsoft.Xna.Framework.Vector2 position = new Microsoft.Xna.Framework.Vector2(0, SharedCode.Shared.mBounds2D_Screen.Height * 0.3f);
                // Full-alpha white tint, so the bar and rule sprites keep their own texture
                // colors.
                Microsoft.Xna.Framework.Color color = new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 255);
                // Tint for every arrow, whether it points left or right.
                Microsoft.Xna.Framework.Color greyedColor = Microsoft.Xna.Framework.Color.DarkGray;

                #endregion

                // Begun here and ended in the finally block; the parameterless Begin draws sprites
                // in call order, so the layer depths passed below do not reorder them.
                SharedCode.Shared.mSpriteBatch.Begin();

                //background
                if (_networkHelper.NetworkSession != null)
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, 0, SharedCode.Shared.mBounds2D_Screen.Width, SharedCode.Shared.mBounds2D_Screen.Height), ImageRectangles.NYN_Images.BlackBar, new Microsoft.Xna.Framework.Color(255, 255, 255, 125), 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
                else
                    DrawBackground_Scrolling(true);

                //top bar
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)position.Y, SharedCode.Shared.mBounds2D_Screen.Width, (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.085f)), ImageRectangles.NYN_Images.BlackBar, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                // Two-pixel rules mark the top and bottom edges of the title bar; the lower one
                // sits at the anchor plus 8.5% of screen height, e.g. 216 + 61 = 277 on a
                // 720-pixel screen.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)position.Y, SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)position.Y + (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.085f), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                //guest bar
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)(position.Y + SharedCode.Shared.mBounds2D_Screen.Height * 0.1f), SharedCode.Shared.mBounds2D_Screen.Width, (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.25f)), ImageRectangles.NYN_Images.BlackBar, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                // The middle band begins 10% of screen height below the anchor and is 25% tall: on
                // a 720-pixel screen it runs from 288 to 468, with a rule at each edge.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)(position.Y + SharedCode.Shared.mBounds2D_Screen.Height * 0.1f), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)(position.Y + SharedCode.Shared.mBounds2D_Screen.Height * 0.1f) + (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.25f), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                //bottom bar
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)(position.Y + (SharedCode.Shared.mBounds2D_Screen.Height * 0.25f) + (SharedCode.Shared.mBounds2D_Screen.Height * 0.115f)), SharedCode.Shared.mBounds2D_Screen.Width, (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.075f)), ImageRectangles.NYN_Images.BlackBar, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                // The bottom band starts at anchor + 25% + 11.5% of height, leaving a gap below
                // the middle band; at 720 pixels that is 216 + 180 + 82.8, truncated to 478, and
                // the band is 54 pixels tall.
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)(position.Y + (SharedCode.Shared.mBounds2D_Screen.Height * 0.25f) + (SharedCode.Shared.mBounds2D_Screen.Height * 0.115f)), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Rectangle(0, (int)(position.Y + (SharedCode.Shared.mBounds2D_Screen.Height * 0.25f) + (SharedCode.Shared.mBounds2D_Screen.Height * 0.115f)) + (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.075f), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.5f);

                // Title prefix per game type; any other value leaves caption empty, so the title
                // reads just " SETTINGS".
                switch (_enum_GameType)
                {
                    case GameType.LocalGame:
                        caption = "LOCAL GAME";
                        break;
                    case GameType.XboxLiveGame:
                        caption = "XBOX LIVE";
                        break;
                    case GameType.SystemLink:
                        caption = "SYSTEM LINK";
                        break;
                }

                caption += " SETTINGS";

                float depth = .49f;
                // Vector2 is a struct, so adjust is a separate copy and moving it down row by row
                // leaves the bar anchor untouched.
                Microsoft.Xna.Framework.Vector2 adjust = position;
                Microsoft.Xna.Framework.Vector2 scale = new Microsoft.Xna.Framework.Vector2(1.5f, 1.5f);
                adjust.Y += 10;
                // The title is centered horizontally at 1.5x scale, 10 pixels below the top edge
                // of the title bar.
                _font_Shortcut_20.DrawText(caption, new Microsoft.Xna.Framework.Vector2((SharedCode.Shared.mBounds2D_Screen.Width * 0.5f), adjust.Y), Fonts.Shortcut_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White, FontShared.Align.Center, scale, 0, depth);

                //game values
                //y adjustment for each value
                int offset = 30;
                // Values are right-aligned at 20% + 60% = 80% of screen width: on a 1280-wide
                // screen labels start at x 256, values end at 1024 and right arrows start at 1044.
                int xValueAdjust = (int)(SharedCode.Shared.mBounds2D_Screen.Width * 0.6f);
                Microsoft.Xna.Framework.Color selectedColor = Microsoft.Xna.Framework.Color.Yellow;
                // Arrow scale stretches the arrow sprite far more vertically than horizontally
                // (0.8 by 1.8).
                Microsoft.Xna.Framework.Vector2 scaleValues = new Microsoft.Xna.Framework.Vector2(0.8f, 1.8f);

                IsGuestsPresent();

                // The label column starts at 20% of screen width.
                adjust.X = SharedCode.Shared.mBounds2D_Screen.Width * 0.2f;

                //game type
                adjust.Y += SharedCode.Shared.mBounds2D_Screen.Height * 0.1f;
                // The first row sits 10% of screen height below the title line; every later row
                // adds offset, 30 pixels.
                _font_Accidental_Presidency_20.DrawText("GAME TYPE:", adjust, Fonts.Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White);
                caption = _enum_statsType == StatsType.Ranked ? "Ranked" : "Custom";
                // Value color: yellow when this row is selected, otherwise gray for System Link
                // games and white for the other game types.
                _font_Accidental_Presidency_20.DrawText(caption, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust, adjust.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, _enum_CustomSettings == CustomSettings.StatsType ? selectedColor : (_enum_GameType == GameType.SystemLink ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White), FontShared.Align.Right);

                /*
                 * Stats Game
                 */
                if (_enum_CustomSettings == CustomSettings.StatsType)
                {
                    //arrow right
                    if (_enum_statsType == StatsType.Ranked)
                    {
                        // Ranked shows only a right arrow and Custom only a left one, since the
                        // row has just these two values; right arrows sit 20 pixels past the
                        // value's right edge, 5 pixels above the text line.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust + 20, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowRight, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                    }
                    else
                    {
                        // The left arrow must clear the right-aligned text, so it sits 130 pixels
                        // left of the value's right edge.
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 130, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                    }
                }

                //match type
                adjust.Y += offset;
                _font_Accidental_Presidency_20.DrawText("MATCH TYPE:", adjust, Fonts.Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White);
                // Maps each match type to the caption drawn in the right-aligned value column.
                switch (_enum_MatchType)
                {
                    case MatchType.DeathMatch:
                        caption = "Deathmatch";
                        break;
                    case MatchType.TeamMatch:
                        caption = "Cooperative";
                        break;
                    case MatchType.EliminationMatch:
                        caption = "Elimination";                        
                        break;
                    case MatchType.TeamEliminationMatch:
                        caption = "Coop Elimination";
                        break;
                    case MatchType.HeadsUpMatch:
                        caption = "Heads Up";
                        break;
                    case MatchType.HeadsUpEliminationMatch:
                        caption = "Heads Up Elimination";
                        break;
                    default:
                        break;
                }
                _font_Accidental_Presidency_20.DrawText(caption, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust, adjust.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, _enum_CustomSettings == CustomSettings.MatchType ? selectedColor : Microsoft.Xna.Framework.Color.White, FontShared.Align.Right);
                // Arrows show only on the selected row: there is no right arrow at
                // HeadsUpEliminationMatch and no left arrow at DeathMatch, so these two are the
                // ends of the list as drawn.
                if (_enum_CustomSettings == CustomSettings.MatchType)
                {
                    //arrow right
                    if (_enum_MatchType != MatchType.HeadsUpEliminationMatch)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust + 20, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowRight, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);

                    //arrow left
                    switch (_enum_MatchType)
                    {
                        // Because the caption is right-aligned, its left edge moves with the
                        // caption's length; each case puts the left arrow at its own fixed offset,
                        // from 145 for Heads Up to 275 for Heads Up Elimination, and these must be
                        // retuned if a caption or the font changes.
                        case MatchType.DeathMatch:
                            break;
                        case MatchType.TeamMatch:
                            SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 185, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                            break;
                        case MatchType.EliminationMatch:
                            SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 175, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                            break;
                        case MatchType.TeamEliminationMatch:
                            SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 230, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                            break;
                        case MatchType.HeadsUpMatch:
                            SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 145, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                            break;
                        case MatchType.HeadsUpEliminationMatch:
                            SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 275, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                            break;
                        default:
                            break;
                    }
                }

                //player
                adjust.Y += offset;
                _font_Accidental_Presidency_20.DrawText("TOTAL PLAYERS:", adjust, Fonts.Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White);
                // Ranked games show a gray dash in place of the count; otherwise the count is
                // yellow when selected and white when not.
                _font_Accidental_Presidency_20.DrawText(_enum_statsType == StatsType.Ranked ? " - " : _TotalPlayers.ToString(), new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust, adjust.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, _enum_statsType == StatsType.Ranked ? Microsoft.Xna.Framework.Color.Gray : (_enum_CustomSettings == CustomSettings.TotalPlayers ? selectedColor : Microsoft.Xna.Framework.Color.White), FontShared.Align.Right);
                // The right arrow shows below 8 players.
                if (_enum_CustomSettings == CustomSettings.TotalPlayers)
                {
                    //arrow
                    if (_TotalPlayers < 8)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust + 20, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowRight, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                    // Left arrow rule: the other match types show it above 3 players, while
                    // TeamMatch, TeamEliminationMatch and HeadsUpEliminationMatch need more than 4
                    // players and more than twice the signed-in gamers. For example, with 2
                    // signed-in gamers a team mode at 5 players shows it (5 > 4 and 5 > 4), but
                    // with 3 gamers at 6 players it does not (6 is not above 6).
                    if ((_enum_MatchType != MatchType.TeamMatch 
                        && _enum_MatchType != MatchType.TeamEliminationMatch 
                        && _enum_MatchType != MatchType.HeadsUpEliminationMatch 
                        && _TotalPlayers > 3)
                        || ((_enum_MatchType == MatchType.TeamMatch 
                        || _enum_MatchType == MatchType.TeamEliminationMatch 
                        || _enum_MatchType == MatchType.HeadsUpEliminationMatch) 
                        && (_TotalPlayers > 4 
                        && _TotalPlayers > Globals.SignedInGamers.Count * 2)))
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 60, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                }

                //cards/player
                adjust.Y += offset;
                _font_Accidental_Presidency_20.DrawText("DEAL CARDS:", adjust, Fonts.Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White);
                // Gray when Ranked, yellow when selected, white otherwise.
                _font_Accidental_Presidency_20.DrawText(_CardsPerPlayer.ToString(), new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust, adjust.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, _enum_statsType == StatsType.Ranked ? Microsoft.Xna.Framework.Color.Gray : (_enum_CustomSettings == CustomSettings.DealCards ? selectedColor : Microsoft.Xna.Framework.Color.White), FontShared.Align.Right);
                // The arrows mark the range of 2 to 10 cards as drawn: right arrow below 10, left
                // arrow above 2.
                if (_enum_CustomSettings == CustomSettings.DealCards)
                {
                    //arrow
                    if (_CardsPerPlayer < 10) SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust + 20, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowRight, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                    if (_CardsPerPlayer > 2) SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 60, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                }

                //difficulty
                adjust.Y += offset;
                _font_Accidental_Presidency_20.DrawText("DIFFICULTY:", adjust, Fonts.Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White);
                // Difficulty prints the enum member's name as it stands.
                _font_Accidental_Presidency_20.DrawText(_enum_LastCardDifficulty.ToString(), new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust, adjust.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, _enum_CustomSettings == CustomSettings.LastCardDifficulty ? selectedColor : Microsoft.Xna.Framework.Color.White, FontShared.Align.Right);
                // No right arrow at Insane and no left arrow at Newbie; the left arrow sits 145
                // pixels out for Normal and Insane and 115 for any other level, since their
                // captions differ in width.
                if (_enum_CustomSettings == CustomSettings.LastCardDifficulty)
                {
                    //arrow right
                    if (_enum_LastCardDifficulty != LastCardDifficulty.Insane)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust + 20, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowRight, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);

                    //arrow left
                    if (_enum_LastCardDifficulty == LastCardDifficulty.Normal || _enum_LastCardDifficulty == LastCardDifficulty.Insane)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 145, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                    else if (_enum_LastCardDifficulty != LastCardDifficulty.Newbie)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 115, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                }

                //time limit
                adjust.Y += offset;
                _font_Accidental_Presidency_20.DrawText("ROUND TIME:", adjust, Fonts.Accidental_Presidency_20.FontStyle.Regular, Microsoft.Xna.Framework.Color.White);
                // Zero or fewer minutes prints None; like the other custom-only values, it is gray
                // when Ranked.
                _font_Accidental_Presidency_20.DrawText(_RoundMinutes > 0 ? _RoundMinutes.ToString() : "None", new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust, adjust.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, _enum_statsType == StatsType.Ranked ? Microsoft.Xna.Framework.Color.Gray : (_enum_CustomSettings == CustomSettings.TimeLimit ? selectedColor : Microsoft.Xna.Framework.Color.White), FontShared.Align.Right);
                // Right arrow below 15 minutes; the left arrow appears only when a limit is set,
                // 60 pixels out for one digit and 75 for two, e.g. 12 minutes puts it at 75.
                if (_enum_CustomSettings == CustomSettings.TimeLimit)
                {
                    //arrow
                    if (_RoundMinutes < 15)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust + 20, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowRight, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);

                    if (_RoundMinutes > 0 && _RoundMinutes < 10)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 60, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                    else if (_RoundMinutes > 0)
                        SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(adjust.X + xValueAdjust - 75, adjust.Y - 5), ImageRectangles.NYN_Images.ArrowLeft, greyedColor, 0, Microsoft.Xna.Framework.Vector2.Zero, scaleValues, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.01f);
                }

                //i*1.9F because the offset got moved too much
                float yOptions = adjust.Y + (offset * 1.9f);
                // The button row starts back at the label column, 57 pixels (30 × 1.9) below the
                // round-time row.
                float xOptions = adjust.X; //accept
                bool isNeedBotsCaption = false;

                // In a local game, or with no network session, A reads CREATE MATCH; inside a
                // session it reads ACCEPT.
                if (_enum_GameType == GameType.LocalGame || _networkHelper.NetworkSession == null)
                    Draw_Button(Microsoft.Xna.Framework.Input.Buttons.A, new Microsoft.Xna.Framework.Vector2(xOptions, yOptions), "CREATE MATCH", isNeedBotsCaption ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);
                else
                    Draw_Button(Microsoft.Xna.Framework.Input.Buttons.A, new Microsoft.Xna.Framework.Vector2(xOptions, yOptions), "ACCEPT", isNeedBotsCaption ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White);

                // The back prompt sits at 70% of the screen width.
                xOptions = SharedCode.Shared.mBounds2D_Screen.Width * 0.7f; //back
                Draw_Button(Microsoft.Xna.Framework.Input.Buttons.B, new Microsoft.Xna.Framework.Vector2(xOptions, yOptions), "BACK");
            }
            catch (Exception ex)
            {
                // Logged, not rethrown, so an error skips only the rest of this dialog for that
                // call.
                SharedCode.Error.Write_Ex(ex);
            }
            finally
            {
                // Ending in finally keeps Begin and End paired even after an exception; XNA throws
                // if Begin is called again on a batch that was never ended.
                SharedCode.Shared.mSpriteBatch.End();
            }
        }
        /// <summary>
        /// Draws one player's card, icon, frame, name and score around position; it never begins or
        /// ends the shared batch, so the caller must have one open. A null player gives a card with
        /// the CPU icon and empty text.
        /// </summary>
        private void DrawSprite_MatchWinnerCard(Player player, Microsoft.Xna.Framework.Vector2 position, float rotation, Microsoft.Xna.Framework.Vector2 cardOrigin, float iconOffSet, Microsoft.Xna.Framework.Vector2 iconOrigin, bool winner, float maxNameWidth)
        {
            try
            {
                #region "variable"

                Microsoft.Xna.Framework.Vector2 scale = new Microsoft.Xna.Framework.Vector2(1, 1);
                Microsoft.Xna.Framework.Vector2 scaleIcon = new Microsoft.Xna.Framework.Vector2(1.5f, 1.5f);
                string name = "";
                string score = "";
                Microsoft.Xna.Framework.Vector2 captionOrigin = new Microsoft.Xna.Framework.Vector2();
                // The name is drawn 32 pixels below position and the score 2.5 times that, 80
                // pixels, below.
                int yAdjust = 32;
                Microsoft.Xna.Framework.Vector2 captionScale = new Microsoft.Xna.Framework.Vector2(0.8f, 1f);

                #endregion

                // The name is trimmed to maxNameWidth in this font before it is measured, so the
                // centered caption is measured as drawn.
                if (player != null)
                {
                    name = SharedCode.Shared.TrimSpriteFontString(_spriteFont_Accidental_Presidency18, player.m_name, maxNameWidth);
                    // A score of 120, for example, reads "120 points".
                    score = player.m_score.ToString() + " points";
                }

                //card color
                if (winner)
                {
                    // Winner and loser art share position, rotation, origin and scale, so only the
                    // source image changes.
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Microsoft.Xna.Framework.Vector2(position.X, position.Y), ImageRectangles.Cards2.winner, Microsoft.Xna.Framework.Color.White,
                        rotation, cardOrigin, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
                }
                else
                {
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Microsoft.Xna.Framework.Vector2(position.X, position.Y), ImageRectangles.Cards2.loser, Microsoft.Xna.Framework.Color.White,
                        rotation, cardOrigin, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
                }

                //icon
                if (player != null && player.m_picture != null)
                {
                    // A player's own picture is drawn whole at 1.5x scale; a missing player or
                    // picture falls back to the CPU icon from the image sheet. The icon sits
                    // iconOffSet left of and below the card position.
                    SharedCode.Shared.mSpriteBatch.Draw(player.m_picture, new Microsoft.Xna.Framework.Vector2(position.X - iconOffSet, position.Y + iconOffSet), new Microsoft.Xna.Framework.Rectangle(0, 0, player.m_picture.Width, player.m_picture.Height), Microsoft.Xna.Framework.Color.White,
                        rotation, iconOrigin, scaleIcon, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
                }
                else
                {
                    SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Microsoft.Xna.Framework.Vector2(position.X - iconOffSet, position.Y + iconOffSet), ImageRectangles.NYN_Images.CPUIcon, Microsoft.Xna.Framework.Color.White,
                        rotation, iconOrigin, scaleIcon, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
                }

                //frame
                SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Microsoft.Xna.Framework.Vector2(position.X + 1, position.Y + 1), ImageRectangles.Cards2.winnerFrame, Microsoft.Xna.Framework.Color.White,
                        rotation, cardOrigin, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);

                //name and score caption

                captionOrigin = _spriteFont_Accidental_Presidency18.MeasureString(name) * 0.5f;
                // MeasureString gives the unscaled size, and SpriteBatch applies the origin before
                // scaling, so half that size centers the text on position.X even with the 0.8
                // horizontal scale.
                SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, name, new Microsoft.Xna.Framework.Vector2(position.X, position.Y + yAdjust), Microsoft.Xna.Framework.Color.Black,
                    rotation, captionOrigin, captionScale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);

                // The score is centered the same way and is also drawn in black.
                captionOrigin = _spriteFont_Accidental_Presidency18.MeasureString(score) * 0.5f;
                SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, score, new Microsoft.Xna.Framework.Vector2(position.X, position.Y + yAdjust * 2.5f), Microsoft.Xna.Framework.Color.Black,
                    rotation, captionOrigin, captionScale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
            }
            catch (Exception ex)
            {
                // Logged, not rethrown, so a failure loses only the rest of this card.
                SharedCode.Error.Write_Ex(ex);
            }
        }
    }
}
