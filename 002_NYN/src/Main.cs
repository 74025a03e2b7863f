/*
 * Sets up the game's top-level state, content and network seating. The constructor hooks invite
 * and sign-in events, and the sign-out handler picks another signed-in gamer as the primary one or
 * drops the network session. Initialize records screen bounds and derives layout positions from
 * them; LoadContent then builds particle emitters, textures, fonts and sound. Once the session is
 * Playing, the host runs InitializeIndexes: it seats players, names CPU players and queues a
 * SeatIndexes message. Clients pass that message's two strings to InitializeIndexes_ForceClient.
 * Both paths set up local users, reset stats, enable voice, zero Server._deckSeed and move the
 * game state to InitializeSprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Microsoft.Xna.Framework.Audio;
using GameSettings = SharedCode.GameBase.GameSettings;
using Fonts;
using ImageRectangles;

namespace NORBETRO
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : SharedCode.GameBase
    {
        //////////////////VARIABLES///////////////////
        private IAsyncResult _result_StorageDevice = null;
        /// <summary>
        /// Handle for an asynchronous session search; stays null until a search is started
        /// elsewhere in the class.
        /// </summary>
        private IAsyncResult _result_SessionSearch = null;
        private bool _storageDevice_LoadRequested = false;
        private const int Schema = 9;
        private const float version = 1.8f;
        private const int _DefaultRoundMinutes = 5;
        private StorageDevice _storageDevice;
        private NetworkSessionProperties _savedSettings = new NetworkSessionProperties();
        private const string _music_introFile = "Intro3";
        private const string _music_lobbyFile = "NYNPostGame";
        private const string _music_gameplayFile = "NYNGameplay";
        private const float goldCoinsScale=0.5f;
        private const int _numFireworks = 10;
        private const int _blackBarAlpha = 200;
        private const float _hudYPosition_Min = 1.1f;
        private NetworkSessionProperties _searchProperties;
        private NetworkSessionType _searchType;
        private int _searchAttempts = 0;
        private int _minRanked_DeathMatch = 1;

        private Random _randNumAI = new Random();

        private bool _disableMusic = false;

        private Lucida_Console_20 _font_Lucida_Console_20;
        private Accidental_Presidency_20 _font_Accidental_Presidency_20;
        private Lucida_Console_100 _font_Lucida_Console_100;
        private Impact_72_Steel _font_Impact_72_Steel;
        private Shortcut_20 _font_Shortcut_20;
        public Texture2D backgroundTexture;
        public static KeyboardState _keyState;
        /// <summary>
        /// Primary gamer slot; the sign-out handler moves it to another signed-in gamer when this
        /// one signs out.
        /// </summary>
        private PlayerIndex _firstPlayerIndex;
        private int _titleMenuSwitch;
        public int _cardFrameSwitch;
        public int _gamerJoiningCaptionSwitch;
        public int _fadeTextCaptionSwitch;
        public int _activeTwoOnPileSwitch = 0;
        public int _matchRecordFrameSwitch;
        public int _pregameSignInSwitch;
        public int _winnerCCIndex;
        public int _lastAssignedPlayerIndex = 0;
        public int _loadingScreenSwitch;
        /// <summary>
        /// Starts at the _hudYPosition_Min constant (1.1), which is numerically larger than
        /// _hudYPosition_Max (0.7).
        /// </summary>
        private float _hudYPosition_Current = _hudYPosition_Min;
        private float _hudYPosition_Max = 0.7f;
        private float _hudYPosition_Speed = 0.1f;
        private TimeSpan _hudStartTime = TimeSpan.Zero;
        private TimeSpan _lastRoundSummary_ScoreUpdate = TimeSpan.Zero;
        private Vector2 _blackBarPosition;
        private int _numLastCardsThisRound = 0;
        private int _lastCardDialogSwitch = 0;
        private int _lastCardPatternSwitch = 0;
        private int _arrowSwitch = 0;
        private int _totalPointsLost = 0;
        private int _gameLogLineIndex = 0;
        private int _resetLogLineIndex = 0;
        private int _blueTeamScore_ThisRound = 0;
        private int _redTeamScore_ThisRound = 0;
        private int _blueTeam_PointsAdded = 0;
        private int _redTeam_PointsAdded = 0;
        private int _packetLogLineIndex_Sent = 0;
        private int _packetLogLineIndex_Received = 0;
        private int _resetPacketLogLineIndex_Sent = 0;
        private int _resetPacketLogLineIndex_Received = 0;
        private int _lightningTimer = -1;
        private int _selectedStatIndex = 0;
        private int _gameRules_CurrentPage = 1;
        private int _gameRules_TotalPages = 12;
        private int _cardTallyDelay = 50;
        private int _currentTip = -1;
        private int _maxTip = 10;
        private Color _GameLog_UpArrowColor = Color.White;
        private Color _GameLog_DownArrowColor = Color.White;
        public static TimeSpan _LastGameMenuInput;
        /// <summary>
        /// Start time of a player's turn limit; public so it can be read and set outside this
        /// class.
        /// </summary>
        public TimeSpan _TimeLimit_Player_StartTime = new TimeSpan();
        private TimeSpan _TimeLimit_RoundLimit_CurrentTime = new TimeSpan();
        private TimeSpan _CardTallyTimer = new TimeSpan();
        private TimeSpan _lastCardTimer = new TimeSpan();
        private List<Cards> _tallyFadeTextCards = new List<Cards>();

        private TitleMenus _enum_titleMenu;
        private RoundSummarySortColumns _enum_RoundSummarySortColumn = RoundSummarySortColumns.Score;

        private bool _IndexesAssigned = false;
        private bool _KillSession = false;
        private bool _QuitToLobby = false;
        private int _RoundCountdown_frameSwitch = 0;
        private bool _PlayerTimeLimit_frameSwitch = false;
        private bool _ContinuousSearch = false;
        private bool _EditSettings = false;
        private bool _showRecords = false;
        private bool _ShowRecords_Pregame = false;
        private bool _showDebug = false;
        private bool _showRemovePlayer = false;
        private bool _showChooseLocalPlayers = false;
        private bool _showChooseLocalPlayers_StartTutorialOnClose = false;
        private bool _ShowTitleMenu = false;
        private bool _SplashScreenShown = false;
        public bool _ShowJoinFailed = false;
        public bool _ShowJoinFailed_ReasonUnknown = false;
        private bool _ShowControlsScreen = false;
        private bool _ShowRulesScreen = false;
        private bool _ShowLastCardButtons = false;
        private bool _ShowTimesUpTexture = false;
        private bool _ShowRoundOverTexture = false;
        private bool _ShowLoading = false;
        private bool _ShowSearching = false;
        private bool _ShowCustomOptions = false;
        public bool _ShowJoining = false;
        private bool _ShowSessionUnavailable = false;
        private bool _ShowCredits = false;
        private bool _ShowGuestsNotAllowed = false;
        private bool _ShowMatchStats = false;
        private bool _ShowTrialOver = false;
        private bool _ShowTrialFeatureDisabled = false;
        public int _rankedStats_SelectedProfileIndex;
        public Player _rankedStats_PlayerObject;
        private bool _tallySwitchOn = false;
        private FadeText _currentTallyItem;
        private Cards _currentTallyCard;
        public string _errorMessage = "";
        private int _tallyFadeTextCount = 0;
        private int _lastIndex = 0;

        /// <summary>
        /// Seam positions and per-layer X offsets for the four scrolling background layers; layers
        /// 1, 2 and 4 get their starting X in Initialize, and layer 2 starts at 0.
        /// </summary>
        private float _scrollingBG_SeamPositionX_Right;
        private float _scrollingBG_SeamPositionX_Left;
        /// <summary>
        /// Direction flags alternate by layer: layers 1 and 3 start true, layers 2 and 4 start
        /// false.
        /// </summary>
        private bool _scrollingBG_1_left = true;
        private bool _scrollingBG_2_left = false;
        private bool _scrollingBG_3_left = true;
        private bool _scrollingBG_4_left = false;
        private float _scrollingBG_1_X;
        private float _scrollingBG_2_X = 0;
        private float _scrollingBG_3_X;
        private float _scrollingBG_4_X;
        private Color _teamcolor_red = Color.OrangeRed;
        private Color _teamcolor_blue = Color.DodgerBlue;
        public SpriteFont _spriteFont_lucidaConsole;
        private SpriteFont _spriteFont_Arial72;
        private SpriteFont _spriteFont_Accidental_Presidency18;
        private int _selectedSessionIndex;
        private int _selectedNetworkGamer;

        private Background _background = new Background(0);

        /// <summary>
        /// One controller state per local player slot, created up front so none of the four is
        /// null.
        /// </summary>
        private ControllerState _State_PlayerOne = new ControllerState();
        private ControllerState _State_PlayerTwo = new ControllerState();
        private ControllerState _State_PlayerThree = new ControllerState();
        private ControllerState _State_PlayerFour = new ControllerState();

        #region Initialize
        /// <summary>
        /// Passes null to the GameBase constructor; any exception during setup is written through
        /// Error.Write_Ex instead of stopping construction.
        /// </summary>
        public Main() 
            : base(null)
        {
            try
            {
                this.IsMouseVisible = false;
                // These are static platform events, so the handlers stay subscribed for the life
                // of the process.
                NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(NetworkSession_InviteAccepted);
                SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
                SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

                InitializeAnimations();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Reacts only when the gamer who signed out holds the primary slot; a sign-out in any
        /// other slot is ignored.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            try
            {
                if (e.Gamer.PlayerIndex == _firstPlayerIndex)
                {
                    // Despite its name, notFound becomes true when another signed-in gamer was
                    // found and promoted to the primary slot.
                    bool notFound = false;
                    foreach (SignedInGamer gamer in Globals.SignedInGamers)
                    {
                        // Takes the first signed-in gamer in a different slot. Example: if slots
                        // One and Three are signed in and One signs out, Three becomes primary.
                        if (gamer.PlayerIndex != _firstPlayerIndex)
                        {
                            _firstPlayerIndex = gamer.PlayerIndex;
                            notFound = true;
                            break;
                        }
                    }

                    // The storage device is cleared whenever the primary gamer signs out, even
                    // when another gamer takes over the slot.
                    _storageDevice = null;

                    // No other signed-in gamer remains, so the network session reference is
                    // dropped and the title menu flag is turned off.
                    if (!notFound)
                    {
                        _networkHelper.NetworkSession = null;
                        _ShowTitleMenu = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion

        #region Attributes
        private static Rectangle _menuFirePlumeRectangle;
        public Textures _textures;
        private UnitTest _UnitTest;
        private BonusPoints _bonusPoints;
        public static EZFX.EZFX2D.ParticleEmitter2D _particleSystem_explosion_nuke;
        public static EZFX.EZFX2D.ParticleEmitter2D _particleSystem_smoke_nuke;
        public static EZFX.EZFX2D.ParticleEmitter2D _particleSystem_explosion_mini_nuke;
        public static EZFX.EZFX2D.ParticleEmitter2D _particleSystem_smoke_mini_nuke;
        private FireRing _fireRing;
        private RocketTrail _rocketTrail;
        private RocketTrail _spinningSymbolFlames;
        public EZFX.EZFX2D.ParticleEmitter2D _rotatingFlameEmitter;
        public EZFX.EZFX2D.ParticleEmitter2D _menuFlameEmitter;
        private SharedCode.Texture2DEffects.Refraction _Refraction = new SharedCode.Texture2DEffects.Refraction();
        private FirePlume[] _firePlumes = new FirePlume[8];
        private Fireworks[] _fireworks = new Fireworks[_numFireworks];
        public EZFX.EZFX2D.ParticleEmitter2D[] _smokeEmitter = new EZFX.EZFX2D.ParticleEmitter2D[3];
        public EZFX.EZFX2D.ParticleEmitter2D[] _flameEmitter = new EZFX.EZFX2D.ParticleEmitter2D[4];
        public EZFX.EZFX2D.ParticleEmitter2D[] _embersEmitter = new EZFX.EZFX2D.ParticleEmitter2D[3];
        #endregion

        #region Animations
        private void InitializeAnimations()
        {
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Layout values here depend on the viewport size, so they are derived once after
        /// base.Initialize; a later resolution change would leave them stale.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                base.Initialize();

                _UnitTest = new UnitTest();
                // Stores the viewport size in the shared bounds that every position below reads
                // from mBounds2D_Screen.
                SharedCode.Shared.Bounds_Set(graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

                // Staggers the layers' start X. With a 1280-wide screen: layer 1 at -1280, layer 3
                // at -256, layer 4 at -576.
                _scrollingBG_1_X = (0 - SharedCode.Shared.mBounds2D_Screen.Width);
                _scrollingBG_3_X = (0 - (SharedCode.Shared.mBounds2D_Screen.Width * 0.2f));
                _scrollingBG_4_X = (0 - (SharedCode.Shared.mBounds2D_Screen.Width * 0.45f));

                // Horizontally centred, vertically at three eighths of the screen height; for a
                // 720-high screen that is (720 / 4) * 1.5 = 270.
                _blackBarPosition = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width / 2, (SharedCode.Shared.mBounds2D_Screen.Height / 4) * 1.5f);

                // Aims the background's centre at mid-width and 52% of the height, then subtracts
                // half the scaled image size so the stored value is the top-left corner.
                _background.position_Default = new Vector2(SharedCode.Shared.mBounds2D_Screen.Width / 2, SharedCode.Shared.mBounds2D_Screen.Height * 0.52f);
                _background.position_Default.X -= NYN_Images.RadioActiveBG.Width * _background.scale * 0.5f;
                _background.position_Default.Y -= NYN_Images.RadioActiveBG.Height * _background.scale * 0.5f;


                // These SpriteFonts come from the content pipeline, separate from the bitmap font
                // classes built in LoadContent.
                _spriteFont_lucidaConsole = Content.Load<SpriteFont>("Fonts/Lucida Console");
                _spriteFont_Arial72 = Content.Load<SpriteFont>("Fonts/Arial72");
                
                _spriteFont_Accidental_Presidency18 = Content.Load<SpriteFont>("Fonts/Accidental_Presidency18");             
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        #endregion

        #region LoadContent
        /// <summary>
        /// Exceptions during loading are logged, and the finally block still runs base.LoadContent,
        /// so anything after a failed load stays unassigned.
        /// </summary>
        protected override void LoadContent()
        {
            try
            {
                #region Particle_Systems
                // The nuke and mini-nuke emitters are static, so every Main instance shares them
                // and each load replaces them.
                _particleSystem_explosion_nuke = new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Ring_Fire", 1, this.Content);
                _particleSystem_smoke_nuke = new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Smoke", 1, this.Content);

                _particleSystem_explosion_mini_nuke = new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Missile_Explosion", 1, this.Content);
                _particleSystem_smoke_mini_nuke = new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Smoke", 1, this.Content);

                // One fire ring built from four emitters: ring fire, embers, ring smoke and a
                // mushroom-cloud fire.
                _fireRing = new FireRing(
                        new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Ring_Fire", 1, this.Content),
                        new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Ring_Fire_Embers", 1, this.Content),
                        new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Ring_Smoke", 1, this.Content),
                        new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Mushroom_Cloud_Fire", 1, this.Content)
                    );

                // Fills all eight plume slots, each with its own flame, embers and smoke emitters;
                // the seating code later hands these plumes to players.
                for (int i = 0; i < _firePlumes.Length; i++)
                    _firePlumes[i] = new FirePlume(
                     new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Plume_Flame", 2, this.Content),
                     new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Embers", 1, this.Content),
                     new EZFX.EZFX2D.ParticleEmitter2D(@".\ParticleSettings\Plume_Smoke", 1, this.Content)
                     );

                _rocketTrail = new RocketTrail(10, 3);
                _spinningSymbolFlames = new RocketTrail(5, 3);

                // _numFireworks (10) sets the array size, so this loop builds all ten instances.
                for (int i = 0; i < _fireworks.Length; i++)
                {
                    _fireworks[i] = new Fireworks(1, 1, 10);
                }
                #endregion
                _textures.m_Cards = Content.Load<Texture2D>("Textures/Cards");
                _textures.m_Cards2 = Content.Load<Texture2D>("Textures/Cards2");
                _textures.m_Images = Content.Load<Texture2D>("Textures/NYN_Images");
                _textures.m_Backgrounds = Content.Load<Texture2D>("Textures/Backgrounds");
                _textures.m_Backgrounds2 = Content.Load<Texture2D>("Textures/Backgrounds2");
                // A 10x10 Color-format texture made on the graphics device; no pixel data is set
                // here.
                _textures.m_blankTexture = new Texture2D(graphics.GraphicsDevice, 10, 10, false, SurfaceFormat.Color);

                _textures.m_Waterfall = Content.Load<Texture2D>("Textures/waterfall2");
                _textures.m_RadioActiveBG_GreenLayer = Content.Load<Texture2D>("Textures/RadioActiveBG_GreenLayer");
                _textures.m_CPUIcon = Content.Load<Texture2D>("Textures/CPUIcon");

                _textures.m_LucidLogo = Content.Load<Texture2D>("Textures/lucid2");

                _Refraction.LoadContent();
                #region Controller Textures
                _textures.m_CTRL_A = Content.Load<Texture2D>("Textures/Controller/xboxControllerButtonA");
                _textures.m_CTRL_B = Content.Load<Texture2D>("Textures/Controller/xboxControllerButtonB");
                _textures.m_CTRL_X = Content.Load<Texture2D>("Textures/Controller/xboxControllerButtonX");
                _textures.m_CTRL_Y = Content.Load<Texture2D>("Textures/Controller/xboxControllerButtonY");
                _textures.m_CTRL_DPad = Content.Load<Texture2D>("Textures/Controller/xboxControllerDPad");
                _textures.m_CTRL_Thumbstick_Left = Content.Load<Texture2D>("Textures/Controller/xboxControllerLeftThumbstick");
                _textures.m_CTRL_Start = Content.Load<Texture2D>("Textures/Controller/xboxControllerStart");
                _textures.m_CTRL_Back = Content.Load<Texture2D>("Textures/Controller/xboxControllerBack");
                _textures.m_CTRL_DPad_Right = Content.Load<Texture2D>("Textures/Controller/DPadArrow_Right");
                _textures.m_CTRL_DPad_Left = Content.Load<Texture2D>("Textures/Controller/DPadArrow_Left");
                _textures.m_CTRL_DPad_Up = Content.Load<Texture2D>("Textures/Controller/DPadArrow_Up");
                _textures.m_CTRL_DPad_Down = Content.Load<Texture2D>("Textures/Controller/DPadArrow_Down");
                #endregion

                #region fonts
                // Each bitmap font gets its texture and a reference to the shared SpriteBatch, so
                // it draws through that batch.
                _font_Lucida_Console_20 = new Lucida_Console_20(Content.Load<Texture2D>("Fonts/Lucida_Console_20"), ref SharedCode.Shared.mSpriteBatch, null);
                _font_Lucida_Console_100 = new Lucida_Console_100(Content.Load<Texture2D>("Fonts/Lucida_Console_100"), ref SharedCode.Shared.mSpriteBatch, null);
                _font_Impact_72_Steel = new Impact_72_Steel(Content.Load<Texture2D>("Fonts/Impact_72_Steel"), ref SharedCode.Shared.mSpriteBatch, null);
                _font_Accidental_Presidency_20 = new Accidental_Presidency_20(Content.Load<Texture2D>("Fonts/Accidental_Presidency_20"), ref SharedCode.Shared.mSpriteBatch, null);
                _font_Shortcut_20 = new Shortcut_20(Content.Load<Texture2D>("Fonts/Shortcut_20"), ref SharedCode.Shared.mSpriteBatch, null);
                #endregion
                #region sound
                _sound.Initialize();
                _sound.LoadContent(Content);
                #endregion
                #region Player Exhaust
                // Each settings asset is loaded once and shared by every emitter in its array;
                // each emitter then loads its own content.
                EZFX.EZFX2D.ParticleSettings particles_smoke2 = Content.Load<EZFX.EZFX2D.ParticleSettings>(@".\ParticleSettings\Smoke");

                for (int i = 0; i < _smokeEmitter.Length; i++)
                {
                    _smokeEmitter[i] = new EZFX.EZFX2D.ParticleEmitter2D(particles_smoke2, 1);
                    _smokeEmitter[i].InitializeAndLoadContent(Content);
                    // The smoke and flame emitters get a PercentagePerFrame of 0.25; the embers
                    // and the spinning or menu flame emitters keep their default.
                    _smokeEmitter[i].PercentagePerFrame = 0.25f;
                }

                EZFX.EZFX2D.ParticleSettings particles_flame = Content.Load<EZFX.EZFX2D.ParticleSettings>(@".\ParticleSettings\Flame");
                for (int i = 0; i < _flameEmitter.Length; i++)
                {
                    _flameEmitter[i] = new EZFX.EZFX2D.ParticleEmitter2D(particles_flame, 2);
                    _flameEmitter[i].InitializeAndLoadContent(Content);
                    _flameEmitter[i].PercentagePerFrame = 0.25f;
                }

                EZFX.EZFX2D.ParticleSettings particles_embers = Content.Load<EZFX.EZFX2D.ParticleSettings>(@".\ParticleSettings\Embers");

                for (int i = 0; i < _embersEmitter.Length; i++)
                {
                    _embersEmitter[i] = new EZFX.EZFX2D.ParticleEmitter2D(particles_embers, 2);
                    _embersEmitter[i].InitializeAndLoadContent(Content);
                }

                #endregion
                #region Spinning and Menu Flames
                // Builds the single rotating-flame emitter and the menu small-flame emitter, each
                // from its own settings asset.
                EZFX.EZFX2D.ParticleSettings rotatingFlameParticle = Content.Load<EZFX.EZFX2D.ParticleSettings>(@".\ParticleSettings\RotatingFlame");
                _rotatingFlameEmitter = new EZFX.EZFX2D.ParticleEmitter2D(rotatingFlameParticle, 4);
                _rotatingFlameEmitter.InitializeAndLoadContent(Content);
                
                EZFX.EZFX2D.ParticleSettings menuFlameParticle = Content.Load<EZFX.EZFX2D.ParticleSettings>(@".\ParticleSettings\SmallFlames");
                _menuFlameEmitter = new EZFX.EZFX2D.ParticleEmitter2D(menuFlameParticle, 3);
                _menuFlameEmitter.InitializeAndLoadContent(Content);

                #endregion
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
            finally
            {
                // Runs even after an exception above, so the base class always finishes its own
                // content loading.
                base.LoadContent();
            }
        }
        #endregion

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        #region Game Play
        /// <summary>
        /// Host-side seating. It runs only while seats are unassigned and the session is in the
        /// Playing state, so calls made before play starts, or after seating, do nothing.
        /// </summary>
        private void InitializeIndexes()
        {
            #region Debugging
                try
                {
                    if (!_IndexesAssigned && _networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                    {
                        // Teams are forced for team and team-elimination matches, and also for
                        // deathmatch or elimination when this machine has more than one local
                        // gamer. Example: two local gamers in DeathMatch gives true; one gives
                        // false.
                        bool forceTeam = (((_networkHelper.NetworkSession.LocalGamers.Count > 1) && ((_enum_MatchType == MatchType.DeathMatch) || _enum_MatchType == MatchType.EliminationMatch)) || (_enum_MatchType == MatchType.TeamMatch) || (_enum_MatchType == MatchType.TeamEliminationMatch));

                        InitializePlayers(forceTeam);
                            
                        // _IndexesAssigned is read again after InitializePlayers, so the
                        // SeatIndexes broadcast is built only if that call marked seats as
                        // assigned.
                        if (_IndexesAssigned)
                        {
                            // Encodes each player as "index|team," with the team as its integer
                            // value. Example: players 1 and 2 on teams 0 and 1 produce "1|0,2|1,".
                            string playersJoined_IndexesAndTeams = "";
                            foreach (Player player in GetAllPlayers())
                            {
                                playersJoined_IndexesAndTeams += String.Format("{0}|{1},", player.m_index, (int)player.m_team);
                            }
                            // Picks one name index per CPU player, then names each CPU player in
                            // enumeration order from that list.
                            List<int> cpuPlayerNameIndex = GenerateCPUNameIndexes(GetCPUPlayers().Count);
                            string cpuPlayerIndexes = "";
                            
                            {
                                int oldCPUIndex = 0;
                                foreach (Player cpuPlayer in GetCPUPlayers())
                                {
                                    cpuPlayer.m_name = GetCPUNames(cpuPlayerNameIndex[oldCPUIndex]);
                                    // Collects the chosen name indexes as "3,7," so clients can
                                    // give the same CPU players the same names.
                                    cpuPlayerIndexes += String.Format("{0},", cpuPlayerNameIndex[oldCPUIndex]);
                                    oldCPUIndex++;
                                }
                            
                            // Queues both strings in one SeatIndexes message with reliable
                            // in-order delivery; clients parse them in
                            // InitializeIndexes_ForceClient.
                            _networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.SeatIndexes, 0, SendDataOptions.ReliableInOrder , playersJoined_IndexesAndTeams, cpuPlayerIndexes));
                        }
                        }

                        // From here on the code runs whenever the outer condition held, whether or
                        // not seats were assigned above.
                        InitializeLocalUsers(false);

                        PlayerStats_Load();

                        {
                            int ii = 0;
                            foreach(Player player in GetAllPlayers())
                            {
                                // Fire plumes are handed out in enumeration order: the first
                                // player gets plume 0, the second plume 1, and so on.
                                player.m_firePlume = _firePlumes[ii];
                                player.m_matchStats.Reset();
                                player.m_roundStats.Reset();

                                ii++;
                            }

                            // Every local gamer on this machine is set to send voice to every
                            // remote gamer in the session.
                            foreach (NetworkGamer gamer in _networkHelper.NetworkSession.RemoteGamers)
                            {
                                foreach (LocalNetworkGamer localPlayer in _networkHelper.NetworkSession.LocalGamers)
                                {
                                    localPlayer.EnableSendVoice(gamer, true);
                                }
                            }

                            // Moves the game to sprite setup and zeroes the shared deck seed; the
                            // client path does the same.
                            _enum_gameState = GameState.InitializeSprites;
                            Server._deckSeed = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    Error.Write_Ex(e);
                }
            #endregion
        }

        /// <summary>
        /// Client-side seating from the host's SeatIndexes strings. It returns true once the game
        /// state has moved to InitializeSprites, and false when seats were already assigned, the
        /// session was not Playing, or an exception was logged.
        /// </summary>
        public bool  InitializeIndexes_ForceClient(string indexesAndTeams, string nameIndexes)
        {
            #region Debugging
            try
            {
                if (!_IndexesAssigned && _networkHelper.NetworkSession.SessionState == NetworkSessionState.Playing)
                {
                    bool forceTeam = (((_networkHelper.NetworkSession.LocalGamers.Count > 1) && ((_enum_MatchType == MatchType.DeathMatch) || _enum_MatchType == MatchType.EliminationMatch)) || (_enum_MatchType == MatchType.TeamMatch) || (_enum_MatchType == MatchType.TeamEliminationMatch));
 
                    // Splitting "1|0,2|1," on commas leaves an empty last element; the loop below
                    // reads only as many entries as there are players.
                    string[] players = indexesAndTeams.Split(new char[] { ',' });

                    InitializePlayers_ForceClient(forceTeam);

                    if (_IndexesAssigned)
                    {
                        // The i-th entry is applied to the i-th player in GetAllPlayers order, so
                        // both machines must enumerate players in the same order.
                        int i = 0;
                        foreach (Player player in GetAllPlayers())
                        {
                            string[] indexesAndTeam = players[i].Split(new char[] { '|' });

                            // Overwrites the locally made index and team with the host's values.
                            // Example: entry "2|1" sets m_index 2 and team value 1.
                            player.m_index = int.Parse(indexesAndTeam[0]);
                            player.m_team = (Player.Team)int.Parse(indexesAndTeam[1]);

                            i++;
                        }
                    }

                    // The first local gamer's Tag holds its Player; when set, that player's team
                    // becomes Globals.localTeam.
                    if (((NetworkGamer)_networkHelper.NetworkSession.LocalGamers[0]).Tag != null)
                    {
                        Globals.localTeam = (((Player)((NetworkGamer)_networkHelper.NetworkSession.LocalGamers[0]).Tag).m_team);
                    }

                    InitializeLocalUsers(false);

                    PlayerStats_Load();

                    foreach (Player player in GetAllPlayers())
                    {
                        // Unlike the host, the client picks plumes by the host-assigned index,
                        // which is treated as 1-based: index 1 maps to plume 0.
                        player.m_firePlume = _firePlumes[player.m_index - 1];
                        player.m_matchStats.Reset();
                        player.m_roundStats.Reset();
                    }

                    // Name indexes arrive as "3,7,"; CPU players past the list's end keep their
                    // current names.
                    string[] cpuPlayerIndexes = nameIndexes.Split(new char[] { ',' });
                    {
                        int i = 0;
                        foreach (Player player in GetCPUPlayers())
                        {
                            if (cpuPlayerIndexes.Length > i)
                            {
                                // The empty element left by the trailing comma ends the loop, so
                                // no CPU player is renamed from it.
                                if (cpuPlayerIndexes[i] == "")
                                {
                                    break;
                                }

                                player.m_name = GetCPUNames(int.Parse(cpuPlayerIndexes[i]));
                            }
                            
                            i++;
                        }
                    }

                    foreach (NetworkGamer gamer in _networkHelper.NetworkSession.RemoteGamers)
                    {
                        foreach (LocalNetworkGamer localPlayer in _networkHelper.NetworkSession.LocalGamers)
                        {
                            localPlayer.EnableSendVoice(gamer, true);
                        }
                    }

                    // Same end state as the host path: sprite setup is next and the deck seed is
                    // zeroed.
                    _enum_gameState = GameState.InitializeSprites;
                    Server._deckSeed = 0;

                    return true;
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
                
            }
            // Reached when the guard failed or an exception was logged, so callers see false in
            // both cases.
            return false;
            #endregion
        }
        #endregion
    }
}
