/*
 * Tracks gamepad edge presses per player, holds coloured log text, keeps static host-side match
 * state, and manages the list of gamers joining a network session, plus timed controller vibration
 * and delayed game actions. LocalControllers compares two snapshots, _currentState and _lastState,
 * which the caller must fill before each check. JoiningGamers keeps one static list. The host
 * polls GetNextGamer with a wait and a state, moves entries on with SetState, and calls
 * ClearMissingGamers to drop departed or stalled gamers; that call re-enables gameplay once the
 * list empties. Rumble and GameQueue are polled with game time: Rumble starts vibrating on its
 * first Update and stops once its duration has passed, while GameQueue.Check reports each elapsed
 * delay until its iterations run out.
 */
using System;
using System.Collections.Generic;
using SharedCode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace NORBETRO
{
    public class LocalControllers
    {
        /// <summary>
        /// Nothing in this class reads the pad, so both snapshots must be assigned by the caller
        /// before IsButtonPressed is used; until then they are default states, with every button
        /// released and every axis at zero.
        /// </summary>
        internal GamePadState _currentState;
        internal GamePadState _lastState;
        internal PlayerIndex _playerIndex;

        public LocalControllers(PlayerIndex index)
        {
            _playerIndex = index;
        }

        /// <summary>
        /// Reports a control only on the transition between the previous snapshot and the current
        /// one, so holding a button down yields true for a single check and false afterwards.
        /// </summary>
        internal bool IsButtonPressed(Buttons button)
        {
            switch (button)
            {
                case Buttons.A:
                    // Both conditions must hold: pressed now and released before. Identical
                    // snapshots, whether held or idle, give false.
                    if (_currentState.Buttons.A == ButtonState.Pressed && _lastState.Buttons.A == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.B:
                    if (_currentState.Buttons.B == ButtonState.Pressed && _lastState.Buttons.B == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.X:
                    if (_currentState.Buttons.X == ButtonState.Pressed && _lastState.Buttons.X == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.Y:
                    if (_currentState.Buttons.Y == ButtonState.Pressed && _lastState.Buttons.Y == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.Back:
                    if (_currentState.Buttons.Back == ButtonState.Pressed && _lastState.Buttons.Back == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.Start:
                    if (_currentState.Buttons.Start == ButtonState.Pressed && _lastState.Buttons.Start == ButtonState.Released) 
                        return true;
                    else 
                        return false;
                case Buttons.DPadDown:
                    if (_currentState.DPad.Down == ButtonState.Pressed && _lastState.DPad.Down == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.DPadUp:
                    if (_currentState.DPad.Up == ButtonState.Pressed && _lastState.DPad.Up == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.DPadLeft:
                    if (_currentState.DPad.Left == ButtonState.Pressed && _lastState.DPad.Left == ButtonState.Released)
                        return true;
                    else
                        return false;
                case Buttons.DPadRight:
                    if (_currentState.DPad.Right == ButtonState.Pressed && _lastState.DPad.Right == ButtonState.Released)
                        return true;
                    else
                        return false;
                // A trigger counts as down at half travel or more. For example, last 0.3 and
                // current 0.6 gives true. Because both comparisons include 0.5, a trigger sitting
                // at exactly 0.5 in both snapshots also gives true on every check.
                case Buttons.LeftTrigger:
                    if (_currentState.Triggers.Left >= 0.5f && _lastState.Triggers.Left <= 0.5f)
                        return true;
                    else
                        return false;
                case Buttons.RightTrigger:
                    if (_currentState.Triggers.Right >= 0.5f && _lastState.Triggers.Right <= 0.5f)
                        return true;
                    else
                        return false;
                // Stick directions use strict bounds. For example, last X of -0.2 and current -0.7
                // gives true, while a value of exactly -0.5 in either snapshot never passes.
                case Buttons.LeftThumbstickLeft:
                    if (_currentState.ThumbSticks.Left.X < -0.5f && _lastState.ThumbSticks.Left.X > -0.5f)
                        return true;
                    else
                        return false;
                case Buttons.LeftThumbstickRight:
                    if (_currentState.ThumbSticks.Left.X > 0.5f && _lastState.ThumbSticks.Left.X < 0.5f)
                        return true;
                    else
                        return false;
                // The Y axis uses the same 0.5 threshold, with negative Y handled as down and
                // positive Y as up.
                case Buttons.LeftThumbstickDown:
                    if (_currentState.ThumbSticks.Left.Y < -0.5f && _lastState.ThumbSticks.Left.Y > -0.5f)
                        return true;
                    else
                        return false;
                case Buttons.LeftThumbstickUp:
                    if (_currentState.ThumbSticks.Left.Y > 0.5f && _lastState.ThumbSticks.Left.Y < 0.5f)
                        return true;
                    else
                        return false;
                // Any other value, such as shoulder buttons, stick clicks or right-stick
                // directions, always returns false.
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// One log line made of coloured text fragments, kept in the order they were passed.
    /// </summary>
    public class LogTextLine
    {
        internal List<LogTextPair> pairs = new List<LogTextPair>();

        /// <summary>
        /// Null fragments are skipped, and no arguments gives an empty line. Passing a literal null
        /// binds as a null array, and the foreach then throws.
        /// </summary>
        public LogTextLine(params LogTextPair[] args)
        {
            foreach (LogTextPair pair in args)
            {
                if (pair != null)
                {
                    pairs.Add(pair);
                }
            }
        }
    }

    /// <summary>
    /// An ordered list of log lines. Add ignores null, so Count only reflects real lines added
    /// through it.
    /// </summary>
    public class LogTextLines
    {
        /// <summary>
        /// The list is public, so lines can also be added directly, bypassing the null check in
        /// Add.
        /// </summary>
        public List<LogTextLine> _lines = new List<LogTextLine>();

        public void Add(LogTextLine line)
        {
            if (line != null)
            {
                _lines.Add(line);
            }
        }

        public void Clear()
        {
            _lines.Clear();
        }

        public int Count()
        {
            return _lines.Count;
        }
    }

    public class LogTextPair
    {
        internal string text = "";
        internal Color color = Color.White;

        public LogTextPair(string textValue, Color colorValue)
        {
            text = textValue;
            color = colorValue;
        }
    }

    /// <summary>
    /// Static state shared by every caller for the life of the process; the class has no reset of
    /// its own, so values carry over until something assigns them again.
    /// </summary>
    public static class Server
    {
        public static List<short> _lastCardPattern = new List<short>();
        public static List<string> mGamersQuitThisSession = new List<string>();

        /// <summary>
        /// Counts the occurrences of the gamertag in the quit list, so a gamer listed twice gives 2
        /// and an unknown tag or an empty list gives 0. If the enumeration throws, the exception
        /// goes to Error.Write_Ex and the count reached so far is returned.
        /// </summary>
        public static int GetPlayerQuits(string gamertag)
        {
            int count = 0;

            try
            {
                foreach (string s in Server.mGamersQuitThisSession)
                {
                    if (s == gamertag)
                        count++;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return count;
        }

        public static int _deckSeed = 0;
        public static int _AIDelay = -1;
        public static int _turn = 1;
        public static int _lastCardPlayedBy = 0;
        public static int _totalMatchTime = 0;
        public static bool _LastCardCalled = false;
        public static bool _EnableGameplayInput = false;
        public static bool _ClientReadyStateSent = false;
        public static bool _sendRecordsToClients = false;
        public static bool _waitingForConsole = false;
        /// <summary>
        /// GameQueue.Check reads this flag through GameHalted to push its start time forward while
        /// the game is halted.
        /// </summary>
        static private bool _GameHalted = false;
        public static bool GameHalted
        {
            set { _GameHalted = value; }
            get { return _GameHalted; }
        }
        public static TimeSpan _lastAICardSelected;
        public static string _indexesNotResponding = "";
    }

    /// <summary>
    /// Static registry of gamers part way through joining. Entries stay until Reset, or until
    /// ClearMissingGamers removes them once they are marked Remove.
    /// </summary>
    public static class JoiningGamers
    {
        private static List<JoiningGamer> m_JoiningGamers = new List<JoiningGamer>();
        public static List<JoiningGamer> Gamers
        {
            get { return m_JoiningGamers; }
        }

        /// <summary>
        /// One joining gamer, with its progress state, the game time it joined and the game time
        /// its state last changed.
        /// </summary>
        public class JoiningGamer
        {
            public NetworkGamer m_gamer;
            public GamerState m_state;
            public TimeSpan m_joined;
            public TimeSpan m_lastTran;

            public JoiningGamer(NetworkGamer gamer)
            {
                // Gamer and state are assigned before Main._gameTime is read. If that read throws,
                // the exception is logged and the entry keeps zero timestamps.
                try
                {
                    m_gamer = gamer;
                    m_state = GamerState.PendingInit;
                    m_joined = Main._gameTime.TotalGameTime;
                    m_lastTran = Main._gameTime.TotalGameTime;
                }
                catch (Exception ex)
                {
                    Error.Write_Ex(ex);
                }
            }

            public void SetState(GamerState state)
            {
                m_state = state;
            }
        }
        // seconds a joining gamer waits in a state before the host takes up the next step
        public enum TimerType
        {
            InitInProgress = 1,
            SynchReady = 2,
        }
        /// <summary>
        /// Order matters: IsConsoleSynchronizing treats every value after PendingInit (0) as
        /// active, and that includes Remove and None.
        /// </summary>
        public enum GamerState
        {
            PendingInit = 0,
            Initializing,
            PendingSync,
            Synchronizing,
            Remove,
            None,
        }

        /// <summary>
        /// Matches the first entry with the same gamertag, sets its state and stamps m_lastTran, so
        /// GetNextGamer's wait restarts from now. Returns false when nothing matches or an
        /// exception is logged.
        /// </summary>
        public static bool SetState(NetworkGamer gamer, GamerState state)
        {
            try
            {
                foreach (JoiningGamer joiningGamer in m_JoiningGamers)
                {
                    if (joiningGamer.m_gamer.Gamertag == gamer.Gamertag)
                    {
                        joiningGamer.SetState(state);
                        joiningGamer.m_lastTran = Main._gameTime.TotalGameTime;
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

        /// <summary>
        /// Hands out at most one gamer at a time: it returns null while any entry is Initializing
        /// or Synchronizing. Otherwise it takes the first entry in list order, which is join order,
        /// that is in the requested state and has waited long enough. The returned entry is
        /// unchanged, so the caller must move it to a processing state with SetState to hold back
        /// the others.
        /// </summary>
        public static JoiningGamer GetNextGamer(int secondsToWait, GamerState state)
        {
            try
            {
                if (IsGamerProcessing)
                    return null;

                foreach (JoiningGamer gamer in m_JoiningGamers)
                {
                    if (gamer.m_state == state)
                    {
                        // The comparison is strict and uses the seconds part of the time since the
                        // last state change. For example, with secondsToWait 2, an entry changed 2
                        // seconds ago is skipped and is taken once 3 seconds have passed.
                        if (Main._gameTime.TotalGameTime.Subtract(gamer.m_lastTran).Seconds > secondsToWait)
                        {
                            foreach (NetworkGamer netGamer in gamer.m_gamer.Machine.Gamers)
                            {
                                // If any gamer on the candidate's machine has no Player tag yet,
                                // the whole search ends with null, even when a later entry would
                                // be ready.
                                if (!(netGamer.Tag is Player) || netGamer.Tag == null)
                                {
                                    return null;
                                }
                            }

                            return gamer;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return null;
        }

        /// <summary>
        /// Matches by gamertag rather than by reference, so the entry may hold a different
        /// NetworkGamer object for the same tag. Returns null when there is no match or an
        /// exception is logged.
        /// </summary>
        public static JoiningGamer GetJoiningGamer(NetworkGamer gamer)
        {
            try
            {
                foreach (JoiningGamer joiningGamer in m_JoiningGamers)
                {
                    if (joiningGamer.m_gamer.Gamertag == gamer.Gamertag)
                    {
                        return joiningGamer;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return null;
        }

        /// <summary>
        /// Uses the same gamertag match as GetJoiningGamer, which lets a caller avoid adding a
        /// duplicate, since AddGamer does not check for one.
        /// </summary>
        public static bool Exists(NetworkGamer gamer)
        {
            try
            {
                foreach (JoiningGamer joiningGamer in m_JoiningGamers)
                {
                    if (joiningGamer.m_gamer.Gamertag == gamer.Gamertag)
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

        /// <summary>
        /// True as soon as any entry is past PendingInit. Unlike most members here, exceptions are
        /// not caught.
        /// </summary>
        public static bool IsConsoleSynchronizing
        {
            get
            {
                foreach (JoiningGamer gamer in m_JoiningGamers)
                {
                    if (gamer.m_state > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The guard that keeps GetNextGamer from handing out a second gamer while one is mid-step.
        /// </summary>
        private static bool IsGamerProcessing
        {
            get
            {
                foreach (JoiningGamer gamer in m_JoiningGamers)
                {
                    if (gamer.m_state == JoiningGamers.GamerState.Initializing || gamer.m_state == JoiningGamers.GamerState.Synchronizing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Appends without a duplicate check. With two entries for one gamertag, SetState and the
        /// lookups only ever reach the first.
        /// </summary>
        public static void AddGamer(NetworkGamer gamerToAdd)
        {
            try
            {
                m_JoiningGamers.Add(new JoiningGamer(gamerToAdd));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Works in two passes. The first marks entries Remove when their gamertag is gone from the
        /// session, or when they have been joining too long. The second drops every Remove entry,
        /// including entries marked Remove through SetState.
        /// </summary>
        public static void ClearMissingGamers()
        {
            try
            {
                for (int i = 0; i < m_JoiningGamers.Count; i++)
                {
                    bool foundGamer = false;
                    // Scans all session gamers for each entry and keeps scanning after a match, so
                    // the cost grows with entries times session gamers.
                    foreach (NetworkGamer netGamer in Main._networkHelper.NetworkSession.AllGamers)
                    {
                        if (netGamer.Gamertag == m_JoiningGamers[i].m_gamer.Gamertag)
                            foundGamer = true;
                    }
                    if (!foundGamer)
                        m_JoiningGamers[i].SetState(GamerState.Remove);
                    else if (Main._gameTime.TotalGameTime.Subtract(m_JoiningGamers[i].m_joined).Seconds > 20)
                    {
                        // For a gamer still in the session whose seconds part of time since
                        // m_joined exceeds 20, an error message is sent reliably and in order to
                        // that gamer's Id, and the entry is marked for removal.
                        Main._networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage, m_JoiningGamers[i].m_gamer.Id, SendDataOptions.ReliableInOrder, "An error occurred while joining the session."));
                        m_JoiningGamers[i].SetState(GamerState.Remove);
                    }
                }

                // The count is taken before removal, so gameplay is re-enabled only when this call
                // empties a non-empty list. For example, two entries both marked Remove trigger
                // the broadcast, while a call on an already empty list sends nothing.
                int removingUsers = m_JoiningGamers.Count;
                m_JoiningGamers.RemoveAll(Predicate_RemoveGamers);
                if (removingUsers > 0 && m_JoiningGamers.Count == 0)
                {
                    Server._EnableGameplayInput = true;
                    Main._networkHelper.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.EnableGameplay, SendDataOptions.ReliableInOrder, true));
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Drops every entry without touching Server._EnableGameplayInput and without sending any
        /// message.
        /// </summary>
        public static void Reset()
        {
            m_JoiningGamers.Clear();
        }

        public static bool Predicate_RemoveGamers(JoiningGamer gamer)
        {
            return gamer.m_state == GamerState.Remove;
        }
    }

    /// <summary>
    /// Statistics and fastest-last-card records for the current match. Reset clears all of them,
    /// including the previous fastest values.
    /// </summary>
    public static class Match
    {
        public static List<List<string[]>> m_matchStatistics = new List<List<string[]>>();
        public static int m_fastestLastCard = 0;
        public static Player m_fastestLastCard_Player = null;
        public static int m_fastestLastCard_Previous = 0;
        public static Player m_fastestLastCard_Previous_Player = null;

        public static void Reset()
        {
            m_matchStatistics.Clear();
            m_fastestLastCard = 0;
            m_fastestLastCard_Player = null;
            m_fastestLastCard_Previous = 0;
            m_fastestLastCard_Previous_Player = null;
        }
    }

    /// <summary>
    /// One vibration step for a single controller, driven by repeated Update calls. Nothing else
    /// stops the motors, so Update must keep being called until _dead is set. _sequence is stored
    /// for callers and is not read here.
    /// </summary>
    public class Rumble
    {
        private PlayerIndex _index;
        private Vector2 _vibration;
        private TimeSpan _startTime;
        private Internval _interval;
        private Int32 _duration;
        private Boolean _started;
        internal OrderType _sequence;
        internal Boolean _dead;

        public Rumble(PlayerIndex index, Vector2 vibration, Internval interval, Int32 duration, OrderType sequence)
        {
            _index = index;
            _vibration = vibration;
            _interval = interval;
            _duration = duration;
            _sequence = sequence;
        }

        public void Update(GameTime gameTime)
        {
            try
            {
                TimeSpan currentTime = gameTime.TotalGameTime;
                if (!_started)
                {
                    _started = true;
                    _startTime = currentTime;
                    // Per the XNA SetVibration signature, X drives the left motor and Y the right
                    // motor. The start time is recorded on this first Update, not at construction.
                    GamePad.SetVibration(_index, _vibration.X, _vibration.Y);
                }
                else
                {
                    Boolean endQueue = false;
                    // Minutes and Seconds read the TimeSpan component, while Milliseconds reads
                    // the total. For example, a duration of 500 in Milliseconds ends on the first
                    // Update at least 500 ms after the start.
                    switch (_interval)
                    {
                        case Internval.Minutes:
                            endQueue = currentTime.Subtract(_startTime).Minutes >= _duration;
                            break;
                        case Internval.Seconds:
                            endQueue = currentTime.Subtract(_startTime).Seconds >= _duration;
                            break;
                        case Internval.Milliseconds:
                            endQueue = currentTime.Subtract(_startTime).TotalMilliseconds >= _duration;
                            break;
                    }
                    if (endQueue)
                    {
                        // Sets both motors on this controller to zero, which also cancels any
                        // other vibration running on it at the time.
                        GamePad.SetVibration(_index, 0, 0);
                        _dead = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public enum OrderType
        { sequential, asynchronous }

        public enum Internval
        { Minutes, Seconds, Milliseconds }
    }

    /// <summary>
    /// A named action delayed by a duration in a given unit, with a repeat count and arguments,
    /// polled through Check with the current game time.
    /// </summary>
    public class GameQueue
    {
        internal TimeSpan _startTime;
        internal String _target;
        internal Shared.Interval _interval;
        internal Int32 _duration;
        internal Boolean _dead;
        internal Int32 _iterations;
        internal Object[] _args;

        public GameQueue(String target, TimeSpan startTime, Shared.Interval interval, Int32 duration, Int32 iterations, params Object[] args)
        {
            _startTime = startTime;
            _target = target;
            _interval = interval;
            _duration = duration;
            _dead = false;
            _iterations = iterations;
            _args = args;
        }

        /// <summary>
        /// Returns true each time the delay elapses. While iterations is above 1, a hit counts it
        /// down and restarts the timer from currentTime; the last hit sets _dead. For example, with
        /// iterations 3 and 2 seconds, it hits at about 2, 4 and 6 seconds and is dead after the
        /// third. Iterations of 0 or less behave like 1.
        /// </summary>
        public Boolean Check(TimeSpan currentTime)
        {
            Boolean temp = false;

            try
            {
                //Game halted - slip away the delay by incrementing the queue's started time by the halt delta.
                if (Server.GameHalted)
                {
                    _startTime = _startTime.Add(currentTime.Subtract(Main._pauseTime));
                }

                switch (this._interval)
                {
                    case Shared.Interval.Minutes:
                        temp = currentTime.Subtract(_startTime).Minutes >=_duration;
                        break;
                    case Shared.Interval.Seconds:
                        // Adds the minutes and seconds parts of the elapsed time, so it suits
                        // delays under an hour. For example, 1 min 5 s gives 65, which meets a
                        // duration of 60.
                        temp = (currentTime.Subtract(_startTime).Minutes * 60) + (currentTime.Subtract(_startTime).Seconds) >= _duration;
                        break;
                    case Shared.Interval.Milliseconds:
                        // Combines the parts the same way: 1 min 2.5 s gives 60000 + 2000 + 500 =
                        // 62500 ms.
                        temp = (currentTime.Subtract(_startTime).Minutes * 60000) + (currentTime.Subtract(_startTime).Seconds * 1000) + (currentTime.Subtract(_startTime).Milliseconds) >= _duration;
                        break;
                }

                if (temp && this._iterations > 1)
                {
                    this._iterations--;
                    this._startTime = currentTime;
                }
                else
                {
                    this._dead = temp;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return temp;
        }

        /// <summary>
        /// Returns the time left, converted to the requested unit from the queue's own unit and
        /// duration. It shifts only a local copy of the start time, so unlike Check it never
        /// changes the queue. It applies the shift whenever Main._pauseTime is non-zero, not by
        /// reading GameHalted.
        /// </summary>
        public Int32 TimeRemaining(TimeSpan currentTime, Shared.Interval interval)
        {
            Int32 result = 0;
            TimeSpan starttime = this._startTime;
            try
            {
                //Game halted - slip away the delay by incrementing the queue's started time by the halt delta.
                if (Main._pauseTime != TimeSpan.Zero)
                {
                    starttime = starttime.Add(currentTime.Subtract(Main._pauseTime));
                }

                // The result is treated as elapsed milliseconds, as the conversions below show.
                result = Shared.SubtractTime(currentTime, starttime);

                switch (this._interval)
                {
                    case Shared.Interval.Minutes:
                        // Converts the duration to milliseconds and subtracts the elapsed time, so
                        // the result goes negative once the delay has passed. For example, 3
                        // seconds with 1200 ms elapsed gives 1800.
                        result = (this._duration * 1000 * 60) - result;
                        break;
                    case Shared.Interval.Seconds:
                        result = (this._duration * 1000) - result;
                        break;
                    case Shared.Interval.Milliseconds:
                        result = this._duration - result;
                        break;
                }

                // Integer division truncates toward zero, so 1800 ms requested in Seconds gives 1.
                // A Milliseconds request falls through unchanged.
                switch (interval)
                {
                    case Shared.Interval.Minutes:
                        result = result / 1000 / 60;
                        break;
                    case Shared.Interval.Seconds:
                        result = result / 1000;
                        break;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return result;
        }
    }
}
