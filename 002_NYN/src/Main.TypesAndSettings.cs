/*
 * Holds the shared static settings and runtime state of the partial Main game class, along with
 * small value types for screen shake and particle plumes and the enums that name game states,
 * menus, packet fields and score columns. Timed actions are GameQueue entries in _GameQueues keyed
 * by a target string. Update_GameQueue dispatches each due entry by that string, often just
 * setting _enum_gameState and sometimes queuing a follow-up entry, so round and match flow advance
 * as a chain of delayed steps. Update_Rumble drives gamepad rumbles in the same per-frame way, and
 * both lists are purged through the Predicate_ methods. The SORT_ comparisons order score rows
 * whose columns are positioned by ScoresAndIndexes.
 */
using EZFX.EZFX2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using System;
using System.Collections.Generic;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Interval = SharedCode.Shared.Interval;

namespace NORBETRO
{
    public partial class Main : GameBase
    {


        /// <summary>
        /// Default window size of 1024 by 768 pixels; these are private static but not readonly, so
        /// code in this partial class can change them.
        /// </summary>
        private static int preferredWindowWidth = 1024;
        private static int preferredWindowHeight = 768;

        //Settings
        public static int _CardsPerPlayer = 7;
        /// <summary>
        /// Match defaults: 8 players, 5 round minutes and 3 rounds to win a match. All are public
        /// static and mutable, so any code can overwrite them before a match starts.
        /// </summary>
        public static int _TotalPlayers = 8;
        public static int _RoundMinutes = 5;
        public static int _RoundsToWinMatch = 3;
        public static int _NumLastCardPatternButtons = 5;

        public static readonly float iconFrameScale = 0.6f;
        public static readonly float winIconScale = 0.25f;

        /// <summary>
        /// Vector2 is a value type, so readonly here stops both reassignment and in-place changes
        /// to X and Y of these two card sizes.
        /// </summary>
        public static readonly Vector2 _cardSprite_Size = new Vector2(0.47f, 0.44f);
        public static readonly Vector2 _cardSprite_OverrideSize = new Vector2(0.56f, 0.50f);
        public static float _captionFontSize = 0.9f;
        public static float _iconScale = 0.6f;
        public static Sound _sound = new Sound();

        /// <summary>
        /// Null until a deck is assigned; the NextRound and EndmLastCardCalled queue handlers
        /// dereference it, so those targets must not fire before a deck exists.
        /// </summary>
        public static Deck _deck = null;
        public static bool _hideCardFrame = true;

        /// <summary>
        /// TimeSpan.Zero means the lobby countdown has not started; the ServerSendPlayerTeams
        /// handler only sends a StartLobbyCountDown message when this is non-zero.
        /// </summary>
        public static TimeSpan _liveMatchCountDown_Started = TimeSpan.Zero;
        public static int _RoundNumber = 0;
        public static int _RoundTimeLeft = 0;
        public static TimeSpan _pauseTime = new TimeSpan();
        /// <summary>
        /// QueueTimeLeft measures remaining time against this static value rather than a passed-in
        /// frame time, so it must hold the current GameTime for its answers to be accurate.
        /// </summary>
        public static GameTime _gameTime = new GameTime();

        public static List<Player> _CPUPlayers = new List<Player>();
        public static List<FadeText> _fadeTextQueue = new List<FadeText>();
        /// <summary>
        /// Pending timed actions; Update_GameQueue dispatches the due entries and removes dead ones
        /// each frame, and QueueExists and QueueTimeLeft search it by target string.
        /// </summary>
        public static List<GameQueue> _GameQueues = new List<GameQueue>();
        /// <summary>
        /// Active gamepad rumbles, advanced and purged by Update_Rumble.
        /// </summary>
        public static List<Rumble> _Rumbles = new List<Rumble>();
        public static LogTextLines _LogTextLines = new LogTextLines();

        /// <summary>
        /// Cleared together with the per-player last-card state when an EndmLastCardCalled queue
        /// fires.
        /// </summary>
        public static List<Buttons> _LastCardButtons = new List<Buttons>();

        public static List<AchievementsToDisplay> _AchievementsToDisplay = new List<AchievementsToDisplay>();

        /// <summary>
        /// Starts at InitializeGame; many GameQueue targets do nothing more than move this value to
        /// the state named by the target.
        /// </summary>
        public static GameState _enum_gameState = GameState.InitializeGame;
        public static LastCardDifficulty _enum_LastCardDifficulty = LastCardDifficulty.Normal;
        private static CustomSettings _enum_CustomSettings = CustomSettings.MatchType;
        private static PauseMenuItems _enum_PauseMenuItem = PauseMenuItems.Tutorial;
        public static Globals.Location _enum_locationToSetRumble = Globals.Location.Pile;
        public static GameType _enum_GameType = GameType.LocalGame;
        public static MatchType _enum_MatchType = MatchType.DeathMatch;
        public static SessionType _enum_sessionType = SessionType.local;
        public static StatsType _enum_statsType = StatsType.Ranked;
        public static LobbyAction _enum_lobbyAction = LobbyAction.QuickMatch;
        public static TutorialTips _enum_TutorialTips = TutorialTips.None;
        public static GameOptions _enum_GameOptions = GameOptions.Controls;

