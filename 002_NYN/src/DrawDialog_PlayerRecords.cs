/*
 * Draws a records panel under each player's icon frame during a match, with that player's stored
 * round, match and last-card statistics. A title names the current stats type, session and match
 * type, or states that custom matches are not saved. Under it, a header row and three data rows
 * show wins, losses, a rounded win ratio and a best time per category. The counts come from the
 * Records_ helper methods, and once the game state is past DrawRoundNumber the played counts for
 * rounds and matches are reduced by one. All drawing happens between one Begin and End pair on the
 * shared sprite batch.
 */
using System;
using SharedCode;
using ImageRectangles;
using Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NORBETRO
{
    /// <summary>
    /// loops through all players while determining the current match type to display the records of all players
    /// during matches
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// draws the dialog for player records.
        /// </summary>
        private void DrawDialog_PlayerRecords()
        {
            // Nothing is drawn, and the sprite batch is never begun, while the records toggle is
            // off.
            if (!this._showRecords) { return; }

            try
            {
                // One Begin covers every player's panel, and the finally block below always pairs
                // it with End.
                Shared.mSpriteBatch.Begin();

                // The box sprite and the stat text are scaled separately and unevenly on each
                // axis; the box width from scaleMatches is also used later to center the title and
                // to size the horizontal rule.
                Vector2 scaleMatches = new Vector2(0.82f, 0.63f);
                Vector2 scaleStats = new Vector2(0.65f, 0.7f);

                Vector2 position = new Vector2();
                Vector2 offset = new Vector2();

                string sOutput = "";

                float temp = 0.0f;

                int tempCurrentValue = 0;
                int tempMaxValue = 0;

                Color myColor = Color.Yellow;

                foreach (Player player in GetAllPlayers())
                {
                    // Each panel is placed relative to the player's icon frame, converted from
                    // screen coordinates to pixels, and begins 50 pixels below it.
                    position = Shared.Coordinates_ScreenToPixels_Vector2(player.GetIconFramePosition());
                    position.Y += 50.0f;
                    offset = position;
                    // This moves to the horizontal center of the scaled icon frame and then back
                    // by half of the scaled info box width, which centers the box under the frame.
                    offset.X += ((NYN_Images.IconFrame.Width * iconFrameScale) / 2.0f);
                    offset.X -= ((NYN_Images.InfoBox.Width * scaleMatches.X) / 2.0f);

                    Shared.mSpriteBatch.Draw(_textures.m_Images, offset, NYN_Images.InfoBox, Color.White, 0.0f,
                                                    Vector2.Zero, scaleMatches, SpriteEffects.None, 0.2f);

                    // offset.X now sits at the box's center line, which is the anchor for the
                    // centered title and the reference for the rule's left edge.
                    offset.X += ((NYN_Images.InfoBox.Width * scaleMatches.X) / 2.0f);

                    // position keeps the original X of the icon frame and becomes the base for the
                    // left-aligned stat rows.
                    position.Y = offset.Y + 10.0f;

                    // Custom matches have no saved record, so this message replaces the whole
                    // title and the match-type switches are skipped.
                    if (_enum_statsType == StatsType.Custom)
                    {
                        sOutput = "NOT SAVED IN CUSTOM MATCHES";
                    }
                    else
                    {
                        // The local and online branches build identical titles apart from the
                        // prefix; a match type not listed in the switch leaves only the prefix.
                        if (_enum_sessionType == SessionType.local)
                        {
                            sOutput = "LOCAL ";

                            switch (_enum_MatchType)
                            {
                                case MatchType.DeathMatch:
                                    {
                                        sOutput += "DEATHMATCH RECORD";
                                        break;

                                    }//end deathmatch

                                case MatchType.TeamMatch:
                                    {
                                        sOutput += "COOPERATIVE RECORD";
                                        break;

                                    }//end teammatch

                                case MatchType.EliminationMatch:
                                    {
                                        sOutput += "ELIMINATION RECORD";
                                        break;
                                    }//end elimination match

                                case MatchType.TeamEliminationMatch:
                                    {
                                        sOutput += "COOP ELIMINATION RECORD";
                                        break;
                                    }//end team elimination match

                                case MatchType.HeadsUpMatch:
                                    {
                                        sOutput += "HEADS UP RECORD";
                                        break;
                                    }//end heads up match

                                case MatchType.HeadsUpEliminationMatch:
                                    {
                                        sOutput += "HEADS UP ELIMINATION RECORD";
                                        break;
                                    }//end heads up elimination match

                            }//end switch
                        }//end if
                        else
                        {
                            sOutput = "XBOX LIVE ";

                            switch (_enum_MatchType)
                            {
                                case MatchType.DeathMatch:
                                    {
                                        sOutput += "DEATHMATCH RECORD";
                                        break;

                                    }//end deathmatch

                                case MatchType.TeamMatch:
                                    {
                                        sOutput += "COOPERATIVE RECORD";
                                        break;

                                    }//end teammatch

                                case MatchType.EliminationMatch:
                                    {
                                        sOutput += "ELIMINATION RECORD";
                                        break;
                                    }//end elimination match

                                case MatchType.TeamEliminationMatch:
                                    {
                                        sOutput += "COOP ELIMINATION RECORD";
                                        break;
                                    }//end team elimination match

                                case MatchType.HeadsUpMatch:
                                    {
                                        sOutput += "HEADS UP RECORD";
                                        break;
                                    }//end heads up match

                                case MatchType.HeadsUpEliminationMatch:
                                    {
                                        sOutput += "HEADS UP ELIMINATION RECORD";
                                        break;
                                    }//end heads up elimination match

                            }//end switch

                        }//end else

                    }//end else

                    offset.Y += 11.0f;
                    // The title is drawn centered on the box's center line.
                    _font_Accidental_Presidency_20.DrawText(sOutput, offset,
                                       Accidental_Presidency_20.FontStyle.Regular, Color.White,
                                        FontShared.Align.Center, new Vector2(0.7f, 0.75f));

                    // The rule is a 2-pixel-high stretch of the horizontalRule sprite, 20 pixels
                    // below the title, inset 9 pixels from the box's left edge and 20 pixels
                    // narrower than the scaled box.
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)offset.X - (int)(NYN_Images.InfoBox.Width * scaleMatches.X * 0.5f) + 9,
                                                                                       (int)offset.Y + 20, (int)(NYN_Images.InfoBox.Width * scaleMatches.X) - 20, 2),
                                                                                        NYN_Images.horizontalRule, Color.White, 0.0f,
                                                                                        Vector2.Zero, SpriteEffects.None, 0.2f);

                    // The stat columns start 32 pixels right of the icon frame's left edge; labels
                    // are then drawn 75 pixels left of this point.
                    position.X += 32;
                    position.Y += 24;

                    // The spaces in this monospaced header line up with the value columns drawn
                    // below at X offsets 0, 39, 87 and 128.
                    sOutput = "WINS    LOSSES   RATIO    FASTEST WIN";

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput,
                                         position, Color.White, 0.0f,
                                         Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    position.Y += 20;

                    tempMaxValue = Records_GetRoundsPlayed(player);
                    tempCurrentValue = Records_GetRoundsWon(player);

                    // This relies on enum order, so any state declared after DrawRoundNumber takes
                    // one from the played count. For example, 5 played and 3 won becomes 4 played,
                    // so the row shows 1 loss and a 0.75 ratio.
                    if (_enum_gameState > GameState.DrawRoundNumber)
                    {
                        --tempMaxValue;
                    }

                    //prevent crashes for when there are 0 values
                    if (tempCurrentValue > 0 && tempMaxValue > 0)
                    {
                        temp = (float)tempCurrentValue / (float)tempMaxValue;
                    }
                    else
                    {
                        temp = 0.0f;
                    }
                    // The ratio is rounded to two places before it is formatted, so 2 wins out of
                    // 3 becomes 0.67.
                    temp = (float)(Math.Round(temp, 2));

                    sOutput = "ROUNDS:";

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput,
                                       new Vector2(position.X - 75, position.Y), Color.White, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = tempCurrentValue.ToString();

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X, position.Y), myColor, 0.0f,
                                        Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    // Losses are not stored; they are the played count, after any reduction, minus
                    // wins.
                    sOutput = "" + (tempMaxValue - tempCurrentValue);

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 39, position.Y), myColor, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = temp.ToString("F2");

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 87, position.Y), myColor, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    // Minutes and seconds are each zero-padded to two digits, so 3 minutes 7
                    // seconds prints as "03:07". The record method is called once for each
                    // component.
                    sOutput = (((Records_GetFastestRound(player).Minutes < 10) ? "0" : "") + Records_GetFastestRound(player).Minutes +
                                            ":" + ((Records_GetFastestRound(player).Seconds < 10) ? "0" : "") + Records_GetFastestRound(player).Seconds);

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 128, position.Y), myColor, 0.0f,
                                      Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    // Each data row is 18 pixels below the previous one, while the first row sits
                    // 20 pixels below the header.
                    position.Y += 18;

                    tempMaxValue = Records_GetMatchesPlayed(player);
                    tempCurrentValue = Records_GetMatchesWon(player);

                    // Matches are reduced by the same game-state rule as rounds, so their losses
                    // and ratio follow the same arithmetic.
                    if (_enum_gameState > GameState.DrawRoundNumber)
                    {
                        --tempMaxValue;
                    }

                    //prevent crashes for when there are 0 values
                    if (tempCurrentValue > 0 && tempMaxValue > 0)
                    {
                        temp = (float)tempCurrentValue / (float)tempMaxValue;
                    }
                    else
                    {
                        temp = 0.0f;
                    }
                    temp = (float)(Math.Round(temp, 2));

                    sOutput = "MATCHES:";

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput,
                                       new Vector2(position.X - 75, position.Y), Color.White, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = tempCurrentValue.ToString();

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X, position.Y), myColor, 0.0f,
                                        Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = "" + (tempMaxValue - tempCurrentValue);

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 39, position.Y), myColor, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = temp.ToString("F2");

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 87, position.Y), myColor, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    // This uses the same zero-padded minutes:seconds format as the fastest round.
                    sOutput = (((Records_GetFastestMatch(player).Minutes < 10) ? "0" : "") + Records_GetFastestMatch(player).Minutes +
                                            ":" + ((Records_GetFastestMatch(player).Seconds < 10) ? "0" : "") + Records_GetFastestMatch(player).Seconds);

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 128, position.Y), myColor, 0.0f,
                                      Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    // Last-card counts are taken as stored, with no reduction for the game state.
                    tempMaxValue = Records_GetLastCardsPlayed(player);
                    tempCurrentValue = Records_GetLastCardsWon(player);

                    //prevent crashes for when there are 0 values
                    if (tempCurrentValue > 0 && tempMaxValue > 0)
                    {
                        temp = (float)tempCurrentValue / (float)tempMaxValue;
                    }
                    else
                    {
                        temp = 0.0f;
                    }
                    temp = (float)(Math.Round(temp, 2));

                    position.Y += 18;
                    sOutput = "LAST CARDS:";

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput,
                                       new Vector2(position.X - 75, position.Y), Color.White, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = tempCurrentValue.ToString();

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X, position.Y), myColor, 0.0f,
                                        Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = "" + (tempMaxValue - tempCurrentValue);

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 39, position.Y), myColor, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    sOutput = temp.ToString("F2");

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 87, position.Y), myColor, 0.0f,
                                       Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);

                    // The fastest last-card call is shown as seconds with three decimals, built
                    // from its Seconds and Milliseconds parts, so 2 seconds and 45 milliseconds
                    // prints as "2.045".
                    sOutput = ((Records_GetLastCardFastestCall(player).Seconds +
                                                    (Records_GetLastCardFastestCall(player).Milliseconds * 0.001)).ToString("F3"));

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, sOutput, new Vector2(position.X + 128, position.Y), myColor, 0.0f,
                                      Vector2.Zero, scaleStats, SpriteEffects.None, 0.1f);


                }//end loop

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the rest of the frame keeps drawing
                // even when a records panel fails partway through.
                Error.Write_Ex(ex);

            }//end try
            finally
            {
                // End runs even when drawing throws, which keeps the shared sprite batch from
                // staying open into the next Begin call.
                Shared.mSpriteBatch.End();

            }//end finally
        }//end Function: Draw

    }//end class Main: partial

}//end namespace NORBETRO
