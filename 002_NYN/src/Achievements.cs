/*
 * Tracks which of a fixed set of achievements are held, as one flag per enum value. It scans for
 * the first flag not yet held that IsAchievementEarned reports as earned, and can render all flags
 * as a string of 1s and 0s. AchievementsToDisplay pairs one achievement value with a Player. The
 * enum's LastEnum member sizes the flag array, bounds the scan and doubles as the "nothing found"
 * result, so every real achievement must come before it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedCode;
using System;
using System.IO.IsolatedStorage;


namespace NORBETRO
{
    /// <summary>
    /// Pairs one achievement with the player it belongs to; the constructor only stores both
    /// references.
    /// </summary>
    public class AchievementsToDisplay
    {
        private Achievements.AchievementEnums m_achievement;
        private Player m_player;

        public AchievementsToDisplay(Achievements.AchievementEnums achievement, Player player)
        {
            this.m_achievement = achievement;
            this.m_player = player;
        }
    }

    public class Achievements
    {
        /// <summary>
        /// Indexed by casting an AchievementEnums value to int, and a true entry means held. Its
        /// length is fixed at construction to the integer value of LastEnum, which is 33.
        /// </summary>
        public bool[] m_Achievements;
        public Achievements()
        {
            // Every flag starts false, so a new instance holds no achievements.
            m_Achievements = new bool[(int)AchievementEnums.LastEnum];
        }

        /// <summary>
        /// Each member's position is both its flag index and its character position in BitString.
        /// Inserting or reordering members therefore shifts both, and new members belong before
        /// LastEnum.
        /// </summary>
        public enum AchievementEnums
        {
            FirstRoundWon,
            FirstMatchWon,
            FirstLastCard,
            MatchDomination,
            Play100Twos,
            Play100Jokers,
            Play1000Twos,
            Play1000Jokers,
            TwosFullCircle,
            MakePlayerDraw6Cards,
            MakePlayerDraw12Cards,
            MakePlayerDraw24Cards,
            MakePlayerDraw48Cards,
            DoubleTwos,
            TripleTwos,
            ThreeTurnWin,
            LastCardDominate_Round,
            LastCardDominate_Match,
            LastCardHero,
            BurningWinner_Round,
            BurningWinner_Match,
            BurningMaster_1Minute,
            BurningMaster_5Minutes,
            SmutherYourNeighbor,
            RoundControl,
            LastLaugh_Two,
            LastLaugh_Joker,
            Team_MatchDocmination,
            Team_LastCardDom_Round,
            Team_LastCardDom_Match,
            Team_CircleOfJokers,
            Team_CircleOfSevens,
            Team_CircleOfTwos,
            /// <summary>
            /// Not an achievement: its integer value equals the count of members before it, and it
            /// serves as array length, loop bound and the not-found result of CheckAchievements.
            /// </summary>
            LastEnum
        }


        /// <summary>
        /// Returns at most one newly earned achievement per call, the one with the lowest index. It
        /// does not set the flag itself, so calling again without marking the returned value in
        /// m_Achievements yields the same value. LastEnum comes back when nothing qualifies.
        /// </summary>
        public AchievementEnums CheckAchievements()
        {
            try
            {
                for (int i = 0; i < (int)AchievementEnums.LastEnum; i++)
                {
                    AchievementEnums achievement = (AchievementEnums)i;
                    // Held flags are tested first, so IsAchievementEarned never runs for an
                    // achievement already held.
                    if (!m_Achievements[i] && IsAchievementEarned(achievement))
                        return (AchievementEnums)i;
                }
            }
            catch (Exception ex)
            {
                // An exception during the scan is passed to Error.Write_Ex, and the method then
                // reports LastEnum as if nothing were earned.
                Error.Write_Ex(ex);
            }
            return AchievementEnums.LastEnum;
        }


        /// <summary>
        /// Called only by CheckAchievements, and only for flags not yet held. A true result makes
        /// that value the scan's result, and an exception is passed to Error.Write_Ex before
        /// falling through to false.
        /// </summary>
        private bool IsAchievementEarned(AchievementEnums achievement)
        {
            try
            {
                switch (achievement)
                {
                    case AchievementEnums.FirstRoundWon:
                        break;
                    case AchievementEnums.FirstMatchWon:
                        break;
                    case AchievementEnums.FirstLastCard:
                        break;
                    case AchievementEnums.MatchDomination:
                        break;
                    case AchievementEnums.Play100Twos:
                        break;
                    case AchievementEnums.Play100Jokers:
                        break;
                    case AchievementEnums.Play1000Twos:
                        break;
                    case AchievementEnums.Play1000Jokers:
                        break;
                    case AchievementEnums.TwosFullCircle:
                        break;
                    case AchievementEnums.MakePlayerDraw6Cards:
                        break;
                    case AchievementEnums.MakePlayerDraw12Cards:
                        break;
                    case AchievementEnums.MakePlayerDraw24Cards:
                        break;
                    case AchievementEnums.MakePlayerDraw48Cards:
                        break;
                    case AchievementEnums.DoubleTwos:
                        break;
                    case AchievementEnums.TripleTwos:
                        break;
                    case AchievementEnums.ThreeTurnWin:
                        break;
                    case AchievementEnums.LastCardDominate_Round:
                        break;
                    case AchievementEnums.LastCardDominate_Match:
                        break;
                    case AchievementEnums.LastCardHero:
                        break;
                    case AchievementEnums.BurningWinner_Round:
                        break;
                    case AchievementEnums.BurningWinner_Match:
                        break;
                    case AchievementEnums.BurningMaster_1Minute:
                        break;
                    case AchievementEnums.BurningMaster_5Minutes:
                        break;
                    case AchievementEnums.SmutherYourNeighbor:
                        break;
                    case AchievementEnums.RoundControl:
                        break;
                    case AchievementEnums.LastLaugh_Two:
                        break;
                    case AchievementEnums.LastLaugh_Joker:
                        break;
                    case AchievementEnums.Team_MatchDocmination:
                        break;
                    case AchievementEnums.Team_LastCardDom_Round:
                        break;
                    case AchievementEnums.Team_LastCardDom_Match:
                        break;
                    case AchievementEnums.Team_CircleOfJokers:
                        break;
                    case AchievementEnums.Team_CircleOfSevens:
                        break;
                    case AchievementEnums.Team_CircleOfTwos:
                        break;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// Builds one character per flag in index order, "1" for held and "0" otherwise, so the
        /// string is 33 characters long. For example, holding only FirstRoundWon and FirstMatchWon
        /// gives "11" followed by 31 zeros.
        /// </summary>
        public string BitString
        {
            get
            {
                string buffer = "";
                try
                {
                    foreach (bool bit in m_Achievements)
                    {
                        buffer += ((bit)?"1":"0");
                    }
                }
                catch (Exception ex)
                {
                    // On an exception, the characters built so far are still returned.
                    Error.Write_Ex(ex);
                }

                return buffer;
            }
        }
    }
}