        public static int _tutorialTip_CurrentPage = 0;
        public static int _tutorialTip_TotalPages = 0;

        public static int _tutorial_DisplayedChars = 0;
        public static int _tutorial_DisplayedCharsTotalLength = 0;

        public static TimeSpan _tutorial_LastCharAdded = TimeSpan.Zero;

        /// <summary>
        /// Sized by TutorialTips.LastEnum, which is 16, so indexes 0 to 15 cover None through
        /// Jokers; adding a tip before LastEnum grows the array to match.
        /// </summary>
        public static bool[] _tutorialTipsShown = new bool[(short)TutorialTips.LastEnum];

        public static bool _GamePaused = false;
        public static Player _PlayerOfJoker = null;
        public static int _SelectedSuitToChoose = 0;

        public static bool _HaltSwitchTurn = false;


        //Network
        public static bool _ShowLostConnection = false;

        public static bool _ShowLostConnectionToInternet = false;
        public static bool _ShowRemovedByHost = false;
        public static bool _ShowRemovedForGuests = false;
        public static List<string> _lobbyActivity = new List<string>();

        /// <summary>
        /// Gives the MatchOver and ServerSendPlayerTeams handlers access to the network session and
        /// to the outgoing ServerMessages list.
        /// </summary>
        public static NetworkHelper _networkHelper = new NetworkHelper();

        /// <summary>
        /// One shared instance. On .NET Framework, Random objects created in quick succession can
        /// get the same clock-based seed and repeat each other's sequences.
        /// </summary>
        public static Random _firePlumeRandom = new Random();

        /// <summary>
        /// Screen-shake and vibration settings for a background. As a struct it is copied on
        /// assignment, so changes made to a copy do not reach the stored value.
        /// </summary>
        private struct Background
        {
            public Vector2 position_Default;
            public Vector2 position;
            public bool enabled;
            public TimeSpan time;
            public int numberOfShakes;
            public int intensity;
            public float frequency;
            public bool vibrateOn;
            public NetworkGamer playerToVibrate;
            public float scale;

            /// <summary>
            /// Only the shake count comes from the caller. Every instance starts disabled at the
            /// origin with zero intensity and frequency, no gamer to vibrate, and a scale of 0.85.
            /// </summary>
            public Background(int shakes)
            {
                position_Default = new Vector2(0, 0);
                position = position_Default;
                enabled = false;
                time = new TimeSpan();
                intensity = 0;
                frequency = 0f;
                vibrateOn = false;
                numberOfShakes = shakes;
                scale = 0.85f;
                playerToVibrate = null;
            }
        }

        /// <summary>
        /// Emits smoke at a point no more often than once per configured interval. Update writes
        /// m_lastParticleAdded, so it must be called on the stored struct and not on a copy, or the
        /// timestamp is lost and particles are emitted again on the next frame.
        /// </summary>
        private struct SmokePlume
        {
            public ParticleEmitter2D m_particleSystem;
            public TimeSpan m_lastParticleAdded;
            public int m_frequency;
            private Interval m_interval;

            public SmokePlume(ParticleEmitter2D particleSystem, int frequency, Interval interval)
            {
                this.m_particleSystem = particleSystem;
                this.m_frequency = frequency;
                this.m_interval = interval;
                this.m_lastParticleAdded = new TimeSpan();
            }

            /// <summary>
            /// Does nothing while the emitter is null; otherwise it advances the emitter every call
            /// and adds particles at the given position only when the interval has elapsed.
            /// </summary>
            public void Update(GameTime gameTime, Vector2 position)
            {
                if (this.m_particleSystem == null)
                {
                    return;
                }

                // The emitter is advanced with the shared SharedCode.Shared.mGameTime, while the
                // gameTime parameter is used only for the emission timing check below.
                this.m_particleSystem.Update(SharedCode.Shared.mGameTime);

                // Converts the interval to milliseconds: Milliseconds and any other value keep
                // m_frequency as is, Seconds multiplies by 1000 and Minutes by 60000. For example,
                // a frequency of 2 in Seconds gives 2000 ms.
                int frequencyToCheck = this.m_frequency;
                switch (this.m_interval)
                {
                    case Interval.Seconds:
                        frequencyToCheck = this.m_frequency * 1000;
                        break;
                    case Interval.Minutes:
                        frequencyToCheck = this.m_frequency * 1000 * 60;
                        break;
                }

                //Only update particles ever m_frequency secs
                TimeSpan time = gameTime.TotalGameTime;
                // The comparison is strictly greater than. Because m_lastParticleAdded starts at
                // zero, the first emission comes once total game time passes one interval; with
                // 2000 ms, the earliest is just after 2 s of game time.
                if (time.Subtract(m_lastParticleAdded).TotalMilliseconds > frequencyToCheck)
                {
                    this.m_particleSystem.AddParticles(position);
                    // Stores the frame's total time as the new reference, so the next emission
                    // waits a full interval from this frame.
                    this.m_lastParticleAdded = gameTime.TotalGameTime;
                }
            }
        }

