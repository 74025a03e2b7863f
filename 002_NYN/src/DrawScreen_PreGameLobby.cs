/*
 * Draws one frame of the pre-game lobby for a networked match, inside a single sprite batch opened
 * at the start and closed in a finally block. Shared fields pick one of two layouts. When
 * _showRemovePlayer is set, it lists the remote gamers with their pictures, names, talk bubbles
 * and the highlighted selection, for the host to remove one. Otherwise it shows every gamer in the
 * session with team tint, host tag and ready or pick-team marks, the game settings column, the
 * buttons and status text. Shared counters and enums are read each frame, and _pregameSignInSwitch
 * and _enum_CustomSettings are changed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Fonts;
using ImageRectangles;
using Error = SharedCode.Error;
using FontShared;
using SharedCode;
using System.Xml.Linq;
namespace NORBETRO
{
    public partial class Main : GameBase
    {
        #region "Function"

        public void DrawScreen_PreGameLobby(GameTime gameTime)
        {

            // Any exception is logged and swallowed so the game loop keeps running; the rest of
            // this frame's lobby is then left undrawn.
            try
            {
                // With no arguments Begin uses deferred sorting, so sprites and text appear in
                // call order and later calls cover earlier ones; the depth values passed below do
                // not reorder them.
                Shared.mSpriteBatch.Begin();

                Vector2 v2_pos_topmenu = new Vector2(0, Shared.mBounds2D_Screen.Height * 0.22f);
                Vector2 v2_pos = v2_pos_topmenu;

                Color color_pregame_bar = new Color(Color.White, 255);
                Color color_menu = Color.White;

                DrawBackground_Scrolling(true);

                float depth = 0.49f;

                v2_pos.Y += 10;


                // The title sits centred 25 pixels below the safe-area top at 1.5 scale; a game
                // type not listed here gets no title.
                switch ( _enum_GameType)
                { 
                    case GameType.XboxLiveGame:
                        _font_Shortcut_20.DrawText("XBOX LIVE", new Vector2( Shared.mBounds2D_Screen.Width*0.5f, (float)Shared.mBounds2D_SafeArea.Top+25) , Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1.5f), 0.0f, depth);
                        break;
                    case GameType.LocalGame:

                        _font_Shortcut_20.DrawText("LOCAL MATCH", new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, (float)Shared.mBounds2D_SafeArea.Top + 25), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1.5f), 0.0f, depth);
                        break;
                    case GameType.SystemLink:
                        _font_Shortcut_20.DrawText("SYSTEM LINK", new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, (float)Shared.mBounds2D_SafeArea.Top + 25), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1.5f), 0.0f, depth);
                        break;
                }


                // A 2-pixel-high rule spans the safe area's width, 80 pixels below its top, under
                // the title.
                Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(Shared.mBounds2D_SafeArea.Left, 
                    Shared.mBounds2D_SafeArea.Top+80, Shared.mBounds2D_SafeArea.Width, 2),
                ImageRectangles.NYN_Images.horizontalRule, 
                color_pregame_bar, 0.0f,
                Vector2.Zero,
                SpriteEffects.None, 0.5f);

                #region Remote Players Menu
                // Two layouts share this method: the remote-gamer picker when _showRemovePlayer is
                // set, otherwise the standard lobby.
                if (_showRemovePlayer)
	            {
                    _font_Shortcut_20.DrawText("REMOTE GAMERS", new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, (float)Shared.mBounds2D_SafeArea.Top + 100), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1f), 0.0f, depth);

                string playerName = "";
                float h_offset = 30;
                // GetMenuPosition is called once for Y and once for X; Y is then replaced, so the
                // list starts at 40% of screen height.
                float y_offset = GetMenuPosition().Y;
                float x_offset = GetMenuPosition().X;
                int tmpCount = 0; 
                Vector2 standrardScale = new Vector2(0.8f);
                float background_image_depth = 0.25f;
                y_offset = Shared.mBounds2D_Screen.Height * 0.4f;

                // Taken before the loop so the REMOVE GAMER button below is greyed when there is
                // no remote gamer to remove.
                bool networkSessionEmpty = _networkHelper.NetworkSession.RemoteGamers.Count==0;
                    foreach (NetworkGamer ng in _networkHelper.NetworkSession.RemoteGamers)
                    {
                        // A gamer without a Tag is skipped completely: no row is drawn and
                        // y_offset does not advance, so rows stay packed.
                        if (ng.Tag != null)
                        {
                            #region Player Space
                            Player p = ng.Tag as Player;

                            // _selectedNetworkGamer indexes the full RemoteGamers list, including
                            // gamers without a Tag; the bounds check avoids indexing past the end
                            // when the list has shrunk, and the row then stays white.
                            if (_networkHelper.NetworkSession.RemoteGamers.Count > _selectedNetworkGamer)
                            {

                                if (ng == _networkHelper.NetworkSession.RemoteGamers[_selectedNetworkGamer])
                                {
                                    color_menu = Color.Yellow;
                                }
                                else
                                {
                                    color_menu = Color.White;
                                }
                            }
                            else
                                color_menu = Color.White;

                            //get player pic
                            try
                            {
                                // The profile is fetched only while m_picture is null, so each
                                // gamer is queried at most once per successful fetch.
                                if (p.m_picture == null)
                                {
                                    GamerProfile profile = ng.GetProfile();
                                    p.m_name = ng.Gamertag;
                                    p.m_picture = profile.GamerPicture;
                                }
                            }
                            catch
                            {
                                // If GetProfile throws, the blank texture is stored; since
                                // m_picture is no longer null the fetch is not retried, and the
                                // check below then draws the CPU icon.
                                p.m_picture = _textures.m_blankTexture;
                            }


                            //player names

                            standrardScale = new Vector2(0.35f);
                            // Subtracting half the bar width from the screen centre centres the
                            // bar horizontally, since it is drawn at an X scale of 1.
                            x_offset = Shared.mBounds2D_Screen.Width * 0.5f;
                            x_offset -= ImageRectangles.NYN_Images.LobbyPlayerBar.Width * 0.5f;

                            #region blank texture

                            // The bar carries the selection tint (yellow for the selected gamer),
                            // is drawn 5 pixels above the row and is squashed to half height by
                            // the (1, 0.5) scale.
                            Shared.mSpriteBatch.Draw(
                _textures.m_Images,

                new Vector2(x_offset, y_offset - 5),

                ImageRectangles.NYN_Images.LobbyPlayerBar,

                color_menu,

                //0 degrees, no rotation
                0.0f,
                Vector2.Zero,
                new Vector2(1, 0.5f),

                //no special flips for Sprite Effects
                SpriteEffects.None,
                0);

                            #endregion

                            // A missing picture, or the blank texture left by a failed profile
                            // fetch, is replaced with the CPU icon from the shared image sheet.
                            if (p.m_picture == null || p.m_picture == _textures.m_blankTexture)
                            {
                                Shared.mSpriteBatch.Draw(
                    _textures.m_Images,

                    new Vector2(x_offset + 10, y_offset),

                    ImageRectangles.NYN_Images.CPUIcon,

                    //color to tint our image, we do not want to change the color, so we send Color.White
                    Color.White,

                    //0 degrees, no rotation
                    0.0f,
                    Vector2.Zero,
                    standrardScale,

                    //no special flips for Sprite Effects
                    SpriteEffects.None,
                    0);
                            }
                            else
                            {
                                // The source rectangle covers the whole gamer picture, and it is
                                // drawn at 0.35 scale at the same spot the CPU icon would use.
                                Shared.mSpriteBatch.Draw(
                    p.m_picture,

                    new Vector2(x_offset + 10, y_offset),

                    new Rectangle(0, 0, p.m_picture.Width, p.m_picture.Height),

                    //color to tint our image, we do not want to change the color, so we send Color.White
                    Color.White,

                    //0 degrees, no rotation
                    0.0f,
                    Vector2.Zero,
                    standrardScale,

                    //no special flips for Sprite Effects
                    SpriteEffects.None,
                    0);
                            } 


                            #region "textures"

                            #region gamertag
                            playerName = ng.Gamertag;

                            // The name starts 40 pixels right of the bar edge; the last argument
                            // is the bar width minus those 40 pixels, the room left for the text.
                            _font_Accidental_Presidency_20.DrawText(playerName,
                                 new Vector2(x_offset + 40, y_offset),
                                 Fonts.Accidental_Presidency_20.FontStyle.Regular,
                                color_menu,
                                FontShared.Align.Left, new Vector2(1), 0.0f, 0.0f, SpriteEffects.None, new int[1], (int)((float)ImageRectangles.NYN_Images.LobbyPlayerBar.Width * 1.0f - 40));


                            #endregion

                            #region "voice chat"
                            //chat bubble
                            if ( ng.IsTalking)
                            {
                                // The bubble is drawn 30 pixels left of the bar and flipped
                                // horizontally; background_image_depth (0.25) fills the scale
                                // argument, so it appears at a quarter size.
                                Shared.mSpriteBatch.Draw(
                                        _textures.m_Images,

                                        new Vector2(x_offset- 30, y_offset),

                                        ImageRectangles.NYN_Images.ChatBox,

                                        //color to tint our image, we do not want to change the color, so we send Color.White
                                        Color.White,

                                        //0 degrees, no rotation
                                        0.0f,
                                        Vector2.Zero,
                                        background_image_depth,

                                        SpriteEffects.FlipHorizontally,
                                        0.1f);
                            }        

                            #endregion

                    // Rows step by the scaled icon height plus 12; with an icon 64 pixels tall
                    // that is 64 × 0.35 + 12 = 34.4 pixels.
                    y_offset += ImageRectangles.NYN_Images.CPUIcon.Height* standrardScale.Y + 12;

                            #endregion

                        tmpCount++;
                        }

                            #endregion
                    } 


                    #region gamer menu (no ready button!)
                    // The three buttons stack upward from the menu position: BACK at Y−15, SELECT
                    // GAMER at Y−45 and REMOVE GAMER at Y−75, h_offset being 30.
                    y_offset = GetMenuPosition().Y -15;
                    x_offset = GetMenuPosition().X +30;

                    Draw_Button(
                                  Buttons.B,
                                 new Vector2(x_offset, y_offset),
                                 "BACK",
                             Color.White);
                     y_offset -= h_offset;
                                 
                     Draw_Button(
                               Buttons.LeftStick,
                              new Vector2(x_offset, y_offset),
                              "SELECT GAMER",
                          Color.White);

                     y_offset -= h_offset;

                     // REMOVE GAMER is grey when the session had no remote gamers at the start of
                     // this frame.
                     Draw_Button(
                              Buttons.A,
                             new Vector2(x_offset, y_offset),
                             "REMOVE GAMER",
                             networkSessionEmpty == true ? Color.Gray : Color.White);

                    #endregion
                #endregion
                }
                else
                {
                    #region "standard menu"
                    // depth is still 0.49 here; it changes to 0.97 a few lines below for the
                    // remaining text.
                    _font_Shortcut_20.DrawText("PLAYERS", new Vector2(Shared.mBounds2D_Screen.Width * 0.7f, (float)Shared.mBounds2D_SafeArea.Top + 100), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1f), 0.0f, depth);

                    Color color_spacer_line = Color.Yellow;

                    #region online guest?

                    // label_enable is filled from IsGuestsPresent.
                    bool label_enable = IsGuestsPresent();

                    #endregion

                    #region settings label
                    v2_pos.X = Shared.mBounds2D_Screen.Width * 0.2f;

                    v2_pos.Y += Shared.mBounds2D_Screen.Height * 0.1f;

                    #region textures/values
                    // Each settings row uses this label image, drawn 35 left and 15 above the
                    // text's position and stretched 1.6 wide and 0.75 high.
                    Rectangle rect_clickable_label = ImageRectangles.NYN_Images.ButtonBack2;
                    Vector2 offset_clickable = new Vector2(35, 15);
                    // The settings rows start 60 pixels right of and 150 below the safe-area
                    // corner and step down by setting_line_height (55).
                    Vector2 pos_label_clickable = new Vector2(Shared.mBounds2D_SafeArea.Left + 60, Shared.mBounds2D_SafeArea.Top + 150);
                    Vector2 standrardScale = new Vector2(0.66f, 0.8f);
                    Vector2 scale_clickable = new Vector2(1.6f, 0.75f);
                    depth = 0.97f;
                    int setting_line_height = 55;
                    // The settings text is drawn 10 pixels left of the label anchor.
                    float x = pos_label_clickable.X -10;




                    // rot_rand stays 0 and is passed where the Draw overloads below take a layer
                    // depth.
                    float rot_rand = 0;
                    #region spacer line
                    // The player list column starts 35 pixels right of the safe-area centre and
                    // 135 below its top.
                    v2_pos = new Vector2(Shared.mBounds2D_SafeArea.Center.X + 35, Shared.mBounds2D_SafeArea.Top + 135);
                    #region online players,icons
                    color_spacer_line = Color.White;

                    #region matchtypes

                    // The gamer list is drawn only while a session exists; the counter update
                    // after it runs either way.
                    if (_networkHelper.NetworkSession != null)
                    {
                        List<NetworkGamer> all_players = new List<NetworkGamer>();

                        // The gamers are copied into a local list so the team sort does not touch
                        // the session's own collection.
                        all_players.AddRange(_networkHelper.NetworkSession.AllGamers);
                        
                        if ( _enum_MatchType == MatchType.TeamEliminationMatch || _enum_MatchType== MatchType.TeamMatch)
                            all_players.Sort(SortGamersByTeam);
                
                        color_spacer_line = Color.White;

                        // Each player row is 32 pixels tall: a 30-pixel bar plus a 2-pixel gap.
                        int n_height = 32;
                
                        foreach (NetworkGamer player in all_players)
                        {
                            // Player.Tag is read as a Player for every gamer here, unlike the
                            // remote list, which skips gamers whose Tag is null.
                            switch ((player.Tag as Player).m_team)
                            {
                                case Player.Team.Red:
                                    color_spacer_line = _teamcolor_red;
                                    break;
                                case Player.Team.Blue:
                                    color_spacer_line = _teamcolor_blue;
                                    break;
                                case Player.Team.None:
                                    color_spacer_line = Color.White;
                                    break;
                            }
                            // Color is a struct, so setting alpha to 120 changes only this local
                            // copy, not the _teamcolor fields.
                            color_spacer_line.A = 120;

                            // The translucent team-tinted bar is 350 by 30 pixels; the READY and
                            // PICK A TEAM labels are right-aligned at X+335, inside it.
                            Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle((int)v2_pos.X, (int)v2_pos.Y, 350, 30),
                            ImageRectangles.NYN_Images.whiteButton, color_spacer_line, 0, Vector2.Zero, SpriteEffects.None, rot_rand);

                            
                            #region playername
                            int textWidth = 0;
                            // For the host, textWidth becomes the drawn width of "(HOST)" plus 5,
                            // shifting the gamertag right of the tag; for other gamers it stays 0.
                            if (player.IsHost)
                            {
                               textWidth= _font_Accidental_Presidency_20.DrawText("(HOST)",
                                    new Vector2(v2_pos.X +10, v2_pos.Y + 5),
                                    Fonts.Accidental_Presidency_20.FontStyle.Regular,
                                    Color.White,
                                    FontShared.Align.Left, new Vector2(.55f, standrardScale.Y), 0.0f, depth).Width +5;
                            }    
                            _font_Shortcut_20.DrawText(player.Gamertag,
                                 new Vector2(v2_pos.X + 10+textWidth, v2_pos.Y + 3),
                                 Fonts.Shortcut_20.FontStyle.Regular,
                                Color.White,
                                FontShared.Align.Left, standrardScale, 0.0f, depth);
                            #endregion

                            #region ready checkmark
                            
                            // In team modes, a gamer still on Team.None gets a PICK A TEAM mark
                            // instead of a ready mark.
                            if (_enum_MatchType == MatchType.TeamEliminationMatch || _enum_MatchType == MatchType.TeamMatch)
                            {
                                if( (player.Tag as Player).m_team== Player.Team.None)
                                {
                                    // _pregameSignInSwitch runs from 0 to 60, so the label shows
                                    // on 30 of every 61 frames and blinks.
                                    if (_pregameSignInSwitch < 30)
                                        _font_Accidental_Presidency_20.DrawText("(PICK A TEAM)",
                                            new Vector2(v2_pos.X + 335, v2_pos.Y + 5),
                                            Fonts.Accidental_Presidency_20.FontStyle.Regular,
                                            Color.White,
                                            FontShared.Align.Right, new Vector2(0.75f), 0.0f, depth);
                                    // The row advance has to come before continue, or the next
                                    // gamer would be drawn over this one.
                                    v2_pos.Y += n_height;
                                    continue;
                                }
                            }

                            // The ready mark is reached only by non-team modes or gamers who have
                            // picked a team.
                            if (player.IsReady)
                            {

                                _font_Accidental_Presidency_20.DrawText("(READY)",
                                    new Vector2(v2_pos.X + 335, v2_pos.Y + 5),
                                    Fonts.Accidental_Presidency_20.FontStyle.Regular,
                                    Color.White,
                                    FontShared.Align.Right, new Vector2(0.75f), 0.0f, depth);

                            }
                            #endregion

                            v2_pos.Y += n_height;

                        }
                    }
                    
                        // The blink counter advances once per frame drawn in this layout: 0, 1, …,
                        // 60, then back to 0, a 61-frame cycle shared by the PICK A TEAM and
                        // status-text blinks.
                        if (_pregameSignInSwitch < 60)
                        {
                            _pregameSignInSwitch++;
                        }
                        else
                        {
                            _pregameSignInSwitch = 0;
                        }
                    
                    #endregion

                    #endregion

                    #endregion

                    #region go back etc
                    // The bottom button row sits 30 pixels inside the safe area's left edge and 50
                    // above its bottom.
                    Vector2 v2_pos_bottommenu = new Vector2(Shared.mBounds2D_SafeArea.Left + 30, Shared.mBounds2D_SafeArea.Bottom - 50);




                    // Only the host gets the EDIT SETTINGS and REMOVE GAMERS buttons, drawn 35
                    // pixels above the bottom row; REMOVE GAMERS is grey with no remote gamer.
                    if (_networkHelper.NetworkSession.IsHost)
                    {

                        Draw_Button(
                                        Buttons.Back,
                                        new Vector2(v2_pos_bottommenu.X, v2_pos_bottommenu.Y-35),
                                        "EDIT SETTINGS");

                        Draw_Button(
                            Buttons.Start,
                            new Vector2(v2_pos_bottommenu.X+269, v2_pos_bottommenu.Y - 35),
                            "REMOVE GAMERS", _networkHelper.NetworkSession.RemoteGamers.Count>0? Color.White:Color.Gray);

                    }
                 
                    // Every gamer, host or not, gets BACK at the bottom-left.
                    Draw_Button(
                        Buttons.B,
                        v2_pos_bottommenu,
                        "BACK");

                    #region start
                    v2_pos_bottommenu.X += 160;
                    bool waitingForPlayers = false;

                            string statusText = "";

                            // A ranked Xbox LIVE game with fewer remote gamers than
                            // _minRanked_DeathMatch shows a waiting message; e.g. a minimum of 3
                            // and 1 remote gamer gives "Waiting for 2 more Remote player". Only
                            // the host's start button is greyed by it.
                            if (_enum_GameType == GameType.XboxLiveGame && _networkHelper.NetworkSession.RemoteGamers.Count < _minRanked_DeathMatch&& _enum_statsType== StatsType.Ranked)
                            {
                                statusText = "Waiting for " + (_minRanked_DeathMatch - _networkHelper.NetworkSession.RemoteGamers.Count) + " more Remote player";
                                waitingForPlayers = _networkHelper.NetworkSession.IsHost;
                            }



                            // In team modes, any gamer still on Team.None greys the start button
                            // for everyone.
                            if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                            {

                                foreach (NetworkGamer player in _networkHelper.NetworkSession.AllGamers)
                                {
                                    if ((player.Tag as Player).m_team == Player.Team.None)
                                        waitingForPlayers = true;
                                }
                            }

                    v2_pos_bottommenu.X = Shared.mBounds2D_Screen.Center.X-110;
                    // The A button reads START GAME only for the host once every gamer is ready;
                    // otherwise it reads READY. It is grey while waitingForPlayers is set.
                    Draw_Button(
                        Buttons.A,
                                      v2_pos_bottommenu,
                        _networkHelper.NetworkSession.IsHost && _networkHelper.NetworkSession.IsEveryoneReady == true ? "START GAME" : "READY",
                        waitingForPlayers ? Color.Gray : Color.White);

                    // PICK TEAM appears only in the two team modes.
                    if (_enum_MatchType == MatchType.TeamEliminationMatch || _enum_MatchType == MatchType.TeamMatch)
                    {
                        v2_pos_bottommenu.X = Shared.mBounds2D_SafeArea.Right-250;
                        Draw_Button(
                            Buttons.Y,
                                          v2_pos_bottommenu,
                            "PICK TEAM", 
                            _enum_MatchType == MatchType.TeamEliminationMatch || _enum_MatchType == MatchType.TeamMatch? Color.White : Color.Gray);
                    }

                    #region confirmation dialog 

                    // While settings are being edited, a full-screen black bar with alpha 220 dims
                    // everything drawn so far; the settings column is drawn after it, so it stays
                    // visible on top.
                    if (_EditSettings)
                    {

                        Shared.mSpriteBatch.Draw(_textures.m_Images,
                        new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),
                    ImageRectangles.NYN_Images.BlackBar, new Color(255, 255, 255, 220), 0.0f, Vector2.Zero, SpriteEffects.None, 0.01f);
                       
                        // Under ranked stats the player-count, deal and time-limit rows are locked
                        // (greyed below), so a selection left on one of them is moved to
                        // MatchType. This changes state during drawing.
                        if (_enum_statsType == StatsType.Ranked)
                        {
                            if (_enum_CustomSettings == CustomSettings.DealCards ||
                                _enum_CustomSettings == CustomSettings.TimeLimit ||
                                _enum_CustomSettings == CustomSettings.TotalPlayers)
                            {
                                _enum_CustomSettings = CustomSettings.MatchType;
                            }
                        }

                        // The description dialog for the selected setting is drawn after the
                        // dimming overlay.
                        DrawDialog_PregameMenuDescription();
                    }
                    #endregion
                    #endregion

                    #endregion

                    #region settings

                    // This header and all settings text below use depth 0.97, set above.
                    _font_Shortcut_20.DrawText("GAME SETTINGS", new Vector2(Shared.mBounds2D_Screen.Width * 0.3f, (float)Shared.mBounds2D_SafeArea.Top + 100), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1f), 0.0f, depth);

                    //stat type
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                            new Vector2(pos_label_clickable.X - offset_clickable.X, pos_label_clickable.Y - offset_clickable.Y),
                            rect_clickable_label,
                            _enum_GameType == GameType.SystemLink ? Color.Gray : (_enum_CustomSettings == CustomSettings.StatsType && _EditSettings) ? Color.Red : Color.White, 0, Vector2.Zero, scale_clickable, SpriteEffects.None, rot_rand);
                            
                            


                    // Each row's label and text share one colour rule: grey when the setting is
                    // locked (here in System Link), red when it is the selected setting and
                    // editing is on, white otherwise.
                    _font_Shortcut_20.DrawText("STATISTICS: " + GetDescription_CurrentStatType(),
                        new Vector2(x, pos_label_clickable.Y),
                        Fonts.Shortcut_20.FontStyle.Regular,
                            _enum_GameType == GameType.SystemLink ? Color.Gray : (_enum_CustomSettings == CustomSettings.StatsType && _EditSettings) ? Color.Red : Color.White,
                        FontShared.Align.Left, standrardScale, 0.0f, depth);


                    // Rows step down by 55 pixels, so the six rows span 275 pixels below the
                    // first.
                    pos_label_clickable.Y += setting_line_height;

                

                    //match type
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                            new Vector2(pos_label_clickable.X - offset_clickable.X, pos_label_clickable.Y - offset_clickable.Y),
                            rect_clickable_label,
                            (_enum_CustomSettings == CustomSettings.MatchType && _EditSettings) ? Color.Red : Color.White, 0, Vector2.Zero, scale_clickable, SpriteEffects.None, rot_rand);

                    // Match type has no lock condition: it is red when selected for editing and
                    // otherwise white.
                    _font_Shortcut_20.DrawText("MODE: " + GetDescription_CurrentMatchType(),
                         new Vector2(x, pos_label_clickable.Y),
                         Fonts.Shortcut_20.FontStyle.Regular,
                         (_enum_CustomSettings == CustomSettings.MatchType && _EditSettings) ? Color.Red : Color.White,
                     FontShared.Align.Left, standrardScale, 0.0f, depth);

                    pos_label_clickable.Y += setting_line_height;




                   //difficulty
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                    new Vector2(pos_label_clickable.X - offset_clickable.X, pos_label_clickable.Y - offset_clickable.Y),
                    rect_clickable_label,
                    (_enum_CustomSettings == CustomSettings.LastCardDifficulty && _EditSettings) ? Color.Red : Color.White, 0, Vector2.Zero, scale_clickable, SpriteEffects.None, rot_rand);

                    // Difficulty shows red when _enum_CustomSettings is LastCardDifficulty and
                    // editing is on.
                    _font_Shortcut_20.DrawText("DIFFICULTY: " + GetDescription_CurrentDifficulty(),
                         new Vector2(x, pos_label_clickable.Y),
                         Fonts.Shortcut_20.FontStyle.Regular,
                         (_enum_CustomSettings == CustomSettings.LastCardDifficulty && _EditSettings) ? Color.Red : Color.White,
                     FontShared.Align.Left, standrardScale, 0.0f, depth);

                    // The next three rows are greyed under ranked stats, matching the selection
                    // move made when the dialog opens.
                    pos_label_clickable.Y += setting_line_height;


                    //players
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                    new Vector2(pos_label_clickable.X - offset_clickable.X, pos_label_clickable.Y - offset_clickable.Y),
                    rect_clickable_label,
                    _enum_statsType == StatsType.Ranked ? Color.Gray : (_enum_CustomSettings == CustomSettings.TotalPlayers && _EditSettings) ? Color.Red : Color.White, 0, Vector2.Zero, scale_clickable, SpriteEffects.None, rot_rand);

                    // _TotalPlayers is shown as is, e.g. "PLAYERS: 4".
                    _font_Shortcut_20.DrawText("PLAYERS: " + _TotalPlayers,
                        new Vector2(x, pos_label_clickable.Y),
                        Fonts.Shortcut_20.FontStyle.Regular,
                        _enum_statsType == StatsType.Ranked ? Color.Gray : (_enum_CustomSettings == CustomSettings.TotalPlayers && _EditSettings) ? Color.Red : Color.White,
                    FontShared.Align.Left, standrardScale, 0.0f, depth);

                    pos_label_clickable.Y += setting_line_height;

                    //deal
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                    new Vector2(pos_label_clickable.X - offset_clickable.X, pos_label_clickable.Y - offset_clickable.Y),
                    rect_clickable_label,
                    _enum_statsType == StatsType.Ranked ? Color.Gray : (_enum_CustomSettings == CustomSettings.DealCards && _EditSettings) ? Color.Red : Color.White, 0, Vector2.Zero, scale_clickable, SpriteEffects.None, rot_rand);

                    // _CardsPerPlayer is shown as is, e.g. "DEAL CARDS: 7".
                    _font_Shortcut_20.DrawText("DEAL CARDS: " + _CardsPerPlayer,
                        new Vector2(x, pos_label_clickable.Y),
                        Fonts.Shortcut_20.FontStyle.Regular,
                        _enum_statsType == StatsType.Ranked ? Color.Gray : (_enum_CustomSettings == CustomSettings.DealCards && _EditSettings) ? Color.Red : Color.White,
                    FontShared.Align.Left, standrardScale, 0.0f, depth);

                    pos_label_clickable.Y += setting_line_height;

                    //timelimit
                    Shared.mSpriteBatch.Draw(_textures.m_Images,
                    new Vector2(pos_label_clickable.X - offset_clickable.X, pos_label_clickable.Y - offset_clickable.Y),
                    rect_clickable_label,
                    _enum_statsType == StatsType.Ranked ? Color.Gray : (_enum_CustomSettings == CustomSettings.TimeLimit && _EditSettings) ? Color.Red : Color.White, 0, Vector2.Zero, scale_clickable, SpriteEffects.None, rot_rand);

                    // A positive _RoundMinutes shows as e.g. "5 MINUTES"; zero or less shows
                    // "NONE".
                    _font_Shortcut_20.DrawText("ROUND TIME LIMIT: " + (_RoundMinutes > 0 ? _RoundMinutes + " MINUTES" : "NONE"),
                        new Vector2(x, pos_label_clickable.Y),
                        Fonts.Shortcut_20.FontStyle.Regular,
                        _enum_statsType == StatsType.Ranked ? Color.Gray : (_enum_CustomSettings == CustomSettings.TimeLimit && _EditSettings) ? Color.Red : Color.White,
                    FontShared.Align.Left, standrardScale, 0.0f, depth);

                    #region confirm or cancel

                    // Accept and Cancel sit 50 pixels below the last settings row, 140 pixels
                    // apart, replacing the status text while editing.
                    if (_EditSettings)
                    {
                        v2_pos_bottommenu = new Vector2(Shared.mBounds2D_SafeArea.Left + 30, pos_label_clickable.Y+50);
                        Draw_Button(
                             Buttons.A,
                             v2_pos_bottommenu,
                             "Accept");
                        v2_pos_bottommenu.X += 140;

                        Draw_Button(
                        Buttons.B,
                        v2_pos_bottommenu,
                        "Cancel");
                    }
                    else
                    {
                        //status text
                        if (_liveMatchCountDown_Started != TimeSpan.Zero)
                        {
                                // The countdown text appears only once more than 1000 has passed
                                // since _liveMatchCountDown_Started; a zero start time means no
                                // countdown is running.
                                if (Shared.SubtractTime(gameTime.TotalGameTime, _liveMatchCountDown_Started) > 1000)
                                {
                                    // The remainder is counted from 15000 and divided by 1000 for
                                    // the seconds shown; with 4200 elapsed that is 10800 / 1000.
                                    // This text replaces any waiting message set above.
                                    statusText = "The match will start in " + (15000 - Shared.SubtractTime(gameTime.TotalGameTime, _liveMatchCountDown_Started)) / 1000 + " seconds";
                                }
                        }

                        // The status text blinks with the shared counter: it is visible on 50 of
                        // every 61 frames and is skipped when empty.
                        if (statusText != "" && _pregameSignInSwitch<50)
                            _font_Accidental_Presidency_20.DrawText(statusText, new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, Shared.mBounds2D_Screen.Height * 0.72F), Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(1.2f, 1.3f), 0.0f, 0);
                    }
                    #endregion
                    #endregion

                    #endregion
                    #endregion


                }
            }
            catch (Exception e)
            {
                // Error.Write_Ex receives the exception; nothing is rethrown.
                Error.Write_Ex(e);

            }

            finally
            {
                // End runs even after an exception, so the Begin/End pair stays balanced and the
                // next frame's Begin does not fail.
                Shared.mSpriteBatch.End();
            }
        }        

        #endregion

        #endregion
    }
}
