/*
 * Draws the ranked-statistics screen for the one player held in _rankedStats_PlayerObject. It
 * draws a title naming the session type, a subtitle built from the match type and difficulty, and
 * the player's name and picture. Below that, a left column lists totals and card counts, and a
 * right column stacks three blocks (rounds, matches, last cards), each with played, won, lost,
 * ratio and fastest rows. Every row pairs a left-aligned label with a value drawn at the label's X
 * plus 250, in black when positive and dark grey otherwise. A single position vector is advanced
 * by fixed line breaks, so the order of the steps is the vertical order on screen, and any
 * exception is handed to Error.Write_Ex instead of leaving the method.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SharedCode;


namespace NORBETRO
{
	//THIS CLASS is a partial class containing the different screens that may be drawn to screen. It uses the Screen_ obj represent these screens.
	public partial class Main : SharedCode.GameBase
	{
		/// <summary>
		/// Draws one frame of the player-records contents. It calls Shared.mSpriteBatch.Draw
		/// directly for the picture, which XNA allows only between the batch's Begin and End, so it
		/// must run inside an active sprite batch.
		/// </summary>
		private void DrawScreen_PlayerRecords_Contents()
		{
			// Everything runs inside one try. An exception in any row, such as a null player
			// object failing at its first member access, skips every row after it for this frame
			// and goes to the catch at the end.
			try
			{

				Vector2 scale_Headers = new Vector2(.820f, .63f);
				// This is the scale for the section headers (CARDS PLAYED, ROUNDS, MATCHES, LAST
				// CARDS), which are drawn at 0.9 against 0.65 for ordinary rows.
				Vector2 scale_Headers2 = new Vector2(.9f, .9f);
				// All label and value rows use this uniform 0.65 scale.
				Vector2 scale = new Vector2(.65f);
				Vector2 position = new Vector2();
				// Anchors the title block at the horizontal centre and 24% down the screen. On a
				// 1280x720 screen this is (640, 172.8), and the title itself sits one medium break
				// (30) above it.
				Vector2 titlePos = new Vector2(Shared.mBounds2D_Screen.Width * 0.5f, Shared.mBounds2D_Screen.Height * 0.24f);


				string str = "";
				float ratio = 0f;
				int matchesPlayed = 0;
				int matchesWon = 0;
				// A value is drawn in totalColor (black) when it is positive and in allOtherColor
				// (dark grey) when it is zero or below. currentColor is reassigned before every
				// value row.
				Color totalColor = Color.Black;
				Color allOtherColor = new Color(75, 75, 75);
				Color allHeaderColor = Color.Black;
				Color currentColor = allOtherColor;
				// Values are drawn with this alignment and labels with Left, so every value in a
				// column lines up at the same X.
				FontShared.Align align = FontShared.Align.Right;

				str = "";
				// The player is read once here, and every section below draws from this same
				// object.
				Player p = _rankedStats_PlayerObject;
				// The left column starts at 20% of the screen width. Y is reset again before the
				// stats, so this value only positions the name and picture.
				position = new Vector2(Shared.mBounds2D_Screen.Width * 0.20f, titlePos.Y);

				// The layout spacing in pixels: 30 after a header or between blocks, 18 between
				// rows inside a block, and 250 from a label's X to its value's X.
				int lineBreak_Medium = 30;
				int lineBreak_Small = 18;
				int linebreak_Column = 250;
				//TITLE
				_font_Shortcut_20.DrawText(((_enum_sessionType == SessionType.local) ? "LOCAL" : "XBOX LIVE") + " RANKED STATISTICS", new Vector2(titlePos.X, titlePos.Y - lineBreak_Medium), Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, new Vector2(1.0f), 0f, 0.01f, SpriteEffects.None);

				// Builds the subtitle text. A match type that no case lists leaves str empty, so
				// the subtitle then starts with " -".
				switch (_enum_MatchType)
				{
					case MatchType.DeathMatch: str = "DEATHMATCH"; break;
					case MatchType.EliminationMatch: str = "ELIMINATION"; break;
					case MatchType.TeamMatch: str = "COOPERATIVE"; break;
					case MatchType.TeamEliminationMatch: str = "COOP ELIMINATION"; break;
					case MatchType.HeadsUpMatch: str = "HEADS UP"; break;
					case MatchType.HeadsUpEliminationMatch: str = "HEADS UP ELIMINATION"; break;
				}
                // The separator is appended unconditionally. For example, TeamMatch with Hard
                // gives "COOPERATIVE - HARD", drawn in parentheses.
                str += " -";
				switch (_enum_LastCardDifficulty)
				{
					case LastCardDifficulty.Newbie: str += " NEWBIE"; break;
					case LastCardDifficulty.Easy: str += " EASY"; break;
					case LastCardDifficulty.Normal: str += " NORMAL"; break;
					case LastCardDifficulty.Hard: str += " HARD"; break;
					case LastCardDifficulty.Expert: str += " EXPERT"; break;
					case LastCardDifficulty.Insane: str += " INSANE"; break;
				}
				
				// Drawn exactly at titlePos.Y, one medium break below the title line.
				_font_Shortcut_20.DrawText("(" + str + ")", new Vector2(titlePos.X, titlePos.Y), Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Center, new Vector2(0.85f), 0f, 0.01f, SpriteEffects.None);

				//PLAYER NAME / PICTURE
				str = p.m_name;

				//draw player picture
				if (p.m_picture != null)
				{
					// The name is drawn only inside this branch. A player without a picture shows
					// neither the name nor the picture, and the stats below keep the same
					// positions either way.
					position.Y += 45f;
					// The name starts 10 pixels to the right of the picture's right edge, so a
					// wider picture pushes the name further right.
					_font_Shortcut_20.DrawText(str, new Vector2(position.X + p.m_picture.Width + 10, position.Y), Fonts.Shortcut_20.FontStyle.Regular, Color.Black, FontShared.Align.Left, new Vector2(0.85f), 0f, 0.01f, SpriteEffects.None);
					Shared.mSpriteBatch.Draw(p.m_picture, new Vector2(position.X, position.Y), Color.White);
				}

				// ---------------------------------------------------------
				position = new Vector2(Shared.mBounds2D_Screen.Width * 0.20f, titlePos.Y);
				// The left-column stats start at a fixed 105 below the title anchor, and the next
				// step adds 30 more. On a 720-high screen the first row lands at 172.8 + 135 =
				// 307.8.
				position.Y += 105f;

				//Points	
				position.Y += lineBreak_Medium;
				str = "Points:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				// This is the pattern for each stat row: pick black or grey from the raw value,
				// then draw the value through InsertCommasInScore.
				currentColor = (p.m_profileStats.Total_Points > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Points);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//Players Nuked
				position.Y += lineBreak_Small;
				str = "Players Nuked:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_PlayersNuked > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_PlayersNuked);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//Times Nuked
				position.Y += lineBreak_Small;
				str = "Times Nuked:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_NukedByOthers > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_NukedByOthers);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//Cards Dumped
				position.Y += lineBreak_Small;
				// This row is labelled "Cards Distributed" and shows Total_CardsDumped.
				str = "Cards Distributed:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_CardsDumped > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_CardsDumped);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//CARDS PLAYED
				position.Y += (lineBreak_Medium + lineBreak_Small);
				str = "CARDS PLAYED";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale_Headers2);

				//+JOKERS :	
				position.Y += lineBreak_Medium;
				// The header is followed by one medium break, and each card row after it by one
				// small break.
				str = "Jokers:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_Jokers > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Jokers);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+ ACES
				position.Y += lineBreak_Small;
				str = "Aces:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_Aces > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Aces);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+JACKS: 
				position.Y += lineBreak_Small;
				str = "Jacks:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_Jacks > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Jacks);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Sevens:
				position.Y += lineBreak_Small;
				str = "Sevens:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_Sevens > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Sevens);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Fours:
				position.Y += lineBreak_Small;
				str = "Fours:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_Fours > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Fours);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Twos:
				position.Y += lineBreak_Small;
				str = "Twos:";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (p.m_profileStats.Total_Twos > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(p.m_profileStats.Total_Twos);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);


				// ---------------------------------------------------------
				// ROUNDS STATS

				//ROUNDS PLAYED
				matchesPlayed = Records_GetRoundsPlayed(p);

				//ROUNDS WON
				matchesWon = Records_GetRoundsWon(p);

				//+wins / losses
				ratio = (matchesWon > 0 && matchesPlayed > 0) ? ((float)matchesWon / (float)matchesPlayed) : 0.0f;
				// Rounds to two decimals to match the F2 text below. For example, 2 of 3 gives
				// 0.67.
				ratio = (float)Math.Round((double)ratio, 2);

				// The right column has its own anchor at 55% of the width and 30% of the height,
				// independent of the left column. On 1280x720 this is (704, 216).
				position = new Vector2(Shared.mBounds2D_Screen.Width * 0.55f, Shared.mBounds2D_Screen.Height * 0.30f);


				//ROUNDS
				str = "ROUNDS";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale_Headers2);

				//+Played:
				position.Y += lineBreak_Medium;
				str = "Played:";
				// Labels in the right column are indented 10 pixels past the header. Values still
				// use X plus 250 from the header's X.
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesPlayed > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesPlayed);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Won:
				position.Y += lineBreak_Small;
				str = "Won:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesWon > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesWon);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Lost:
				position.Y += lineBreak_Small;
				str = "Lost:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				// Losses are derived as played minus won rather than read from stored data.
				currentColor = (matchesPlayed - matchesWon > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesPlayed - matchesWon);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Ratio:
				position.Y += lineBreak_Small;
				str = "Ratio:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (ratio > 0) ? totalColor : allOtherColor;
				str = ratio.ToString("F2");
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Fastest Win:
				position.Y += lineBreak_Small;
				str = "Fastest Win:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				// Records_GetFastestRound(p) is evaluated again for each property here and on the
				// next line, so it must return the same TimeSpan on every call for the colour and
				// the text to agree. The sum is positive for any non-zero, non-negative duration,
				// and a zero TimeSpan is drawn in grey.
				currentColor = (Records_GetFastestRound(p).TotalMinutes + Records_GetFastestRound(p).Seconds + Records_GetFastestRound(p).Milliseconds > 0) ? totalColor : allOtherColor;
				// Formats the time as zero-padded mm:ss from the Minutes and Seconds components.
				// Hours and milliseconds are not shown, so 83.4 seconds becomes "01:23" and 65
				// minutes 7 seconds becomes "05:07".
				str = ((Records_GetFastestRound(p).Minutes < 10) ? "0" : "") + (Records_GetFastestRound(p).Minutes) + ":" + ((Records_GetFastestRound(p).Seconds < 10) ? "0" : "") + (Records_GetFastestRound(p).Seconds);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);


				// ---------------------------------------------------------

				// MATCHES STATS

				//MATCHES PLAYED
				matchesPlayed = Records_GetMatchesPlayed(p);

				//MATCHES WON
				matchesWon = Records_GetMatchesWon(p);

				//+wins / losses
				ratio = (matchesWon > 0 && matchesPlayed > 0) ? ((float)matchesWon / (float)matchesPlayed) : 0.0f;
				ratio = (float)Math.Round((double)ratio, 2);					

				//MATCHES
				position.Y += lineBreak_Medium;
				str = "MATCHES";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale_Headers2);

				//+Played:
				position.Y += lineBreak_Medium;
				str = "Played:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesPlayed > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesPlayed);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Won:
				position.Y += lineBreak_Small;
				str = "Won:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesWon > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesWon);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Lost:
				position.Y += lineBreak_Small;
				str = "Lost:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesPlayed - matchesWon > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesPlayed - matchesWon);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Ratio:
				position.Y += lineBreak_Small;
				str = "Ratio:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (ratio > 0) ? totalColor : allOtherColor;
				str = ratio.ToString("F2");
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Fastest Win:
				position.Y += lineBreak_Small;
				str = "Fastest Win:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				// Same colour test as the fastest-round row, applied to the fastest match
				// TimeSpan.
				currentColor = (Records_GetFastestMatch(p).TotalMinutes + Records_GetFastestMatch(p).Seconds + Records_GetFastestMatch(p).Milliseconds > 0) ? totalColor : allOtherColor;
				// Same mm:ss formatting as the rounds block, using Records_GetFastestMatch.
				str = ((Records_GetFastestMatch(p).Minutes < 10) ? "0" : "") + (Records_GetFastestMatch(p).Minutes) + ":" + ((Records_GetFastestMatch(p).Seconds < 10) ? "0" : "") + (Records_GetFastestMatch(p).Seconds);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				// ---------------------------------------------------------
				// LAST CARD STATS

				//LAST CARD PLAYED
				matchesPlayed = Records_GetLastCardsPlayed(p);

				//LAST CARD WON
				matchesWon = Records_GetLastCardsWon(p);

				//+wins / losses
				ratio = (matchesWon > 0 && matchesPlayed > 0) ? ((float)matchesWon / (float)matchesPlayed) : 0.0f;
				// Two-decimal rounding again. For example, 5 of 8 gives 0.625, which Math.Round's
				// default banker's rounding makes 0.62.
				ratio = (float)Math.Round((double)ratio, 2);

				//LAST CARDS
				position.Y += lineBreak_Medium;
				str = "LAST CARDS";
				_font_Accidental_Presidency_20.DrawText(str, position, Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale_Headers2);

				//+Played:
				position.Y += lineBreak_Medium;
				str = "Played:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesPlayed > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesPlayed);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Won:
				position.Y += lineBreak_Small;
				str = "Won:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesWon > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesWon);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Lost:
				position.Y += lineBreak_Small;
				str = "Lost:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (matchesPlayed - matchesWon > 0) ? totalColor : allOtherColor;
				str = InsertCommasInScore(matchesPlayed - matchesWon);
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Ratio:
				position.Y += lineBreak_Small;
				str = "Ratio:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				currentColor = (ratio > 0) ? totalColor : allOtherColor;
				str = ratio.ToString("F2");
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);

				//+Fastest Call:
				position.Y += lineBreak_Small;
				// This row reuses the "Fastest Win:" label, and its value comes from
				// Records_GetLastCardFastestCall.
				str = "Fastest Win:";
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + 10, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, allHeaderColor, FontShared.Align.Left, scale);
				// Grey when the fastest-call TimeSpan is zero, black otherwise, using the same
				// summed test as the other fastest rows.
				currentColor = (Records_GetLastCardFastestCall(p).TotalMinutes + Records_GetLastCardFastestCall(p).Seconds + Records_GetLastCardFastestCall(p).Milliseconds > 0) ? totalColor : allOtherColor;
				// Shows seconds and milliseconds with three decimals, for example 2 s 345 ms gives
				// "2.345". The Minutes component is not added, so 1 min 2.5 s also shows as
				// "2.500".
				str = ((Records_GetLastCardFastestCall(p).Seconds) + (Records_GetLastCardFastestCall(p).Milliseconds * 0.001)).ToString("F3");
				_font_Accidental_Presidency_20.DrawText(str, new Vector2(position.X + linebreak_Column, position.Y), Fonts.Accidental_Presidency_20.FontStyle.Regular, currentColor, align, scale);
			}
			catch (Exception e)
			{
				// Reports the exception and returns, so later rows are not drawn this frame and
				// the draw loop keeps running.
				Error.Write_Ex(e);
			}
		}
	}
}