        /// <summary>
        /// Groups three emitters: flames and embers spawned around a rectangle, and smoke used when
        /// the fire is put out. Update and Draw always handle all three together.
        /// </summary>
        public struct FirePlume
        {
            public ParticleEmitter2D m_plumeSmall;
            public ParticleEmitter2D m_plumeEmbers;
            public ParticleEmitter2D m_smokePlume;

            /// <summary>
            /// Sets PercentagePerFrame on each emitter right away, so all three arguments must be
            /// non-null or the constructor throws. The smoke emitter gets 0.02 and the two fire
            /// emitters get 0.25.
            /// </summary>
            public FirePlume(ParticleEmitter2D plumeSmall, ParticleEmitter2D embers, ParticleEmitter2D smokePlume)
            {
                this.m_plumeSmall = plumeSmall;
                this.m_plumeEmbers = embers;
                this.m_smokePlume = smokePlume;

                this.m_plumeSmall.PercentagePerFrame = 0.25f;
                this.m_plumeEmbers.PercentagePerFrame = 0.25f;

                this.m_smokePlume.PercentagePerFrame = 0.02f;
            }

            /// <summary>
            /// Spawns flames and embers around the rectangle. An exception is logged through
            /// Error.Write_Ex rather than thrown, so a failure in the first call also skips the
            /// embers.
            /// </summary>
            public void AddParticles(Rectangle rectangle)
            {
                try
                {
                    m_plumeSmall.AddParticlesAboutRectangle(rectangle);
                    m_plumeEmbers.AddParticlesAboutRectangle(rectangle);
                }
                catch (Exception ex)
                {
                    Error.Write_Ex(ex);
                }
            }

            /// <summary>
            /// Fills the rectangle with smoke particles; the flame and ember emitters are not
            /// stopped here.
            /// </summary>
            public void Extinguish(Rectangle rectangle)
            {
                this.m_smokePlume.AddParticlesFillRectangle(rectangle, 50);
            }

            /// <summary>
            /// All three emitters must be advanced every frame, including the smoke, so that an
            /// extinguish effect keeps running after spawning stops.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                this.m_plumeSmall.Update(gameTime);
                this.m_plumeEmbers.Update(gameTime);
                this.m_smokePlume.Update(gameTime);
            }

            /// <summary>
            /// Draws in a fixed order, flames then embers then smoke, so the smoke is layered last
            /// within the same SpriteBatch.
            /// </summary>
            public void Draw(ref SpriteBatch spriteBatch)
            {
                this.m_plumeSmall.Draw(ref spriteBatch);
                this.m_plumeEmbers.Draw(ref spriteBatch);
                this.m_smokePlume.Draw(ref spriteBatch);
            }
        }

        /// <summary>
        /// Same interval-gated emission as SmokePlume, but each burst spawns at a random point on
        /// the rectangle's perimeter. Its timestamp is private and written in Update, so the same
        /// rule applies: call Update on the stored struct, not on a copy.
        /// </summary>
        public struct FirePlume_Perimeter
        {
            public ParticleEmitter2D m_particleSystem;
            private TimeSpan m_lastParticleAdded;
            private int m_frequency;
            private Interval m_interval;

            public FirePlume_Perimeter(ParticleEmitter2D particleSystem, int frequency, Interval interval)
            {
                this.m_particleSystem = particleSystem;
                this.m_frequency = frequency;
                this.m_interval = interval;
                this.m_lastParticleAdded = new TimeSpan();
            }

