/*
 * Draws the round-summary overlay shown while the game is in RoundOver or RoundOver_MatchOver.
 * Each call dims the screen, builds a list of per-player score rows sorted with
 * SORT_MatchScores_Final_ASC, and uses that order for the leader message, the player columns, and
 * a grid of per-round scores with a totals row. In team matches it adds two team columns, putting
 * the lower-scoring team first. Drawing also has side effects. It advances the shared
 * _cardFrameSwitch counter, and it adds a "NextRound" game queue once no player has pending
 * m_pointsEarned. That queue then enables the leader banner and the countdown text. The method
 * opens and closes its own SpriteBatch, so callers must not have the batch already open.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using EZFX;
using Fonts;

namespace NORBETRO
{
    public partial class Main : GameBase
    {

        /// <summary>
        /// Called once per frame. All layout is recomputed from the screen bounds and player count
        /// on every call, so nothing about the table is cached between frames.
        /// </summary>
        void DrawScreen_RoundSummary()
        {
            // The summary stays hidden while the "times up" or "round over" textures are showing,
            // so it only appears after those have gone. Returning here, before Begin, means no End
            // is owed.
            if ((_enum_gameState != GameState.RoundOver && _enum_gameState != GameState.RoundOver_MatchOver) || _ShowTimesUpTexture || _ShowRoundOverTexture) { return; }

            // Begin sits inside the try, and End is in the finally, so the batch is closed even if
            // drawing throws. XNA refuses a second Begin while a batch is still open. Exceptions
            // are logged through Error.Write_Ex rather than rethrown.
            try {
                Shared.mSpriteBatch.Begin();

                float scale = 2.3f;
                Color color = Color.White;

                // Only the Y of 90 is carried forward, through top_left_pos. Adding 70 and then 30
                // further down puts the table's top edge at Y 190.
                Vector2 a_Position = new Vector2((Shared.mBounds2D_Screen.Width / 2) - (ImageRectangles.NYN_Images.MenuBox.Width * scale / 2f), 90);

                Vector2 title_pos = new Vector2(Shared.mBounds2D_Screen.Width * 0.2f, Shared.mBounds2D_Screen.Height * 0.07f);
                int popup_height = (int)(Shared.mBounds2D_Screen.Height * 0.7f);
                
                // twidth is each player column's width in pixels and theight is each row's height.
                // half_twidth is (int)(85 * 0.6) = 51, the width of one team column, so both team
                // columns together span 102.
                int twidth = 85;
                int half_twidth = (int)(twidth * 0.6f);
                int theight = 30;

                // header_height offsets the first horizontal grid line below the header cells.
                // body_x_padding (plus 5) is the left gutter where round numbers are drawn.
                int header_height = 25;
                int body_x_padding = 25;

                Vector2 medium_scale_vector = new Vector2(.9f,1);

                // A near-opaque full-screen bar dims the game behind the summary. Begin() with no
                // arguments uses deferred sorting, so stacking follows call order, not the layer
                // depth values passed here and below.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height), ImageRectangles.NYN_Images.BlackBar, new Color(255, 255, 255, 240), 0.0f, Vector2.Zero, SpriteEffects.None, 1f);
                DrawBackground_Scrolling(true);
                _font_Shortcut_20.DrawText("ROUND SUMMARY", new Vector2(Shared.mBounds2D_Screen.Width / 2, title_pos.Y + 35), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2f));
                Vector2 top_left_pos = a_Position;
                a_Position.Y = title_pos.Y + 80;
                
                if (_enum_MatchType != MatchType.TeamMatch && _enum_MatchType != MatchType.TeamEliminationMatch)
                {
                    top_left_pos.X += 50;
                }

                List<int[]> match_scores = new List<int[]>();
                foreach (Player player in GetAllPlayers())
                {
                    // Each entry holds: [0] player index, [1] round score, [2] match score, [3]
                    // LastCard_Wins, [4] rank slot filled after sorting, [5] final match score,
                    // [6] pending points plus current score. Later code reads only [0], to look
                    // the player back up.
                    match_scores.Add(new int[] { player.m_index, player.m_roundStats.Score, player.m_matchStats.Score, player.m_roundStats.LastCard_Wins, 0, player.m_finalMatchScore, player.m_pointsEarned + player.m_score });
                }
                // This order decides everything that follows: the left-to-right column order, the
                // place labels, and which player the banner names as leader (entry 0).
                match_scores.Sort(SORT_MatchScores_Final_ASC);
                for (int i = 0; i < match_scores.Count; i++)
                {
                    // Stores each entry's position after sorting into slot 4.
                    match_scores[i][4] = i;
                }

                top_left_pos.Y += 70;
                top_left_pos.X -= 85;

                string round_winners = "";

                //LEADER TAKES LEAD PANEL
                if (QueueExists("NextRound"))
                {
                    // In round 1 there is no previous standing to compare against, so the banner
                    // always says "takes the lead".
                    if (_RoundNumber == 1)
                    {
                        if (_enum_MatchType != MatchType.TeamMatch && _enum_MatchType != MatchType.TeamEliminationMatch)
                        {
                            round_winners = GetPlayerForIndex(match_scores[0][0]).m_name + " takes the lead!";
                        }
                        else
                        {
                            // Team leadership is decided by the lowest team score. Team.None is
                            // treated as a tie. The enum name (for example Red) is concatenated
                            // directly into the message.
                            if (GetTeamWithLowestScore() == Player.Team.None)
                            {
                                round_winners = "Tie Game!";
                            }
                            else
                            {
                                round_winners = GetTeamWithLowestScore() + " team takes the lead!";
                            }
                        }
                    }
                    else
                    {
                        if (_enum_MatchType != MatchType.TeamMatch && _enum_MatchType != MatchType.TeamEliminationMatch)
                        {
                            // -1 acts as a "nothing seen yet" marker, so the first player always
                            // sets the baseline. The strict < keeps the earliest player in
                            // GetAllPlayers order when scores tie.
                            int lowestScore = -1;
                            Player lowestScoringPlayer = null;
                            foreach (Player player in GetAllPlayers())
                            {
                                if (player.m_matchScoreLastRound < lowestScore || lowestScore == -1)
                                {
                                    lowestScore = player.m_matchScoreLastRound;
                                    lowestScoringPlayer = player;
                                }
                            }
                            // The player with the lowest match score as of last round was the
                            // previous leader. If that is not the current first entry, the lead
                            // has changed hands. Otherwise the message says the leader remains.
                            if (lowestScoringPlayer != null && lowestScoringPlayer.m_index != GetPlayerForIndex(match_scores[0][0]).m_index)
                            {
                                round_winners = GetPlayerForIndex(match_scores[0][0]).m_name + " takes the lead!";
                            }
                            else
                            {
                                round_winners = GetPlayerForIndex(match_scores[0][0]).m_name + " remains in the lead!";
                            }
                        }
                        else
                        {
                            if (GetTeamWithLowestScore() == Player.Team.None)
                            {
                                round_winners = "Tie Game!";
                            }
                            else if (GetTeamWithLowestScore_LastRound() != GetTeamWithLowestScore())
                            {
                                round_winners = GetTeamWithLowestScore() + " team takes the lead!";
                            }
                            else
                            {
                                round_winners = GetTeamWithLowestScore() + " team remains in the lead!";
                            }
                        }
                    }
                }


                //ANIMATION FRAMING FOR LEADER TAKES THE LEAD
                if (_cardFrameSwitch < DEFAULT_CARD_FLIP_FRAMES)
                {
                    // The counter advances once per call. When it reaches DEFAULT_CARD_FLIP_FRAMES
                    // it resets to 0 on the next call, so it cycles through
                    // DEFAULT_CARD_FLIP_FRAMES + 1 values and keeps its state across frames.
                    _cardFrameSwitch++;
                    
                }
                else
                {
                    _cardFrameSwitch = 0;
                
                }



                top_left_pos.Y += 30;
                Vector2 top_left_copy = top_left_pos;
                top_left_pos.X += 20;
                // Centres the player columns on screen, leaving a 30-pixel gutter on the left.
                // Example: a 1280-wide screen with 4 players gives 640 - 170 - 30 = 440, so the
                // columns run from 470 to 810.
                top_left_pos.X = Shared.mBounds2D_Screen.Width * 0.5f - match_scores.Count * twidth * 0.5f - (body_x_padding+5);

                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    // Team matches add 6 + 102 pixels of team columns on the right. Shifting left
                    // by half of that (54) keeps the whole table centred.
                    top_left_pos.X -= (6 + (half_twidth * 2)) * .5f;
                }
                // top_left_copy is a working cursor. Here it starts at the first player column's
                // left edge; further down it is reset to top_left_pos or to this column start
                // before each pass.
                top_left_copy.X = top_left_pos.X + body_x_padding + 5;
                
                // Header row: one cell per player in sorted order, tinted with its team colour at
                // alpha 150. Players on neither team get white.
                for (int i = 0; i < match_scores.Count; i++)
                {
                    Player player_game = GetPlayerForIndex(match_scores[i][0]);
                    if (player_game.m_team == Player.Team.Red)
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X, (int)top_left_copy.Y, twidth - 2, theight), ImageRectangles.NYN_Images.whiteBar, new Color(_teamcolor_red.R, _teamcolor_red.G, _teamcolor_red.B, (byte)150));
                    }
                    else if (player_game.m_team == Player.Team.Blue)
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X, (int)top_left_copy.Y, twidth - 2, theight), ImageRectangles.NYN_Images.whiteBar, new Color(_teamcolor_blue.R, _teamcolor_blue.G, _teamcolor_blue.B, (byte)150));
                    }
                    else
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X, (int)top_left_copy.Y, twidth - 2, theight), ImageRectangles.NYN_Images.whiteBar, new Color(255, 255, 255, 150));
                    }
                    // A horizontal rule strip turned by 1.57 radians (about a quarter turn) around
                    // its top-left corner runs downward. The rectangle's width (theight) therefore
                    // becomes the line's length. This is how every vertical grid line here is
                    // drawn.
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X, (int)top_left_copy.Y + 1, theight, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    top_left_copy.X += twidth;
                }
                // Top border of the header row, spanning only the player columns.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)(body_x_padding) + 3 + (int)top_left_pos.X, (int)top_left_copy.Y, match_scores.Count * twidth - 2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);

                // After the loop the cursor sits just past the last column, so this is the
                // header's right edge. It is pulled back 3 pixels to meet the columns' right
                // sides.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X - 3, (int)top_left_copy.Y + 1, theight + 4, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                

                top_left_copy = top_left_pos;
                // Line under the header. It starts at the table's left edge, so it also spans the
                // round-number gutter (25 + count * 85 wide).
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_pos.X, (int)top_left_copy.Y + header_height, (body_x_padding + match_scores.Count * twidth), 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                // Left border of the round rows. Its length is theight * _RoundNumber, so the grid
                // grows by one 30-pixel row per round played.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X + 1, (int)top_left_copy.Y + header_height + 1, theight * _RoundNumber, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);

       
                // Draws the column dividers through all round rows, plus a closing right edge.
                top_left_copy.X = top_left_pos.X + body_x_padding + 5;
                for (int i = 0; i < match_scores.Count; i++)
                {
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X, (int)top_left_copy.Y + header_height + 1, theight * _RoundNumber, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    top_left_copy.X += twidth;

                }
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X - 3, (int)top_left_copy.Y + header_height + 1, theight * _RoundNumber, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                top_left_copy.X = top_left_pos.X + body_x_padding + 5;


                // Draws one horizontal line under each round row, 30 pixels apart, matching the
                // text rows drawn later.
                for (int round = 1; round <= _RoundNumber; round++)
                {
                    top_left_copy.Y += theight;
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_pos.X, (int)top_left_copy.Y + header_height, (body_x_padding + match_scores.Count * twidth), 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                }
                // A 10-pixel gap separates the totals row from the round rows. The text pass adds
                // the same 10 before printing totals.
                top_left_copy.Y += 10;

                // The totals row box covers the player columns only, not the gutter.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_pos.X + body_x_padding + 3, (int)top_left_copy.Y + header_height, (match_scores.Count * twidth)-2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);

                top_left_copy.X = top_left_pos.X + body_x_padding + 5;
                for (int i = 0; i < match_scores.Count; i++)
                {
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X, (int)top_left_copy.Y + header_height + 1, theight, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    top_left_copy.X += twidth;

                }
                // Team matches get a separate totals box 5 pixels right of the last player column.
                // It has three verticals, at the left edge, at half_twidth, and at twice
                // half_twidth.
                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X + 5, (int)top_left_copy.Y + header_height, half_twidth * 2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X + 1 + 5, (int)top_left_copy.Y + header_height + 1, theight, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X + 1 + 5 + half_twidth, (int)top_left_copy.Y + header_height + 1, theight, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X + 1 + 5 + half_twidth * 2, (int)top_left_copy.Y + header_height + 1, theight, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                }
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X - 3, (int)top_left_copy.Y + header_height + 1, theight, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                top_left_copy.Y += theight;
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_pos.X + body_x_padding + 3, (int)top_left_copy.Y + header_height, (match_scores.Count * twidth) - 2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);

                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)top_left_copy.X + 5, (int)top_left_copy.Y + header_height, half_twidth*2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    
                }

                // Header text pass. pos starts at the first player column (table X + 30), the same
                // as the grid cursor above.
                Vector2 pos = top_left_pos;
                pos.X += (body_x_padding + 5);

                int heightPad = 25;
                int twidthPad = 18;
                float abc = .3f;
                for (int x = 0; x < match_scores.Count; x++)
                {
                    Player player = GetPlayerForIndex(match_scores[x][0]);
                    string name = player.m_name;
                    // Writes the place label for sorted position x 20 pixels above the header
                    // cell. One small icon for each round the player has won follows it, 30 pixels
                    // in and 18 apart, at scale 0.3.
                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, GetPlaceName(x), new Vector2(pos.X, pos.Y - 20), color, 0, Vector2.Zero, .7f, SpriteEffects.None, 0f);
                    for (int p = 0; p < player.m_roundsWon; p++)
                    {
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2((int)pos.X + 30 + (p * twidthPad), (int)(pos.Y - 20)), ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0f, Vector2.Zero, abc, SpriteEffects.None, 0f);
                    }

                    // Names are yellow and drawn with twidth passed as the limit, so they are kept
                    // to the column width.
                    _font_Accidental_Presidency_20.DrawText(name, new Vector2(pos.X + 2, pos.Y + 3), color: Color.Yellow, align: FontShared.Align.Left, scale: new Vector2(.7f, .8f), limits: new int[] { twidth });
                    pos.X += twidth;
                }
                // After the loop pos is past the last player column. Moving 15 right and then 10
                // back lines the team cells up with the team totals box. Example with 4 players:
                // table X + 30 + 340 + 15 - 10 = table X + 375, the same as the box's X + 5.
                pos.X += 15;
                pos.Y += 5;

                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    heightPad = 25;
                    twidthPad = 18;
                    // Lower score leads, so the leading team goes in the left team column. On a
                    // tie, blue is placed first. The per-round and total team cells below use the
                    // same test, so their order stays matched.
                    if (GetScoreForTeam(Player.Team.Red) < GetScoreForTeam(Player.Team.Blue))
                    {

                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X - 10, (int)pos.Y - 4, half_twidth - 2, header_height + 4), ImageRectangles.NYN_Images.whiteBar, new Color(_teamcolor_red.R, _teamcolor_red.G, _teamcolor_red.B, (byte)150));
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X + half_twidth - 10, (int)pos.Y - 4, half_twidth - 2, header_height + 4), ImageRectangles.NYN_Images.whiteBar, new Color(_teamcolor_blue.R, _teamcolor_blue.G, _teamcolor_blue.B, (byte)150));

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "RED", pos, Color.Yellow, 0, Vector2.Zero, .7f, SpriteEffects.None, 0f);
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "BLUE", new Vector2(pos.X + half_twidth, pos.Y), Color.Yellow, 0, Vector2.Zero, .7f, SpriteEffects.None, 0f);

                        // Team round-win icons go heightPad (25) pixels above the team cells, one
                        // per win from GetWinsForTeam.
                        for (int t = 0; t < GetWinsForTeam(Player.Team.Red); t++)
                        {
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2((int)(pos.X - 10) + (t * twidthPad), (int)(pos.Y - heightPad)), ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0f, Vector2.Zero, abc, SpriteEffects.None, 0f);
                        }

                        for (int t = 0; t < GetWinsForTeam(Player.Team.Blue); t++)
                        {
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2((int)pos.X + half_twidth - 10 + (t * twidthPad), (int)(pos.Y - heightPad)), ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0f, Vector2.Zero, abc, SpriteEffects.None, 0f);
                        }
                    }
                    else
                    {

                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X - 10, (int)pos.Y - 4, half_twidth - 2, header_height + 4), ImageRectangles.NYN_Images.whiteBar, new Color(_teamcolor_blue.R, _teamcolor_blue.G, _teamcolor_blue.B, (byte)150));
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X + half_twidth - 10, (int)pos.Y - 4, half_twidth - 2, header_height + 4), ImageRectangles.NYN_Images.whiteBar, new Color(_teamcolor_red.R, _teamcolor_red.G, _teamcolor_red.B, (byte)150));

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "BLUE", pos, Color.Yellow, 0, Vector2.Zero, .7f, SpriteEffects.None, 0f);
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "RED", new Vector2(pos.X + half_twidth, pos.Y), Color.Yellow, 0, Vector2.Zero, .7f, SpriteEffects.None, 0f);

                        for (int t = 0; t < GetWinsForTeam(Player.Team.Blue); t++)
                        {
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2((int)(pos.X - 10) + (t * twidthPad), (int)(pos.Y - heightPad)), ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0f, Vector2.Zero, abc, SpriteEffects.None, 0f);
                        }

                        for (int t = 0; t < GetWinsForTeam(Player.Team.Red); t++)
                        {
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Vector2((int)pos.X + half_twidth - 10 + (t * twidthPad), (int)(pos.Y - heightPad)), ImageRectangles.NYN_Images.SmallRadioactive, Color.White, 0f, Vector2.Zero, abc, SpriteEffects.None, 0f);
                        }
                    }
                    // Undoes the 4-pixel and 10-pixel offsets used for the team cells, so the grid
                    // lines below start at the team box's left edge.
                    pos.Y -= 4;
                    pos.X -= 10;
                    // The team header box's top and left edges are anchored to the table top. Its
                    // middle and right dividers start from pos, one pixel lower. header_height and
                    // body_x_padding are both 25, so all three lines end at the same row.
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X, (int)top_left_pos.Y, half_twidth * 2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X + 1, (int)top_left_pos.Y + 1, theight * _RoundNumber + header_height, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X + 1 + half_twidth, (int)pos.Y + 1, theight * _RoundNumber + body_x_padding, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X + 1 + half_twidth * 2, (int)pos.Y + 1, theight * _RoundNumber + body_x_padding, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0f);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X, (int)pos.Y + body_x_padding, half_twidth * 2, 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    // Draws one line per round under the team columns, matching the player grid's
                    // row lines.
                    for (int l = 1; l <= _RoundNumber; l++)
                    {
                        pos.Y += theight;
                        Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)pos.X, (int)pos.Y + body_x_padding, (half_twidth * 2), 2), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    }
                }
                
                bool all_points_earned = true;
                for (int i = 0; i < match_scores.Count; i++)
                {
                    Player player = GetPlayerForIndex(match_scores[i][0]);
                    // A player whose m_pointsEarned is still above zero blocks the countdown.
                    // While the server is halted, the check is skipped.
                    if (player.m_pointsEarned > 0 && !Server.GameHalted) { all_points_earned = false; break; }
                }
                // Starts the "NextRound" queue once, when every player's pending points are zero.
                // The banner text was built earlier in this same call, so the lead banner first
                // appears on the following frame.
                if (!Server.GameHalted && all_points_earned && !QueueExists("NextRound")) { _GameQueues.Add(new GameQueue("NextRound", _gameTime.TotalGameTime, Shared.Interval.Seconds, 3, 1)); }
                
                pos = top_left_pos;
                pos.Y += 30;
                pos.X += 4;
                // initX is the left edge of the round-number gutter. Each round row resets pos.X
                // to it and then steps 30 pixels into the first player column.
                float initX = pos.X;
                for (int round = 1; round <= _RoundNumber; round++)
                {
                    pos.X = initX;
                    _font_Accidental_Presidency_20.DrawText(round.ToString(), pos, color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                    int redScore = 0;
                    int blueScore = 0;
                    pos.X += (body_x_padding + 5);
                    for (int x = 0; x < match_scores.Count; x++)
                    {
                        Player player = GetPlayerForIndex(match_scores[x][0]);
                        // A player with fewer recorded round scores than this round number gets an
                        // empty cell, but the column still advances so later columns stay aligned.
                        if (player.m_roundScores.Count > round - 1)
                        {
                            _font_Accidental_Presidency_20.DrawText(player.m_roundScores[round-1].ToString(), pos, color: color, align: FontShared.Align.Left, scale: medium_scale_vector);

                            // On the latest round, pending points show in yellow as "+N", placed
                            // 10 pixels after the measured width of the round score. Example: a
                            // score of 12 is followed by "+3".
                            if (round == _RoundNumber && player.m_pointsEarned > 0)
                            {
                                _font_Accidental_Presidency_20.DrawText("+" + player.m_pointsEarned.ToString(), new Vector2(pos.X + _font_Accidental_Presidency_20.MeasureText(player.m_roundScores[round - 1].ToString(), medium_scale_vector, Fonts.Accidental_Presidency_20.FontStyle.Regular).X + 10, pos.Y), color: Color.Yellow, align: FontShared.Align.Left, scale: medium_scale_vector);
                            }

                            // Per-round team sums only include players on Red or Blue. Anyone with
                            // no team is left out of both.
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {
                                if (player.m_team == Player.Team.Red)
                                {
                                    redScore += player.m_roundScores[round - 1];
                                }
                                else if (player.m_team == Player.Team.Blue)
                                {
                                    blueScore += player.m_roundScores[round - 1];
                                }
                            }
                        }

                        pos.X += twidth;
                    }
                    if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                    {
                        if (GetScoreForTeam(Player.Team.Red) < GetScoreForTeam(Player.Team.Blue))
                        {
                            _font_Accidental_Presidency_20.DrawText(redScore.ToString(), new Vector2(pos.X + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                            _font_Accidental_Presidency_20.DrawText(blueScore.ToString(), new Vector2(pos.X + half_twidth + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                        }
                        else
                        {
                            _font_Accidental_Presidency_20.DrawText(blueScore.ToString(), new Vector2(pos.X + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                            _font_Accidental_Presidency_20.DrawText(redScore.ToString(), new Vector2(pos.X + half_twidth + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                        }
                    }
                    
                    // Each round row is 30 pixels below the last, matching the grid lines, so row
                    // r sits at table top + 30 + 30 * (r - 1).
                    pos.Y += theight;
                }
                pos.Y += 10;
                // The totals row shows each player's m_score in the same column order. Team totals
                // come from GetScoreForTeam, not from summing the per-round cells.
                pos.X = initX + body_x_padding + 5;
                for (int b = 0; b < match_scores.Count; b++)
                {
                    Player player = GetPlayerForIndex(match_scores[b][0]);
                    _font_Accidental_Presidency_20.DrawText(player.m_score.ToString(), pos, color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                    pos.X += twidth;
                }
                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                {
                    if (GetScoreForTeam(Player.Team.Red) < GetScoreForTeam(Player.Team.Blue))
                    {
                        _font_Accidental_Presidency_20.DrawText(GetScoreForTeam(Player.Team.Red).ToString(), new Vector2(pos.X + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                        _font_Accidental_Presidency_20.DrawText(GetScoreForTeam(Player.Team.Blue).ToString(), new Vector2(pos.X + half_twidth + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                    }
                    else
                    {
                        _font_Accidental_Presidency_20.DrawText(GetScoreForTeam(Player.Team.Blue).ToString(), new Vector2(pos.X + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                        _font_Accidental_Presidency_20.DrawText(GetScoreForTeam(Player.Team.Red).ToString(), new Vector2(pos.X + half_twidth + 5, pos.Y), color: color, align: FontShared.Align.Left, scale: medium_scale_vector);
                    }
                }                
                pos.Y += 30;



                //Leader takes lead panel 
                if (round_winners != "")
                {
                    // The banner sits just above mid-screen. If the table has grown past that
                    // point, it is pushed down to 10 pixels below the table instead, so it never
                    // covers the scores.
                    Vector2 leaders_take_panel_briefcase_pos = new Vector2(0, Shared.mBounds2D_Screen.Height * 0.5f);
                    leaders_take_panel_briefcase_pos.Y -= 10;

                    if (pos.Y > leaders_take_panel_briefcase_pos.Y)
                    {
                        leaders_take_panel_briefcase_pos.Y = pos.Y + 10;
                    }

                    if (_cardFrameSwitch < DEFAULT_CARD_FLIP_FRAMES / 2)
                    {
                        color = Color.White;

                    }
                    else
                    {
                        color = Color.Yellow;
                    }

                    // The banner height follows the message's measured height plus 20. The black
                    // bar is 10 pixels taller than that, and 10-pixel rules sit along its top and
                    // bottom edges.
                    popup_height = (int)_font_Shortcut_20.MeasureText(round_winners, new Vector2(1f, 1f), Fonts.Shortcut_20.FontStyle.Regular).Y + 20;
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)leaders_take_panel_briefcase_pos.Y, Shared.mBounds2D_Screen.Width, popup_height + 10), ImageRectangles.NYN_Images.BlackBar, new Color(255, 255, 255, 255), 0.0f, Vector2.Zero, SpriteEffects.None, .1f);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)leaders_take_panel_briefcase_pos.Y, Shared.mBounds2D_Screen.Width, 10), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)leaders_take_panel_briefcase_pos.Y + popup_height, Shared.mBounds2D_Screen.Width, 10), ImageRectangles.NYN_Images.horizontalRule, Color.White);
                    // Centred on the screen width, 15 pixels below the banner's top rule.
                    _font_Shortcut_20.DrawText(round_winners, new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, leaders_take_panel_briefcase_pos.Y + 15), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1f));

                }
                pos.Y += 30;

                string next_round_clock = "";
                // The countdown is empty until the "NextRound" queue exists. After that it shows
                // the seconds left from QueueTimeLeft.
                if (QueueExists("NextRound")) { next_round_clock = (QueueTimeLeft("NextRound", Shared.Interval.Seconds)).ToString(); }
                // Drawn at scale 2, centred, and raised above GetMenuPosition() by the text height
                // measured at scale 0.6.
                _font_Shortcut_20.DrawText(next_round_clock, new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, GetMenuPosition().Y - _font_Shortcut_20.MeasureText(next_round_clock, new Vector2(0.6f, 0.6f), Fonts.Shortcut_20.FontStyle.Regular).Y), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2f));

            } catch (Exception ex) { Error.Write_Ex(ex); } finally { Shared.mSpriteBatch.End(); };  
        }
    }
}
