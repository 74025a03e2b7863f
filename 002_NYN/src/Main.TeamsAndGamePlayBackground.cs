/*
 * Game-side helpers for the Main class: they compare team scores, draw parts of the in-game HUD,
 * draw the gameplay background and a debug overlay, and advance the scrolling tutorial text. The
 * two draw helpers for bonus blocks and the time-limit caption call Shared.mSpriteBatch without
 * calling Begin, so the caller must already have an open batch. DrawBackground_GamePlay and
 * DrawDebug_NetworkActivity each open their own batch and close it in a finally block, so they
 * must be called while no batch is open. Every method catches its exceptions and passes them to
 * Error.Write_Ex, so a failure ends that call early but never stops the frame.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using SharedCode;
using ImageDictionary = System.Collections.ObjectModel.ReadOnlyDictionary<string, System.Collections.ObjectModel.ReadOnlyDictionary<int, System.Collections.ObjectModel.ReadOnlyDictionary<int, Microsoft.Xna.Framework.Rectangle>>>;

using EZFX;

#endregion

namespace NORBETRO
{
    public partial class Main : GameBase
    {
        #region ctor

        #endregion

        #region Initialize
        #endregion

        #region Update

        #endregion

        #region Draw

        #endregion

        #region Private Methods
        /// <summary>
        /// Adds up m_score over all Red players and all Blue players from GetAllPlayersForTeam,
        /// then returns the team with the smaller total. Equal totals fall through and return None.
        /// For example, Red 30 and Blue 45 gives Red, and 20 against 20 gives None. If an exception
        /// is logged, the result is also None.
        /// </summary>
        private Player.Team GetTeamWithLowestScore()
        {
            // Default result, used for a tie and when an exception is caught before either return.
            Player.Team team = Player.Team.None;
            try
            {
                int red = 0;
                int blue = 0;
                //Red
                foreach (Player player in GetAllPlayersForTeam(Player.Team.Red))
                {
                    red += player.m_score;
                }
                foreach (Player player in GetAllPlayersForTeam(Player.Team.Blue))
                {
                    blue += player.m_score;
                }

                // Ties, including two empty teams with totals of 0 and 0, skip both branches.
                if (red < blue)
                    return Player.Team.Red;
                else if (blue < red)
                    return Player.Team.Blue;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return team;
        }

        /// <summary>
        /// Same comparison as GetTeamWithLowestScore, but it sums m_matchScoreLastRound instead of
        /// m_score. Ties and caught exceptions give None.
        /// </summary>
        private Player.Team GetTeamWithLowestScore_LastRound()
        {
            Player.Team team = Player.Team.None;
            try
            {
                int red = 0;
                int blue = 0;
                //Red
                foreach (Player player in GetAllPlayersForTeam(Player.Team.Red))
                {
                    red += player.m_matchScoreLastRound;
                }
                foreach (Player player in GetAllPlayersForTeam(Player.Team.Blue))
                {
                    blue += player.m_matchScoreLastRound;
                }

                // Strictly lower wins, so a tie leaves the result as None.
                if (red < blue)
                    return Player.Team.Red;
                else if (blue < red)
                    return Player.Team.Blue;
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            return team;
        }

        /// <summary>
        /// Draws up to three ProgressBlock sprites stacked upward from the bottom-right corner
        /// inside the player's icon frame, one for each bonus block. Counts above three still draw
        /// only three, and zero or less draws nothing. It uses the caller's open sprite batch.
        /// </summary>
        private void DrawSprite_BonusBlocks(Player player)
        {
            try
            {
                if (player.m_BonusBlocks > 0)
                {
                    // The icon frame position comes in screen coordinates and is converted to
                    // pixels, so the pixel offsets below can be added to it.
                    Vector2 pos = player.GetIconFramePosition();
                    //Convert to Pixels
                    pos = Shared.Coordinates_ScreenToPixels_Vector2(pos);
                    //right align with frame.
                    pos.X += (int)((ImageRectangles.NYN_Images.IconFrame.Width - 13) * iconFrameScale) - (ImageRectangles.NYN_Images.ProgressBlock.Width * iconFrameScale);
                    //bottom align with frame.
                    pos.Y += ((ImageRectangles.NYN_Images.IconFrame.Height - 12) * iconFrameScale) - (ImageRectangles.NYN_Images.ProgressBlock.Height * iconFrameScale);

                    //Draw
                    Shared.mSpriteBatch.Draw(_textures.m_Images, pos,
                        ImageRectangles.NYN_Images.ProgressBlock,
                        Color.White, 0f, Vector2.Zero, 
                        iconFrameScale,
                        SpriteEffects.None, 0.99f);
                                       
                    // Each extra block moves up by one scaled block height, so the second and
                    // third blocks sit directly above the first.
                    if (player.m_BonusBlocks > 1)
                    {
                        //move up
                        pos.Y -= ImageRectangles.NYN_Images.ProgressBlock.Height * iconFrameScale;
                        //Draw
                        Shared.mSpriteBatch.Draw(_textures.m_Images, pos,
                            ImageRectangles.NYN_Images.ProgressBlock,
                            Color.White, 0f, Vector2.Zero,
                            iconFrameScale,
                            SpriteEffects.None, 0.99f);
                    }

                    // Third and last block. No branch exists for a fourth, so the stack is capped
                    // at three.
                    if (player.m_BonusBlocks > 2)
                    {
                        //move up
                        pos.Y -= ImageRectangles.NYN_Images.ProgressBlock.Height * iconFrameScale;
                        //Draw
                        Shared.mSpriteBatch.Draw(_textures.m_Images, pos,
                            ImageRectangles.NYN_Images.ProgressBlock,
                            Color.White, 0f, Vector2.Zero,
                            iconFrameScale,
                            SpriteEffects.None, 0.99f);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Shows a yellow "N seconds to play!" countdown near the buttons of the player who must
        /// act. It appears once the Seconds part of the time elapsed since
        /// _TimeLimit_Player_StartTime reaches 10. N is 15 minus that value, so at 12 seconds
        /// elapsed the text reads "3 seconds to play!". It uses the caller's open sprite batch.
        /// </summary>
        private void DrawCaption_PlayerTimeLimit(TimeSpan time, int leftAdjustment)
        {
            try
            {
                float scale = 0.8f;

                // Before 10 seconds nothing is drawn, so the caption only appears near the end of
                // the turn.
                if (time.Subtract(_TimeLimit_Player_StartTime).Seconds >= 10)
                {
                    // The caption follows the player whose turn it is, unless a Joker player is
                    // set. In that case it follows _PlayerOfJoker instead, since that player is
                    // the one being waited on.
                    int playerWhoCares = Server._turn;
                    if (_PlayerOfJoker != null)
                    {
                        playerWhoCares = _PlayerOfJoker.m_index;
                    }
                    Vector2 capPos = GetPlayerForIndex(playerWhoCares).GetButtonsPosition();
                    capPos = Shared.Coordinates_ScreenToPixels_Vector2(capPos);
                    // The shift is applied in pixels: the caption moves right by leftAdjustment
                    // and left by 20 pixels.
                    capPos.X += leftAdjustment - 20;

                    // The shifted pixel position is converted back to screen units. It is then
                    // converted to pixels again for CenterSpriteFont, which receives the same
                    // string and scale as the DrawString below, so the computed position matches
                    // the text that is drawn.
                    capPos = Shared.Coordinates_PixelsToScreen_Vector2(capPos);
                    capPos = Globals.CenterSpriteFont(Shared.Coordinates_ScreenToPixels_Vector2(capPos),
                        (15 - time.Subtract(_TimeLimit_Player_StartTime).Seconds).ToString() + " seconds to play!",
                        _spriteFont_lucidaConsole, true, scale);

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (15 - time.Subtract(_TimeLimit_Player_StartTime).Seconds).ToString() + " seconds to play!",
                        capPos, Color.Yellow,
                        0f, Vector2.Zero,
                        scale, SpriteEffects.None, 0f);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Draws the gameplay background in layers. First the refraction effect over a destination
        /// rectangle is drawn outside this method's batch. Then, inside one batch, it draws the
        /// border, the scrolling layer and the ooze image, in that order.
        /// </summary>
        private void DrawBackground_GamePlay()
        {
            try
            {
                //Radioactivity background
                Rectangle dest = new Rectangle((int)_background.position.X - 50, (int)_background.position.Y - 5, (int)(ImageRectangles.NYN_Images.RadioActiveBG.Width * (_background.scale + 0.02f)), (int)(ImageRectangles.NYN_Images.RadioActiveBG.Height * _background.scale));
                // Runs before this method's Begin, so it is not part of the sprite batch opened
                // below. The destination is offset 50 pixels left and 5 pixels up from the
                // background position. Its width uses scale + 0.02 while its height uses plain
                // scale, so the layer is slightly wider than the ooze image.
                _Refraction.DrawEffect(_textures.m_Waterfall, _textures.m_RadioActiveBG_GreenLayer, dest
                    , null, Color.White, .02f, 0f, Vector2.Zero, SpriteEffects.None, 0f);

                // Begin with no arguments uses deferred sorting, so sprites are drawn in call
                // order and each later draw covers earlier ones, whatever its layer depth.
                Shared.mSpriteBatch.Begin();

                Shared.mSpriteBatch.Draw(_textures.m_Backgrounds2, new Vector2(_background.position.X - 38, _background.position.Y - 36),
                    ImageRectangles.Backgrounds2.RadioActiveBG_Border,
                    Color.White, 0f, Vector2.Zero,
                    _background.scale,
                    SpriteEffects.None, 1f);

                // Drawn after the border and before the ooze, so it appears between them.
                DrawBackground_Scrolling(false);

                Color color = new Color(Color.White, 120);
                //Draw Ooze
                Shared.mSpriteBatch.Draw(_textures.m_Images, _background.position,
                    ImageRectangles.NYN_Images.RadioActiveBG,
                    Color.White, 0f, Vector2.Zero,
                    _background.scale,
                    SpriteEffects.None, 1f);
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                // End is always reached, even when a draw throws, so the next Begin does not fail
                // because a batch was left open.
                Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Debug overlay drawn in its own sprite batch. It shows a column of text stats starting at
        /// 1% from the top-left, 20 pixels per line. It then draws a frame around the safe area and
        /// the last card pattern. When a session exists and _showDebug is set, it also shows sent
        /// and received packet logs in two columns, the second starting at 60% of the screen width.
        /// </summary>
        private void DrawDebug_NetworkActivity()
        {
            try
            {
                Shared.mSpriteBatch.Begin();

                int left = (int)(Shared.mBounds2D_Screen.Width * .01f);
                int left2 = (int)(Shared.mBounds2D_Screen.Width * .6f);
                int top = (int)(Shared.mBounds2D_Screen.Height * .01f);
                float scale = .8f;

                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "RunningSlowly: " + _gameTime.IsRunningSlowly.ToString(),
                    new Vector2(left, top), Color.White);

                top += 20;

                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "seed: " + Server._deckSeed.ToString(),
                    new Vector2(left, top), Color.White);

                top += 20;

                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Turn: " + Server._turn,
                    new Vector2(left, top), Color.White);

                top += 20;

                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Input: " + (Server._EnableGameplayInput ? "ON" : "OFF"),
                    new Vector2(left, top), Color.White);

                top += 20; //Break


                // Session, deck and pile lines are only drawn when a network session exists, so
                // top advances less without one.
                if (_networkHelper.NetworkSession != null)
                {

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (_networkHelper.NetworkSession.IsHost ? "Server" : "Client"),
                        new Vector2(left, top), Color.Yellow);

                    top += 20;

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "_CPUPlayers: " + _CPUPlayers.Count,
                        new Vector2(left, top), Color.Red);

                    top += 20;

                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, _networkHelper.NetworkSession.SessionType.ToString(),
                        new Vector2(left, top), Color.White);

                    top += 20;

                    // LocalGamers[0] is read only when the list is non-empty, to avoid an index
                    // error.
                    if (_networkHelper.NetworkSession.LocalGamers.Count > 0)
                    {
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, _networkHelper.NetworkSession.LocalGamers[0].Id.ToString(),
                            new Vector2(left, top), Color.White);

                        top += 20;
                    }
                    if (_deck != null)
                    {
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Deck: " + _deck._cards.Count,
                            new Vector2(left, top), Color.White);

                        top += 20;
                        if (_deck._cardOnPile != null)
                        {
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Pile: R=" + _deck._cardOnPile.rank + "\nPile: S=" + _deck._cardOnPile.suit + "\nPile: Up=" + _deck._cardOnPile.faceUp,
                                new Vector2(left, top), Color.Red);

                            // The pile text spans three lines, so this step is larger than the
                            // usual 20.
                            top += 65;
                        }

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Active 4 :" + _deck._numActiveFours,
                            new Vector2(left, top), Color.White);

                        top += 20;

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Active 2 :" + _deck._numActiveTwos,
                            new Vector2(left, top), Color.White);

                        top += 20;

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Moving :" + _deck._numCardsMoving,
                           new Vector2(left, top), Color.White);

                        top += 20;

                    }
                }

                //Draw line around
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(Shared.mBounds2D_SafeArea.Left, Shared.mBounds2D_SafeArea.Top, Shared.mBounds2D_SafeArea.Height, 2),
                    ImageRectangles.NYN_Images.horizontalRule,
                    Color.White, 1.57f, Vector2.Zero,
                    SpriteEffects.None, 0f);
                // The rule sprite is stretched to the safe-area height and rotated by 1.57
                // radians, about a quarter turn, so it becomes a vertical line. This one is on the
                // right edge, and the first one is on the left edge.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(Shared.mBounds2D_SafeArea.Right, Shared.mBounds2D_SafeArea.Top, Shared.mBounds2D_SafeArea.Height, 2),
                    ImageRectangles.NYN_Images.horizontalRule,
                    Color.White, 1.57f, Vector2.Zero,
                    SpriteEffects.None, 0f);
                // Top and bottom edges use the rule unrotated, stretched to the safe-area width, 2
                // pixels tall.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(Shared.mBounds2D_SafeArea.Left, Shared.mBounds2D_SafeArea.Top, Shared.mBounds2D_SafeArea.Width, 2),
                    ImageRectangles.NYN_Images.horizontalRule,
                    Color.White, 0f, Vector2.Zero,
                    SpriteEffects.None, 0f);
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(Shared.mBounds2D_SafeArea.Left, Shared.mBounds2D_SafeArea.Bottom, Shared.mBounds2D_SafeArea.Width, 2),
                    ImageRectangles.NYN_Images.horizontalRule,
                    Color.White, 0f, Vector2.Zero,
                    SpriteEffects.None, 0f);

                string pattern = "";
                // Each rank is followed by a comma, so ranks 3 and 7 give "3,7,". An empty pattern
                // draws an empty string.
                foreach (short rank in Server._lastCardPattern)
                {
                    pattern += rank.ToString() + ",";
                }
                Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, pattern,
                    new Vector2(left, top), Color.White);

                top += 40;

                int numLines = 0;
                int numLinesMax = 20;
                int index = 0;

                //Show last network activity
                if (_networkHelper.NetworkSession != null && _showDebug)
                {

                    //Transparent background
                    Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),
                        ImageRectangles.NYN_Images.BlackBar,
                        new Color(255, 255, 255, 240), 0f, Vector2.Zero,
                        SpriteEffects.None, 1f);

                    // The host shows what the server sent and what it received from clients. A
                    // client shows its own sent messages and what it received from the server.
                    if (_networkHelper.NetworkSession.IsHost)
                    {

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Server Sent",
                            new Vector2(left, top), Color.White,
                            0f, Vector2.Zero,
                            scale, SpriteEffects.None, 0f);

                        index = 0;

                        // Starts at the selected log line if _packetLogLineIndex_Sent is above
                        // zero and below the last index. Otherwise it starts at the newest entry,
                        // Count - 1. With an empty log, i is -1 and the loop below draws nothing.
                        int i = _packetLogLineIndex_Sent > 0 && _packetLogLineIndex_Sent < _networkHelper._serverMessagesSent.Count - 1 ? _packetLogLineIndex_Sent : _networkHelper._serverMessagesSent.Count - 1;

                        // Walks backward from i to older entries while j is above zero. Each line
                        // is 20 pixels further down. Because index is checked after drawing, at
                        // most 21 lines appear.
                        for (int j = i; j > 0; j--)
                        {
                            index += 1;
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (i - index) + ":  " + _networkHelper._serverMessagesSent[j],
                                new Vector2(left, top + (index * 20)), Color.LightBlue,
                                0f, Vector2.Zero,
                                scale, SpriteEffects.None, 0f);

                            if (index > numLinesMax)
                                break;
                        }

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Server Received",
                            new Vector2(left2, top), Color.White,
                            0f, Vector2.Zero,
                            scale, SpriteEffects.None, 0f);

                        index = 0;

                        // Same starting-line rule as the sent column, applied to
                        // _clientMessagesReceived with _packetLogLineIndex_Received.
                        i = _packetLogLineIndex_Received > 0 && _packetLogLineIndex_Received < _networkHelper._clientMessagesReceived.Count - 1 ? _packetLogLineIndex_Received : _networkHelper._clientMessagesReceived.Count - 1;

                        for (int j = i; j > 0; j--)
                        {
                            index += 1;
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (i - index) + ":  " + _networkHelper._clientMessagesReceived[j],
                                new Vector2(left2, top + (index * 20)), Color.LightBlue,
                                0f, Vector2.Zero,
                                scale, SpriteEffects.None, 0f);

                            if (index > numLinesMax)
                                break;
                        }

                    }
                    else
                    {
                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Client Sent",
                            new Vector2(left, top), Color.White,
                            0f, Vector2.Zero,
                            scale, SpriteEffects.None, 0f);

                        index = 0;

                        // Same starting-line rule as on the host, but over _clientMessagesSent.
                        int i = _packetLogLineIndex_Sent > 0 && _packetLogLineIndex_Sent < _networkHelper._clientMessagesSent.Count - 1 ? _packetLogLineIndex_Sent : _networkHelper._clientMessagesSent.Count - 1;

                        for (int j = i; j > 0; j--)
                        {
                            index += 1;
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (i - index) + ":  " + _networkHelper._clientMessagesSent[j],
                                new Vector2(left, top + (index * 20)), Color.LightBlue,
                                0f, Vector2.Zero,
                                scale, SpriteEffects.None, 0f);

                            if (index > numLinesMax)
                                break;
                        }

                        Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "Client Received",
                            new Vector2(left2, top), Color.White,
                            0f, Vector2.Zero,
                            scale, SpriteEffects.None, 0f);

                        index = 0;

                        // Same starting-line rule over _serverMessagesReceived, drawn in the
                        // right-hand column at left2.
                        i = _packetLogLineIndex_Received > 0 && _packetLogLineIndex_Received < _networkHelper._serverMessagesReceived.Count - 1 ? _packetLogLineIndex_Received : _networkHelper._serverMessagesReceived.Count - 1;

                        for (int j = i; j > 0; j--)
                        {
                            index += 1;
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, (i - index) + ":  " + _networkHelper._serverMessagesReceived[j],
                                new Vector2(left2, top + (index * 20)), Color.LightBlue,
                                0f, Vector2.Zero,
                                scale, SpriteEffects.None, 0f);

                            if (index > numLinesMax)
                                break;
                        }

                    }
                }

            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                // Always closes the batch opened at the start of the method, even if a draw threw
                // partway through.
                Shared.mSpriteBatch.End();
            }
        }
        #endregion

        #region Game State Methods
        /// <summary>
        /// Handles the scrolling part of the tutorial.
        /// </summary>
        /// <param name="gameTime"></param>
        private void Update_TutorialScrollingText(GameTime gameTime)
        {
            // Reveals tutorial text one character at a time. A new character is added when more
            // than secsPerChar has passed since the last one was added, as measured by
            // Shared.SubtractTime. It stops once _tutorial_DisplayedChars exceeds
            // _tutorial_DisplayedCharsTotalLength.
            try
            {
                int secsPerChar = 2;

                // While paused, the last-add time is moved to now every update, so the gap never
                // grows and no character is added until play resumes.
                if (_GamePaused)
                {
                    //stop progress
                    _tutorial_LastCharAdded = gameTime.TotalGameTime;
                }

                if (_tutorial_DisplayedCharsTotalLength < _tutorial_DisplayedChars)
                {
                    return;
                }

                //add letter after some time has passed.
                if (_tutorial_LastCharAdded == TimeSpan.Zero || Shared.SubtractTime(gameTime.TotalGameTime, _tutorial_LastCharAdded) > secsPerChar)
                {
                    _tutorial_LastCharAdded = gameTime.TotalGameTime;
                    _tutorial_DisplayedChars += 1;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion
    }
}
