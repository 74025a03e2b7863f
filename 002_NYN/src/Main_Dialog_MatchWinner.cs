/*
 * Draws the end-of-match screen and the sudden-death caption, and fills the match statistics rows
 * that another screen shows. For individual matches, DrawDialog_MatchWinner ranks players through
 * GetPlayerForPlace and draws three tilted place cards. For team matches it draws each team as a
 * centred row of cards, with the winning team on the upper row. The draw methods open
 * Shared.mSpriteBatch inside a try and close it in a finally, so the batch is always ended even
 * when a draw call throws. MatchStats_Load only appends string rows to
 * Match.m_matchStatistics[index], so every call adds another full set of rows.
 */
using SharedCode;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NORBETRO
{
    public partial class Main : GameBase
    {
        /// <summary>
        /// Runs every frame but draws only while the game state is DrawMatchWinner. It splits on
        /// the match type: team and team-elimination matches get the team layout, and all other
        /// types get the podium layout.
        /// </summary>
        private void DrawDialog_MatchWinner()
        {
            // The return comes before Begin, so the finally block never calls End on a batch that
            // was not begun.
            if (_enum_gameState != GameState.DrawMatchWinner)
                return;

            try
            {
                // Begin is called with default settings, so sprites appear in the order they are
                // drawn, and each later card or text lands on top of earlier ones.
                Shared.mSpriteBatch.Begin();

                // Black bar background
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height), ImageRectangles.NYN_Images.BlackBar, Color.White);

                // The scrolling background is drawn after the full-screen black fill, so it sits
                // over the fill and under every card.
                this.DrawBackground_Scrolling(true);


                // Names are trimmed by Shared.TrimSpriteFontString to fit in this width, measured
                // in the 18-point font, so a long name can't spill outside a card.
                float fWinnerNameMaxWidth = 115;
                Vector2 SpriteScale = new Vector2(1f, 1f);
                Vector2 SpritePosition = new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, Shared.mBounds2D_Screen.Height * 0.2f);
                // All three place cards and the winner frame use the centre of the FirstPlace
                // rectangle as their origin. Card positions are therefore card centres, and
                // rotation turns each card about its own middle.
                Vector2 SpriteOrigin = new Vector2(ImageRectangles.Cards2.FirstPlace.Width * 0.5f, ImageRectangles.Cards2.FirstPlace.Height * 0.5f);
                // The avatar origin sits 85% of the way down the CPU icon, so the avatar rises
                // above the point it is placed at. The same origin is also used for player
                // pictures of any size.
                Vector2 playerAvatarOrigin = new Vector2(ImageRectangles.NYN_Images.CPUIcon.Width * 0.5f, ImageRectangles.NYN_Images.CPUIcon.Height * 0.85f);
                // Rotation is in radians, as SpriteBatch expects. The second-place card is tilted
                // by the negative of this value and the third-place card by the positive.
                float fRotation = 0.18849556f;
                float fCardRotation = 0;
                int iFontSpacer = 32;
                // Text is squeezed to 80% of its width while keeping full height.
                Vector2 fTextScale = new Vector2(0.8f, 1);




                // Both strings start empty, so a place with no player shows a card with no name or
                // score.
                string strWinnerName = "";
                string strWinnerScore = "";


                // INDIVIDUAL MATCH
                if (_enum_MatchType != MatchType.TeamMatch &&
                    _enum_MatchType != MatchType.TeamEliminationMatch)
                {
                    Player player = null; 

                    Vector2 avatarScale = new Vector2(1.5f, 1.5f);
                    Vector2 scoreSize = new Vector2();
                    float avatarOffset = avatarScale.X * ImageRectangles.NYN_Images.CPUIcon.Width * 0.5f;


                    // Draw second place player
                    SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.31f;
                    SpritePosition.Y = Shared.mBounds2D_Screen.Height * 0.42f;

                    // Second place sits left of centre, at 31% of the screen width and 42% of its
                    // height. GetPlayerForPlace returns null when fewer than two players exist.
                    player = GetPlayerForPlace(2);


                    // With the offset at zero, each avatar is drawn at the card's centre point,
                    // and its raised origin lifts it into the upper part of the card.
                    avatarOffset = 0;
                    fCardRotation = -fRotation;

                    // The score text is the raw integer followed by " points", for example 120
                    // becomes "120 points".
                    if (player != null)
                    {
                        strWinnerName = Shared.TrimSpriteFontString(_spriteFont_Accidental_Presidency18, player.m_name, fWinnerNameMaxWidth);
                        strWinnerScore = player.m_score.ToString() + " points";
                    }


                    // Draw second place background first
                    Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Vector2(SpritePosition.X, SpritePosition.Y), ImageRectangles.Cards2.SecondPlace, Color.White, fCardRotation, SpriteOrigin, SpriteScale, SpriteEffects.None, 0);

                    // Draw player avatar
                    if ((player != null) && (player.m_picture != null))
                    {
                        Shared.mSpriteBatch.Draw(player.m_picture, new Vector2(SpritePosition.X - avatarOffset, SpritePosition.Y + avatarOffset), new Rectangle(0, 0, player.m_picture.Width, player.m_picture.Height), Color.White, fCardRotation, playerAvatarOrigin, avatarScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // Falls back to the CPU icon from the shared image sheet when there is no
                        // player or the player has no picture.
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(SpritePosition.X - avatarOffset, SpritePosition.Y + avatarOffset), ImageRectangles.NYN_Images.CPUIcon, Color.White, fCardRotation, playerAvatarOrigin, avatarScale, SpriteEffects.None, 0);
                    }

                    // Draw winner frame
                    Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Vector2(SpritePosition.X + 1, SpritePosition.Y + 1), ImageRectangles.Cards2.winnerFrame, Color.White, fCardRotation, SpriteOrigin, SpriteScale, SpriteEffects.None, 0);


                    // Name
                    scoreSize = _spriteFont_Accidental_Presidency18.MeasureString(strWinnerName) * 0.5f;
                    // The origin is half the measured size, so the name is centred on the card's X
                    // and rotates with the card. The spacer places it 32 pixels below the card
                    // centre.
                    Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, strWinnerName, new Vector2(SpritePosition.X, SpritePosition.Y + iFontSpacer), Color.Black, fCardRotation, scoreSize, fTextScale, SpriteEffects.None, 0);

                    // Score
                    scoreSize = _spriteFont_Accidental_Presidency18.MeasureString(strWinnerScore) * 0.5f;
                    // Halving the X origin moves the score line to the right of centre. For
                    // example, a string 100 wide gets an origin X of 25 instead of 50, so it
                    // starts 25 pixels further right (before the 0.8 text scale).
                    scoreSize.X = scoreSize.X - (scoreSize.X * 0.5f);
                    Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, strWinnerScore, new Vector2(SpritePosition.X, SpritePosition.Y + (iFontSpacer * 2.5f)), Color.Black, fCardRotation, scoreSize, fTextScale, SpriteEffects.None, 0);



                    // Draw third place player
                    SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.69f;
                    SpritePosition.Y = Shared.mBounds2D_Screen.Height * 0.42f;

                    // Third place mirrors second place at 69% of the width, tilted the other way.
                    player = GetPlayerForPlace(3);

                    avatarOffset = 0;
                    fCardRotation = fRotation;
                    // The strings are cleared so that a missing third-place player does not
                    // inherit the second-place name and score.
                    strWinnerName = "";
                    strWinnerScore = "";

                    if (player != null)
                    {
                        strWinnerName = Shared.TrimSpriteFontString(_spriteFont_Accidental_Presidency18, player.m_name, fWinnerNameMaxWidth);
                        strWinnerScore = player.m_score.ToString() + " points";
                    }


                    // Draw third place background first
                    Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Vector2(SpritePosition.X, SpritePosition.Y), ImageRectangles.Cards2.ThirdPlace, Color.White, fCardRotation, SpriteOrigin, SpriteScale, SpriteEffects.None, 0);

                    // Draw player avatar
                    if ((player != null) && (player.m_picture != null))
                    {
                        Shared.mSpriteBatch.Draw(player.m_picture, new Vector2(SpritePosition.X - avatarOffset, SpritePosition.Y + avatarOffset), new Rectangle(0, 0, player.m_picture.Width, player.m_picture.Height), Color.White, fCardRotation, playerAvatarOrigin, avatarScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(SpritePosition.X - avatarOffset, SpritePosition.Y + avatarOffset), ImageRectangles.NYN_Images.CPUIcon, Color.White, fCardRotation, playerAvatarOrigin, avatarScale, SpriteEffects.None, 0);
                    }

                    // Draw winner frame
                    Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Vector2(SpritePosition.X + 1, SpritePosition.Y + 1), ImageRectangles.Cards2.winnerFrame, Color.White, fCardRotation, SpriteOrigin, SpriteScale, SpriteEffects.None, 0);


                    // Name
                    scoreSize = _spriteFont_Accidental_Presidency18.MeasureString(strWinnerName) * 0.5f;
                    Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, strWinnerName, new Vector2(SpritePosition.X, SpritePosition.Y + iFontSpacer), Color.Black, fCardRotation, scoreSize, fTextScale, SpriteEffects.None, 0);

                    // Score
                    scoreSize = _spriteFont_Accidental_Presidency18.MeasureString(strWinnerScore) * 0.5f;
                    // Here the X origin is 1.5 times the half width. A string 100 wide gets 75
                    // instead of 50, which moves the score left of centre, the mirror of the
                    // second-place shift.
                    scoreSize.X = scoreSize.X + (scoreSize.X * 0.5f);
                    Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, strWinnerScore, new Vector2(SpritePosition.X, SpritePosition.Y + (iFontSpacer * 2.5f)), Color.Black, fCardRotation, scoreSize, fTextScale, SpriteEffects.None, 0);





                    // Draw first place player
                    SpritePosition = new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, Shared.mBounds2D_Screen.Height * 0.35f);
                    // First place is centred at 35% of the height with no tilt. It is drawn after
                    // the two side cards, so where they overlap it sits on top.
                    fCardRotation = 0;

                    player = GetPlayerForPlace(1);

                    if (player != null)
                    {
                        strWinnerName = Shared.TrimSpriteFontString(_spriteFont_Accidental_Presidency18, player.m_name, fWinnerNameMaxWidth);
                        strWinnerScore = player.m_score.ToString() + " points";
                    }


                    Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Vector2(SpritePosition.X, SpritePosition.Y), ImageRectangles.Cards2.FirstPlace, Color.White, fCardRotation, SpriteOrigin, SpriteScale, SpriteEffects.None, 0);

                    // Draw player avatar
                    if ((player != null) && (player.m_picture != null))
                    {
                        Shared.mSpriteBatch.Draw(player.m_picture, new Vector2(SpritePosition.X - avatarOffset, SpritePosition.Y + avatarOffset), new Rectangle(0, 0, player.m_picture.Width, player.m_picture.Height), Color.White, fCardRotation, playerAvatarOrigin, avatarScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2(SpritePosition.X - avatarOffset, SpritePosition.Y + avatarOffset), ImageRectangles.NYN_Images.CPUIcon, Color.White, fCardRotation, playerAvatarOrigin, avatarScale, SpriteEffects.None, 0);
                    }

                    // Draw winner frame
                    Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Vector2(SpritePosition.X, SpritePosition.Y), ImageRectangles.Cards2.winnerFrame, Color.White, fCardRotation, SpriteOrigin, SpriteScale, SpriteEffects.None, 0);


                    // Name
                    Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, strWinnerName, new Vector2(SpritePosition.X, SpritePosition.Y + iFontSpacer), Color.Black, fCardRotation, _spriteFont_Accidental_Presidency18.MeasureString(strWinnerName) * 0.5f, fTextScale, SpriteEffects.None, 0);

                    // Score
                    Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, strWinnerScore, new Vector2(SpritePosition.X, SpritePosition.Y + iFontSpacer * 2.5f), Color.Black, fCardRotation, _spriteFont_Accidental_Presidency18.MeasureString(strWinnerScore) * 0.5f, fTextScale, SpriteEffects.None, 0);



                    // The "Wins" caption sits at 65% of the screen height and reuses strWinnerName
                    // as it stands after the first-place block.
                    SpritePosition.Y = Shared.mBounds2D_Screen.Height * 0.65f;
                    _font_Shortcut_20.DrawText(strWinnerName + " Wins", SpritePosition, Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0f, 0f);
                }
                else
                {
                    // GetMatchWinner_Teams returns an object array: element 0 is cast to the
                    // winning Player.Team and element 1 to an int. The casts throw if those types
                    // don't match, and the catch below logs that.
                    object[] array = GetMatchWinner_Teams();
                    int iWinnerIndex = 0;

                    Player.Team winnerTeam = (Player.Team)array[0];
                    iWinnerIndex = (int)array[1];



                    // Draw teams
                    float avatarOffset = 0;

                    // Team cards are never tilted and use no avatar offset.
                    SpritePosition = new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, Shared.mBounds2D_Screen.Height * 0.3f);
                    fCardRotation = 0;


                    // First, calculate the size of the group...
                    float fHSpacer = 15;
                    // Each row's width assumes half of _TotalPlayers per team, with each card
                    // taking a frame width plus 15. For example, 4 players and a frame 100 wide
                    // give 2 * 115 = 230.
                    float fTeamSize = _TotalPlayers * 0.5f * ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) + fHSpacer);




                    // Draw the winning team's cards on top, the other team below.
                    if (winnerTeam == Player.Team.Red)
                    {
                        // Red grouping first
                        SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.5f - (fTeamSize * 0.5f);
                        // Starting at the row's left edge, adding half a card and half a spacer
                        // gives the first card's centre. With a width of 230 and a frame of 100,
                        // the first centre is W/2 - 115 + 50 + 7.5 = W/2 - 57.5, and the next is
                        // W/2 + 57.5, which is symmetric about the middle.
                        SpritePosition.X = SpritePosition.X + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) * 0.5f);
                        SpritePosition.X = SpritePosition.X + (fHSpacer * 0.5f);

                        // Each card moves right by one frame width plus the spacer. The row is
                        // centred only when the team's player count matches the half-of-total
                        // assumption above.
                        foreach (Player player in GetAllPlayersForTeam(Player.Team.Red))
                        {
                            // The boolean passed to DrawSprite_MatchWinnerCard is true for cards
                            // in the upper, winning row and false for the lower row.
                            this.DrawSprite_MatchWinnerCard(player, SpritePosition, 0, SpriteOrigin, avatarOffset, playerAvatarOrigin, true, fWinnerNameMaxWidth);
                            SpritePosition.X = (SpritePosition.X) + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) + fHSpacer);
                        }


                        // Blue grouping next
                        SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.5f - (fTeamSize * 0.5f);
                        SpritePosition.X = SpritePosition.X + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) * 0.5f);
                        SpritePosition.X = SpritePosition.X + (fHSpacer * 0.5f);
                        // The second row reuses the same starting X but drops to 70% of the screen
                        // height.
                        SpritePosition.Y = Shared.mBounds2D_Screen.Height * 0.7f;



                        foreach (Player player in GetAllPlayersForTeam(Player.Team.Blue))
                        {
                            this.DrawSprite_MatchWinnerCard(player, SpritePosition, 0, SpriteOrigin, avatarOffset, playerAvatarOrigin, false, fWinnerNameMaxWidth);
                            SpritePosition.X = (SpritePosition.X) + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) + fHSpacer);
                        }
                    }
                    else
                    {
                        // Blue grouping first
                        SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.5f - (fTeamSize * 0.5f);
                        // This is the same centring arithmetic as the Red-first branch, with the
                        // team order swapped.
                        SpritePosition.X = SpritePosition.X + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) * 0.5f);
                        SpritePosition.X = SpritePosition.X + (fHSpacer * 0.5f);

                        // Blue won, so its players fill the upper row at 30% height and are drawn
                        // with the winner flag set.
                        foreach (Player player in GetAllPlayersForTeam(Player.Team.Blue))
                        {
                            this.DrawSprite_MatchWinnerCard(player, SpritePosition, 0, SpriteOrigin, avatarOffset, playerAvatarOrigin, true, fWinnerNameMaxWidth);
                            SpritePosition.X = (SpritePosition.X) + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) + fHSpacer);
                        }


                        // Red grouping next
                        SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.5f - (fTeamSize * 0.5f);
                        SpritePosition.X = SpritePosition.X + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) * 0.5f);
                        SpritePosition.X = SpritePosition.X + (fHSpacer * 0.5f);
                        // Red, the losing team here, takes the lower row.
                        SpritePosition.Y = Shared.mBounds2D_Screen.Height * 0.7f;



                        foreach (Player player in GetAllPlayersForTeam(Player.Team.Red))
                        {
                            this.DrawSprite_MatchWinnerCard(player, SpritePosition, 0, SpriteOrigin, avatarOffset, playerAvatarOrigin, false, fWinnerNameMaxWidth);
                            SpritePosition.X = (SpritePosition.X) + ((SpriteScale.X * ImageRectangles.Cards2.winnerFrame.Width) + fHSpacer);
                        }
                    }




                    // Black background bar with top and bottom borders
                    SpritePosition.Y = Shared.mBounds2D_Screen.Height * 0.44f;
                    // The banner sits at 44% of the height, between the two rows, and is drawn
                    // after the cards, so it overlaps any card that reaches into that band.
                    SpritePosition.X = Shared.mBounds2D_Screen.Width * 0.5f;
                    int iBGHeight = 70;
                    // The fill is 80 pixels tall, which is 70 plus 10, so it spans from the top
                    // rule down to the bottom edge of the bottom rule. It draws at layer depth
                    // 0.1, but the Begin call above uses deferred order, so depth does not change
                    // stacking.
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)SpritePosition.Y, Shared.mBounds2D_Screen.Width, iBGHeight + 10),
                        ImageRectangles.NYN_Images.BlackBar, new Color(255, 255, 255, 255), 0, Vector2.Zero, SpriteEffects.None, 0.1f);

                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)SpritePosition.Y, Shared.mBounds2D_Screen.Width, 10),
                    ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    // The bottom rule is drawn 70 pixels below the top one, each 10 pixels tall.
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)SpritePosition.Y + iBGHeight, Shared.mBounds2D_Screen.Width, 10),
                    ImageRectangles.NYN_Images.horizontalRule, Color.White);



                    // The caption uses the enum's name, such as "Red Team Wins", centred
                    // horizontally at the banner's Y.
                    _font_Shortcut_20.DrawText(winnerTeam.ToString() + " Team Wins", SpritePosition, Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0f, 0f);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }

        /// <summary>
        /// Returns the player at a 1-based place, or null when there are fewer players than the
        /// place number, when there are no players, or when an exception is logged. A place of 0 or
        /// less indexes -1 and throws inside the try, so it also yields null.
        /// </summary>
        private Player GetPlayerForPlace(int intPlace)
        {
            try
            {
                // Each entry pairs a player's score with their index, so the comparer can order by
                // score and the winner can be found again by index.
                List<int[]> array = new List<int[]>();
                foreach (Player p in GetAllPlayers())
                {
                    array.Add(new int[] { p.m_score, p.m_index });
                }
                // The order is decided entirely by SORT_ScoresAndPlayers_ASC, and place 1 is
                // whichever pair it puts first. The list is rebuilt and sorted on every call,
                // which happens three times per frame in the podium layout.
                array.Sort(SORT_ScoresAndPlayers_ASC);

                if (array.Count > 0)
                {
                    // For example, with 2 players, place 3 fails this check and the method falls
                    // through to return null, which leaves the third-place card blank.
                    if (array.Count >= intPlace)
                    {
                        return GetPlayerForIndex(array[intPlace - 1][1]);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            // This is reached when the list is empty, the place is out of range, or an exception
            // was logged.
            return null;
        }
        /// <summary>
        /// Draws a full-width banner reading "TIE GAME" or "SUDDEN DEATH" at _blackBarPosition. The
        /// banner fades with _blackBarAlpha, and both values are read but not changed here.
        /// </summary>
        private void DrawCaption_SuddenDeath()
        {
            try
            {
                // Vector2 is a struct, so the local copy can be shifted for the text without
                // moving the shared bar position.
                Vector2 blackBarPosition = _blackBarPosition;
                // The banner height is the measured height of the caption at scale 2 plus 20
                // pixels of padding. The "SUDDEN DEATH" text is measured even when "TIE GAME" is
                // drawn.
                int iHeight = (int)_font_Shortcut_20.MeasureText("SUDDEN DEATH", new Vector2(2, 2), Fonts.Shortcut_20.FontStyle.Regular).Y + 20;

                // Non-premultiplied blending lets the bar's alpha come straight from
                // _blackBarAlpha, cast to a byte. With back-to-front sorting, the bar's depth of
                // 0.1 puts it behind the rules, which are at the default depth of 0.
                Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                // Black bar background
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)blackBarPosition.Y, Shared.mBounds2D_Screen.Width, iHeight + 10), 
                    ImageRectangles.NYN_Images.BlackBar, new Color((byte)255, (byte)255, (byte)255, (byte)_blackBarAlpha), 0, Vector2.Zero, SpriteEffects.None, 0.1f);

                // Draw borders...
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)blackBarPosition.Y, Shared.mBounds2D_Screen.Width, 10),
                ImageRectangles.NYN_Images.horizontalRule, Color.White);
                // The bottom rule starts iHeight pixels below the top one. The fill is 10 pixels
                // taller than iHeight, so it covers the bottom rule's band as well.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)blackBarPosition.Y + iHeight, Shared.mBounds2D_Screen.Width, 10),
                ImageRectangles.NYN_Images.horizontalRule, Color.White);
                // The text is moved 15 pixels down so it sits inside the bar, below the top rule.
                blackBarPosition.Y = blackBarPosition.Y + 15;



                // A pending "DrawTied" queue entry switches the caption to "TIE GAME"; otherwise
                // it reads "SUDDEN DEATH".
                if (QueueExists("DrawTied"))
                {
                    _font_Shortcut_20.DrawText("TIE GAME", blackBarPosition, Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0f, 0f);
                }
                else
                {
                    _font_Shortcut_20.DrawText("SUDDEN DEATH", blackBarPosition, Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0f, 0f);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            finally { Shared.mSpriteBatch.End(); }
        }


        /// <summary>
        /// Index 0 builds per-player award rows, and any other index builds match-wide totals. Each
        /// row is a three-string array of label, value with unit, and player name, where the name
        /// is empty for totals. Rows are appended and never cleared.
        /// </summary>
        private void MatchStats_Load(int index)
        {
            try
            {
                object[] array = null;
                string strSeconds;
                int val;

                // Each award comes from GetMatchStats as an object array of value and Player. An
                // award is skipped when the array or its player element is null, so the list can
                // have fewer than ten rows.
                if (index == 0)
                {
                    array = GetMatchStats(MatchStats.FastestLastCard);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            strSeconds = "";
                            // The value is formatted as thousandths. For example, 1234 gives
                            // "1.234", 1005 gives "1.005", and 45 gives "0.045". Zero or a
                            // negative value leaves the string empty.
                            if ((int)array[0] >= 1000)
                                strSeconds = ((int)array[0] / 1000).ToString() + "." + ((int)array[0] % 1000).ToString("000");
                            else
                                if ((int)array[0] > 0)
                                    strSeconds = "0." + ((int)array[0] % 1000).ToString("000");
                            // An empty string, from a value of zero or less, becomes "0".
                            if (strSeconds == "")
                                strSeconds = "0";
                            // The "as Player" cast yields null if element 1 is not a Player, and
                            // reading m_name from null then throws into the catch, which stops the
                            // rows that follow.
                            Match.m_matchStatistics[index].Add(new string[] { "Fastest Last Card", strSeconds + "  seconds", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostTimeOnFire);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            // This value is shown with ToString as-is, with no thousandths
                            // formatting, and labelled as seconds.
                            strSeconds = array[0].ToString();
                            if (strSeconds == "")
                                strSeconds = "0";
                            Match.m_matchStatistics[index].Add(new string[] { "Most Time On Fire", strSeconds + "  seconds", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostLastCardWins);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Last Card Calls", array[0].ToString() + "  calls", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostRecordsBroken);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Last Card Records", array[0].ToString() + "  records", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostCardsDumped);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Cards Distributed", array[0].ToString() + "  cards", (array[1] as Player).m_name });
                        }
                    }

                    array = GetMatchStats(MatchStats.MostJokersPlayed);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Jokers Played", array[0].ToString() + "  jokers", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostAcesPlayed);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Aces Played", array[0].ToString() + "  aces", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostJacksPlayed);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Jacks Played", array[0].ToString() + "  jacks", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostSevensPlayed);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Sevens Played", array[0].ToString() + "  sevens", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostFoursPlayed);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Fours Played", array[0].ToString() + "  fours", (array[1] as Player).m_name });
                        }
                    }
                    array = GetMatchStats(MatchStats.MostTwosPlayed);
                    if (array != null)
                    {
                        if (array[1] != null)
                        {
                            Match.m_matchStatistics[index].Add(new string[] { "Most Twos Played", array[0].ToString() + "  twos", (array[1] as Player).m_name });
                        }
                    }
                }
                else
                {
                    val = 0;
                    // The unit is singular only when _RoundNumber is 1 or less; for example 1
                    // gives "1  round" and 3 gives "3  rounds".
                    Match.m_matchStatistics[index].Add(new string[] { "Rounds Played", _RoundNumber > 1 ? _RoundNumber.ToString() + "  rounds" : _RoundNumber.ToString() + "  round", "" });

                    val = 0;
                    // Each total below is summed over every player's match stats, with each field
                    // cast to int before adding.
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.CardsDumped;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Cards Distributed", val.ToString() + "  cards", "" });


                    val = 0;
                    if (GetAllPlayers().Count > 0)
                    {
                        // Unlike the other totals, this count is read from the first player alone,
                        // as that player's last-card losses plus wins. With no players it stays 0.
                        val = GetAllPlayers()[0].m_matchStats.LastCard_Losses + GetAllPlayers()[0].m_matchStats.LastCard_Wins;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Last Cards Played", val.ToString() + "  played", "" });


                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.RecordsBroken;
                    }
                    // The unit stays "record" whatever the total, so 3 shows as "3  record".
                    Match.m_matchStatistics[index].Add(new string[] { "Last Cards Records", val.ToString() + "  record", "" });



                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.Played_Jokers;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Jokers Played", val.ToString() + "  jokers", "" });

                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.Played_Aces;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Aces Played", val.ToString() + "  aces", "" });

                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.Played_Jacks;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Jacks Played", val.ToString() + "  jacks", "" });

                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.Played_Sevens;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Sevens Played", val.ToString() + "  sevens", "" });

                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.Played_Fours;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Fours Played", val.ToString() + "  fours", "" });

                    val = 0;
                    foreach (Player p in GetAllPlayers())
                    {
                        val = val + (int)p.m_matchStats.Played_Twos;
                    }
                    Match.m_matchStatistics[index].Add(new string[] { "Twos Played", val.ToString() + "  twos", "" });
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
    }
}
