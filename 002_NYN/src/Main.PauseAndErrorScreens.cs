/*
 * Draws four modal overlays: the pause menu, an error message box, a trial-over screen and a
 * trial-feature-disabled screen. Each method begins the shared sprite batch with back-to-front
 * sorting and non-premultiplied blending. It dims the whole screen with a half-transparent stretch
 * of the BlackBar image, draws an opaque full-width band framed by horizontal rules, then centres
 * text and button prompts over it. The band's top is the screen centre minus half the MenuBox
 * image height scaled by _hudYPosition_Min. Every method logs exceptions through Error.Write_Ex
 * and ends the batch in finally, so callers must not already have that batch begun.
 */
namespace NORBETRO
{
	using System;
	using System.Linq;
	using System.Xml.Serialization;
	using System.IO;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;   
	using SharedCode;
	
	public partial class Main : GameBase
	{
		/// <summary>
		/// Stacks the pause menu rows 40 px apart and draws the row matching _enum_PauseMenuItem in
		/// red. It also stores that row's area in _menuFirePlumeRectangle, so after the call the
		/// field holds the highlighted row's rectangle.
		/// </summary>
		private void DrawDialog_PauseMenu()
        {
			try
			{
				// With BackToFront sorting the layer depth, not the call order, decides what
				// covers what: the dimmer and band at 1.0 sit behind everything, and the lower
				// strip at 0.5 sits in front of the buttons.
				Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
				
				// _hudYPosition_Min is used here as a scale factor on the MenuBox size, not as a
				// position.
				float fyStart = _hudYPosition_Min;
				
				//							dest						source													color			rotation,	origin,			scale					effects,	layerdepth
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),			ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 125),	0f,			Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				Vector2 v2Pos = Vector2.Zero;
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				v2Pos.Y = Shared.mBounds2D_Screen.Height / 2;
				
				// Offsets the centre by half the scaled MenuBox. For example, a 1280x720 screen, a
				// 400x300 MenuBox and a factor of 1 give X = 640 - 200 = 440 and Y = 360 - 150 =
				// 210.
				v2Pos.X -= ImageRectangles.NYN_Images.MenuBox.Width * fyStart * 0.5f;
			    v2Pos.Y -= ImageRectangles.NYN_Images.MenuBox.Height * fyStart * 0.5f;						
				// The band is 85% of the BlackBar source height, so a 200 px source gives 170 px.
				int iBlackBarHeight = (int)(ImageRectangles.NYN_Images.BlackBar.Height * 0.85f);
				
				// Team and team-elimination matches with custom stats and join-in-progress get an
				// extra GUESTS row, so the band grows by 25 and moves up 30. The same test is
				// repeated twice below and all three must stay alike, or the row and band layout
				// disagree.
				if (_enum_MatchType == Main.MatchType.TeamMatch || _enum_MatchType == Main.MatchType.TeamEliminationMatch)
				{
					if (_enum_statsType == Main.StatsType.Custom && _networkHelper.NetworkSession.AllowJoinInProgress)
					{
						iBlackBarHeight += 25;
						v2Pos.Y -= 30;
					}
				}
				