            /// <summary>
            /// Returns early when no emitter is set; otherwise it advances the emitter with the
            /// shared SharedCode.Shared.mGameTime and emits when more than the converted interval
            /// has passed.
            /// </summary>
            public void Update(GameTime gameTime, Rectangle rectangle)
            {
                if (this.m_particleSystem == null)
                {
                    return;
                }

                this.m_particleSystem.Update(SharedCode.Shared.mGameTime);

                int frequencyToCheck = this.m_frequency;
                switch (this.m_interval)
                {
                    case Interval.Seconds:
                        frequencyToCheck = this.m_frequency * 1000;
                        break;
                    case Interval.Minutes:
                        frequencyToCheck = this.m_frequency * 1000 * 60;
                        break;
                }

                //Only update particles ever m_frequency secs
                TimeSpan time = gameTime.TotalGameTime;
                if (time.Subtract(m_lastParticleAdded).TotalMilliseconds > frequencyToCheck)
                {
                    // The spawn point comes from
                    // SharedCode.Shared.GenerateRandomPositionOnRectangle_Perimeter, so repeated
                    // bursts trace the outline of the rectangle rather than its interior.
                    this.m_particleSystem.AddParticles(GenerateRandomPositionOnRectangle_Perimeter(rectangle));
                    this.m_lastParticleAdded = gameTime.TotalGameTime;
                }
            }

            private Vector2 GenerateRandomPositionOnRectangle(Rectangle rectangle)
            {
                return SharedCode.Shared.GenerateRandomPositionOnRectangle(rectangle);
            }

            private Vector2 GenerateRandomPositionOnRectangle_Perimeter(Rectangle rectangle)
            {
                return SharedCode.Shared.GenerateRandomPositionOnRectangle_Perimeter(rectangle);
            }
        }

        private enum ArrowDirection
        {
            None,
            Right,
            Left,
            Up,
            Down,
            Up_Right,
            Up_Left,
            Down_Right,
            Down_Left,
        }

        private struct BonusPoints
        {
            public int cardPlayedBy;
            public int points;
        }

        private enum ButtonsDisplay
        {
            Menu1 = 0,
            Menu2,
            Gameplay
        }

        /// <summary>
        /// The explicit 0 start makes the members, cast to int, the consecutive positions 0, 1 and
        /// 2.
        /// </summary>
        public enum CPUGamerInitializeIndexeFields
        {
            CPUNameIndex = 0,
            PlayerIndex,
            PlayerTeam,
        }

        /// <summary>
        /// Consecutive values from 0 to 4, in this declared order.
        /// </summary>
        public enum CardsInformationPacket
        {
            identity = 0,
            location,
            orderIndex,
            layerDepth,
            visible,
        }

        public enum CustomSettings
        {
            StatsType,
            MatchType,
            LastCardDifficulty,
            TotalPlayers,
            DealCards,
            TimeLimit,
        }

        public enum GameLeaderInfo
        {
            GLI_Name = 0,
            GLI_Score,
        }

        public enum GameOptions
        {
            Controls,
            Directions,
            Sounds,
            Credits,
        }

        /// <summary>
        /// Declaration order does not fix the runtime sequence; Update_GameQueue moves between
        /// these states by target name, for example from NextRound to InitializeHighCard,
        /// DrawSuddenDeath or DrawMatchWinner.
        /// </summary>
        public enum GameState
        {
            Lobby,
            MatchSettings,
            MatchLoading,
            InitializeGame,
            InitializeSprites,
            ShuffleCards,
            ShuffleCards_End,
            InitializeHighCard,
            CreateHighCard,
            DisplayHighCard,
            CheckHighCard,
            DrawRoundNumber,
            PrepForDeal,
            Deal,
            Play,
            TallyPoints,
            RoundOver,
            RoundOver_MatchOver,
            DrawMatchWinner,
            DrawSuddenDeath,
            MatchOver,
            WaitingForGameQueue,
        }

        public enum GameType
        {
            LocalGame,
            XboxLiveGame,
            SystemLink,
            Tutorial,
            Options,
            ExitGame
        }

        /// <summary>
        /// Off is pinned to 0, and the other levels follow in increasing order up to Insane at 6.
        /// </summary>
        public enum LastCardDifficulty
        {
            Off = 0,
            Newbie,
            Easy,
            Normal,
            Hard,
            Expert,
            Insane
        }

        public enum LobbyAction
        {
            QuickMatch,
            Create,
            Search,
            ViewStats,
        }

        public enum MatchStats
        {
            TotalRounds = 0,
            MatchTime,

            MostLastCardWins,
            FastestLastCardWon,
            MostRecordsBroken,

            MostJokersPlayed,
            MostAcesPlayed,
            MostJacksPlayed,
            MostSevensPlayed,
            MostFoursPlayed,
            MostTwosPlayed,
            MostCardsDumped,
            FastestLastCard,
            MostTimeOnFire
        }

        public enum MatchType
        {
            DeathMatch = 0,
            EliminationMatch,
            TeamMatch,
            TeamEliminationMatch,
            HeadsUpMatch,
            HeadsUpEliminationMatch
        }

        public enum NetworkGamerInitializeIndexeFields
        {
            NetworkGamerID = 0,
            PlayerIndex,
            PlayerTeam,
        }

        public enum PauseMenuItems
        {
            GuestSignIn,
            Tutorial,
            Controls,
            Quit
        }

