/*
 * Draws the pregame player-records screen in one SpriteBatch pass, picking one of two layouts
 * depending on whether _rankedStats_PlayerObject is null. When it is null, the screen shows three
 * black bands over the scrolling background, a title, and one picture and gamertag per signed-in
 * gamer, with the entry at _rankedStats_SelectedProfileIndex in white and the others in gray. When
 * it is set, the screen shows a file-folder card with six vertical match-type tabs and six
 * horizontal difficulty tabs, dims every tab except the one matching _enum_MatchType or
 * _enum_LastCardDifficulty, and leaves the card body to DrawScreen_PlayerRecords_Contents. Begin
 * sits inside the try and End sits in the finally, so every helper called here draws into the open
 * batch and must not end it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace NORBETRO
{
	public partial class Main : SharedCode.GameBase
	{
		/// <summary>
		/// Runs once per draw for this screen. It reads selection and match state but never changes
		/// it, so any change to which profile or tab is highlighted must happen before this call.
		/// </summary>
		private void DrawScreen_PlayerRecords_Pregame()
		{
			// Any exception is logged and swallowed, so the frame is cut short where the throw
			// happened instead of crashing the game.
			try
			{
				// With the parameterless Begin, sprites are composed in call order, so the depth
				// arguments below do not decide stacking. Each dimming overlay is visible only
				// because it is drawn after its white tab.
				SharedCode.Shared.mSpriteBatch.Begin();

				// Drawn first so every band, tab and label below lands on top of it.
				DrawBackground_Scrolling(false);

				// Null means no profile has been chosen yet, so the profile picker is shown.
				// Otherwise the chosen player's record card is shown.
				if (_rankedStats_PlayerObject == null)
				{
					// All three bands hang off this y at 22% of screen height. On a 720-pixel-high
					// screen that is 158.4.
					Vector2 position = new Vector2(0, SharedCode.Shared.mBounds2D_Screen.Height * 0.22f);

					Color color = new Color(Color.White, 255);

					// At 720 high, HUDY is 61 (title band height), fHUDY is 252 (middle band
					// height) and moveY is 54 (hint band height). The int casts truncate the
					// fractions.
					int HUDY = (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.085f);

					int fHUDY = (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.35f);

					int moveY = (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.075f);

					// The title band runs from position.Y down HUDY pixels. The two 2-pixel rules
					// that follow mark its top and bottom edges.
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)position.Y, SharedCode.Shared.mBounds2D_Screen.Width, HUDY), ImageRectangles.NYN_Images.BlackBar, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)position.Y, SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)position.Y + HUDY, SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);

					// The middle band starts 10% of screen height below position.Y. At 720 high
					// that is 158.4 + 72 = 230, and it ends at 230 + 252 = 482.
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(position.Y + SharedCode.Shared.mBounds2D_Screen.Height * 0.10f), SharedCode.Shared.mBounds2D_Screen.Width, fHUDY), ImageRectangles.NYN_Images.BlackBar, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(position.Y + SharedCode.Shared.mBounds2D_Screen.Height * 0.10f), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(position.Y + SharedCode.Shared.mBounds2D_Screen.Height * 0.10f) + fHUDY, SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);

					// The bottom band starts at position.Y + fHUDY + 11.5% of height, which is
					// 158.4 + 252 + 82.8 = 493 at 720 high. It uses fHUDY before the +20 applied
					// further down, so that adjustment must stay after these draws.
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(position.Y + (fHUDY + (SharedCode.Shared.mBounds2D_Screen.Height * 0.115f))), SharedCode.Shared.mBounds2D_Screen.Width, moveY), ImageRectangles.NYN_Images.BlackBar, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(position.Y + (fHUDY + (SharedCode.Shared.mBounds2D_Screen.Height * 0.115f))), SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Images, new Rectangle(0, (int)(position.Y + (fHUDY + (SharedCode.Shared.mBounds2D_Screen.Height * 0.115f))) + moveY, SharedCode.Shared.mBounds2D_Screen.Width, 2), ImageRectangles.NYN_Images.horizontalRule, color, 0, Vector2.Zero, SpriteEffects.None, 0.5f);

					// Text depth sits just under the bands' 0.5, though call order, not depth,
					// decides stacking in this batch.
					float fdepth = 0.49f;

					Vector2 pos = new Vector2(position.X, position.Y);

					Vector2 scale = new Vector2(1.5f, 1.5f);

					Vector2 Thescale = new Vector2(2.2f);

					float space = 40;

					// Moves the title 10 pixels down so it sits inside the title band rather than
					// on its top rule.
					pos.Y += 10;

					//title
					_font_Shortcut_20.DrawText("SELECT A PROFILE", new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.5f, pos.Y), Fonts.Shortcut_20.FontStyle.Regular, Color.White, FontShared.Align.Center, scale, 0, fdepth);

					// With no signed-in gamers, only the bands and title are drawn and no button
					// hints appear.
					int count = Globals.SignedInGamers.Count;

					if (count > 0)
					{
						// Total row width is count pictures at CPUIcon width times 2.2 plus 40
						// pixels between each pair. Centering therefore assumes each picture is
						// CPUIcon's width. For example, two gamers with a 64-pixel icon give 2 ×
						// 140.8 + 40 = 321.6.
						float size = (count * ((float)ImageRectangles.NYN_Images.CPUIcon.Width * (Thescale.X)) + ((count - 1) * space));

						// size is reused as the left x of the row. Continuing the example on a
						// 1280-wide screen, 640 − 160.8 = 479.2.
						size = (float)(SharedCode.Shared.mBounds2D_Screen.Width * 0.5f - (size * 0.5f));

						// From here on, fHUDY is an absolute y for the pictures rather than a band
						// height. At 720 high it becomes 272, inside the middle band (230 to 482).
						fHUDY += 20; //down move

						for (int i = 0; i < count; i++)
						{
							// Tag is cast with as, so a gamer whose Tag is not a Player makes the
							// m_picture access throw. The catch then logs it, and the remaining
							// gamers and hints are not drawn.
							SignedInGamer player = Globals.SignedInGamers[i];

							// The whole picture is drawn at 2.2× scale. Only the index equal to
							// _rankedStats_SelectedProfileIndex is white, so an index outside 0 to
							// count−1 leaves every picture gray.
							SharedCode.Shared.mSpriteBatch.Draw((player.Tag as Player).m_picture, new Vector2(size, fHUDY), new Rectangle(0, 0, (player.Tag as Player).m_picture.Width, (player.Tag as Player).m_picture.Height), _rankedStats_SelectedProfileIndex == i ? Color.White : Color.Gray, 0, Vector2.Zero, Thescale, SpriteEffects.None, 0);

							// The gamertag is centered horizontally under the scaled picture, at x
							// = left + scaled width / 2 and y = top + scaled height. It is scaled
							// uniformly by _hudYPosition_Min.
							_font_Accidental_Presidency_20.DrawText(player.Gamertag, new Vector2((float)(size + ((player.Tag as Player).m_picture.Width * Thescale.X * 0.5f)), (float)(fHUDY + ((player.Tag as Player).m_picture.Height * Thescale.Y))), Fonts.Accidental_Presidency_20.FontStyle.Regular, _rankedStats_SelectedProfileIndex == i ? Color.White : Color.Gray, FontShared.Align.Center, new Vector2(_hudYPosition_Min));

							// Advances by this picture's own scaled width plus the 40-pixel gap,
							// so the next picture starts after it.
							size += ((player.Tag as Player).m_picture.Width * Thescale.X) + space;
						}

						// Hints start at 32% of width. Their y is position.Y + the shifted fHUDY +
						// 11% of height, which is 158.4 + 272 + 79.2 ≈ 510 at 720 high, inside the
						// bottom band (493 to 547).
						Vector2 screenPos = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.32f, position.Y + (float)(fHUDY + (SharedCode.Shared.mBounds2D_Screen.Height * 0.11f)));

						Draw_Button(Buttons.LeftStick, screenPos, "SELECT", Color.White);

						// Hint spacing is a fixed 150 pixels, so it does not scale with screen
						// width the way the start x does.
						screenPos.X += 150;

						Draw_Button(Buttons.A, screenPos, "ACCEPT", Color.White);

						screenPos.X += 150;

						Draw_Button(Buttons.B, screenPos, "BACK", Color.White);
					}
				}
				else
				{

					//background
					//card background
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)(SharedCode.Shared.mBounds2D_Screen.Width * 0.05f), (int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.05f), (SharedCode.Shared.mBounds2D_Screen.Width - ((int)(SharedCode.Shared.mBounds2D_Screen.Width * 0.15f))), (SharedCode.Shared.mBounds2D_Screen.Height - ((int)(SharedCode.Shared.mBounds2D_Screen.Height * 0.15f)))), ImageRectangles.Cards2.FileFolders, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					// The tab column starts at 10.45% of width and 18.2% of height, which is
					// (133.76, 131.04) on 1280×720. The card itself covers x 64 to 1152 and y 36
					// to 648 there, since its size is 85% of each dimension.
					Vector2 pos = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.1045f, SharedCode.Shared.mBounds2D_Screen.Height * 0.182f);

					//tabs
					//type
					int width = 30;

					// Each match-type tab is 30×90, so the six stacked tabs span 540 pixels
					// downward from the start y.
					int height = 90;

					int move = 7;

					// Shrinks the rotated labels so they fit inside the 30-pixel-wide tabs.
					Vector2 scale = new Vector2(0.68f);

					// Every tab is drawn white first. A DarkGray copy is then laid over the same
					// rectangle unless the tab matches the current type, which leaves exactly one
					// tab bright.
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_MatchType != MatchType.DeathMatch)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					// A rotation of −1.57 radians turns the text so it reads bottom to top. Its
					// origin is placed 78 pixels down the tab, and the per-label offsets of 70 to
					// 78 shift each word within its tab. The active label is solid black and the
					// others use alpha 100.
					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "DEATHMATCH", new Vector2(pos.X + move, pos.Y + 78), _enum_MatchType == MatchType.DeathMatch ? Color.Black : new Color(Color.Black, 100), (float)(-1.57), Vector2.Zero, scale, SpriteEffects.None, 0.8f);

					// Steps down one full tab height so the tabs touch with no gap.
					pos.Y += height;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_MatchType != MatchType.EliminationMatch)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "ELIMINATION", new Vector2(pos.X + move, pos.Y + 75), _enum_MatchType == MatchType.EliminationMatch ? Color.Black : new Color(Color.Black, 100), (float)(-1.57), Vector2.Zero, scale, SpriteEffects.None, 0.8f);

					//type
					pos.Y += height;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_MatchType != MatchType.TeamMatch)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					// This tab is labeled COOPERATIVE but is lit by MatchType.TeamMatch. The next
					// one, COOP ELIM., is lit by TeamEliminationMatch.
					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "COOPERATIVE", new Vector2(pos.X + move, pos.Y + 78), _enum_MatchType == MatchType.TeamMatch ? Color.Black : new Color(Color.Black, 100), (float)(-1.57), Vector2.Zero, scale, SpriteEffects.None, 0.8f);

					pos.Y += height;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_MatchType != MatchType.TeamEliminationMatch)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "COOP ELIM.", new Vector2(pos.X + move, pos.Y + 74), _enum_MatchType == MatchType.TeamEliminationMatch ? Color.Black : new Color(Color.Black, 100), (float)(-1.57), Vector2.Zero, scale, SpriteEffects.None, 0.8f);

					pos.Y += height;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_MatchType != MatchType.HeadsUpMatch)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "HEADS UP", new Vector2(pos.X + move, pos.Y + 70), _enum_MatchType == MatchType.HeadsUpMatch ? Color.Black : new Color(Color.Black, 100), (float)(-1.57), Vector2.Zero, scale, SpriteEffects.None, 0.8f);

					pos.Y += height;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_MatchType != MatchType.HeadsUpEliminationMatch)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "HEADS UP E.", new Vector2(pos.X + move, pos.Y + 75), _enum_MatchType == MatchType.HeadsUpEliminationMatch ? Color.Black : new Color(Color.Black, 100), (float)(-1.57), Vector2.Zero, scale, SpriteEffects.None, 0.8f);

					// The difficulty row starts at 14% of width and 12.3% of height, which is
					// (179.2, 88.56) at 1280×720, just above the card's tab column.
					pos = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.14f, SharedCode.Shared.mBounds2D_Screen.Height * 0.123f);

					//difficulty
					height = width;

					// height must take the old width of 30 before width is changed to 125.
					// Reversing these two assignments would make the top tabs 125 pixels tall.
					width = 125;

					// Six 125×30 top tabs run left to right, 750 pixels in all, using the same
					// white-then-DarkGray highlighting as the side tabs.
					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_LastCardDifficulty != LastCardDifficulty.Newbie)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					// The labels are unrotated at scale one. The hand-picked x offsets of 32 to 42
					// pixels shift each word within its 125-pixel tab.
					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "NEWBIE", new Vector2(pos.X + 35, pos.Y), _enum_LastCardDifficulty == LastCardDifficulty.Newbie ? Color.Black : new Color(Color.Black, 100), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.8f);

					pos.X += width;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_LastCardDifficulty != LastCardDifficulty.Easy)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "EASY", new Vector2(pos.X + 42, pos.Y), _enum_LastCardDifficulty == LastCardDifficulty.Easy ? Color.Black : new Color(Color.Black, 100), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.8f);

					pos.X += width;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_LastCardDifficulty != LastCardDifficulty.Normal)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "NORMAL", new Vector2(pos.X + 32, pos.Y), _enum_LastCardDifficulty == LastCardDifficulty.Normal ? Color.Black : new Color(Color.Black, 100), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.8f);

					pos.X += width;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_LastCardDifficulty != LastCardDifficulty.Hard)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "HARD", new Vector2(pos.X + 40, pos.Y), _enum_LastCardDifficulty == LastCardDifficulty.Hard ? Color.Black : new Color(Color.Black, 100), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.8f);

					pos.X += width;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_LastCardDifficulty != LastCardDifficulty.Expert)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "EXPERT", new Vector2(pos.X + 35, pos.Y), _enum_LastCardDifficulty == LastCardDifficulty.Expert ? Color.Black : new Color(Color.Black, 100), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.8f);

					pos.X += width;

					SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);

					if (_enum_LastCardDifficulty != LastCardDifficulty.Insane)
						SharedCode.Shared.mSpriteBatch.Draw(_textures.m_Cards2, new Rectangle((int)pos.X, (int)pos.Y, width, height), ImageRectangles.Cards2.FolderTab_Top, Color.DarkGray, 0, Vector2.Zero, SpriteEffects.None, 0.9f);

					SharedCode.Shared.mSpriteBatch.DrawString(_spriteFont_Accidental_Presidency18, "INSANE", new Vector2(pos.X + 35, pos.Y), _enum_LastCardDifficulty == LastCardDifficulty.Insane ? Color.Black : new Color(Color.Black, 100), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.8f);

					//contents
					DrawScreen_PlayerRecords_Contents();

					// The contents are drawn just before this into the same open batch. The hints
					// then sit at 35% of width and 82% of height, in black so they show against
					// the card rather than the dark bands.
					Vector2 screenpos = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width * 0.35f, SharedCode.Shared.mBounds2D_Screen.Height * 0.82f);

					Draw_Button(Buttons.LeftStick, screenpos, "SELECT TAB", Color.Black);

					// Uses a wider fixed 200-pixel step than the picker screen, because only two
					// hints are shown here.
					screenpos.X += 200;

					Draw_Button(Buttons.B, screenpos, "BACK", Color.Black);
				}

			}
			catch (Exception x)
			{
				// The error is recorded and not rethrown, so drawing continues on the next frame
				// with the same state.
				SharedCode.Error.Write_Ex(x);
			}
			finally
			{
				// End runs even after an exception, so the batch is never left open; calling Begin
				// again on a batch that was not ended throws in XNA.
				SharedCode.Shared.mSpriteBatch.End();
			}

		}
	}
}
