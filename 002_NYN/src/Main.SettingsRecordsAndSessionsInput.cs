/*
 * Handles player-one gamepad input for three menus and draws three wait screens. The menus are the
 * match settings rows, the pregame player records page and the list of found network sessions. The
 * wait screens are loading, searching and joining, and the file also supplies display names for
 * the current match type, stats type and difficulty. Each input handler returns early while the
 * Guide overlay is visible and acts on at most one button per call through an else-if chain. The
 * handlers change shared fields that the draw code reads later. Searching and joining are not run
 * here but added to _GameQueues by name.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Fonts;
using FontShared;
using EZFX;
using SharedCode;
using Shared = SharedCode.Shared;


namespace NORBETRO
{
   public partial class Main : SharedCode.GameBase  {

	  #region Methods

	  #region User Input

	  /// <summary>
	  /// Up/Down moves the highlighted row in _enum_CustomSettings and Left/Right changes that
	  /// row's value. Ranked stats limit which rows can be reached.
	  /// </summary>
	  protected void HandleInput_GameSettings(GameTime gameTime){
		 if(Guide.IsVisible)
			return;

		 try{
			if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp) || _State_PlayerOne.IsButtonPressed(Buttons.DPadUp)){
			   if(_enum_statsType == StatsType.Ranked){
				  if(_enum_GameType == GameType.SystemLink){
					 // Under Ranked with SystemLink, only the LastCardDifficulty and MatchType
					 // rows are reachable, so Up and Down both just toggle between them.
					 if(_enum_CustomSettings == CustomSettings.LastCardDifficulty)
						_enum_CustomSettings = CustomSettings.MatchType;
					 else
						_enum_CustomSettings = CustomSettings.LastCardDifficulty;
				  }
				  else{
					 // Under Ranked without SystemLink, Up cycles LastCardDifficulty -> MatchType
					 // -> StatsType -> LastCardDifficulty, and any other current row lands on
					 // LastCardDifficulty.
					 if(_enum_CustomSettings == CustomSettings.LastCardDifficulty)
						_enum_CustomSettings = CustomSettings.MatchType;
					 else if(_enum_CustomSettings == CustomSettings.MatchType)
						_enum_CustomSettings = CustomSettings.StatsType;
					 else
						_enum_CustomSettings = CustomSettings.LastCardDifficulty;
				  }

				  _sound.Play("MenuClick2");
			   }
			   else if((int)_enum_CustomSettings > (_enum_GameType == GameType.SystemLink ? 1 : 0)){
				  _enum_CustomSettings = (CustomSettings)Enum.ToObject(typeof(CustomSettings), (int)_enum_CustomSettings - 1);
				  _sound.Play("MenuClick2");
			   }
			   else{
				  _enum_CustomSettings = CustomSettings.TimeLimit;
				  _sound.Play("MenuClick2");
			   }
			}
			else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown) || _State_PlayerOne.IsButtonPressed(Buttons.DPadDown)){
			   if(_enum_statsType == StatsType.Ranked){
				  if(_enum_GameType == GameType.SystemLink){
					 if(_enum_CustomSettings == CustomSettings.LastCardDifficulty)
						_enum_CustomSettings = CustomSettings.MatchType;
					 else
						_enum_CustomSettings = CustomSettings.LastCardDifficulty;
				  }
				  else{
					 // Down runs the Ranked cycle in reverse: StatsType -> MatchType ->
					 // LastCardDifficulty -> StatsType.
					 if(_enum_CustomSettings == CustomSettings.StatsType)
						_enum_CustomSettings = CustomSettings.MatchType;
					 else if(_enum_CustomSettings == CustomSettings.MatchType)
						_enum_CustomSettings = CustomSettings.LastCardDifficulty;
					 else
						_enum_CustomSettings = CustomSettings.StatsType;
				  }

				  _sound.Play("MenuClick2");
			   }
			   else if((int)_enum_CustomSettings < (int)CustomSettings.TimeLimit){
				  _enum_CustomSettings = (CustomSettings)Enum.ToObject(typeof(CustomSettings), (int)_enum_CustomSettings+1);
				  _sound.Play("MenuClick2");
			   }
			   else{
				  _enum_CustomSettings = _enum_GameType == GameType.SystemLink ? CustomSettings.MatchType : CustomSettings.StatsType;
				  _sound.Play("MenuClick2");
			   }
			}
			else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.DPadLeft)){
			   switch(_enum_CustomSettings){
				  case CustomSettings.StatsType: {
						// Switching back to Ranked restores the fixed defaults (8 players, 7
						// cards, 5 minutes), so Ranked never keeps custom values. Switching to
						// Custom on Right keeps the current values.
						if(_enum_statsType == StatsType.Custom){
						   _enum_statsType = StatsType.Ranked;
						   ResetDefaultSettings();
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.MatchType: {
						// Match types run DeathMatch, Elimination, TeamMatch, TeamElimination,
						// HeadsUp, HeadsUpElimination. Left stops at DeathMatch, which is also the
						// only case with no sound.
						if(_enum_MatchType != MatchType.DeathMatch)
						   _sound.Play("Skip");

						switch(_enum_MatchType){
						   case MatchType.EliminationMatch: {
								 _enum_MatchType = MatchType.DeathMatch;
								 break;
							  }
						   case MatchType.TeamMatch: {
								 _enum_MatchType = MatchType.EliminationMatch;
								 break;
							  }
						   case MatchType.TeamEliminationMatch: {
								 _enum_MatchType = MatchType.TeamMatch;

								 // Team modes need an even player count, so entering one bumps an
								 // odd total up by one, e.g. 7 becomes 8.
								 if(_TotalPlayers % 2 != 0)
									_TotalPlayers++;

								 break;
							  }
						   case MatchType.HeadsUpMatch: {
								 _enum_MatchType = MatchType.TeamEliminationMatch;

								 if(_TotalPlayers % 2 != 0)
									_TotalPlayers++;

								 break;
							  }
						   case MatchType.HeadsUpEliminationMatch:{
								 _enum_MatchType = MatchType.HeadsUpMatch;
								 break;
							  }
						}

						break;
					 }
				  case CustomSettings.TotalPlayers: {
						// The lower bound is the number of signed-in gamers. It is doubled in team
						// modes and replaced by the session's gamer count while a network session
						// exists.
						int minimumPlayers = Globals.SignedInGamers.Count;

						if(_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
						   minimumPlayers = Globals.SignedInGamers.Count * 2;
						if(_networkHelper.NetworkSession != null)
						   minimumPlayers = _networkHelper.NetworkSession.AllGamers.Count;

						// In team modes the count drops by two but never below 4. For example,
						// with 2 signed-in gamers the minimum is 4, so 8 -> 6 -> 4 and then stops.
						if(_TotalPlayers > 3 && (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)){
						   if(_TotalPlayers > 4 && _TotalPlayers > minimumPlayers){
							  _TotalPlayers = _TotalPlayers - 2;
							  _sound.Play("Skip");
						   }
						}
						else if(_TotalPlayers > 3 && _TotalPlayers > minimumPlayers){
						   _TotalPlayers--;
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.DealCards: {
						// Cards dealt per player stay within 2..10.
						if(_CardsPerPlayer > 2){
						   _CardsPerPlayer--;
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.LastCardDifficulty: {
						// Difficulty steps down by enum value and stops at Off without wrapping.
						if(_enum_LastCardDifficulty > LastCardDifficulty.Off){
						   _enum_LastCardDifficulty = (LastCardDifficulty)Enum.ToObject(typeof(LastCardDifficulty), (int)_enum_LastCardDifficulty-1);
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.TimeLimit: {
						// The time limit steps 15 -> 10 -> 5 -> 0. Any other positive value drops
						// straight to 0, e.g. 7 becomes 0.
						if(_RoundMinutes == 15){
						   _RoundMinutes = 10;
						   _sound.Play("Skip");
						}
						else if(_RoundMinutes == 10){
						   _RoundMinutes = 5;
						   _sound.Play("Skip");
						}
						else if(_RoundMinutes > 0){
						   _RoundMinutes = 0;
						   _sound.Play("Skip");
						}

						break;
					 }
			   }
			}
			else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.DPadRight)){
			   switch(_enum_CustomSettings){
				  case CustomSettings.StatsType: {
						if(_enum_statsType == StatsType.Ranked){
						   _enum_statsType = StatsType.Custom;
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.MatchType: {
						// Right stops at HeadsUpEliminationMatch, the only case with no sound.
						// Otherwise this is the reverse of the Left order.
						if(_enum_MatchType != MatchType.HeadsUpEliminationMatch)
						   _sound.Play("Skip");

						switch(_enum_MatchType){
						   case MatchType.DeathMatch: {
								 _enum_MatchType = MatchType.EliminationMatch;
								 break;
							  }
						   case MatchType.EliminationMatch: {
								 _enum_MatchType = MatchType.TeamMatch;

								 // Both moves into a team mode make the total even, as on Left.
								 if(_TotalPlayers % 2 != 0)
									_TotalPlayers++;

								 break;
							  }
						   case MatchType.TeamMatch: {
								 _enum_MatchType = MatchType.TeamEliminationMatch;

								 if(_TotalPlayers % 2 != 0)
									_TotalPlayers++;

								 break;
							  }
						   case MatchType.TeamEliminationMatch: {
								 _enum_MatchType = MatchType.HeadsUpMatch;
								 break;
							  }
						   case MatchType.HeadsUpMatch: {
								 _enum_MatchType = MatchType.HeadsUpEliminationMatch;
								 break;
							  }
						}

						break;
					 }
				  case CustomSettings.TotalPlayers: {
						// The total is capped at 8. Team modes add two at a time so an even count
						// stays even, e.g. 6 becomes 8.
						if(_TotalPlayers < 8){
						   if(_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
							  _TotalPlayers = _TotalPlayers + 2;
						   else
							  _TotalPlayers++;

						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.DealCards: {
						if(_CardsPerPlayer < 10){
						   _CardsPerPlayer++;
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.LastCardDifficulty: {
						// Difficulty steps up by enum value and stops at Insane without wrapping.
						if(_enum_LastCardDifficulty < LastCardDifficulty.Insane){
						   _enum_LastCardDifficulty = (LastCardDifficulty)Enum.ToObject(typeof(LastCardDifficulty), (int)_enum_LastCardDifficulty+1);
						   _sound.Play("Skip");
						}

						break;
					 }
				  case CustomSettings.TimeLimit: {
						// The time limit steps 0 -> 5 -> 10. Any other value below 15 jumps to 15,
						// e.g. 7 becomes 15. At 15 nothing changes.
						if(_RoundMinutes == 0){
						   _RoundMinutes = 5;
						   _sound.Play("Skip");
						}
						else if(_RoundMinutes == 5){
						   _RoundMinutes = 10;
						   _sound.Play("Skip");
						}
						else if(_RoundMinutes < 15){
						   _RoundMinutes = 15;
						   _sound.Play("Skip");
						}

						break;
					 }
			   }
			}
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
	  }

	  /// <summary>
	  /// Sets the Ranked defaults. It is called when StatsType is switched from Custom back to
	  /// Ranked.
	  /// </summary>
	  private void ResetDefaultSettings(){
		 try{
			_TotalPlayers = 8;
			_CardsPerPlayer = 7;
			_RoundMinutes = 5;
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
	  }


	  /// <summary>
	  /// Runs in two modes. With no _rankedStats_PlayerObject it is a profile picker. Once a
	  /// profile is loaded, it browses that profile's records by difficulty and match type.
	  /// </summary>
	  protected void HandleInput_PlayerRecords_Pregame(GameTime gameTime){
		 if(Guide.IsVisible)
			return;

		 try{
			if(_rankedStats_PlayerObject == null){
			   if(_State_PlayerOne.IsButtonPressed(Buttons.B)){
				  _ShowRecords_Pregame = false;
				  _sound.Play("MenuBack");
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.A)){
				  // A only builds a player when the index points at a signed-in gamer. The forward
				  // sound plays either way.
				  if(Globals.SignedInGamers.Count > _rankedStats_SelectedProfileIndex &&_rankedStats_SelectedProfileIndex > -1){
					 _rankedStats_PlayerObject = new Player(false, 0);

					 _rankedStats_PlayerObject.m_name = ((Gamer)Globals.SignedInGamers[_rankedStats_SelectedProfileIndex]).Gamertag;

					 // If reading the gamer picture throws, the blank texture is used instead, so
					 // the player always has a picture.
					 try{
						_rankedStats_PlayerObject.m_picture = ((Gamer)Globals.SignedInGamers[_rankedStats_SelectedProfileIndex]).GetProfile().GamerPicture;
					 }
					 catch{
						_rankedStats_PlayerObject.m_picture = _textures.m_blankTexture;
					 }

					 // Stats are loaded only when a storage device has been chosen. Without one
					 // the player keeps whatever new Player(false, 0) starts with.
					 if(_storageDevice != null)
						_rankedStats_PlayerObject.ProfileStats_Load(_storageDevice);
				  }

				  _sound.Play("MenuForward");
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.DPadLeft)){
				  // Left and Right wrap around the signed-in gamers. With one gamer or none, the
				  // index is forced to 0 silently.
				  if(Globals.SignedInGamers.Count > 1){
					 if(_rankedStats_SelectedProfileIndex > 0)
						_rankedStats_SelectedProfileIndex--;
					 else
						_rankedStats_SelectedProfileIndex = Globals.SignedInGamers.Count - 1;

					 _sound.Play("MenuClick2");
				  }
				  else
					 _rankedStats_SelectedProfileIndex = 0;
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.DPadRight)){
				  if(Globals.SignedInGamers.Count > 1){
					 if(_rankedStats_SelectedProfileIndex < Globals.SignedInGamers.Count - 1)
						_rankedStats_SelectedProfileIndex++;
					 else
						_rankedStats_SelectedProfileIndex = 0;

					 _sound.Play("MenuClick2");
				  }
				  else
					 _rankedStats_SelectedProfileIndex = 0;
			   }
			}
			else{
			   if(_State_PlayerOne.IsButtonPressed(Buttons.B)){
				  // Backing out drops the loaded player and resets the browse selection to
				  // DeathMatch and Normal, so the next profile opens at that view.
				  _rankedStats_PlayerObject = null;
				  _enum_MatchType = MatchType.DeathMatch;
				  _enum_LastCardDifficulty = LastCardDifficulty.Normal;
				  _sound.Play("MenuBack");
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickLeft) || _State_PlayerOne.IsButtonPressed(Buttons.DPadLeft)){
				  // Left from any value at or below 1 jumps to Insane instead of stepping down, so
				  // stepping left never selects value 0. Right wraps from Insane to Newbie.
				  if((int)_enum_LastCardDifficulty > 1)
					 _enum_LastCardDifficulty = (LastCardDifficulty)Enum.ToObject(typeof(LastCardDifficulty), (int)_enum_LastCardDifficulty-1);
				  else
					 _enum_LastCardDifficulty = LastCardDifficulty.Insane;

				  // The reload runs after the selection has changed, so it sees the new
				  // difficulty. The same order holds in the three branches below.
				  if(_storageDevice != null)
					 _rankedStats_PlayerObject.ProfileStats_Load(_storageDevice);

				  _sound.Play("PageTurn");
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickRight) || _State_PlayerOne.IsButtonPressed(Buttons.DPadRight)){
				  if((int)_enum_LastCardDifficulty < (int)LastCardDifficulty.Insane)
					 _enum_LastCardDifficulty = (LastCardDifficulty)Enum.ToObject(typeof(LastCardDifficulty), (int)_enum_LastCardDifficulty+1);
				  else
					 _enum_LastCardDifficulty = LastCardDifficulty.Newbie;

				  if(_storageDevice != null)
					 _rankedStats_PlayerObject.ProfileStats_Load(_storageDevice);

				  _sound.Play("PageTurn");
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp) || _State_PlayerOne.IsButtonPressed(Buttons.DPadUp)){
				  // Match type wraps in both directions, from DeathMatch up to
				  // HeadsUpEliminationMatch and back.
				  if((int)_enum_MatchType > 0)
					 _enum_MatchType = (MatchType)Enum.ToObject(typeof(MatchType), (int)_enum_MatchType-1);
				  else
					 _enum_MatchType = MatchType.HeadsUpEliminationMatch;

				  if(_storageDevice != null)
					 _rankedStats_PlayerObject.ProfileStats_Load(_storageDevice);

				  _sound.Play("PageTurn");
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown) || _State_PlayerOne.IsButtonPressed(Buttons.DPadDown)){
				  if((int)_enum_MatchType < (int)MatchType.HeadsUpEliminationMatch)
					 _enum_MatchType = (MatchType)Enum.ToObject(typeof(MatchType), (int)_enum_MatchType+1);
				  else
					 _enum_MatchType = MatchType.DeathMatch;

				  if(_storageDevice != null)
					 _rankedStats_PlayerObject.ProfileStats_Load(_storageDevice);

				  _sound.Play("PageTurn");
			   }
			}
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
	  }

	  /// <summary>
	  /// The "session unavailable" message takes priority and only accepts B. While a join is in
	  /// progress, input is ignored.
	  /// </summary>
	  protected void HandleInput_AvailableSessions(GameTime gameTime){
		 if(Guide.IsVisible)
			return;

		 try{
			if(_ShowSessionUnavailable){
			   if(_State_PlayerOne.IsButtonPressed(Buttons.B)){
				  _ShowSessionUnavailable = false;

				  // Dismissing the message also disposes and clears the session list, so nothing
				  // stale is left to pick.
				  _networkHelper.AvailableSessions.Dispose();
				  _networkHelper.AvailableSessions = null;

				  _sound.Play("MenuBack");
			   }
			}
			else if(!_ShowJoining){
			   // Computed once before the button checks so the two A branches below can split on
			   // it: create a session when none exist, join when some do.
			   var noSessionsFound = _networkHelper.AvailableSessions == null || _networkHelper.AvailableSessions.Count <= 0;

			   // Down moves to the next session below that has an open public slot. If none
			   // exists, the selection stays put. Up does the same upwards.
			   if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown)){
				  if(_selectedSessionIndex < _networkHelper.AvailableSessions.Count - 1)
					 for(int i = _selectedSessionIndex+1; i < _networkHelper.AvailableSessions.Count; i++)
						if(_networkHelper.AvailableSessions[i].OpenPublicGamerSlots > 0){
						   _selectedSessionIndex = i;
						   break;
						}
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) || _State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp)){
				  if(_selectedSessionIndex > 0)
					 for(int i = _selectedSessionIndex-1; i >= 0; i--)
						if(_networkHelper.AvailableSessions[i].OpenPublicGamerSlots > 0){
						   _selectedSessionIndex = i;
						   break;
						}
			   }
			   else if(_State_PlayerOne.IsButtonPressed(Buttons.Y)){
				  // Y throws away the current list and queues a fresh search, showing the
				  // searching screen until the queued entry runs.
				  _networkHelper.AvailableSessions.Dispose();
				  _networkHelper.AvailableSessions = null;

				  _GameQueues.Add(new GameQueue("Session_SearchAvailable", gameTime.TotalGameTime, Shared.Interval.Milliseconds, 100, 1));
				  _ShowSearching = true;
			   }
				else if(_State_PlayerOne.IsButtonPressed(Buttons.A) && noSessionsFound){
				   // The list is disposed only if it exists. It is then cleared before a
				   // HaltButtonInput entry is queued and an Xbox Live session is created.
				   if(_networkHelper.AvailableSessions != null)
					  _networkHelper.AvailableSessions.Dispose();
				   _networkHelper.AvailableSessions = null;

				   _GameQueues.Add(new GameQueue("HaltButtonInput", gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
				   NetworkSession_CreateXboxLive();
				}
				else if(_State_PlayerOne.IsButtonPressed(Buttons.A) && !noSessionsFound){
				   // Joining is deferred to a queued entry, with _blackBarAlpha passed as one of
				   // its values. _ShowJoining blocks further input here meanwhile.
				   _ShowJoining = true;

				   _GameQueues.Add(new GameQueue("NetworkSession_JoinSelectedSession", gameTime.TotalGameTime, Shared.Interval.Milliseconds, _blackBarAlpha, 1));
				}
				else if(_State_PlayerOne.IsButtonPressed(Buttons.B)){
				   // B resets the network helper first, then disposes and clears the session list.
				   _networkHelper.Reset();

				   _networkHelper.AvailableSessions.Dispose();
				   _networkHelper.AvailableSessions = null;

				   _sound.Play("MenuBack");
			   }
			}
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
	  }
	  #endregion
	  #region Draw

	  /// <summary>
	  /// _loadingScreenSwitch counts 0..60 and wraps, giving a 61-call cycle that drives the dots.
	  /// </summary>
	  private void DrawScreen_Loading(){
		 try{
			if(_loadingScreenSwitch < 60)
			   _loadingScreenSwitch++;
			else
			   _loadingScreenSwitch = 0;

			Shared.mSpriteBatch.Begin();

			DrawBackground_Scrolling(true);

			var text = "";
			// 0-19 shows one dot, 20-39 two and 40-60 three.
			if(_loadingScreenSwitch < 20)
			   text = ".";
			else if(_loadingScreenSwitch < 40)
			   text = "..";
			else
			   text = "...";

			// X is centered using the width of "LOADING.." at scale 2 and the text is
			// left-aligned. The word therefore stays still while the dots after it change.
			_font_Shortcut_20.DrawText("LOADING" + text, new Vector2(Shared.mBounds2D_Screen.Center.X - (_font_Shortcut_20.MeasureText("LOADING..", new Vector2(2.0f, 2.0f), Shortcut_20.FontStyle.Regular).X / 2), Shared.mBounds2D_Screen.Height * 0.39f), Shortcut_20.FontStyle.Regular, Color.White, Align.Left, new Vector2(2.0f, 2.0f), 0, 0);

			Vector2 scale = Vector2.One;
			string tip = "";
			// _currentTip selects one of eleven tips, 0 to 10. Any other value leaves the tip
			// empty and nothing visible is drawn.
			switch(_currentTip){
			   case 0:{
					 tip = "Save your wild cards as long as you can but be careful not\nto get stuck with a Joker in your hand when the round ends.";
					 break;
				  }
			   case 1:{
					 tip = "Press the left shoulder button to view player records in\nRanked games.";
					 break;
				  }
			   case 2:{
					 tip = "Save your 2's.  Think of them as insurance incase your\nneighbor plays a 2.";
					 break;
				  }
			   case 3:{
					 tip = "Communication and team work are key in co-op matches.";
					 break;
				  }
			   case 4:{
					 tip = "Practice in Custom games until you are ready for Ranked.";
					 break;
				  }
			   case 5:{
					 tip = "When you're down to your last card it is sometimes best to\ndraw when your team has more cards than the other team.";
					 break;
				  }
			   case 6:{
					 tip = "Hold the left trigger to view the game log during a match.";
					 break;
				  }
			   case 7:{
					 tip = "Press the right trigger to toggle a hint dialog for the\ncurrently selected card in your hand.";
					 break;
				  }
			   case 8:{
					 tip = "Try not to use sevens in co-op matches if your next team-\nmate doesn't have a matching suit.";
					 break;
				  }
			   case 9:{
					 tip = "Use your fours wisely. Fours can be a good way to end the\nround when your opponents least expect it.";
					 break;
				  }
			   case 10:{
					 tip = "Press the right shoulder button in a live co-op match to\ntoggle between open and team chat.";
					 break;
				  }
			}

			_font_Accidental_Presidency_20.DrawText(tip, new Vector2(Shared.mBounds2D_Screen.Width * 0.50f, Shared.mBounds2D_Screen.Height * 0.52f), Accidental_Presidency_20.FontStyle.Regular, Color.White, Align.Center, scale);
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
		 finally{
			// End runs in finally so the sprite batch is closed even when a draw call after Begin
			// throws.
			Shared.mSpriteBatch.End();
		 }
	  }

	  /// <summary>
	  /// Draws the searching title and the button hints at the menu position.
	  /// </summary>
	  private void DrawScreen_Searching(){
		 try{
			Shared.mSpriteBatch.Begin();

			DrawBackground_Scrolling(true);
			_font_Shortcut_20.DrawText("SEARCHING", new Vector2(Shared.mBounds2D_Screen.Width / 2, Shared.mBounds2D_Screen.Height * 0.39f), Shortcut_20.FontStyle.Regular, Color.White, Align.Center, new Vector2(2.0f, 2.0f), 0, 0);

			// The names are swapped: x holds the menu Y and y holds the menu X. Building the
			// Vector2 as (y, x) therefore places buttons at the true (X, Y).
			float x = GetMenuPosition().Y;
			float y = GetMenuPosition().X;

			// The continuous-search toggle is offered unless a session is being created. Its label
			// reads DISABLE while continuous search is on. The BACK hint is then drawn 25 pixels
			// higher.
			if(_enum_lobbyAction != LobbyAction.Create){
			   Draw_Button(Buttons.X, new Vector2(y, x), (_ContinuousSearch ? "DISABLE" : "ENABLE") + " CONTINUOUS");
			   x -= 25;
			}

			Draw_Button(Buttons.B, new Vector2(y, x), "BACK");
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
		 finally{
			Shared.mSpriteBatch.End();
		 }
	  }

	  /// <summary>
	  /// Only reads _loadingScreenSwitch, which DrawScreen_Loading advances. It uses the same dot
	  /// thresholds and fixed-width centering.
	  /// </summary>
	  private void DrawScreen_Joining(){
		 try{
			Shared.mSpriteBatch.Begin();

			DrawBackground_Scrolling(true);

			var text = "";
			if(_loadingScreenSwitch < 20)
			   text = ".";
			else if(_loadingScreenSwitch < 40)
			   text = "..";
			else
			   text = "...";

			_font_Shortcut_20.DrawText("JOINING" + text, new Vector2(Shared.mBounds2D_Screen.Center.X - (_font_Shortcut_20.MeasureText("JOINING..", new Vector2(2.0f, 2.0f), Shortcut_20.FontStyle.Regular).X / 2), Shared.mBounds2D_Screen.Height * 0.39f), Shortcut_20.FontStyle.Regular, Color.White, Align.Left, new Vector2(2.0f, 2.0f), 0, 0);
		 }
		 catch(Exception ex){
			Error.Write_Ex(ex);
		 }
		 finally{
			Shared.mSpriteBatch.End();
		 }
	  }

	  /// <summary>
	  /// Maps the current match type to its display name, or "undefined" for any unlisted value.
	  /// </summary>
	  private string GetDescription_CurrentMatchType(){
		 switch(_enum_MatchType){
			case MatchType.DeathMatch:
			   return "Deathmatch";
			case MatchType.EliminationMatch:
			   return "Elimination";
			case MatchType.HeadsUpEliminationMatch:
			   return "Heads-up Elimination";
			case MatchType.HeadsUpMatch:
			   return "Heads-up";
			case MatchType.TeamEliminationMatch:
			   return "Coop Elimination";
			case MatchType.TeamMatch:
			   return "Cooperative";
			default:
			   return "undefined";
		 }
	  }

	  /// <summary>
	  /// Maps the current stats type to its display name, or "undefined" otherwise.
	  /// </summary>
	  private string GetDescription_CurrentStatType(){
		 switch(_enum_statsType){
			case StatsType.Custom:
			   return "Custom";
			case StatsType.Ranked:
			   return "Ranked";
			default:
			   return "undefined";
		 }
	  }

	  /// <summary>
	  /// Maps the current difficulty to its display name, or "undefined" for any unlisted value.
	  /// </summary>
	  private string GetDescription_CurrentDifficulty(){
		 switch(_enum_LastCardDifficulty){
			case LastCardDifficulty.Easy:
			   return "Easy";
			case LastCardDifficulty.Expert:
			   return "Expert";
			case LastCardDifficulty.Hard:
			   return "Hard";
			case LastCardDifficulty.Insane:
			   return "Insane";
			case LastCardDifficulty.Newbie:
			   return "Newbie";
			case LastCardDifficulty.Normal:
			   return "Normal";
			case LastCardDifficulty.Off:
			   return "Off";
			default:
			   return "undefined";
		 }
	  }
	  #endregion
	  
	  #endregion

   }

}