        /// <summary>
        /// Consecutive values from index at 0 to selectedCardId at 7.
        /// </summary>
        public enum PlayerInformationPacket
        {
            index = 0,
            score,
            roundsWon,
            roundScores,
            team,
            bonusBlocks,
            eliminated,
            selectedCardId
        }

        private enum RoundSummarySortColumns
        {
            Score = 0,
            LastCardNumber,
            LastCardPercentage
        }

        /// <summary>
        /// Column positions in the int[] score rows compared by the SORT_ methods; a row needs at
        /// least 7 elements, because AnticipatedMatchScore is index 6.
        /// </summary>
        private enum ScoresAndIndexes
        {
            PlayerIndex = 0,
            RoundScore,
            MatchScore,
            LastCardWins,
            Place,
            FinalMatchScore,
            AnticipatedMatchScore
        }

        public enum SearchProperties
        {
            MatchType = 0,
            StatsType,
            TotalPlayers,
            DealCards,
            Difficulty,
            TimeLimit,
            CurrentBuild,
            SessionState
        }

        public enum SelectDirection
        {
            Left,
            Right
        }

        public enum SessionType
        {
            local,
            network
        }

        public enum StatsType
        {
            Ranked,
            Custom
        }

        public struct Textures
        {
            public Texture2D m_Cards;
            public Texture2D m_Cards2;

            public Texture2D m_CTRL_A;
            public Texture2D m_CTRL_B;
            public Texture2D m_CTRL_X;
            public Texture2D m_CTRL_Y;
            public Texture2D m_CTRL_DPad;
            public Texture2D m_CTRL_Thumbstick_Left;
            public Texture2D m_CTRL_Start;
            public Texture2D m_CTRL_Back;
            public Texture2D m_CTRL_DPad_Right;
            public Texture2D m_CTRL_DPad_Left;
            public Texture2D m_CTRL_DPad_Up;
            public Texture2D m_CTRL_DPad_Down;
            public Texture2D m_CPUIcon;

            public Texture2D m_blankTexture;
            public Texture2D m_Images;

            public Texture2D m_Backgrounds;
            public Texture2D m_Backgrounds2;
            public Texture2D m_Waterfall;
            public Texture2D m_RadioActiveBG_GreenLayer;

            public Texture2D m_LucidLogo;
        }

        public enum TitleMenus
        {
            MainMenu = 0,
            CustomMenu,
            OptionsMenu,
            XboxLiveLobbyActionMenu,
            LocalLobbyActionMenu,
            LocalPlayersMenu,
        }

        /// <summary>
        /// LastEnum is a count marker rather than a tip, and it sizes _tutorialTipsShown.
        /// </summary>
        public enum TutorialTips
        {
            None = 0,
            Welcome,
            Highcarding,
            Dealing,
            Objective,
            Scoring,
            PlayingCards,
            DrawingCards,
            LastCard,
            WildMode,
            Twos,
            Fours,
            Sevens,
            Jacks,
            Aces,
            Jokers,
            LastEnum
        }

        #region Update

