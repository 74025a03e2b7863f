/*
 * Turns title-screen menu input into state changes and draws the dialog where local players join
 * before play. Each HandleSelection method acts on the current choice by setting the shared
 * session, lobby and stats enums, moving to another title menu, setting a dialog flag, queueing a
 * GameQueue entry or calling a session-creation routine. The SwitchSelection methods only move a
 * menu cursor and wrap it at the ends. Any method that needs a local player first sets
 * _showChooseLocalPlayers and stops there, leaving the chooser dialog to gather players before the
 * choice is made again. Every method catches its own exceptions and passes them to Error.Write_Ex,
 * so failures do not leave the method.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using SharedCode;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using FontShared;

namespace NORBETRO
{
    public partial class Main : SharedCode.GameBase
    {
        #region Music Constants


        #endregion

        #region HUD Constants


        #endregion



        #region Properties
        //CUSTOM TYPES
        #endregion

        //SCREENS

        //MENUS

        //**********************************
        //**********************************


        //**********************************
        //**********************************



#region TITLE SCREEN HANDLE SELECTION
        void HandleSelection_TitleScreen_GameType(GameTime gameTime)
        {
            // Acts on the highlighted top-level choice in Main._enum_GameType; only one branch
            // runs, and a value that matches no branch does nothing.
            try
            {
                // System link is set up as a network quick match with Custom stats; the forward
                // sound plays before the trial check, so it plays even when the feature turns out
                // to be blocked.
                if (Main._enum_GameType == GameType.SystemLink)
                {
                    Main._sound.Play("MenuForward");
                    // In trial mode the branch only raises the trial notice and leaves the
                    // session, lobby and menu state as it was.
                    if (Guide.IsTrialMode)
                    {
                        _ShowTrialFeatureDisabled = true;
                    }
                    else
                    {
                        // With no local player playing the chooser dialog is raised, but the menu
                        // still moves on, so the lobby menu opens behind the dialog.
                        if (IsAnyLocalPlayersPlaying() == false) _showChooseLocalPlayers = true;
                        Main._enum_lobbyAction = LobbyAction.QuickMatch;
                        Main._enum_sessionType = SessionType.network;
                        Main._enum_statsType = StatsType.Custom;
                        _enum_titleMenu = Main.TitleMenus.XboxLiveLobbyActionMenu;
                    }
		        }
		        else if (Main._enum_GameType == GameType.LocalGame)
		        {
                    // A local game defaults to Create, because the local lobby menu only offers
                    // Create and ViewStats (see SwitchSelection_TitleScreen_LobbyAction).
                    if (IsAnyLocalPlayersPlaying() == false) _showChooseLocalPlayers = true;
                    Main._enum_sessionType = SessionType.local;
                    Main._enum_lobbyAction = LobbyAction.Create;
                    _enum_titleMenu = Main.TitleMenus.LocalLobbyActionMenu;
                    Main._sound.Play("MenuForward");
                }
                else if (Main._enum_GameType == GameType.XboxLiveGame)
                {
                    // Unlike system link, the forward sound here is inside the non-trial branch,
                    // and _enum_statsType is left unchanged;
                    // HandleSelection_TitleScreen_LobbyAction sets it later.
                    if (Guide.IsTrialMode)
                    {
                        _ShowTrialFeatureDisabled = true;
                    }
                    else
                    {
                        if (IsAnyLocalPlayersPlaying() == false) _showChooseLocalPlayers = true;
                        Main._enum_lobbyAction = LobbyAction.QuickMatch;
                        Main._enum_sessionType = SessionType.network;
                        _enum_titleMenu = Main.TitleMenus.XboxLiveLobbyActionMenu;
                        Main._sound.Play("MenuForward");
                    }
                }
                else if (Main._enum_GameType == GameType.Tutorial)
                {
                    // The tutorial needs a player. Without one, the chooser opens with a flag set
                    // so that the dialog's close handling can start the tutorial; with one, a
                    // local match is created at once and no lobby menu is shown.
                    if (IsAnyLocalPlayersPlaying() == false)
                    {
                        _showChooseLocalPlayers = true;
                        // This flag is what tells the dialog's close path to start the tutorial
                        // instead of going back to this menu.
                        _showChooseLocalPlayers_StartTutorialOnClose = true;
                    }
                    else
                    {
                        // Session and stats types are set before NetworkSession_CreateLocalMatch,
                        // since that routine can read them.
                        Main._enum_sessionType = SessionType.local;
                        Main._enum_statsType = StatsType.Custom;
                        NetworkSession_CreateLocalMatch();
                        Main._sound.Play("MenuForward");
                    }
                }
                else if (Main._enum_GameType == GameType.Options)
                {
                    // Options only switches the visible menu; nothing is created.
                    _enum_titleMenu = Main.TitleMenus.OptionsMenu;
                    Main._sound.Play("MenuForward");
                }
                else if (Main._enum_GameType == GameType.ExitGame)
                {
                    // Exit is the XNA Game request to end the run loop; no sound is played here.
                    Exit();
                }
            }
            catch (Exception e)
            {
                // Any exception from sound, guide or session calls is logged and swallowed, so a
                // failed selection leaves whatever state was set before the failure.
                Error.Write_Ex(e);
            }
        }

        
        /// <summary>
        /// Acts on the highlighted Options entry. Controls, Directions and Credits only raise a
        /// flag that another screen reads; Sounds toggles music at once.
        /// </summary>
        void HandleSelection_TitleScreen_Options(GameTime gameTime)
        {
            try
            {
                // Each flag only opens its screen; nothing here clears it.
                if (_enum_GameOptions == GameOptions.Controls)
                {
                    _ShowControlsScreen = true;
                }
                else if (_enum_GameOptions == GameOptions.Directions)
                {
                    _ShowRulesScreen = true;
                }
                else if (_enum_GameOptions == GameOptions.Sounds)
                {
                    // The toggle flips _disableMusic first and then acts on the new value. For
                    // example, false becomes true and the music stops at once with
                    // AudioStopOptions.Immediate; pressing again makes it false and the intro
                    // track restarts from Sound_StartMusic.
                    _disableMusic = !_disableMusic;
                    if (_disableMusic)
                        Sound_StopMusic(AudioStopOptions.Immediate);
                    else
                        Sound_StartMusic(_music_introFile);
                }
                else if(_enum_GameOptions == GameOptions.Credits)
                {
                    _ShowCredits = true;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Confirms the difficulty picker by creating the session that matches
        /// Main._enum_sessionType; the chosen difficulty is read elsewhere.
        /// </summary>
        void HandleSelection_TitleScreen_RankedDifficulty(GameTime gameTime)
        {
            try
            {
                if (Main._enum_sessionType == SessionType.network)
                {
                    // For network play a "HaltButtonInput" entry is queued, timed from the current
                    // total game time with a seconds interval, before the Xbox Live session is
                    // created; the local path queues nothing.
                    _GameQueues.Add(new GameQueue("HaltButtonInput", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1));   
                    NetworkSession_CreateXboxLive();
                    Main._sound.Play("MenuForward");
                }
                else
                {
                    // Any session type other than network falls through to a local match.
                    NetworkSession_CreateLocalMatch();
                    Main._sound.Play("MenuForward");
                }
            }
            catch (Exception e)
            {
                // A failure while creating a session is logged here and the menu stays where it
                // was.
                Error.Write_Ex(e);
            }
        }
        
        //used for all modes, local, network, ranked, custom

        void HandleSelection_TitleScreen_LobbyAction(GameTime gameTime)
        {
            try
            {
                // Acts on the chosen lobby action. Create splits by game type, and every path but
                // ViewStats needs a playing local player first, raising the chooser dialog when
                // there is none.
                switch (_enum_lobbyAction)
                {
                    case LobbyAction.Create:
                        switch (_enum_GameType)
                        {
                            // System link creates a Custom-stats session. The HaltButtonInput
                            // entry is queued before the player check, so it is added even when
                            // the chooser dialog opens instead.
                            case GameType.SystemLink:
                                {
                                    _enum_statsType = StatsType.Custom;
                                    _GameQueues.Add(new GameQueue("HaltButtonInput", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1));
                                    if (IsAnyLocalPlayersPlaying() == false)
                                    {
                                        _showChooseLocalPlayers = true;
                                    }
                                    else
                                    {
                                        NetworkSession_CreateXboxLive();
                                        // SessionProperties_SaveBackup runs right after the
                                        // session is created, so the backup holds the properties
                                        // as they stand at creation.
                                        SessionProperties_SaveBackup();
                                        Main._sound.Play("MenuForward");
                                    }
                                }
                                break;
                            // Local and Xbox Live games share this case and both get Ranked stats;
                            // which session is created depends on _enum_sessionType, not on the
                            // game type.
                            case GameType.LocalGame:
                            case GameType.XboxLiveGame:
                                {
                                    _enum_statsType = StatsType.Ranked;
                                    if (IsAnyLocalPlayersPlaying() == false)
                                    {
                                        _showChooseLocalPlayers = true;
                                    }
                                    else
                                    {
                                        if (Main._enum_sessionType == SessionType.network)
                                        {
                                            // Only the network path queues HaltButtonInput,
                                            // matching
                                            // HandleSelection_TitleScreen_RankedDifficulty.
                                            _GameQueues.Add(new GameQueue("HaltButtonInput", gameTime.TotalGameTime, SharedCode.Shared.Interval.Seconds, 1, 1));
                                            NetworkSession_CreateXboxLive();
                                            SessionProperties_SaveBackup();
                                            Main._sound.Play("MenuForward");
                                        }
                                        else
                                        {
                                            NetworkSession_CreateLocalMatch();
                                            SessionProperties_SaveBackup();
                                            Main._sound.Play("MenuForward");
                                        }
                                    }
                                }
                                // Game types not listed in the inner switch do nothing on Create.
                                break;
                        }
                        break;
                    // Search does not join anything directly: it queues "Session_SearchAvailable"
                    // to run after 100 milliseconds and shows the searching screen, which the
                    // queue handling then drives.
                    case LobbyAction.Search:
                        if (IsAnyLocalPlayersPlaying() == false)
                        {
                            _showChooseLocalPlayers = true;
                        }
                        else
                        {
                            //Try to find a session to join
                            _GameQueues.Add(new GameQueue("Session_SearchAvailable", gameTime.TotalGameTime, SharedCode.Shared.Interval.Milliseconds, 100, 1));
                            // _ContinuousSearch is left unchanged here, while QuickMatch below
                            // clears it; that flag is the only difference between the two search
                            // paths.
                            _ShowSearching = true;
                            Main._sound.Play("MenuForward");
                        }
                        break;
                    case LobbyAction.QuickMatch:
                        if (IsAnyLocalPlayersPlaying() == false)
                        {
                            _showChooseLocalPlayers = true;
                        }
                        else
                        {
                            _GameQueues.Add(new GameQueue("Session_SearchAvailable", gameTime.TotalGameTime, SharedCode.Shared.Interval.Milliseconds, 100, 1));
                            // Clearing _ContinuousSearch after queueing is fine because the queued
                            // entry only runs 100 ms later, after this method has returned.
                            _ContinuousSearch = false;
                            _ShowSearching = true;
                            Main._sound.Play("MenuForward");
                            //Player wants to find a team and start playing
                        }
                        break;
                    // Viewing records is blocked in trial mode. Otherwise the records screen opens
                    // on DeathMatch with the first profile selected, whatever was chosen before.
                    case LobbyAction.ViewStats:
                        if (Guide.IsTrialMode)
                        {
                            _ShowTrialFeatureDisabled = true;
                        }
                        else
                        {
                            _enum_MatchType = MatchType.DeathMatch;
                            _ShowRecords_Pregame = true;
                            // Resetting the index to 0 keeps it within the current profile list,
                            // which may have shrunk since the screen was last open.
                            _rankedStats_SelectedProfileIndex = 0;
                            Main._sound.Play("MenuForward");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
#endregion

#region TITLE SCREEN SWITCH SELECTION

        /// <summary>
        /// Moves the top-level cursor one step through the GameType values and wraps: up from
        /// LocalGame goes to ExitGame, and down from ExitGame goes back to LocalGame.
        /// </summary>
        void SwitchSelection_TitleScreen_GameType(bool up)
        {
            try
            {
                Main._sound.Play("MenuClick2");
                if (up)
                {
                    // The step is plain arithmetic on the enum's values, so every value declared
                    // between LocalGame and ExitGame becomes a menu stop in declaration order.
                    if (Main._enum_GameType > Main.GameType.LocalGame)
		            {
			            Main._enum_GameType = Main._enum_GameType - 1;
		            }
		            else
		            {
			            Main._enum_GameType = GameType.ExitGame;
		            }
                }
                else //down
                {
                    // A value outside the LocalGame..ExitGame range is still stepped by one,
                    // because only the ends are checked.
                    if (Main._enum_GameType < Main.GameType.ExitGame)
		            {
			            Main._enum_GameType = Main._enum_GameType + 1;
		            }
		            else
		            {
			            Main._enum_GameType = GameType.LocalGame;
		            }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Moves the lobby-action cursor. Which actions can be reached depends on the current menu
        /// and game type, and the wrap ends change with them.
        /// </summary>
        void SwitchSelection_TitleScreen_LobbyAction(bool Left)
        {
            try
            {
                Main._sound.Play("MenuClick2");
                // On the local lobby menu only two actions exist, so any press toggles Create and
                // ViewStats and the Left flag is ignored.
                if (this._enum_titleMenu == TitleMenus.LocalLobbyActionMenu)
                {
                    if (Main._enum_lobbyAction == LobbyAction.Create)
                    {
                        Main._enum_lobbyAction = LobbyAction.ViewStats;
                    }
                    else
                    {
                        Main._enum_lobbyAction = LobbyAction.Create;
                    }
                }
                else if (Main._enum_GameType == GameType.SystemLink)
                {
                    // System link cycles QuickMatch..Search, so ViewStats can't be reached. For
                    // example, left from QuickMatch wraps to Search and right from Search wraps to
                    // QuickMatch.
                    if (Left)
                    {
                        if (Main._enum_lobbyAction > Main.LobbyAction.QuickMatch)
                        {
                            Main._enum_lobbyAction = Main._enum_lobbyAction - 1;
                        }
                        else
                        {
                            Main._enum_lobbyAction = Main.LobbyAction.Search;
                        }
                    }
                    else //right
                    {
                        if (Main._enum_lobbyAction < Main.LobbyAction.Search)
                        {
                            Main._enum_lobbyAction = Main._enum_lobbyAction + 1;
                        }
                        else
                        {
                            Main._enum_lobbyAction = Main.LobbyAction.QuickMatch;
                        }
                    }
                }
                else
                {
                    // Other network menus cycle the wider range QuickMatch..ViewStats, stepping
                    // through whatever values lie between them in the enum.
                    if (Left)
                    {
                        if (Main._enum_lobbyAction > Main.LobbyAction.QuickMatch)
                        {
                            Main._enum_lobbyAction = Main._enum_lobbyAction - 1;
                        }
                        else
                        {
                            Main._enum_lobbyAction = Main.LobbyAction.ViewStats;
                        }
                    }
                    else //right
                    {
                        // Right from ViewStats wraps to QuickMatch, so leaving the local menu with
                        // Create selected and arriving here still steps from Create's own value.
                        if (Main._enum_lobbyAction < Main.LobbyAction.ViewStats)
                        {
                            Main._enum_lobbyAction = Main._enum_lobbyAction + 1;
                        }
                        else
                        {
                            Main._enum_lobbyAction = Main.LobbyAction.QuickMatch;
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
        /// Moves the difficulty cursor over _enum_LastCardDifficulty from Newbie to Insane with
        /// wraparound, stepping through every value between them; left from Newbie goes to Insane.
        /// </summary>
        void SwitchSelection_TitleScreen_RankedDifficulty(bool Left)
        {
            try
            {
                Main._sound.Play("MenuClick2");
                if (Left)
                {
                    // The bounds are checked before stepping, so the value stays inside
                    // Newbie..Insane as long as it started there.
                    if (_enum_LastCardDifficulty > LastCardDifficulty.Newbie) //left
                    {
                        _enum_LastCardDifficulty = _enum_LastCardDifficulty - 1;
                    }
                    else
                    {
                        _enum_LastCardDifficulty = LastCardDifficulty.Insane;
                    }
                }
                else
                {
                    if (_enum_LastCardDifficulty < LastCardDifficulty.Insane) //right
                    {
                        _enum_LastCardDifficulty = _enum_LastCardDifficulty + 1;
                    }
                    else
                    {
                        _enum_LastCardDifficulty = LastCardDifficulty.Newbie;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Cycles the match type in a fixed order written out case by case, not by enum arithmetic,
        /// so the order does not depend on the enum's numeric values.
        /// </summary>
        void SwitchSelection_TitleScreen_MatchType(bool Up)
        {
            try
            {
                Main._sound.Play("MenuClick2");
                if (Up)
                {
                    // Up walks backward: DeathMatch wraps to HeadsUpEliminationMatch, which steps
                    // to HeadsUpMatch, and so on.
                    switch (_enum_MatchType)
                    {
                        case MatchType.DeathMatch:
                            _enum_MatchType = MatchType.HeadsUpEliminationMatch;
                            break;
                        case MatchType.EliminationMatch:
                            _enum_MatchType = MatchType.DeathMatch;
                            break;
                        case MatchType.TeamMatch:
                            _enum_MatchType = MatchType.EliminationMatch;
                            break;
                        case MatchType.TeamEliminationMatch:
                            _enum_MatchType = MatchType.TeamMatch;
                            break;
                        case MatchType.HeadsUpMatch:
                            _enum_MatchType = MatchType.TeamEliminationMatch;
                            break;
                        case MatchType.HeadsUpEliminationMatch:
                            _enum_MatchType = MatchType.HeadsUpMatch;
                            break;
                    }
                }
                else
                {
                    // Down walks DeathMatch, EliminationMatch, TeamMatch, TeamEliminationMatch,
                    // HeadsUpMatch, HeadsUpEliminationMatch, then back to DeathMatch. A value with
                    // no case is left unchanged and still plays the click.
                    switch (_enum_MatchType)
                    {
                        case MatchType.DeathMatch:
                            _enum_MatchType = MatchType.EliminationMatch;
                            break;
                        case MatchType.EliminationMatch:
                            _enum_MatchType = MatchType.TeamMatch;
                            break;
                        case MatchType.TeamMatch:
                            _enum_MatchType = MatchType.TeamEliminationMatch;
                            break;
                        case MatchType.TeamEliminationMatch:
                            _enum_MatchType = MatchType.HeadsUpMatch;
                            break;
                        case MatchType.HeadsUpMatch:
                            _enum_MatchType = MatchType.HeadsUpEliminationMatch;
                            break;
                        case MatchType.HeadsUpEliminationMatch:
                            _enum_MatchType = MatchType.DeathMatch;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Cycles the Options cursor over Controls, Directions, Sounds and Credits with explicit
        /// cases; up from Controls wraps to Credits and down from Credits wraps to Controls.
        /// </summary>
        void SwitchSelection_TitleScreen_Options(bool Up)
        {
            try
            {
                Main._sound.Play("MenuClick2");
                if (Up)
                {
                    switch (_enum_GameOptions)
                    {
                        case Main.GameOptions.Controls:
                            _enum_GameOptions = Main.GameOptions.Credits;
                            break;
                        case Main.GameOptions.Directions:
                            _enum_GameOptions = Main.GameOptions.Controls;
                            break;
                        case Main.GameOptions.Sounds:
                            _enum_GameOptions = Main.GameOptions.Directions;
                            break;
                        case Main.GameOptions.Credits:
                            _enum_GameOptions = Main.GameOptions.Sounds;
                            break;
                    }
                }
                else
                {
                    switch (_enum_GameOptions)
                    {
                        case Main.GameOptions.Controls:
                            _enum_GameOptions = Main.GameOptions.Directions;
                            break;
                        case Main.GameOptions.Directions:
                            _enum_GameOptions = Main.GameOptions.Sounds;
                            break;
                        case Main.GameOptions.Sounds:
                            _enum_GameOptions = Main.GameOptions.Credits;
                            break;
                        case Main.GameOptions.Credits:
                            _enum_GameOptions = Main.GameOptions.Controls;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
#endregion

#region DIALOG BOX CHOOSE LOCAL PLAYERS

        private Texture2D _chooseLocalPlayers_BlankProfileImage;

        /// <summary>
        /// Draws the choose-players dialog each frame: three black bars edged with 2-pixel white
        /// rules, a title, one picture per signed-in gamer with join or leave prompts, and the X
        /// and A buttons. Begin is called inside the try and End in finally, so the sprite batch is
        /// closed even when drawing throws.
        /// </summary>
        void DrawDialog_ChooseLocalPlayers()
        {
            try
            {
                //BACKGROUND AND TITLE
                Shared.mSpriteBatch.Begin();

                    //BACKGROUND
                    DrawBackground_Scrolling(true);

                    //TITLE
                    Vector2 vTitlePosition = new Vector2(0, Shared.mBounds2D_Screen.Height * 0.22f);
                    // Alpha 255 gives opaque white, so the bar and rule textures are drawn with no
                    // tint.
                    Color pBackgroundColor = new Color(Color.White, 255);
                    // Bar sizes are fractions of the screen height. At 720 pixels the title bar
                    // starts at 158 and is 61 tall, the body starts at 230 and is 252 tall, and
                    // the footer starts at 493 and is 54 tall.
                    int nBackgroundHeight_Title = (int)(Shared.mBounds2D_Screen.Height * 0.085f);
                    int nBackgroundHeight_Body = (int)(Shared.mBounds2D_Screen.Height * 0.35f);
                    int nBackgroundHeight_Footer = (int)(Shared.mBounds2D_Screen.Height * 0.075f);

                    //BACKGROUND (BLACK)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)vTitlePosition.Y, Shared.mBounds2D_Screen.Width, nBackgroundHeight_Title),
                        ImageRectangles.NYN_Images.BlackBar, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);

                    //HORIZONTAL RULE (TOP - WHITE)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)vTitlePosition.Y, Shared.mBounds2D_Screen.Width, 2),
                        ImageRectangles.NYN_Images.horizontalRule, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);

                    //HORIZONTAL RULE (BOTTOM - WHITE)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)vTitlePosition.Y + nBackgroundHeight_Title, Shared.mBounds2D_Screen.Width, 2),
                        ImageRectangles.NYN_Images.horizontalRule, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);


                    //BACKGROUND BODY (BLACK)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)(vTitlePosition.Y + Shared.mBounds2D_Screen.Height * 0.1f), Shared.mBounds2D_Screen.Width, nBackgroundHeight_Body),
                        ImageRectangles.NYN_Images.BlackBar, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);

                    //HORIZONTAL RULE (TOP - WHITE)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)(vTitlePosition.Y + Shared.mBounds2D_Screen.Height * 0.1f), Shared.mBounds2D_Screen.Width, 2),
                        ImageRectangles.NYN_Images.horizontalRule, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);

                    //HORIZONTAL RULE (BOTTOM - WHITE)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)(vTitlePosition.Y + Shared.mBounds2D_Screen.Height * 0.1f) + nBackgroundHeight_Body, Shared.mBounds2D_Screen.Width, 2),
                        ImageRectangles.NYN_Images.horizontalRule, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);


                    //BACKGROUND FOOTER (BLACK)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)(vTitlePosition.Y + (nBackgroundHeight_Body + Shared.mBounds2D_Screen.Height * 0.115f)), Shared.mBounds2D_Screen.Width, nBackgroundHeight_Footer),
                        ImageRectangles.NYN_Images.BlackBar, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);

                    //HORIZONTAL RULE (TOP - WHITE)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)(vTitlePosition.Y + (nBackgroundHeight_Body + Shared.mBounds2D_Screen.Height * 0.115f)), Shared.mBounds2D_Screen.Width, 2),
                        ImageRectangles.NYN_Images.horizontalRule, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);

                    //HORIZONTAL RULE (BOTTOM - WHITE)
                    Shared.mSpriteBatch.Draw(
                        _textures.m_Images,
                        new Rectangle(0, (int)(vTitlePosition.Y + (nBackgroundHeight_Body + Shared.mBounds2D_Screen.Height * 0.115f)) + nBackgroundHeight_Footer, Shared.mBounds2D_Screen.Width, 2),
                        ImageRectangles.NYN_Images.horizontalRule, pBackgroundColor, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);


                //TEXT
                if (_pregameSignInSwitch < 60)
                {
                    // The counter runs 0..60 and then resets, one step per draw call, so the blink
                    // rate follows the frame rate and not elapsed time.
                    _pregameSignInSwitch++;
                }
                else
                {
                    // The reset makes a 61-frame cycle; "PRESS START TO JOIN" shows while the
                    // counter is under 30.
                    _pregameSignInSwitch = 0;
                }

                // Shared depth for the dialog text, just in front of the 0.5 used for the bars.
                float fTextDepth = 0.49f;
                Vector2 vTextPosition;
                Vector2 fTextScale = new Vector2(1.5f, 1.5f);

                // Each profile picture is drawn at 2.9 times its size with 20 pixels between
                // pictures.
                Vector2 vImageScale_Profile = new Vector2(2.9f);
                int nProfileSpacing = 20;

                vTextPosition = vTitlePosition;
                // The title text sits 10 pixels below the top of the title bar.
                vTextPosition.Y += 10;

                //Title
                _font_Shortcut_20.DrawText("CHOOSE PLAYERS", new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, vTextPosition.Y), Fonts.Shortcut_20.FontStyle.Regular, Color.White, Align.Center, fTextScale, 0f, fTextDepth);

                //Profiles
                int gamersCount = Globals.SignedInGamers.Count;
                // With no signed-in gamers nothing below the title is drawn, including the
                // buttons.
                if (gamersCount > 0)
                {
                    object tag = Globals.SignedInGamers[0].Tag;
                    // The first gamer's picture, or the blank image, sets the width used to center
                    // the whole row.
                    Texture2D profileImage_start = (tag as Player).m_picture;

                    // The ??= pattern creates the blank texture only the first time and stores it
                    // in the field for later frames.
                    if (profileImage_start == null)
                        profileImage_start = _chooseLocalPlayers_BlankProfileImage ?? (_chooseLocalPlayers_BlankProfileImage = new Texture2D(base.GraphicsDevice, ImageRectangles.NYN_Images.CPUIcon.Width, ImageRectangles.NYN_Images.CPUIcon.Height));

                //****************************

                    float x = gamersCount * (profileImage_start.Width * vImageScale_Profile.X) + (gamersCount - 1) * nProfileSpacing;
                    // The row width is count × scaled width + (count − 1) × spacing. For example,
                    // two 64-pixel pictures give 2 × 185.6 + 20 = 391.2, so on a 1280-wide screen
                    // the first picture starts at 640 − 195.6 = 444.4.
                    x = (Shared.mBounds2D_Screen.Width * 0.5f) - (x * 0.5f);


                    //draw local signed in players
                    //draw PRESS START if the player did NOT sign in
                    nBackgroundHeight_Body += 18;
                    // profileImage carries over between loop passes, so a gamer without a picture
                    // is drawn with the previous gamer's image, starting from profileImage_start.
                    Texture2D profileImage = profileImage_start;
                    foreach (SignedInGamer signInPlayer in Globals.SignedInGamers)
                    {
                        // Only a non-null picture replaces the carried image.
                        if ((signInPlayer.Tag as Player).m_picture != null)
                            profileImage = (signInPlayer.Tag as Player).m_picture;

                        // Players not yet playing are tinted gray and playing ones white. The body
                        // height, now increased by 18, is used as the vertical position of the
                        // pictures.
                        Shared.mSpriteBatch.Draw(profileImage,
                            new Vector2(x, nBackgroundHeight_Body),
                            new Rectangle(0, 0, profileImage.Width, profileImage.Height),
                            (signInPlayer.Tag as Player).m_isPlaying ? Color.White : Color.Gray, 0f, new Vector2(0, 0),
                            vImageScale_Profile, SpriteEffects.None, 0f);

                       
                        // Non-playing players get a blinking join prompt centered on their
                        // picture.
                        if ((signInPlayer.Tag as Player).m_isPlaying == false)
                        {
                            if (_pregameSignInSwitch < 30)
                            {
                                // Shown only in the first half of the 61-frame cycle, which makes
                                // the prompt blink.
                                _font_Accidental_Presidency_20.DrawText("PRESS START TO JOIN", new Vector2(x + ((profileImage.Width * vImageScale_Profile.X) * 0.5f), nBackgroundHeight_Body + ((profileImage.Height * vImageScale_Profile.Y) * 0.5f)), Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, Align.Center, new Vector2(0.8f));
                            }
                        }
                        else
                        {
                            // Playing players get a steady leave prompt 25 pixels above the
                            // picture.
                            _font_Accidental_Presidency_20.DrawText("PRESS BACK TO LEAVE", new Vector2(x + ((profileImage.Width * vImageScale_Profile.X) * 0.5f), nBackgroundHeight_Body - 25), Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, Align.Center, new Vector2(0.71f));
                        }

                        //HUB_NAME AND SECONDARY INFORMATION
                        //draw centered y pos_y below profile ACCORDING to players font_Accidental_Presidency_20.FontStyle.
                        _font_Accidental_Presidency_20.DrawText(signInPlayer.Gamertag, new Vector2(x + (profileImage.Width * vImageScale_Profile.X * 0.5f), nBackgroundHeight_Body + (profileImage.Height * vImageScale_Profile.Y) + 2), Fonts.Accidental_Presidency_20.FontStyle.Regular, ((signInPlayer.Tag as Player).m_isPlaying == false ? Color.Gray : Color.White), Align.Center, new Vector2(_hudYPosition_Min));

                        // Advances by one scaled picture width plus the spacing, which matches the
                        // centering sum above, so a row built from same-width pictures stays
                        // centered.
                        x += (profileImage.Width * vImageScale_Profile.X) + nProfileSpacing;
                    }

                    //signin and ACCEPT button
                    Vector2 vButton = new Vector2(Shared.mBounds2D_Screen.Width * 0.30f, vTitlePosition.Y + (nBackgroundHeight_Body + Shared.mBounds2D_Screen.Height * 0.11f));
                    Draw_Button(Buttons.X, vButton, "SIGN IN PROFILES", Color.White);

                    // The ACCEPT button is placed a fixed 300 pixels to the right of the sign-in
                    // button, whatever the screen width.
                    vButton.X += 300;
                    // ACCEPT is gray until at least one local player is playing, which matches the
                    // check the selection handlers use before going on.
                    Draw_Button(Buttons.A, vButton, "ACCEPT", (IsAnyLocalPlayersPlaying() ? Color.White : Color.Gray));
                }
            }
            catch (Exception e)
            {
                // Drawing errors are logged rather than thrown, so one bad frame doesn't stop the
                // game loop.
                Error.Write_Ex(e);
            }
            finally
            {
                // Every Begin in this method is matched by this End, even when drawing throws.
                Shared.mSpriteBatch.End();
            }
        }
#endregion
    }
}
