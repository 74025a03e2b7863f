/*
 * Draws the controller-button hints and the list of network sessions that were found, and moves
 * the local players between Red, Blue and no team in the lobby. Both team methods act only for the
 * gamer whose signed-in index is _firstPlayerIndex. They give the chosen team to every tagged
 * local gamer together, then queue reliable PlayerTeam messages. A client queues one per local
 * gamer on _networkHelper.ClientMessages, and the host queues one per tagged gamer in the session
 * on ServerMessages. A team change while _liveMatchCountDown_Started is nonzero also queues a
 * HaltLobbyCountDown message. The session screen reads _networkHelper.AvailableSessions and
 * _selectedSessionIndex to fill a seven-column table, and uses Draw_Button for its row of hints.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using SharedCode;

namespace NORBETRO
{
    public partial class Main : GameBase
    {
        // ================================================================
        // ================================================================
        //     
        // METHODS
        // 
        // ================================================================
        // ================================================================

        private void Draw_Button(Buttons button, Vector2 position, string caption)
        {
            // White is passed on, so neither the icon nor the caption is tinted.
            this.Draw_Button(button, position, caption, Color.White);
        }

        private void Draw_Button(Buttons button, Vector2 position, string caption, Color color)
        {
            try
            {
                // Scale for the button icon texture: 0.33 draws it at a third of its source size,
                // and the left stick halves this again below.
                float fontSize = .33f;
                // Scale for the caption text, which is separate from the icon scale.
                Vector2 fontSize_Label = new Vector2(.18f);

                // Pixel nudges for the icon only, so the Back, Start and stick textures line up
                // with the face buttons. The caption position ignores them.
                float label_Offset_X = 0;
                float label_Offset_Y = 0;
                // Only the seven buttons in the switch get a texture. Any other value leaves it
                // null, so the Draw call below throws, the catch logs it, and neither the icon nor
                // the caption is drawn.
                Texture2D texture = null;

                switch (button)
                {
                    case Buttons.A:
                        texture = _textures.m_CTRL_A;
                        break;
                    case Buttons.B:
                        texture = _textures.m_CTRL_B;
                        break;
                    case Buttons.X:
                        texture = _textures.m_CTRL_X;
                        break;
                    case Buttons.Y:
                        texture = _textures.m_CTRL_Y;
                        break;
                    case Buttons.Back:
                        texture = _textures.m_CTRL_Back;
                        label_Offset_Y = -4;
                        label_Offset_X = -3;
                        break;
                    case Buttons.Start:
                        texture = _textures.m_CTRL_Start;
                        label_Offset_Y = -4;
                        label_Offset_X = 3;
                        break;
                    case Buttons.LeftStick:
                        texture = _textures.m_CTRL_Thumbstick_Left;
                        // 0.33 × 0.5 gives a stick icon scale of 0.165.
                        fontSize *= .5f;
                        label_Offset_Y = 2;
                        break;
                }

                // The source rectangle covers the whole texture. Black is swapped for white on the
                // icon only, so passing Color.Black gives a white icon beside a black caption.
                Shared.mSpriteBatch.Draw(texture, new Vector2(position.X + label_Offset_X, position.Y + label_Offset_Y), new Rectangle(0, 0, texture.Width, texture.Height), color != Color.Black ? color : Color.White, 0, new Vector2(0, 0), fontSize, SpriteEffects.None, .01f);
                // The caption sits 30 px right of and 2 px below the given position at 0.18 scale,
                // no matter which icon offsets were applied.
                _font_Lucida_Console_100.DrawText(caption, new Vector2(position.X + 30, position.Y + 2), 
                    Fonts.Lucida_Console_100.FontStyle.Regular, color, FontShared.Align.Left, fontSize_Label);
            }
            catch (Exception e)
            {
                // Drawing errors are logged and swallowed, so one bad hint does not stop the rest
                // of the frame.
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Flips the local players between Red and Blue. From no team, it places them on the
        /// smaller side.
        /// </summary>
        private void Teams_Switch_Forced(NetworkGamer gamer)
        {
            try
            {
                Player.Team team = Player.Team.None;

                // Only the gamer whose signed-in index matches _firstPlayerIndex can change teams;
                // other local pads and remote gamers are ignored. IsLocal is tested before the
                // cast to LocalNetworkGamer.
                if (gamer.Tag != null && gamer.IsLocal && (gamer as LocalNetworkGamer).SignedInGamer.PlayerIndex == _firstPlayerIndex)
                {
                    switch ((gamer.Tag as Player).m_team)
                    {
                        case Player.Team.Blue:
                            team = Player.Team.Red;
                            _sound.Play("Skip");
                            break;
                        case Player.Team.Red:
                            team = Player.Team.Blue;
                            _sound.Play("Skip");
                            break;
                        default:
                            // Red is picked only when it has strictly fewer players. A tie, such
                            // as 2 Red and 2 Blue, sends the players to Blue.
                            if (GetAllPlayersForTeam(Player.Team.Red).Count < GetAllPlayersForTeam(Player.Team.Blue).Count)
                            {
                                team = Player.Team.Red;
                            }
                            else
                            {
                                team = Player.Team.Blue;
                            }
                            _sound.Play("Skip");
                            break;
                    }


                    // The target team must have room for every local gamer at once. If
                    // GetAllPlayersForTeam returns 2 and there are 3 local gamers, 5 exceeds 4 and
                    // nothing changes, although the Skip sound has already played.
                    if (team == Player.Team.None || (GetAllPlayersForTeam(team).Count + _networkHelper.NetworkSession.LocalGamers.Count) <= 4)
                    {
                        // Every tagged local gamer gets the same team, so split-screen players on
                        // one machine always move as a group.
                        foreach (LocalNetworkGamer localGamer in _networkHelper.NetworkSession.LocalGamers)
                        {
                            if (localGamer.Tag != null)
                            {

                                (localGamer.Tag as Player).m_team = team;

                                // A client changes its own Player objects and queues one reliable
                                // PlayerTeam message per local gamer for the host.
                                if (_networkHelper.NetworkSession.IsHost == false)
                                {
                                    _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.PlayerTeam, localGamer.Id, SendDataOptions.Reliable, null));
                                }
                            }
                        }

                        // The host queues the team of every tagged gamer in the session, not only
                        // the gamers that just moved.
                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                            {
                                if (networkGamer.Tag != null)
                                {
                                    _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayerTeam, (int)networkGamer.Id, SendDataOptions.Reliable, null));
                                }
                            }
                        }

                        // A nonzero _liveMatchCountDown_Started means a lobby countdown is
                        // running, and a team change stops it. The host queues the halt on its
                        // server queue; a client queues it tagged with the Id of the gamer who
                        // pressed.
                        if (_liveMatchCountDown_Started != TimeSpan.Zero)
                        {
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.HaltLobbyCountDown, SendDataOptions.Reliable, null));
                            }
                            else
                            {
                                _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.HaltLobbyCountDown, gamer.Id, SendDataOptions.Reliable, null));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Moves the local players one step along Red, None, Blue. Left goes from Blue to None or
        /// from None to Red; right goes from Red to None or from None to Blue.
        /// </summary>
        private void Teams_Switch(NetworkGamer gamer, bool left)
        {
            try
            {
                Player.Team team = Player.Team.None;

                if (gamer.Tag != null && gamer.IsLocal && (gamer as LocalNetworkGamer).SignedInGamer.PlayerIndex == _firstPlayerIndex)
                {
                    if (left == true)
                    {
                        switch ((gamer.Tag as Player).m_team)
                        {
                            case Player.Team.Blue:
                                team = Player.Team.None;
                                _sound.Play("Skip");
                                break;
                            case Player.Team.None:
                                team = Player.Team.Red;
                                _sound.Play("Skip");
                                break;
                            default:
                                // A left press while already on Red returns at once, with no sound
                                // and no messages.
                                return;
                        }


                    }
                    else
                    {
                        switch ((gamer.Tag as Player).m_team)
                        {
                            case Player.Team.Red:
                                team = Player.Team.None;
                                _sound.Play("Skip");
                                break;
                            case Player.Team.None:
                                team = Player.Team.Blue;
                                _sound.Play("Skip");
                                break;
                            default:
                                // A right press while already on Blue returns at once, with no
                                // sound and no messages.
                                return;
                        }
                    }


                    // Moving to None skips the size test. Joining a colour needs room for all
                    // local gamers, e.g. 3 on the team plus 2 local gives 5 and is refused.
                    if (team == Player.Team.None || (GetAllPlayersForTeam(team).Count + _networkHelper.NetworkSession.LocalGamers.Count) <= 4)
                    {
                        // As in Teams_Switch_Forced, all tagged local gamers get the new team
                        // together, and a client queues one PlayerTeam message for each of them.
                        foreach (LocalNetworkGamer localGamer in _networkHelper.NetworkSession.LocalGamers)
                        {
                            if (localGamer.Tag != null)
                            {

                                (localGamer.Tag as Player).m_team = team;

                                if (_networkHelper.NetworkSession.IsHost == false)
                                {
                                    _networkHelper.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.PlayerTeam, localGamer.Id, SendDataOptions.Reliable, null));
                                }
                            }
                        }

                        if (_networkHelper.NetworkSession.IsHost)
                        {
                            foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                            {
                                if (networkGamer.Tag != null)
                                {
                                    _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.PlayerTeam, (int)networkGamer.Id, SendDataOptions.Reliable, null));

                                    // Here the halt is queued inside the per-gamer loop, once for
                                    // each tagged gamer, and only by the host. A client that
                                    // switches teams through this method queues no halt.
                                    if (_liveMatchCountDown_Started != TimeSpan.Zero)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.HaltLobbyCountDown, SendDataOptions.Reliable, null));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Draws the submenu.
        /// </summary>
        private void DrawScreen_AvailableSessions_XboxLive()
        {
            try
            {
                // Begin is paired with End in the finally block, so an exception partway through
                // still closes the batch. XNA throws if Begin is called on a batch that was never
                // ended.
                Shared.mSpriteBatch.Begin();
                DrawBackground_Scrolling(true);

                // Decides only the caption of the A hint below; the table section tests the count
                // again itself.
                bool noSessions = _networkHelper.AvailableSessions == null || _networkHelper.AvailableSessions.Count <= 0;
                Vector2 t_title_Position = new Vector2(Shared.mBounds2D_Screen.Width / 2, Shared.mBounds2D_Screen.Height * 0.14f);

                if (_enum_GameType == GameType.SystemLink)
                {
                    _font_Shortcut_20.DrawText("SYSTEM LINK", t_title_Position, 
                        Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0, 0);
                }
                else
                {
                    _font_Shortcut_20.DrawText("XBOX LIVE", t_title_Position,
                        Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(2, 2), 0, 0);
                }

                // Shows a 1-based position: index 0 of 5 sessions reads "1 / 5", and an empty list
                // reads "0 / 0". The total includes full sessions that the table below leaves out.
                _font_Shortcut_20.DrawText((_selectedSessionIndex + (_networkHelper.AvailableSessions.Count > 0 ? 1 : 0)) + " / " + _networkHelper.AvailableSessions.Count + "   Sessions", 
                    new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, t_title_Position.Y + 70), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1, 1), 0,0);

                // Hints stack upward from the menu position. BACK sits at the bottom, then SELECT,
                // SEARCH and CREATE or JOIN, each 25 px higher.
                float label_Position_Y = GetMenuPosition().Y;
                float label_Position_X = GetMenuPosition().X;

                Draw_Button(Buttons.B, new Vector2(label_Position_X, label_Position_Y), "BACK");

                float labelSpacing = 25;

                // The two branches differ only in the caption of the A button: CREATE when nothing
                // is listed, JOIN otherwise.
                if (noSessions)
                {
                    label_Position_Y -= labelSpacing;
                    Draw_Button(Buttons.LeftStick, new Vector2(label_Position_X, label_Position_Y), "SELECT");

                    label_Position_Y -= labelSpacing;
                    Draw_Button(Buttons.Y, new Vector2(label_Position_X, label_Position_Y), "SEARCH");

                    label_Position_Y -= labelSpacing;
                    Draw_Button(Buttons.A, new Vector2(label_Position_X, label_Position_Y), "CREATE");
                }
                else
                {
                    label_Position_Y -= labelSpacing;
                    Draw_Button(Buttons.LeftStick, new Vector2(label_Position_X, label_Position_Y), "SELECT");

                    label_Position_Y -= labelSpacing;
                    Draw_Button(Buttons.Y, new Vector2(label_Position_X, label_Position_Y), "SEARCH");

                    label_Position_Y -= labelSpacing;
                    Draw_Button(Buttons.A, new Vector2(label_Position_X, label_Position_Y), "JOIN");
                }

                // The table starts 10% across and 30% down the screen and spans 80% of its width.
                label_Position_X = Shared.mBounds2D_Screen.Width * 0.1f;
                label_Position_Y = Shared.mBounds2D_Screen.Height * 0.3f;

                Shared.mSpriteBatch.Draw(_textures.m_Images, 
                    new Rectangle((int)(label_Position_X), (int)(label_Position_Y), (int)(Shared.mBounds2D_Screen.Width * 0.8f), 2),
                    ImageRectangles.NYN_Images.horizontalRule, Color.White);

                // A second rule 27 px below the first closes the header band, and the 25 px cells
                // fill the space between the two rules.
                Shared.mSpriteBatch.Draw(_textures.m_Images, 
                    new Rectangle((int)(label_Position_X), (int)(label_Position_Y) + 27, (int)(Shared.mBounds2D_Screen.Width * 0.8f), 2),
                    ImageRectangles.NYN_Images.horizontalRule, Color.White);

                // The width is split into seven equal columns, truncated to whole pixels. On a
                // 1280-wide screen, 1280 × 0.8 / 7 = 146.28, so each column is 146 px.
                int len = (int)(Shared.mBounds2D_Screen.Width * 0.8f / 7);
                for (int i = 0; i < 7; i++)
                {
                    // Each header cell gets a translucent white bar with alpha 150, starting just
                    // under the top rule.
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Rectangle((int)(label_Position_X + len * i), (int)(label_Position_Y + 2), len, 25),
                        ImageRectangles.NYN_Images.whiteBar, new Color(250, 250, 250, 150), 0, Vector2.Zero, SpriteEffects.None, 0);
                }

                // A 27 × 2 rule rotated by 1.57 radians, roughly a quarter turn, becomes a
                // vertical divider at the left edge of each column.
                for (int i = 0; i < 7; i++)
                {
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Rectangle((int)(label_Position_X + len * i), (int)(label_Position_Y + 1), 27, 2),
                        ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0);
                }

                // One more divider at len × 7 closes the right side, giving eight dividers for
                // seven columns.
                Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Rectangle((int)(label_Position_X + len * 7), (int)(label_Position_Y + 1), 27, 2),
                        ImageRectangles.NYN_Images.horizontalRule, Color.White, 1.57f, Vector2.Zero, SpriteEffects.None, 0);

                label_Position_Y += 4;
                Vector2 fontSize = new Vector2(.8f);
                Color labelColor = Color.White;
                // Each heading is centred on the middle of its column, at len × (k + 0.5) for
                // column k.
                _font_Accidental_Presidency_20.DrawText("HOST", new Vector2(label_Position_X + len * .5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);
                _font_Accidental_Presidency_20.DrawText("TYPE", new Vector2(label_Position_X + len * 1.5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);
                _font_Accidental_Presidency_20.DrawText("SKILL", new Vector2(label_Position_X + len * 2.5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);
                _font_Accidental_Presidency_20.DrawText("CARDS", new Vector2(label_Position_X + len * 3.5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);
                _font_Accidental_Presidency_20.DrawText("PLAYERS", new Vector2(label_Position_X + len * 4.5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);
                _font_Accidental_Presidency_20.DrawText("TIME", new Vector2(label_Position_X + len * 5.5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);
                _font_Accidental_Presidency_20.DrawText("STATE", new Vector2(label_Position_X + len * 6.5f, label_Position_Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, labelColor, FontShared.Align.Center, fontSize);

                // Moves past the header band to the first data row.
                label_Position_Y += 35;


                int i2 = 0;
                // This limit also serves below as the maximum number of characters kept from a
                // host gamertag.
                int maxVisibleSessions = 10;
                Color color = Color.White;
                string text = "";
                if (_networkHelper.AvailableSessions.Count == 0)
                {
                    Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, "No joinable games could be found.",
                        new Vector2(label_Position_X + len * .5f, label_Position_Y),
                        color);
                }
                else
                {
                    // Scrolls so that the selection is the last visible row. With
                    // _selectedSessionIndex 14 the loop starts at 14 − 9 = 5; at 9 or lower it
                    // starts at 0.
                    for (int i = (_selectedSessionIndex > (maxVisibleSessions - 1)) ? (_selectedSessionIndex - (maxVisibleSessions - 1)) : 0; i < _networkHelper.AvailableSessions.Count; i++)
                    {
                        // Sessions with no open public slot are skipped: they take no row, do not
                        // move the y position and do not count toward the ten.
                        if (_networkHelper.AvailableSessions[i].OpenPublicGamerSlots > 0)
                        {

                            NetworkSessionProperties sessionPropertiesSummary = _networkHelper.AvailableSessions[i].SessionProperties;


                            // The selected session is drawn in yellow and every other row in
                            // white.
                            if (i == _selectedSessionIndex)
                            {
                                color = Color.Yellow;
                            }
                            else
                            {
                                color = Color.White;
                            }

                            text = _networkHelper.AvailableSessions[i].HostGamertag;
                            // Host gamertags longer than 10 characters are cut to their first 10.
                            if (text.Length > maxVisibleSessions)
                            {
                                text = text.Substring(0, maxVisibleSessions);
                            }

                            // Setting the origin to half the measured width centres each cell's
                            // text on its column middle, like the headings.
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * .5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);
                            // mode
                            switch ((MatchType)sessionPropertiesSummary[0])
                            {
                                case MatchType.DeathMatch:
                                    text = "Deathmatch";
                                    break;
                                case MatchType.TeamMatch:
                                    text = "Cooperative";
                                    break;
                                case MatchType.EliminationMatch:
                                    text = "Elimination";
                                    break;
                                case MatchType.TeamEliminationMatch:
                                    text = "Coop Elim.";
                                    break;
                                case MatchType.HeadsUpMatch:
                                    text = "Heads Up";
                                    break;
                                case MatchType.HeadsUpEliminationMatch:
                                    text = "Heads Up E.";
                                    break;
                            }
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * 1.5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);

                            // skill
                            text = ((Main.LastCardDifficulty)sessionPropertiesSummary[4]).ToString();

                            // Session property 4 is cast to LastCardDifficulty and shown by its
                            // enum name.
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * 2.5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);


                            //cardcount
                            text = sessionPropertiesSummary[3].ToString();

                            // Session property 3 is shown as the card count.
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * 3.5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);

                            //players
                            if (_enum_statsType == StatsType.Custom)
                            {
                                // With Custom stats the column shows the current count over
                                // property 2, e.g. "3 / 8". Otherwise it shows only the current
                                // count.
                                text = _networkHelper.AvailableSessions[i].CurrentGamerCount.ToString() + " / " + sessionPropertiesSummary[2].ToString();
                            }
                            else
                            {
                                text = _networkHelper.AvailableSessions[i].CurrentGamerCount.ToString();
                            }

                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * 4.5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);


                            //time
                            text = sessionPropertiesSummary[5].ToString();
                            // Property 5 is the time limit in minutes: 0 is shown as "No Limit"
                            // and 15 as "15 minutes".
                            if (text == "0")
                            {
                                text = "No Limit";
                            }
                            else
                            {
                                text += " minutes";
                            }


                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * 5.5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);


                            //state

                            text = ((NetworkSessionState)_networkHelper.AvailableSessions[i].SessionProperties[7].Value).ToString();


                            // The state comes from property 7's Value, cast to NetworkSessionState
                            // and shown by its name.
                            Shared.mSpriteBatch.DrawString(_spriteFont_lucidaConsole, text,
                                new Vector2(label_Position_X + len * 6.5f, label_Position_Y),
                                color, 0, new Vector2(_spriteFont_lucidaConsole.MeasureString(text).X * .5f, 0), 1, SpriteEffects.None, 0);

                            // Each drawn row moves down by the font's line spacing.
                            label_Position_Y += _spriteFont_lucidaConsole.LineSpacing;

                            i2++;
                            // i2 counts only the rows actually drawn, so the loop stops after ten
                            // visible sessions even when full sessions were skipped in between.
                            if (i2 == maxVisibleSessions)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            finally
            {
                // Closes the batch opened at the top of the method on every path, including after
                // a logged exception.
                Shared.mSpriteBatch.End();
            }
        }

    } // END OF Main CLASS

} // END OF NORBETRO NAMESPACE