        //This updates all the queues for the game
        private void Update_GameQueue(GameTime gameTime)
        {
            // Due entries are first collected into a separate list and only then handled. Several
            // handlers add new entries to _GameQueues, and adding to a List while a foreach walks
            // it throws InvalidOperationException. Entries added during dispatch are not checked
            // until the next call.
            try
            {
                TimeSpan currentTime = gameTime.TotalGameTime;

                //check to see if one of the queues are past their deadline
                List<GameQueue> gameQueuesChecked = new List<GameQueue>();
                // Check is given the frame's total game time; only entries for which it returns
                // true are dispatched this frame.
                foreach (GameQueue queue in _GameQueues)
                {
                    if (queue.Check(currentTime))
                    {
                        gameQueuesChecked.Add(queue);
                    }
                }

                //GameQueues created in other constructors
                foreach (GameQueue queue in gameQueuesChecked)
                {
                    // Targets are matched as exact strings, and a target with no case here is
                    // silently ignored. If any handler throws, the catch skips the rest of this
                    // frame's due entries and the RemoveAll purge.
                    switch (queue._target)
                    {
                        case "ShowLogoScreen":
                            _SplashScreenShown = true;
                            break;
                        case "Rocket":

                            _sound.Play("Rocket");
                            break;
                        case "Fireworks_Whistle":

                            _sound.Play("Fireworks_Whistle");
                            break;
                        case "DropGamer":
                            // Only a NetworkGamer argument is acted on; any other first argument
                            // is ignored, and that gamer's machine is removed from the session.
                            if (!(queue._args[0] is Microsoft.Xna.Framework.Net.NetworkGamer))
                            {
                                break;
                            }
                            (queue._args[0] as NetworkGamer).Machine.RemoveFromSession();
                            break;
                        case "InitializeHighCard":
                            _enum_gameState = GameState.InitializeHighCard;
                            break;
                        case "CreateHighCard":
                            _enum_gameState = GameState.CreateHighCard;
                            break;
                        case "PrepForDeal":
                            _enum_gameState = GameState.PrepForDeal;
                            break;
                        case "NextRound":
                            // When the match is over, it either starts sudden death on a tie or
                            // records the winner and shows the match results; otherwise the next
                            // round starts at InitializeHighCard.
                            if (IsMatchOver())
                            {
                                bool tied = false;

                                //check for tie
                                if (_enum_MatchType == MatchType.TeamMatch || _enum_MatchType == MatchType.TeamEliminationMatch)
                                {
                                    //Team match

                                    //Blue
                                    int blue = GetScoreForTeam(Player.Team.Blue);
                                    // In team matches a tie means equal blue and red team scores,
                                    // as returned by GetScoreForTeam.
                                    int red = GetScoreForTeam(Player.Team.Red);

                                    if (blue == red)
                                        tied = true;
                                }

                                // Outside team modes the lowest score wins, and more than one
                                // player on that score is a tie; for scores 12, 12 and 30 the
                                // lowest is 12, two players share it, and the match is tied.
                                if (_enum_MatchType != MatchType.TeamMatch && _enum_MatchType != MatchType.TeamEliminationMatch)
                                {
                                    //Death match
                                    int lowestScore = GetLowestScore();
                                    int numberOfWinners = 0;
                                    foreach (Player player in GetAllPlayers())
                                    {
                                        if (lowestScore == player.m_score)
                                        {
                                            numberOfWinners++;
                                        }
                                    }

                                    if (numberOfWinners > 1)
                                    {
                                        tied = true;
                                    }
                                }

                                if (tied)
                                {
                                    // On a tie, DrawTied is queued and the screen switches to
                                    // sudden death; when DrawTied fires it queues
                                    // InitializeHighCard, which starts another round.
                                    _GameQueues.Add(new GameQueue("DrawTied", gameTime.TotalGameTime, Interval.Milliseconds, 3, 1));
                                    _enum_gameState = GameState.DrawSuddenDeath;
                                }
                                else
                                {
                                    // A winner with no team gets the match-won and fastest-match
                                    // records alone; otherwise every member of the winner's team
                                    // receives both.
                                    if (GetPlayerForIndex(_winnerCCIndex).m_team == Player.Team.None)
                                    {
                                        Records_SetMatchesWon(GetPlayerForIndex(_winnerCCIndex));
                                        Records_SetFastestMatchWon(GetPlayerForIndex(_winnerCCIndex));
                                    }
                                    else
                                    {
                                        foreach (Player player in GetAllPlayersForTeam(GetPlayerForIndex(_winnerCCIndex).m_team))
                                        {
                                            Records_SetMatchesWon(player);
                                            Records_SetFastestMatchWon(player);
                                        }
                                    }

                                    // Match statistics are built only while the list is empty: two
                                    // general lists at positions 0 and 1 are filled by
                                    // MatchStats_Load, then one empty list per player is added
                                    // before the per-player lists are filled.
                                    if (Match.m_matchStatistics.Count <= 0)
                                    {
                                        _selectedStatIndex = 0;

                                        Match.m_matchStatistics.Add(new List<string[]>());
                                        MatchStats_Load(0);

                                        Match.m_matchStatistics.Add(new List<string[]>());
                                        MatchStats_Load(1);

                                        foreach (Player player in GetAllPlayers())
                                            Match.m_matchStatistics.Add(new List<string[]>());

                                        foreach (Player player in GetAllPlayers())
                                            MatchStats_LoadPlayers(player);
                                    }

                                    // Fireworks start now, and the MatchOver entry queued next
                                    // later ends the network game and quits to the results.
                                    LaunchFireworks_MatchOver(gameTime);
                                    _GameQueues.Add(new GameQueue("MatchOver", gameTime.TotalGameTime, Interval.Milliseconds, 10, 1));
                                    _enum_gameState = GameState.DrawMatchWinner;
                                }
                            }
                            else
                            {
                                _enum_gameState = GameState.InitializeHighCard;
                            }

                            // Every NextRound outcome resets the AI delay to -1 and restarts the
                            // deck delay and the player's turn time limit from the current frame.
                            Server._AIDelay = -1;
                            _deck._delayStartTime = currentTime;

                            _TimeLimit_Player_StartTime = currentTime;

                            break;
                        case "AddClient_LastCardButton":
                            // args[0] is read as a player index and args[1] as a Buttons value;
                            // when no player exists at that index, the button is dropped.
                            if (GetPlayerForIndex((int)queue._args[0]) == null)
                                break;

                            GetPlayerForIndex((int)queue._args[0]).LastCardButton_Add((Buttons)queue._args[1]);
                            break;
                        case "EndmLastCardCalled":
                            // Ends the last-card call: the card on the pile is handled again, then
                            // every player's last-card pattern, called flag and start time are
                            // reset, and the turn timers restart.
                            OnCardOnPile(_deck._cardOnPile, gameTime, true);
                            Server._LastCardCalled = false;

                            _ShowLastCardButtons = false;
                            _LastCardButtons.Clear();

                            foreach (Player player in GetAllPlayers())
                            {
                                player.m_lastCard_Pattern.Clear();
                                player.m_lastCard_Called = false;
                                player.m_lastCard_StartTime = TimeSpan.Zero;
                            }

                            Server._AIDelay = -1;
                            _deck._delayStartTime = currentTime;

                            _TimeLimit_Player_StartTime = currentTime;
                            break;

                        case "hide end textures":
                            this._ShowTimesUpTexture = false;
                            this._ShowRoundOverTexture = false;
                            break;

                        case "AutoPlayAI":
                            AutoPlayCard(ref Server._turn, gameTime);
                            break;
                        case "Session_SearchAvailable":
                            NetworkSession_SearchAvailable();
                            break;
                        case "NetworkSession_JoinSelectedSession":
                            NetworkSession_JoinSelectedSession();
                            break;
                        case "DisplayHighCard":
                            _enum_gameState = GameState.DisplayHighCard;
                            break;
                        case "CheckHighCard":
                            _enum_gameState = GameState.CheckHighCard;
                            break;
                        case "Deal":
                            _enum_gameState = GameState.Deal;
                            break;
                        case "RoundOver":
                            // Pending fade texts are discarded and player stats are saved before
                            // the state becomes RoundOver, and the music switches to the lobby
                            // track right away.
                            _fadeTextQueue.Clear();
                            PlayerStats_Save();
                            _enum_gameState = GameState.RoundOver;

                            this.Sound_StopMusic(AudioStopOptions.Immediate);
                            this.Sound_StartMusic(_music_lobbyFile);

                            break;
                        case "DrawTied":
                            _GameQueues.Add(new GameQueue("InitializeHighCard", gameTime.TotalGameTime, Interval.Milliseconds, 3, 1));
                            break;
                        case "MatchOver":

                            // Only the host ends the session's game, and only while the session
                            // state is Playing; every machine then starts lobby music, sets
                            // _ShowMatchStats and calls QuitGame(true).
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                if (_networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                                {
                                    _networkHelper.NetworkSession.EndGame();
                                }
                            }

                            this.Sound_StartMusic(_music_lobbyFile);

                            _ShowMatchStats = true;

                            QuitGame(true);
                            break;
                        case "ChooseSuit":
                            // args[0] is read as a player index, and the caption is placed at that
                            // player's caption position. Unlike AddClient_LastCardButton, there is
                            // no null check on the player here.
                            _fadeTextQueue.Add(new FadeText(0, 0, 0, "Changing the Suit", Color.White, GetPlayerForIndex((int)queue._args[0]).GetCaptionPosition(), gameTime, _captionFontSize, Vector2.Zero, FadeText.Background.InfoBox, FontShared.Align.Center));

                            _TimeLimit_Player_StartTime = currentTime;
                            Server._AIDelay = -1;
                            break;
                        case "InitializeGame":
                            _enum_gameState = GameState.InitializeGame;
                            break;
                        case "InitializeSprites":
                            _enum_gameState = GameState.InitializeSprites;
                            break;
                        case "ShuffleCards":
                            _enum_gameState = GameState.ShuffleCards;
                            break;
                        case "ShuffleCards_End":
                            _enum_gameState = GameState.ShuffleCards_End;
                            break;
                        case "ServerSendPlayerTeams":

                            // Host only: for each gamer that has a Tag, it queues a reliable
                            // PlayerTeam message carrying the gamer's Id.
                            if (_networkHelper.NetworkSession.IsHost)
                            {
                                foreach (NetworkGamer networkGamer in _networkHelper.NetworkSession.AllGamers)
                                {
                                    if (networkGamer.Tag != null)
                                    {
                                        _networkHelper.ServerMessages.Add(new ServerMessage(
                                                                    NetworkMessage.MessageType.PlayerTeam,
                                                                    (int)networkGamer.Id,
                                                                    Microsoft.Xna.Framework.Net.SendDataOptions.Reliable,
                                                                    null));
                                        // The countdown message is queued once per tagged gamer
                                        // inside the loop, so several copies can be queued in one
                                        // pass.
                                        if (_liveMatchCountDown_Started != TimeSpan.Zero)
                                        {
                                            _networkHelper.ServerMessages.Add(new ServerMessage(
                                                        NetworkMessage.MessageType.StartLobbyCountDown,
                                                        Microsoft.Xna.Framework.Net.SendDataOptions.Reliable,
                                                        null));
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }

                // Removes every entry whose _dead flag is set, including entries that were not due
                // this frame.
                _GameQueues.RemoveAll(Predicate_KillQueue);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        //used by the GameQueue Update method to check if a certain action is currently going on
        public static bool QueueExists(string target)
        {
            // A linear scan by exact target string. Entries that are dead but not yet purged still
            // count, and if an error occurs, false is returned after logging.
            try
            {
                foreach (GameQueue queue in _GameQueues)
                {
                    if (queue._target == target)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return false;
        }

        public static int QueueTimeLeft(string target, Interval interval)
        {
            try
            {
                // Uses the first entry whose target matches and ignores any later duplicates.
                foreach (GameQueue queue in _GameQueues)
                {
                    if (queue._target == target)
                    {
                        return queue.TimeRemaining(_gameTime.TotalGameTime, interval);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            // Returns 0 both when no entry matches and when an exception was logged, so callers
            // cannot tell those cases from a queue that is actually due.
            return 0;
        }

        #endregion GameQueues

        #region Rumble

        //This will turn the gamepad rumble on for a certain amount of time
        private void Update_Rumble(GameTime gameTime)
        {
            // Every asynchronous rumble is advanced each frame, but only the first sequential one
            // in list order is advanced. Sequential rumbles therefore play one after another, and
            // a new one starts only after the one before it is removed as dead.
            try
            {
                //Add Synchronous Rumbles to eliminate overlap and not interfer with asynchronous ones.
                List<Rumble> syncRumbles = new List<Rumble>();
                // The sequential rumbles are gathered first so that the asynchronous ones can be
                // updated before the head of the sequential line.
                foreach (Rumble rumble in _Rumbles)
                {
                    if (rumble._sequence == Rumble.OrderType.sequential)
                    {
                        syncRumbles.Add(rumble);
                    }
                }

                foreach (Rumble rumble in _Rumbles)
                {
                    if (rumble._sequence == Rumble.OrderType.asynchronous)
                    {
                        rumble.Update(gameTime);
                    }
                }

                if (syncRumbles.Count > 0)
                {
                    syncRumbles[0].Update(gameTime);
                }

                // Rumbles flagged _dead are purged, which lets the next sequential rumble take
                // over on the following frame.
                _Rumbles.RemoveAll(Predicate_KillRumble);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion Rumble

        //Used to delete all the GameQueues & rumbles
        public static bool Predicate_KillFadeText(FadeText ft)
        {
            // Predicate for List.RemoveAll on fade texts; it returns true for entries whose m_dead
            // flag is set.
            return ft.m_dead;
        }

        /// <summary>
        /// Used by Update_GameQueue's RemoveAll, so a queue entry stays in the list until its _dead
        /// flag is set.
        /// </summary>
        public static bool Predicate_KillQueue(GameQueue queue)
        {
            return queue._dead;
        }

        /// <summary>
        /// Used by Update_Rumble's RemoveAll, so a rumble stays in the list until its _dead flag is
        /// set.
        /// </summary>
        public static bool Predicate_KillRumble(Rumble rumble)
        {
            return rumble._dead;
        }

        private static int SORT_RoundScores_ASC(int[] x, int[] y)
        {
            // Comparison for List<int[]>.Sort that orders rows by round score ascending, so the
            // lowest round score comes first.
            return x[(int)ScoresAndIndexes.RoundScore].CompareTo(y[(int)ScoresAndIndexes.RoundScore]);
        }

        private static int SORT_MatchScores_Anticipated_ASC(int[] x, int[] y)
        {
            // Orders rows by the anticipated match score column, ascending.
            return x[(int)ScoresAndIndexes.AnticipatedMatchScore].CompareTo(y[(int)ScoresAndIndexes.AnticipatedMatchScore]);
        }

        private static int SORT_MatchScores_Final_ASC(int[] x, int[] y)
        {
            // Orders rows by the final match score column, ascending.
            return x[(int)ScoresAndIndexes.FinalMatchScore].CompareTo(y[(int)ScoresAndIndexes.FinalMatchScore]);
        }

        private static int SORT_ScoresAndPlayers_ASC(int[] x, int[] y)
        {
            // Orders rows by player index ascending, which returns the rows to player order after
            // a score sort.
            return x[(int)ScoresAndIndexes.PlayerIndex].CompareTo(y[(int)ScoresAndIndexes.PlayerIndex]);
        }

        private static int SORT_RoundLastCardWins_DESC(int[] x, int[] y)
        {
            // Swapping x and y reverses the order: for rows with 3 and 5 last-card wins,
            // 5.CompareTo(3) is positive, so the row with 5 wins sorts first.
            return y[(int)ScoresAndIndexes.LastCardWins].CompareTo(x[(int)ScoresAndIndexes.LastCardWins]);
        }
    }
}
