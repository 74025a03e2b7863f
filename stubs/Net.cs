// Stand-in for Microsoft.Xna.Framework.Net (XNA 4.0 networking over System Link / Xbox LIVE), which no package serves.
// Sessions live in this process: each NetworkSession object is one machine's view of a session, with its own
// NetworkGamer objects (local ones, and proxies for the gamers of the other views). Packets written by a local
// gamer are delivered to the inboxes of the local gamers they are meant for, in order, with their sender.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }
    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    #region Event arguments

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs { }
    public class GameEndedEventArgs : EventArgs { }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason reason) { EndReason = reason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    #endregion

    #region Packets

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        internal byte[] TakePacket()
        {
            Flush();
            byte[] packet = ((MemoryStream)BaseStream).ToArray();
            BaseStream.SetLength(0);
            return packet;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            return new Vector2(x, ReadSingle());
        }

        internal void SetPacket(byte[] packet)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(packet, 0, packet.Length);
            stream.Position = 0;
        }
    }

    #endregion

    #region Gamers and machines

    // what every view knows of one gamer of the session
    internal class GamerInfo
    {
        public byte Id;
        public string Gamertag;
        public bool IsHost;
        public bool IsReady;
        public NetworkSession Owner;
    }

    public class NetworkMachine
    {
        internal readonly List<NetworkGamer> m_gamers = new List<NetworkGamer>();
        internal NetworkSession m_owner;

        public GamerCollection<NetworkGamer> Gamers { get { return new GamerCollection<NetworkGamer>(m_gamers.ToArray()); } }

        // the host removes this machine (and its gamers) from the session
        public void RemoveFromSession()
        {
            m_owner.m_hub.RemoveView(m_owner, NetworkSessionEndReason.RemovedByHost);
        }
    }

    public class NetworkGamer : Gamer
    {
        internal GamerInfo m_info;

        public byte Id { get { return m_info.Id; } }
        public bool IsHost { get { return m_info.IsHost; } }
        public bool IsLocal { get { return m_info.Owner == Session; } }
        public bool IsReady { get { return m_info.IsReady; } set { m_info.IsReady = value; } }
        // no voice is carried here
        public bool IsTalking { get { return false; } }
        public NetworkMachine Machine { get; internal set; }
        public NetworkSession Session { get; internal set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<byte, byte[]>> m_inbox = new Queue<KeyValuePair<byte, byte[]>>();

        public SignedInGamer SignedInGamer { get; internal set; }

        public bool IsDataAvailable { get { return m_inbox.Count > 0; } }

        // no voice is carried here
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable) { }

        /// <summary>
        /// Sends the written packet to the recipient, or to every gamer of the session when recipient is null
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            // The options are ignored here: each packet goes straight into the inbox of every
            // addressed local gamer, in order, even with SendDataOptions.None, where XNA may lose
            // or reorder packets.
            byte[] packet = data.TakePacket();
            foreach (GamerInfo target in Session.m_hub.m_gamers.ToArray())
            {
                if (recipient != null && recipient.Id != target.Id)
                    continue;

                LocalNetworkGamer receiver = target.Owner.FindGamer(target.Id) as LocalNetworkGamer;
                if (receiver != null)
                    receiver.m_inbox.Enqueue(new KeyValuePair<byte, byte[]>(Id, packet));
            }
        }

        /// <summary>
        /// Reads the next packet sent to this gamer; returns its size
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte, byte[]> packet = m_inbox.Dequeue();
            data.SetPacket(packet.Value);
            sender = Session.FindGamer(packet.Key);
            return packet.Value.Length;
        }
    }

    #endregion

    #region Sessions

    public class NetworkSessionProperties : List<int?>
    {
        public NetworkSessionProperties() : base(new int?[8]) { }
    }

    public class AvailableNetworkSession
    {
        internal SessionHub m_hub;
        internal IEnumerable<SignedInGamer> m_localGamers;

        public string HostGamertag { get { return m_hub.m_gamers.First(g => g.IsHost).Gamertag; } }
        public int CurrentGamerCount { get { return m_hub.m_gamers.Count; } }
        public int OpenPublicGamerSlots { get { return Math.Max(0, m_hub.m_maxGamers - m_hub.m_privateSlots - m_hub.m_gamers.Count); } }
        public NetworkSessionProperties SessionProperties { get { return m_hub.m_properties; } }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        public void Dispose() { }
    }

    // one session as all the machines of this process share it
    internal class SessionHub
    {
        internal static readonly List<SessionHub> s_open = new List<SessionHub>();

        internal NetworkSessionType m_type;
        internal int m_maxGamers;
        internal int m_privateSlots;
        internal NetworkSessionProperties m_properties;
        internal NetworkSessionState m_state = NetworkSessionState.Lobby;
        internal readonly List<GamerInfo> m_gamers = new List<GamerInfo>();
        internal readonly List<NetworkSession> m_views = new List<NetworkSession>();
        byte m_nextId;

        internal void AddGamer(NetworkSession owner, SignedInGamer signedInGamer)
        {
            GamerInfo info = new GamerInfo();
            info.Id = m_nextId++;
            info.Gamertag = signedInGamer.Gamertag;
            info.IsHost = m_gamers.Count == 0;
            info.Owner = owner;
            m_gamers.Add(info);

            foreach (NetworkSession view in m_views)
                view.AddGamer(info, signedInGamer);
        }

        internal void RemoveView(NetworkSession view, NetworkSessionEndReason reason)
        {
            if (!m_views.Remove(view))
                return;

            bool hostLeft = m_gamers.Exists(g => g.Owner == view && g.IsHost);
            foreach (GamerInfo info in m_gamers.Where(g => g.Owner == view).ToArray())
            {
                m_gamers.Remove(info);
                foreach (NetworkSession other in m_views)
                    other.RemoveGamer(info);
            }

            view.End(reason);

            // A host that leaves ends the session for every view, even with AllowHostMigration
            // set, where XNA would pick a new host.
            if (hostLeft || m_views.Count == 0)
            {
                m_state = NetworkSessionState.Ended;
                s_open.Remove(this);
                foreach (NetworkSession other in m_views.ToArray())
                    other.End(NetworkSessionEndReason.HostEndedSession);
                m_views.Clear();
            }
        }
    }

    public class NetworkSession : IDisposable
    {
        internal SessionHub m_hub;
        readonly List<NetworkGamer> m_gamers = new List<NetworkGamer>();
        readonly NetworkMachine m_localMachine = new NetworkMachine();
        readonly Dictionary<NetworkSession, NetworkMachine> m_machines = new Dictionary<NetworkSession, NetworkMachine>();
        readonly List<Action> m_pendingEvents = new List<Action>();
        NetworkSessionState m_state;
        bool m_ended;

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        NetworkSession(SessionHub hub)
        {
            m_hub = hub;
            m_state = hub.m_state;
            m_localMachine.m_owner = this;
            m_machines[this] = m_localMachine;
            hub.m_views.Add(this);

            // a joining machine is told of every gamer already in the session
            foreach (GamerInfo info in hub.m_gamers)
                AddGamer(info, null);
        }

        #region Creating, finding and joining

        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            SessionHub hub = new SessionHub();
            hub.m_type = sessionType;
            hub.m_maxGamers = maxGamers;
            hub.m_privateSlots = privateGamerSlots;
            hub.m_properties = sessionProperties ?? new NetworkSessionProperties();
            SessionHub.s_open.Add(hub);

            NetworkSession session = new NetworkSession(hub);
            foreach (SignedInGamer gamer in localGamers)
                hub.AddGamer(session, gamer);
            return session;
        }

        /// <summary>
        /// In this stub the search ends at once and the callback runs before BeginFind returns,
        /// unlike XNA, where the search runs in the background. searchProperties is ignored, so
        /// every open session of the type is found, whatever its properties.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (SessionHub hub in SessionHub.s_open)
            {
                if (hub.m_type == sessionType && hub.m_state != NetworkSessionState.Ended)
                    found.Add(new AvailableNetworkSession { m_hub = hub, m_localGamers = localGamers.ToArray() });
            }

            Task<AvailableNetworkSessionCollection> result = Task.FromResult(new AvailableNetworkSessionCollection(found));
            if (callback != null) callback(result);
            return result;
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return ((Task<AvailableNetworkSessionCollection>)result).Result;
        }

        /// <summary>
        /// Only an ended session is refused here. A full session, or a game in progress without
        /// AllowJoinInProgress, is joined, where XNA throws NetworkSessionJoinException.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            if (availableSession.m_hub.m_state == NetworkSessionState.Ended)
                throw new InvalidOperationException("The session is no longer available.");

            NetworkSession session = new NetworkSession(availableSession.m_hub);
            foreach (SignedInGamer gamer in availableSession.m_localGamers)
                session.AddLocalGamer(gamer);
            return session;
        }

        // no invitation reaches this machine
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new InvalidOperationException("No invitation has been accepted.");
        }

        #endregion

        #region Properties

        public GamerCollection<NetworkGamer> AllGamers { get { return new GamerCollection<NetworkGamer>(m_gamers.ToArray()); } }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return new GamerCollection<LocalNetworkGamer>(m_gamers.OfType<LocalNetworkGamer>().ToArray()); } }
        public GamerCollection<NetworkGamer> RemoteGamers { get { return new GamerCollection<NetworkGamer>(m_gamers.Where(g => !g.IsLocal).ToArray()); } }
        public NetworkGamer Host { get { return m_gamers.FirstOrDefault(g => g.IsHost); } }
        public bool IsHost { get { return Host != null && Host.IsLocal; } }
        public bool IsEveryoneReady { get { return m_gamers.All(g => g.IsReady); } }
        public int MaxGamers { get { return m_hub.m_maxGamers; } set { m_hub.m_maxGamers = value; } }
        public bool AllowJoinInProgress { get; set; }
        public bool AllowHostMigration { get; set; }
        public NetworkSessionProperties SessionProperties { get { return m_hub.m_properties; } }
        // as in XNA, the state changes when Update raises GameStarted or GameEnded
        public NetworkSessionState SessionState { get { return m_ended ? NetworkSessionState.Ended : m_state; } }
        public NetworkSessionType SessionType { get { return m_hub.m_type; } }

        #endregion

        #region Gamers

        public void AddLocalGamer(SignedInGamer gamer)
        {
            m_hub.AddGamer(this, gamer);
        }

        internal NetworkGamer FindGamer(byte id)
        {
            return m_gamers.FirstOrDefault(g => g.Id == id);
        }

        internal void AddGamer(GamerInfo info, SignedInGamer signedInGamer)
        {
            NetworkGamer gamer = info.Owner == this ? new LocalNetworkGamer { SignedInGamer = signedInGamer } : new NetworkGamer();
            gamer.m_info = info;
            gamer.Gamertag = info.Gamertag;
            gamer.Session = this;

            NetworkMachine machine;
            if (!m_machines.TryGetValue(info.Owner, out machine))
            {
                machine = new NetworkMachine();
                machine.m_owner = info.Owner;
                m_machines[info.Owner] = machine;
            }
            gamer.Machine = machine;

            // as in XNA, the session's gamers change when Update raises the event
            m_pendingEvents.Add(() =>
            {
                machine.m_gamers.Add(gamer);
                m_gamers.Add(gamer);
                if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer));
            });
        }

        internal void RemoveGamer(GamerInfo info)
        {
            m_pendingEvents.Add(() =>
            {
                NetworkGamer gamer = FindGamer(info.Id);
                if (gamer == null)
                    return;

                m_gamers.Remove(gamer);
                gamer.Machine.m_gamers.Remove(gamer);
                if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer));
            });
        }

        #endregion

        #region Game state

        /// <summary>
        /// Any view may call this, in any state; XNA allows StartGame only on the host while the
        /// session is in the lobby, and throws otherwise.
        /// </summary>
        public void StartGame()
        {
            m_hub.m_state = NetworkSessionState.Playing;
            foreach (NetworkSession view in m_hub.m_views)
                view.m_pendingEvents.Add(() => { view.m_state = NetworkSessionState.Playing; if (view.GameStarted != null) view.GameStarted(view, new GameStartedEventArgs()); });
        }

        public void EndGame()
        {
            m_hub.m_state = NetworkSessionState.Lobby;
            foreach (NetworkSession view in m_hub.m_views)
                view.m_pendingEvents.Add(() => { view.m_state = NetworkSessionState.Lobby; if (view.GameEnded != null) view.GameEnded(view, new GameEndedEventArgs()); });
        }

        public void ResetReady()
        {
            foreach (GamerInfo info in m_hub.m_gamers)
                info.IsReady = false;
        }

        /// <summary>
        /// Raises the events that arrived since the last update
        /// </summary>
        public void Update()
        {
            Action[] events = m_pendingEvents.ToArray();
            m_pendingEvents.Clear();
            foreach (Action raise in events)
                raise();
        }

        internal void End(NetworkSessionEndReason reason)
        {
            if (m_ended)
                return;

            m_ended = true;
            m_pendingEvents.Add(() => { if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs(reason)); });
        }

        public void Dispose()
        {
            // the events not yet raised go with the session: disposing raises SessionEnded alone
            m_pendingEvents.Clear();
            if (m_ended)
                return;

            m_hub.RemoveView(this, NetworkSessionEndReason.HostEndedSession);
            Update();
        }

        #endregion
    }

    #endregion
}