				//draw overlay black box
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)v2Pos.Y,	Shared.mBounds2D_Screen.Width, iBlackBarHeight),										ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 255),	0f,			Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				//draw overlay lines
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)v2Pos.Y,	Shared.mBounds2D_Screen.Width, 2),													ImageRectangles.NYN_Images.horizontalRule,				Color.White);
				// The two rules mark the band's top and bottom edges, each 2 px tall.
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)v2Pos.Y + iBlackBarHeight,	Shared.mBounds2D_Screen.Width, 2),					ImageRectangles.NYN_Images.horizontalRule,				Color.White);		
				
				// Leaves a 15 px gap between the main band and the lower strip drawn next.
				iBlackBarHeight += 15;
				
				
				//draw lower overlay black box
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y + iBlackBarHeight),	Shared.mBounds2D_Screen.Width, (int)(Shared.mBounds2D_Screen.Height * 0.08f)),		ImageRectangles.NYN_Images.BlackBar,					Color.White,					0f,			Vector2.Zero,	SpriteEffects.None,	0.5f);
				
				//draw lower overlay lines
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y + iBlackBarHeight),	Shared.mBounds2D_Screen.Width, 2),										ImageRectangles.NYN_Images.horizontalRule,				Color.White,					0f,			Vector2.Zero,	SpriteEffects.None,	0.5f);
				// The lower strip is 8% of the screen height, so its bottom rule sits at that
				// offset below its top.
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y + iBlackBarHeight) + (int)(Shared.mBounds2D_Screen.Height * 0.08f),	Shared.mBounds2D_Screen.Width, 2),	ImageRectangles.NYN_Images.horizontalRule,				Color.White,					0f,			Vector2.Zero,	SpriteEffects.None,	0.5f);
				
				
				// Labels and buttons are centred on this X, so the MenuBox offset applied above is
				// dropped here.
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				
				
				// Text is drawn at scale 1 and button backs at 1.3.
				Vector2 v2Full = new Vector2(1, 1);
				Vector2 v2Full2 = new Vector2(1.3f, 1.3f);
				
				
				// Depth 0.97 puts labels in front of the highlighted button back (0.98), which is
				// in front of the other button backs (0.99).
				float fStart = 0.97f;
				float fEnd = 0.99f;
				float fEnd2 = 0.98f;
				
				// Half the scaled button width, subtracted from the centre X, centres each button
				// back horizontally.
				float fButtonOffset = ImageRectangles.NYN_Images.ButtonBack.Width * 0.5f * v2Full2.X;
				
				int iButtonOffset = 40;
				
				// Moves the first row 30 px down into the band.
				v2Pos.Y += 30;
				
				if (_enum_MatchType == Main.MatchType.TeamMatch || _enum_MatchType == Main.MatchType.TeamEliminationMatch)
				{
					if (_enum_statsType == Main.StatsType.Custom && _networkHelper.NetworkSession.AllowJoinInProgress)
					{
						// The GUESTS row is highlighted when the menu item's numeric value is 0.
						// The button back is drawn 28 px above the label position so the text
						// falls inside it.
						Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Vector2(v2Pos.X - fButtonOffset, v2Pos.Y - 28f),						ImageRectangles.NYN_Images.ButtonBack,									((int)_enum_PauseMenuItem == 0) ? Color.Red : Color.White,				0f,		Vector2.Zero,	v2Full2,	SpriteEffects.None,	((int)_enum_PauseMenuItem == 0) ? fEnd2 : fEnd);
						
						_font_Shortcut_20.DrawText("GUESTS", v2Pos, Fonts.Shortcut_20.FontStyle.Regular, ((int)_enum_PauseMenuItem == 0) ? Color.Red : Color.White, FontShared.Align.Center, v2Full, 0f, fStart);
						
						if ((int)_enum_PauseMenuItem == 0)
						{
							// The plume area is 80% of the scaled button width and 40% of its
							// height, starting at the label Y. For example, a 200x50 ButtonBack
							// scales to 260x65, so fButtonOffset is 130 and the rectangle spans X
							// = centre - 104, width 208, height 26.
							_menuFirePlumeRectangle = new Rectangle((int)(v2Pos.X - (fButtonOffset * 0.8f)), (int)(v2Pos.Y), (int)(ImageRectangles.NYN_Images.ButtonBack.Width * v2Full2.X * 0.8f), (int)(ImageRectangles.NYN_Images.ButtonBack.Height * v2Full2.Y * 0.4f));
						}
						
						// The following rows shift down one step only when GUESTS was drawn.
						v2Pos.Y += iButtonOffset;
					}
				}
				
				// The remaining rows compare against named PauseMenuItems values; otherwise they
				// repeat the GUESTS pattern.
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Vector2(v2Pos.X - fButtonOffset, v2Pos.Y - 28f),						ImageRectangles.NYN_Images.ButtonBack,								(_enum_PauseMenuItem == Main.PauseMenuItems.Tutorial) ? Color.Red : Color.White,				0f,		Vector2.Zero,	v2Full2,	SpriteEffects.None,	(_enum_PauseMenuItem == Main.PauseMenuItems.Tutorial) ? fEnd2 : fEnd);
				
				_font_Shortcut_20.DrawText("DIRECTIONS", v2Pos, Fonts.Shortcut_20.FontStyle.Regular, (_enum_PauseMenuItem == Main.PauseMenuItems.Tutorial) ? Color.Red : Color.White, FontShared.Align.Center, v2Full, 0f, fStart);
				
				if (_enum_PauseMenuItem == Main.PauseMenuItems.Tutorial)
				{
					_menuFirePlumeRectangle = new Rectangle((int)(v2Pos.X - (fButtonOffset * 0.8f)), (int)(v2Pos.Y), (int)(ImageRectangles.NYN_Images.ButtonBack.Width * v2Full2.X * 0.8f), (int)(ImageRectangles.NYN_Images.ButtonBack.Height * v2Full2.Y * 0.4f));
				}

				v2Pos.Y += iButtonOffset;

				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Vector2(v2Pos.X - fButtonOffset, v2Pos.Y - 28f),						ImageRectangles.NYN_Images.ButtonBack,								(_enum_PauseMenuItem == Main.PauseMenuItems.Controls) ? Color.Red : Color.White,				0f,		Vector2.Zero,	v2Full2,	SpriteEffects.None,	(_enum_PauseMenuItem == Main.PauseMenuItems.Controls) ? fEnd2 : fEnd);
				
				_font_Shortcut_20.DrawText("CONTROLS", v2Pos, Fonts.Shortcut_20.FontStyle.Regular, (_enum_PauseMenuItem == Main.PauseMenuItems.Controls) ? Color.Red : Color.White, FontShared.Align.Center, v2Full, 0f, fStart);
				
				if (_enum_PauseMenuItem == Main.PauseMenuItems.Controls)
				{
					_menuFirePlumeRectangle = new Rectangle((int)(v2Pos.X - (fButtonOffset * 0.8f)), (int)(v2Pos.Y), (int)(ImageRectangles.NYN_Images.ButtonBack.Width * v2Full2.X * 0.8f), (int)(ImageRectangles.NYN_Images.ButtonBack.Height * v2Full2.Y * 0.4f));
				}

				
				v2Pos.Y += iButtonOffset;
				
				
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Vector2(v2Pos.X - fButtonOffset, v2Pos.Y - 28f),						ImageRectangles.NYN_Images.ButtonBack,								(_enum_PauseMenuItem == Main.PauseMenuItems.Quit) ? Color.Red : Color.White,				0f,		Vector2.Zero,	v2Full2,	SpriteEffects.None,	(_enum_PauseMenuItem == Main.PauseMenuItems.Quit) ? fEnd2 : fEnd);
				
				_font_Shortcut_20.DrawText("EXIT GAME", v2Pos, Fonts.Shortcut_20.FontStyle.Regular, (_enum_PauseMenuItem == Main.PauseMenuItems.Quit) ? Color.Red : Color.White, FontShared.Align.Center, v2Full, 0f, fStart);
				
				if (_enum_PauseMenuItem == Main.PauseMenuItems.Quit)
				{
					_menuFirePlumeRectangle = new Rectangle((int)(v2Pos.X - (fButtonOffset * 0.8f)), (int)(v2Pos.Y), (int)(ImageRectangles.NYN_Images.ButtonBack.Width * v2Full2.X * 0.8f), (int)(ImageRectangles.NYN_Images.ButtonBack.Height * v2Full2.Y * 0.4f));
				}

				// Moves Y past the last row so the help prompts start below the buttons.
				v2Pos.Y += iButtonOffset;

				// The ACCEPT prompt sits 50 px below the rows at centre - 140; BACK goes at centre
				// + 30.
				float fHelpY = v2Pos.Y + 50;
				float fHelpX = v2Pos.X - 140;
				
				if (_enum_MatchType == Main.MatchType.TeamMatch || _enum_MatchType == Main.MatchType.TeamEliminationMatch)
				{
					if (_enum_statsType == Main.StatsType.Custom && _networkHelper.NetworkSession.AllowJoinInProgress)
					{
						// In the extended layout the prompts move up 15 px, because the rows ended
						// 10 px lower after the band rose 30 and GUESTS added 40.
						fHelpY -= 15;
					}
				}
				
				Draw_Button(Buttons.A, new Vector2(fHelpX, fHelpY), "ACCEPT");
				
				fHelpX = v2Pos.X + 30;
				
				Draw_Button(Buttons.B, new Vector2(fHelpX, fHelpY), "BACK");
			}
			catch (Exception exception)
			{
				// The exception is logged and not rethrown, so a failed frame just shows whatever
				// was drawn before the throw.
				Error.Write_Ex(exception);
			}
			finally
			{	
				// Ending the batch in finally keeps Begin and End paired even after an exception.
				Shared.mSpriteBatch.End();
			}
		}
		
		/// <summary>
		/// Shows strMessage on the band. If the message contains "trial mode" (an ordinal,
		/// case-sensitive check), PURCHASE and BACK prompts appear; otherwise a single OK prompt
		/// appears.
		/// </summary>
		private void DrawScreen_ErrorMessage(string strMessage)
		{
			try
			{
				Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
				
				float fyStart = _hudYPosition_Min;
				
				//							dest						source													color				rotation,	origin,			scale,				effects,	layerdepth
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),			ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 125),	0f,			Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				int iBlackBarHeight = (int)(ImageRectangles.NYN_Images.BlackBar.Height * 0.85f);
				
				Vector2 v2Pos = Vector2.Zero;
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				v2Pos.Y = Shared.mBounds2D_Screen.Height / 2;
				
				v2Pos.X -= ImageRectangles.NYN_Images.MenuBox.Width * fyStart * 0.5f;
			    v2Pos.Y -= ImageRectangles.NYN_Images.MenuBox.Height * fyStart * 0.5f;		
				
				
				// The button row is fixed 35 px above the band bottom, taken before v2Pos is
				// moved. A band top of 210 and height 170 give 345.
				float fYPos = (int)v2Pos.Y + iBlackBarHeight - 35;
				
				//draw overlay black box
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y), Shared.mBounds2D_Screen.Width, iBlackBarHeight),				ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 255),												0f,		Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				//draw overlay lines
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y),	Shared.mBounds2D_Screen.Width, 10),												ImageRectangles.NYN_Images.horizontalRule,				Color.White);
				// The rules on these message screens are 10 px tall, not 2 px as in the pause
				// menu.
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y) + iBlackBarHeight,	Shared.mBounds2D_Screen.Width, 10),												ImageRectangles.NYN_Images.horizontalRule,				Color.White);		
				
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				// Text starts 48% of the way down the band and is then raised once for each line.
				v2Pos.Y = v2Pos.Y + iBlackBarHeight * 0.48f;

				// Each non-blank line raises the text 15 px, so a two-line message moves up 30 and
				// stays roughly centred. Blank lines, including the empty piece after a trailing
				// newline, do not count.
				string[] strLines = strMessage.Split('\n');
				
				foreach(string current in strLines)
				{
					if (current.Trim().Length > 0)
					{
						v2Pos.Y -= 15;
					}
				}
				
				// The whole message is drawn in one call at 0.85 scale, centred on X.
				_font_Accidental_Presidency_20.DrawText(strMessage, v2Pos, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.85f));
				
				v2Pos.Y = v2Pos.Y + iBlackBarHeight * 0.55f;

				// Only this substring decides which buttons show, so message text that lacks it
				// gets the OK layout.
				if (strMessage.Contains("trial mode"))
				{
					float fButtonX = v2Pos.X - 180;

					Draw_Button(Buttons.A, new Vector2(fButtonX, fYPos), "PURCHASE");
					
					fButtonX = v2Pos.X + 40;
					
					Draw_Button(Buttons.B, new Vector2(fButtonX, fYPos), "BACK");
				}
				else
				{
					// The single OK prompt sits 40 px left of centre.
					Draw_Button(Buttons.A, new Vector2(v2Pos.X - 40, fYPos), "OK");
				}
			}
			catch (Exception exception)
			{
				Error.Write_Ex(exception);
			}
			finally
			{	
				Shared.mSpriteBatch.End();
			}
			
		}
		
		/// <summary>
		/// Uses the same band layout as the error screen with a fixed two-line message, offering
		/// PURCHASE and EXIT GAME.
		/// </summary>
		private void DrawScreen_TrialOver()
		{
			try
			{
				string strMessage = "Thank you for playing Nuke Your Neighbor.\nPlease purchase the full version to continue the match.";
				
				Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
				
				float fyStart = _hudYPosition_Min;
				
				//							dest						source													color				rotation,	origin,			scale,				effects,	layerdepth
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),			ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 125),	0f,			Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				int iBlackBarHeight = (int)(ImageRectangles.NYN_Images.BlackBar.Height * 0.85f);
				
				Vector2 v2Pos = Vector2.Zero;
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				v2Pos.Y = Shared.mBounds2D_Screen.Height / 2;
				
				v2Pos.X -= ImageRectangles.NYN_Images.MenuBox.Width * fyStart * 0.5f;
			    v2Pos.Y -= ImageRectangles.NYN_Images.MenuBox.Height * fyStart * 0.5f;		
				
				
				float fYPos = (int)v2Pos.Y + iBlackBarHeight - 35;
				
				//draw overlay black box
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y), Shared.mBounds2D_Screen.Width, iBlackBarHeight),				ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 255),												0f,		Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				//draw overlay lines
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y),	Shared.mBounds2D_Screen.Width, 10),												ImageRectangles.NYN_Images.horizontalRule,				Color.White);
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y) + iBlackBarHeight,	Shared.mBounds2D_Screen.Width, 10),												ImageRectangles.NYN_Images.horizontalRule,				Color.White);		
				
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				v2Pos.Y = v2Pos.Y + iBlackBarHeight * 0.48f;

				// The message has two non-blank lines, so the text is raised 30 px.
				string[] strLines = strMessage.Split('\n');
				
				foreach(string current in strLines)
				{
					if (current.Trim().Length > 0)
					{
						v2Pos.Y -= 15;
					}
				}
				
				_font_Accidental_Presidency_20.DrawText(strMessage, v2Pos, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.85f));
				
				v2Pos.Y = v2Pos.Y + iBlackBarHeight * 0.55f;
				
				float fButtonX = v2Pos.X - 180;
				
				Draw_Button(Buttons.A, new Vector2(fButtonX, fYPos), "PURCHASE");
				
				fButtonX = v2Pos.X + 40;
				
				// B is labelled EXIT GAME here, not BACK as on the other trial screen.
				Draw_Button(Buttons.B, new Vector2(fButtonX, fYPos), "EXIT GAME");

			}
			catch (Exception exception)
			{
				Error.Write_Ex(exception);
			}
			finally
			{	
				Shared.mSpriteBatch.End();
			}
			
		}
		/// <summary>
		/// Same layout with a one-line message, so the text rises 15 px; it offers PURCHASE and
		/// BACK.
		/// </summary>
		private void DrawScreen_TrialFeatureDisabled()
		{
			try
			{
				string strMessage = "Please purchase the full version to unlock this feature.";
				
				Shared.mSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
				
				float fyStart = _hudYPosition_Min;
				
				//							dest						source													color				rotation,	origin,			scale,				effects,	layerdepth
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, 0, Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),			ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 125),	0f,			Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				int iBlackBarHeight = (int)(ImageRectangles.NYN_Images.BlackBar.Height * 0.85f);
				
				Vector2 v2Pos = Vector2.Zero;
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				v2Pos.Y = Shared.mBounds2D_Screen.Height / 2;
				
				v2Pos.X -= ImageRectangles.NYN_Images.MenuBox.Width * fyStart * 0.5f;
			    v2Pos.Y -= ImageRectangles.NYN_Images.MenuBox.Height * fyStart * 0.5f;		
				
				
				float fYPos = (int)v2Pos.Y + iBlackBarHeight - 35;
				
				//draw overlay black box
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y), Shared.mBounds2D_Screen.Width, iBlackBarHeight),				ImageRectangles.NYN_Images.BlackBar,					new Color(255,255,255, 255),												0f,		Vector2.Zero,	SpriteEffects.None,	1.0f);
				
				//draw overlay lines
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y),	Shared.mBounds2D_Screen.Width, 10),												ImageRectangles.NYN_Images.horizontalRule,				Color.White);
				Shared.mSpriteBatch.Draw(	_textures.m_Images,		new Rectangle(0, (int)(v2Pos.Y) + iBlackBarHeight,	Shared.mBounds2D_Screen.Width, 10),												ImageRectangles.NYN_Images.horizontalRule,				Color.White);		
				
				
				v2Pos.X = Shared.mBounds2D_Screen.Width / 2;
				v2Pos.Y = v2Pos.Y + iBlackBarHeight * 0.48f;

				string[] strLines = strMessage.Split('\n');
				
				foreach(string current in strLines)
				{
					if (current.Trim().Length > 0)
					{
						v2Pos.Y -= 15;
					}
				}
				
				_font_Accidental_Presidency_20.DrawText(strMessage, v2Pos, Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, FontShared.Align.Center, new Vector2(0.85f));
				
				v2Pos.Y = v2Pos.Y + iBlackBarHeight * 0.55f;
				
				float fButtonX = v2Pos.X - 180;
				
				Draw_Button(Buttons.A, new Vector2(fButtonX, fYPos), "PURCHASE");
				
				fButtonX = v2Pos.X + 40;
				
				// The prompt labels match the "trial mode" branch of the error screen, so both
				// purchase prompts look alike.
				Draw_Button(Buttons.B, new Vector2(fButtonX, fYPos), "BACK");
				
			}
			catch (Exception exception)
			{
				Error.Write_Ex(exception);
			}
			finally
			{	
				Shared.mSpriteBatch.End();
			}
			
		}
	}
}
