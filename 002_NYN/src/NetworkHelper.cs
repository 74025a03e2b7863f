/*
 * Moves gameplay input and game-state events between the host console and the client consoles of
 * an XNA network session, once per frame. Update_Begin samples the local controllers. The host
 * then serializes its queued ServerMessages, plus relayed button and stick input, to one gamer per
 * remote machine, while a client serializes its queued ClientMessages to the host. After
 * NetworkSession.Update, every local gamer's incoming packets are drained through
 * Server_ReadClientData or Client_ReadServerData. Each packet holds one message: an Int16 type, an
 * Int32 gamer ID on host-to-client packets only, then a payload whose field order the reader must
 * follow exactly. Handlers change static state on Main and Server, and replies queued while
 * reading go out on the next Update_Begin.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using SharedCode;

namespace NORBETRO
{
    /// <summary>
    /// Update_Begin writes packet input into controller states and Update_End equalizes the local
    /// states afterward, so code run between the two calls sees this frame's input. Request IDs
    /// issued by the host come back as RequestResponse messages, and the client keeps the ones it
    /// owes in PendingResponses.
    /// </summary>
    public class NetworkHelper
    {
         // PacketWriter/Readers
        private readonly PacketWriter clientPacketWriter = new PacketWriter();
        /// <summary>
        /// The two writer/reader pairs keep the roles apart. The client pair carries packets a
        /// client sends to the host, which Server_ReadClientData reads. The server pair carries the
        /// host's packets, which Client_ReadServerData reads. Each object is reused for every
        /// packet rather than created per message.
        /// </summary>
        private readonly PacketReader clientPacketReader = new PacketReader();
        private readonly PacketWriter serverPacketWriter = new PacketWriter();
        private readonly PacketReader serverPacketReader = new PacketReader();

        // Properties

          // Session

        private NetworkSession networkSession;

        /// <summary>
        /// The session every method here works on. When it is null, Update_Begin only stores the
        /// game time and Update_End does nothing. GetGamerForID returns null after logging the
        /// exception that the null session causes.
        /// </summary>
        public NetworkSession NetworkSession
        {
            get { return networkSession; }
            set { networkSession = value; }
        }

          // Searching Session

        private AvailableNetworkSessionCollection availableSessions;

        public AvailableNetworkSessionCollection AvailableSessions
        {
            get { return availableSessions; }
            set { availableSessions = value; }
        }

          // Messages

        private ServerMessages serverMessages = new ServerMessages();

        /// <summary>
        /// The outgoing host queue. Server_WriteServerData adds relayed input to it, writes every
        /// entry to each remote machine, then empties it. Server_ReadClientData also adds replies
        /// (ErrorMessage_DropGamer, HaltLobbyCountDown) during the read phase, so those leave with
        /// the next frame's write. Its Requests object issues and retires request IDs.
        /// </summary>
        public ServerMessages ServerMessages
        {
            get { return serverMessages; }
            set { serverMessages = value; }
        }
        private ClientMessages clientMessages = new ClientMessages();

        /// <summary>
        /// The outgoing client queue. Client_WriteClientData adds input and ClientReady entries,
        /// sends every entry to the host and empties it. Client_ReadServerData adds replies such as
        /// InitializeJoiningConsole_Complete, DropMessageReceived and
        /// ConfigureJoiningConsole_Complete while reading. Because Update_Begin writes before it
        /// reads, those replies leave on the following call.
        /// </summary>
        public ClientMessages ClientMessages
        {
            get { return clientMessages; }
            set { clientMessages = value; }
        }
        /// <summary>
        /// Time of the current frame, stored at the start of Update_Begin. Request IDs are stamped
        /// with its TotalGameTime, and lobby countdown starts are taken from it. Reset replaces it
        /// with a new GameTime.
        /// </summary>
        public GameTime m_gameTime;

        private bool _haltServerMessages;


          // Pending Responses

        public struct Responses
        {
            /// <summary>
            /// One host request this console still owes an answer for: the request ID read from a
            /// host packet and the Id of the local gamer that received that packet.
            /// </summary>
            public int m_requestID;
            public int m_gamerIndex;

            public Responses(int requestID, int gamerIndex)
            {
                this.m_requestID = requestID;
                this.m_gamerIndex = gamerIndex;
            }
        }
        /// <summary>
        /// Filled by Client_ReadServerData for every LastCard_Ended, PlayCard, DrawCard, SuitChosen
        /// and CheckCard packet. This includes a joining machine that skips the event itself, so
        /// each request the host issued is still recorded. Within this class only Reset removes
        /// entries, by clearing the list.
        /// </summary>
        private List<Responses> _responses = new List<Responses>();

        public List<Responses> PendingResponses
        {
            get { return _responses; }
        }

          // Logs

        public List<string> _serverMessagesReceived = new List<string>();
        public List<string> _serverMessagesSent = new List<string>();
        public List<string> _clientMessagesReceived = new List<string>();
        public List<string> _clientMessagesSent = new List<string>();

          // General

        public bool IsJoiningMachine;

        // Methods

          // Reset

        public void Reset()
        {
            // Returns the helper to an idle state. Joining-gamer tracking is reset and every
            // tagged gamer still in the session goes back to Team.None. The clock, both message
            // queues, pending responses and the joining flag are reset, and the host's list of
            // gamers who quit is cleared. An exception is logged and the steps after it are
            // skipped.
            try
            {
                JoiningGamers.Reset();

                if (NetworkSession != null)
                {
                    foreach (NetworkGamer gamer in NetworkSession.AllGamers)
                    {
                        // Gamers without a Tag have no Player attached yet, so only tagged gamers
                        // have a team to clear.
                        if (gamer.Tag != null)
                        {
                            (gamer.Tag as Player).m_team = Player.Team.None;
                        }
                    }
                }
                m_gameTime = new GameTime();
                this.serverMessages.Reset();
                this.ServerMessages.Reset();
                this.clientMessages.Reset();
                _responses.Clear();
                this.IsJoiningMachine = false;

                Server.mGamersQuitThisSession.Clear();

                this.ClearLogs();
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

        public void ClearLogs()
        {
            try
            {
                this._serverMessagesReceived.Clear();
                this._serverMessagesSent.Clear();
                this._clientMessagesReceived.Clear();
                this._clientMessagesSent.Clear();
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

          // Gamer

        public NetworkGamer GetGamerForID(int Id)
        {
            // Linear search of AllGamers by Id, returning the first match or null when none
            // matches. With no session the foreach throws NullReferenceException, which is logged,
            // and null is returned as well. An ID for a gamer who has already left the session
            // also yields null.
            try
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    if (gamer.Id == Id)
                    {
                        return gamer;
                    }
                }
            }
            catch (Exception e) { Error.Write_Ex(e); }
            return null;
        }

          // Data

        public void Update_Begin(GameTime gameTime, Main main)
        {
            // Frame order: store the time, copy each local gamepad into its Player, write outgoing
            // messages for this console's role, equalize remote gamers' states, pump the session,
            // then read every local gamer's incoming packets. Writing comes before reading, so a
            // reply queued by a read handler is not sent until the next call. Nothing after the
            // time assignment runs without a session.
            try
            {
                m_gameTime = gameTime;
            
                // Update the players state
                if (NetworkSession != null)
                {
                    // Local input comes straight from the gamepad at each signed-in gamer's
                    // PlayerIndex. Remote gamers get their state from packets in the read handlers
                    // instead.
                    foreach (LocalNetworkGamer localGamer in NetworkSession.LocalGamers)
                    {
                        if (localGamer.Tag != null)
                        {
                            (localGamer.Tag as Player).m_controllerState.SetState_Current(GamePad.GetState(localGamer.SignedInGamer.PlayerIndex));
                        }
                    }

                    // Write outgoing network packets
                    if (NetworkSession == null) { return; }

                    // Only the host writes ServerMessages. Every other console writes
                    // ClientMessages, and all of those go to the host.
                    if (NetworkSession.IsHost)
                    {
                        Server_WriteServerData(main);
                    }
                    else
                    {
                        Client_WriteClientData();
                    }

                    // Runs after the host has relayed remote gamers' input, which reads their
                    // controller state, and before new packets are read. Equalizing therefore
                    // never touches input that arrives this frame.
                    foreach (NetworkGamer gamer in NetworkSession.RemoteGamers)
                    {
                        if (gamer.Tag != null)
                        {
                            (gamer.Tag as Player).m_controllerState.EqualizeStates();
                        }
                    }

                    // Read incomding network packets
                    if (NetworkSession != null)
                    {
                        // Session.Update has XNA send the data written above and receive new
                        // packets, which IsDataAvailable then reports in the read methods.
                        NetworkSession.Update();
                    }

                    if (NetworkSession != null)
                    {
                        // Each local gamer drains its own incoming queue. The host gamer reads
                        // client packets, and any other local gamer reads host packets.
                        foreach (LocalNetworkGamer localGamer in NetworkSession.LocalGamers)
                        {
                            if (localGamer.IsHost)
                            {
                                Server_ReadClientData(localGamer, main);
                            }
                            else
                            {
                                Client_ReadServerData(localGamer, main);
                            }
                            // If a handler left the NetworkSession property null, no further local
                            // gamers are read this frame.
                            if (NetworkSession == null) { break; }
                        }
                    }
                } // End of if networkSession != null
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

        /// <summary>
        /// Equalizes every tagged local gamer's controller state after the frame's logic.
        /// Update_Begin sets these states fresh from the gamepad at its start, and equalizes remote
        /// gamers before it reads packets.
        /// </summary>
        public void Update_End()
        {
            try
            {
                if (NetworkSession != null)
                {
                    foreach (LocalNetworkGamer localGamer in NetworkSession.LocalGamers)
                    {
                        if (localGamer.Tag != null)
                        {
                            (localGamer.Tag as Player).m_controllerState.EqualizeStates();
                        }
                    }
                }
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

          // Client

        public void Client_WriteClientData()
        {
            // Client side of the input path. It queues one message per press for every local gamer
            // whose Player is not synchronizing. It then writes each queued message as its own
            // packet, sends it to the host through the local gamer the message names, and empties
            // the queue. An exception ends the loop before the clear, so every entry, sent or not,
            // stays queued for the next call.
            try
            {
                    // Add buttons to the message pool
                    foreach (NetworkGamer gamer in networkSession.AllGamers)
                    {
                        // Local gamers only
                        if (gamer.IsLocal)
                        {
                            // A Player still synchronizing after a join sends neither input nor
                            // ClientReady. AllGamersSynced clears m_synchronizing on every Player,
                            // which lets them through.
                            if (gamer.Tag is Player && !(gamer.Tag as Player).m_synchronizing)
                            {
                                // While the game is paused no button or stick input is queued, but
                                // ClientReady below can still go out.
                                if (!Main._GamePaused)
                                {
                                    // Each of these eight buttons maps to its own message type
                                    // with no payload. ReliableInOrder delivery keeps presses in
                                    // order at the host.
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.A))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.Button_A, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.B))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.Button_B, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.X))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.Button_X, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.Y))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.Button_Y, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadUp))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.DPad_Up, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadDown))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.DPad_Down, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadLeft))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.DPad_Left, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadRight))
                                        { clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.DPad_Right, gamer.Id, SendDataOptions.ReliableInOrder)); }
                                    // Any of these eight inputs (Start, right shoulder, either
                                    // trigger, or a left-stick direction) produces a single
                                    // Thumbsticks message rather than one per input, carrying both
                                    // sticks' positions.
                                    if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.Start) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.RightShoulder) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftTrigger) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.RightTrigger) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickUp) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickDown) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickLeft) ||
                                        (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickRight))
                                        {
                                            // Argument order is current left, current right, last
                                            // left, last right. The host rebuilds two
                                            // GamePadThumbSticks from them in that order, the
                                            // current pair first.
                                            clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.Thumbsticks, gamer.Id, SendDataOptions.ReliableInOrder, new object[]
                                        {
                                            (gamer.Tag as Player).m_controllerState.CurrentState.ThumbSticks_Left,
                                            (gamer.Tag as Player).m_controllerState.CurrentState.ThumbSticks_Right,
                                            (gamer.Tag as Player).m_controllerState.LastState.ThumbSticks_Left,
                                            (gamer.Tag as Player).m_controllerState.LastState.ThumbSticks_Right
                                        }));
                                        }
                                } // End of if !Main._GamePaused
                                // Client sends when its cosole is set up
                                if (gamer.Tag is Player && (gamer.Tag as Player).m_clientConsoleReady)
                                {
                                    // ClientReady is sent once, because the flag is reset as soon
                                    // as the message is queued. On the host, the same message sets
                                    // the flag on this gamer's Player there.
                                    clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.ClientReady, gamer.Id, SendDataOptions.Reliable));
                                    (gamer.Tag as Player).m_clientConsoleReady = false;
                                }
                            }
                        }
                    }

                    // Read each client message's arguments and send it
                    foreach (NetworkMessage nm in clientMessages.Messages)
                    {
                        // Write the message's type
                        this.clientPacketWriter.Write((Int16)nm.m_type);

                        // Client packet layout: an Int16 message type followed by that type's
                        // payload, with no gamer ID header, since the host learns the sender from
                        // ReceiveData. Types with no case here, such as the buttons, ClientReady
                        // and HaltLobbyCountDown, are type-only packets. Afterwards the packet
                        // goes from the local gamer whose Id is m_Id to the session host, so m_Id
                        // must name a tagged gamer on this console. XNA's SendData empties the
                        // writer after sending.
                        switch (nm.m_type)
                        {
                            // Each m_args entry is unboxed, so it must hold exactly the cast type:
                            // a boxed Vector2 here, and an Int32, Boolean or String below. Any
                            // other boxed type throws InvalidCastException, which the outer catch
                            // logs.
                            case NetworkMessage.MessageType.Thumbsticks:
                                clientPacketWriter.Write((Vector2)nm.m_args[0]);
                                clientPacketWriter.Write((Vector2)nm.m_args[1]);
                                clientPacketWriter.Write((Vector2)nm.m_args[2]);
                                clientPacketWriter.Write((Vector2)nm.m_args[3]);
                                break;
                            // The team is read from the gamer's Player when the packet is built,
                            // not from the message arguments, and is written as an Int32 of the
                            // Player.Team value.
                            case NetworkMessage.MessageType.PlayerTeam:
                                if (GetGamerForID(nm.m_Id).Tag != null)
                                {
                                    this.clientPacketWriter.Write((Int32)(GetGamerForID(nm.m_Id).Tag as Player).m_team);
                                }
                                else
                                {
                                    this.clientPacketWriter.Write((Int32)0); // None
                                }
                                break;
                            // Two Int32 values, which the host reads as the player index and the
                            // deck index of the card.
                            case NetworkMessage.MessageType.PlayCard:
                                this.clientPacketWriter.Write((Int32)nm.m_args[0]);
                                this.clientPacketWriter.Write((Int32)nm.m_args[1]);
                                break;
                            // The gamer ID goes into the payload because the host assigns records
                            // by this ID rather than by the packet sender. Six Int32 record values
                            // follow it.
                            case NetworkMessage.MessageType.Records:
                                this.clientPacketWriter.Write(nm.m_Id);
                                this.clientPacketWriter.Write((Int32)nm.m_args[0]);
                                this.clientPacketWriter.Write((Int32)nm.m_args[1]);
                                this.clientPacketWriter.Write((Int32)nm.m_args[2]);
                                this.clientPacketWriter.Write((Int32)nm.m_args[3]);
                                this.clientPacketWriter.Write((Int32)nm.m_args[4]);
                                this.clientPacketWriter.Write((Int32)nm.m_args[5]);
                                break;
                            // Answers a host request. The ID echoes one the host issued with
                            // GetNextRequestID, and the host removes it from its Requests when the
                            // packet arrives.
                            case NetworkMessage.MessageType.RequestResponse:
                                clientPacketWriter.Write((Int32)nm.m_args[0]); // request ID
                                break;
                            // Echoes this console's Server._turn, which was set when
                            // ConfigureJoiningConsole was applied. The host compares it with its
                            // own turn.
                            case NetworkMessage.MessageType.ConfigureJoiningConsole_Complete:
                                this.clientPacketWriter.Write(Server._turn);
                                break;
                            // Carries the Boolean returned by InitializeIndexes_JoiningClient; the
                            // host treats false as a failed join.
                            case NetworkMessage.MessageType.InitializeJoiningConsole_Complete:
                                this.clientPacketWriter.Write((Boolean)nm.m_args[0]);
                                break;
                            case NetworkMessage.MessageType.ToggleTeamChat:
                                this.clientPacketWriter.Write((Boolean)nm.m_args[0]);
                                break;
                            case NetworkMessage.MessageType.ErrorMessage:
                                this.clientPacketWriter.Write((String)nm.m_args[0]);
                                break;
                            // These two types carry the subject gamer's ID as an Int32 payload,
                            // which the host reads instead of using the packet sender.
                            case NetworkMessage.MessageType.PlayerChangedReady:
                                this.clientPacketWriter.Write(nm.m_Id);
                                break;
                            case NetworkMessage.MessageType.DropMessageReceived:
                                this.clientPacketWriter.Write(nm.m_Id);
                                break;
                        } // End of switch

                        // Broadcast message
                        if (clientPacketWriter.Length > 0 && GetGamerForID(nm.m_Id).Tag != null)
                            (GetGamerForID(nm.m_Id) as LocalNetworkGamer).SendData(clientPacketWriter, nm.m_sendDataOptions, networkSession.Host);
                    } // End of iterating messages for nm

                    // Clear all client messages for now since we are a client
                    clientMessages.Messages.Clear();
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

        /// <summary>
        /// Host side of the client path. For the given host gamer it receives every pending packet,
        /// reads the Int16 type and dispatches on it, with the sending gamer supplied by
        /// ReceiveData. Input messages write into the sender's Player controller state, which
        /// Server_WriteServerData relays to all machines on the next frame. Game-flow messages
        /// change JoiningGamers, Server or Main state or queue server replies, and an exception
        /// leaves the remaining packets for the next call.
        /// </summary>
        public void Server_ReadClientData(LocalNetworkGamer gamer, Main main)
        {
            try
            {
                // Read all packets sent from other clients
                while (gamer.IsDataAvailable)
                {
                    // Read packet
                    NetworkGamer sender;
                    // One message per packet, so decoding starts at the type field each time. The
                    // input cases cast the sender's Tag to Player.
                    gamer.ReceiveData(this.clientPacketReader, out sender);

                    // Read the clients message
                    Int32 senderGamerID = 0;
                    // Client packets have no ID header: the type is followed directly by the
                    // payload, and any gamer ID needed travels inside the payload.
                    NetworkMessage.MessageType messageType = (NetworkMessage.MessageType)clientPacketReader.ReadInt16();

                    Int32 playerIndex = 0;
                    Int32 deckIndex = 0;
                    Player player = null;
                    Cards card = null;
                    Int32[] records = null;
                    Boolean allRecordsReceived = false;
                    Int32 requestID = 0;
                    Int32 value = 0;
                    Boolean isReady = false;

                    switch (messageType)
                    {
                        // A button message has no payload. The press is written into the sender's
                        // current controller state, which Server_WriteServerData reads on the next
                        // frame to echo it to every machine.
                        case NetworkMessage.MessageType.Button_A:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.A, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.Button_B:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.B, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.Button_X:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.X, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.Button_Y:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.Y, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.DPad_Up:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadUp, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.DPad_Down:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadDown, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.DPad_Left:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadLeft, ButtonState.Pressed, ButtonState.Released);
                            break;
                        case NetworkMessage.MessageType.DPad_Right:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadRight, ButtonState.Pressed, ButtonState.Released);
                            break;
                        // C# evaluates arguments left to right, so the four vectors are read in
                        // the order written. The first GamePadThumbSticks gets the current left
                        // and right sticks, the second the previous ones.
                        case NetworkMessage.MessageType.Thumbsticks:
                            (sender.Tag as Player).m_controllerState.SetState_Current_Thumbsticks(
                                new GamePadThumbSticks(this.clientPacketReader.ReadVector2(), this.clientPacketReader.ReadVector2()),
                                new GamePadThumbSticks(this.clientPacketReader.ReadVector2(), this.clientPacketReader.ReadVector2()));
                            break;
                        // Marks the sender's Player as having a ready console. The client cleared
                        // its own copy of the flag as soon as it queued the message.
                        case NetworkMessage.MessageType.ClientReady:
                            (sender.Tag as Player).m_clientConsoleReady = true;
                            break;
                        // The Int32 becomes a Player.Team through Enum.ToObject, which also
                        // accepts values outside the declared members. A GameQueue entry named
                        // ServerSendPlayerTeams is then added at Main's current game time.
                        case NetworkMessage.MessageType.PlayerTeam:
                            (sender.Tag as Player).m_team = (Player.Team)Enum.ToObject(typeof(Player.Team), this.clientPacketReader.ReadInt32());
                            Main._GameQueues.Add(new GameQueue("ServerSendPlayerTeams", Main._gameTime.TotalGameTime, SharedCode.Shared.Interval.Milliseconds, 1, 1, new object[0]));
                            break;
                        // Reads the two Int32 values a client wrote for PlayCard. The deck index
                        // only has to resolve to some card, while the card actually played is the
                        // player's own m_selectedCard.
                        case NetworkMessage.MessageType.PlayCard:
                            playerIndex = this.clientPacketReader.ReadInt32();
                            deckIndex = this.clientPacketReader.ReadInt32();
                            player = Main.GetPlayerForIndex(playerIndex);
                            card = main.GetCardForIdentity(deckIndex);

                            // Play the card only if it belongs to the player whose turn it is
                            if (player != null && card != null && !JoiningGamers.IsConsoleSynchronizing && Server._EnableGameplayInput &&
                                player.m_selectedCard.visible && !player.m_selectedCard.moving &&
                                player.m_selectedCard.location == Globals.GetLocationForIndex(Server._turn))
                            {
                                // Besides the turn-location test, the guard requires that no
                                // console is mid-synchronization, that gameplay input is enabled,
                                // and that the selected card is visible and not moving. Playing
                                // restarts the per-player time limit from Main's current game
                                // time. A rejected request changes nothing and queues no reply.
                                player.m_selectedCard.PlayClickedCard(Server._turn, ref Main._deck, Main.ForcePlayable(Server._turn));
                                main._TimeLimit_Player_StartTime = Main._gameTime.TotalGameTime;
                            }
                            break;
                        // The owner of the records is taken from the payload ID, not the packet
                        // sender. The six values are applied only when that gamer is remote to the
                        // host.
                        case NetworkMessage.MessageType.Records:
                            senderGamerID = this.clientPacketReader.ReadInt32();
                            records = new Int32[6] { this.clientPacketReader.ReadInt32(), this.clientPacketReader.ReadInt32(), this.clientPacketReader.ReadInt32(),
                                this.clientPacketReader.ReadInt32(), this.clientPacketReader.ReadInt32(), this.clientPacketReader.ReadInt32()};

                            // Check to see if we've pulled this from ourself since we can't SendDirect ourself
                            if (GetGamerForID(senderGamerID).IsLocal == false)
                            {
                                Main.Records_AssignToPlayer((GetGamerForID(senderGamerID).Tag as Player), records);
                                (GetGamerForID(senderGamerID).Tag as Player).m_recordsReceived = true;

                                // Send the records to the clients once every remote gamer has sent theirs
                                allRecordsReceived = true;
                                // Every remote gamer's Player must have m_recordsReceived set.
                                // With three remote gamers of whom two have reported, the flag
                                // stays false; the third report sets Server._sendRecordsToClients.
                                // Gamers local to the host are not part of this check.
                                foreach (NetworkGamer remoteGamer in networkSession.RemoteGamers)
                                {
                                    if (!(remoteGamer.Tag as Player).m_recordsReceived)
                                    {
                                        allRecordsReceived = false;
                                    }
                                }
                                if (allRecordsReceived)
                                {
                                    Server._sendRecordsToClients = true;
                                }
                            }
                            break;
                        // Retires the request the client has just answered, so the host's Requests
                        // no longer tracks that ID.
                        case NetworkMessage.MessageType.RequestResponse:
                            requestID = this.clientPacketReader.ReadInt32();
                            serverMessages.Requests.RemoveRequestID(requestID);
                            break;
                        case NetworkMessage.MessageType.ConfigureJoiningConsole_Complete:
                            value = this.clientPacketReader.ReadInt32();

                            // Example: the host configured the joiner while Server._turn was 2. If
                            // the echoed value is still 2, the joiner is set to the Remove state.
                            // If the turn has since moved to 3, the console is synchronized again
                            // with the current state.
                            if (value == Server._turn) // Player had the move before this console joined
                            {
                                JoiningGamers.SetState(sender, JoiningGamers.GamerState.Remove);
                            }
                            else
                            {
                                main.NetworkSession_SynchronizeJoiningConsole(sender, true);
                            }
                            break;
                        // true moves the joiner to PendingSync. false sends that console
                        // ErrorMessage_DropGamer, but only while JoiningGamers still tracks it, so
                        // a joiner already gone gets no message.
                        case NetworkMessage.MessageType.InitializeJoiningConsole_Complete:
                            isReady = this.clientPacketReader.ReadBoolean();
                            if (isReady)
                            {
                                JoiningGamers.SetState(sender, JoiningGamers.GamerState.PendingSync);
                            }
                            else if (JoiningGamers.Exists(sender))
                            {
                                // Queued with the joiner's own Id. Every client receives it, but
                                // only the console where that Id is local keeps the text and
                                // answers with DropMessageReceived, which leads the host to remove
                                // that machine.
                                this.ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.ErrorMessage_DropGamer, sender.Id, SendDataOptions.ReliableInOrder, 
                                    new object[] { "An error occurred while joining this session.\nThe session may have been busy synchronizing another console.\nPlease search again and try " +
                                    "to rejoin this session if it is available." }));
                            }
                            break;
                        case NetworkMessage.MessageType.ToggleTeamChat:
                            (sender.Tag as Player).m_teamChatOn = this.clientPacketReader.ReadBoolean();
                            break;
                        // A client's error text replaces the host's current _errorMessage.
                        case NetworkMessage.MessageType.ErrorMessage:
                            main._errorMessage = this.clientPacketReader.ReadString();
                            break;
                        // The ID comes from the payload, and the lobby log line uses that gamer's
                        // Gamertag.
                        case NetworkMessage.MessageType.PlayerChangedReady:
                            senderGamerID = this.clientPacketReader.ReadInt32();
                            Main._lobbyActivity.Add(GetGamerForID(senderGamerID).Gamertag + " is Ready");
                            break;
                        // Last step of the drop handshake begun by ErrorMessage_DropGamer. The
                        // named gamer's Player is flagged as dropped, then the gamer's whole
                        // machine is removed from the session, along with any other gamers on it.
                        // An ID no longer in the session is ignored.
                        case NetworkMessage.MessageType.DropMessageReceived:
                            senderGamerID = this.clientPacketReader.ReadInt32();
                            if (GetGamerForID(senderGamerID) != null)
                            {
                                if (GetGamerForID(senderGamerID).Tag is Player)
                                {
                                    (GetGamerForID(senderGamerID).Tag as Player).m_dropped = true;
                                }
                                GetGamerForID(senderGamerID).Machine.RemoveFromSession();
                            }
                            break;
                        // The request becomes a host message sent to all machines. When
                        // Server_WriteServerData writes it, the host also resets its own countdown
                        // start to zero.
                        case NetworkMessage.MessageType.HaltLobbyCountDown:
                            serverMessages.Add(new ServerMessage(NetworkMessage.MessageType.HaltLobbyCountDown, SendDataOptions.Reliable));
                            break;
                    } // End of switch messageType
                } // End of while data avalable
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

        /// <summary>
        /// Host side of the outgoing path. It queues relayed input for every tagged gamer, then for
        /// each remote machine writes every queued message as its own packet from the host gamer to
        /// that machine's first gamer, then empties the queue. Because packets are built per
        /// machine, request IDs are issued per recipient gamer and the side effects in the switch
        /// run once per remote machine. With no remote machine, none of those side effects run.
        /// </summary>
        public void Server_WriteServerData(Main main)
        {
            try
            {
                // The host gamer sends the messages to the clients
                LocalNetworkGamer localGamer = (LocalNetworkGamer)NetworkSession.Host;

                Int32 requestID = 0;

                // Create input messages for the clients if they pressed a button
                foreach (NetworkGamer gamer in NetworkSession.AllGamers)
                {
                    // Create messages to send to all the other clients
                    if (gamer.Tag != null && (!Main._GamePaused || !gamer.IsLocal))
                    {
                        // Remote gamers are relayed even while paused, and host-local gamers only
                        // when not paused. A remote gamer's state is what Server_ReadClientData
                        // wrote last frame, so the press is echoed to every machine, including the
                        // sender's, where Client_ReadServerData skips gamers local to it.
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.A))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.Button_A, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.B))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.Button_B, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.X))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.Button_X, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.Y))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.Button_Y, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadUp))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.DPad_Up, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadDown))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.DPad_Down, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadLeft))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.DPad_Left, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.DPadRight))
                        { ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.DPad_Right, (Int32)gamer.Id, SendDataOptions.ReliableInOrder)); }
                        // Same eight-input trigger and the same argument order as the client uses
                        // for Thumbsticks.
                        if ((gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.Start) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.RightShoulder) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftTrigger) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.RightTrigger) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickUp) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickDown) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickLeft) ||
                            (gamer.Tag as Player).m_controllerState.IsButtonPressed(Buttons.LeftThumbstickRight))
                        {
                            ServerMessages.Add(new ServerMessage(NetworkMessage.MessageType.Thumbsticks, (Int32)gamer.Id, SendDataOptions.ReliableInOrder, new object[]
                                {
                                    (gamer.Tag as Player).m_controllerState.CurrentState.ThumbSticks_Left,
                                    (gamer.Tag as Player).m_controllerState.CurrentState.ThumbSticks_Right,
                                    (gamer.Tag as Player).m_controllerState.LastState.ThumbSticks_Left,
                                    (gamer.Tag as Player).m_controllerState.LastState.ThumbSticks_Right
                                }));
                        }
                    }
                } // End of iterating body

                // Go through each message to be sent
                foreach (NetworkGamer gamer in NetworkSession.RemoteGamers)
                {
                    // One delivery per remote console: only the machine's first gamer is a target.
                    // A console with two signed-in gamers still gets each message once, and each
                    // client then filters by the gamer ID in the header.
                    if (gamer == gamer.Machine.Gamers[0]) // Make sure we're the primary gamer
                    {
                        // Host packet layout: an Int16 type, an Int32 gamer ID, then the type's
                        // payload. The ID is the gamer the message is about or aimed at, which
                        // clients read as senderGamerID. Button, PlayerChangedReady,
                        // StartLobbyCountDown and HaltLobbyCountDown packets end after the ID.
                        foreach (ServerMessage nm in this.ServerMessages.Messages)
                        {
                            // Write the message type
                            serverPacketWriter.Write((Int16)nm.m_type);
                            // Write the message's ID
                            serverPacketWriter.Write(nm.m_Id);

                            // Starts at zero for each message; the types below that need an answer
                            // overwrite it with a fresh ID from Requests.
                            requestID = 0;

                            // Write the details of the type
                            switch (nm.m_type)
                            {
                                // Four Vector2 values, copied either from a client's packet or
                                // from the host's own gamepad through the controller state.
                                case NetworkMessage.MessageType.Thumbsticks:
                                    serverPacketWriter.Write((Vector2)nm.m_args[0]);
                                    serverPacketWriter.Write((Vector2)nm.m_args[1]);
                                    serverPacketWriter.Write((Vector2)nm.m_args[2]);
                                    serverPacketWriter.Write((Vector2)nm.m_args[3]);
                                    break;
                                // DeckSeed carries one Int32 argument and LastCard_Button two,
                                // which clients read as a new seed and a next value.
                                case NetworkMessage.MessageType.DeckSeed:
                                    serverPacketWriter.Write((Int32)nm.m_args[0]);
                                    break;
                                    case NetworkMessage.MessageType.LastCard_Button:
                                    serverPacketWriter.Write((Int32)nm.m_args[0]);
                                    serverPacketWriter.Write((Int32)nm.m_args[1]);
                                    break;
                                case NetworkMessage.MessageType.LastCard_Pattern:
                                    // The pattern length is not sent; it follows from
                                    // Main._enum_LastCardDifficulty. Expert and Insane write six
                                    // Int16 values, Hard five, Normal four, Easy three, Newbie
                                    // two, and any other value none. Clients read with the same
                                    // table, so both consoles must hold the same difficulty, which
                                    // GameSettings sends, or every later field is misread. The
                                    // arguments must be boxed Int16 values.
                                    switch (Main._enum_LastCardDifficulty)
                                    {
                                        case Main.LastCardDifficulty.Expert:
                                        case Main.LastCardDifficulty.Insane:
                                            serverPacketWriter.Write((Int16)nm.m_args[0]);
                                            serverPacketWriter.Write((Int16)nm.m_args[1]);
                                            serverPacketWriter.Write((Int16)nm.m_args[2]);
                                            serverPacketWriter.Write((Int16)nm.m_args[3]);
                                            serverPacketWriter.Write((Int16)nm.m_args[4]);
                                            serverPacketWriter.Write((Int16)nm.m_args[5]);
                                            break;
                                        case Main.LastCardDifficulty.Hard:
                                            serverPacketWriter.Write((Int16)nm.m_args[0]);
                                            serverPacketWriter.Write((Int16)nm.m_args[1]);
                                            serverPacketWriter.Write((Int16)nm.m_args[2]);
                                            serverPacketWriter.Write((Int16)nm.m_args[3]);
                                            serverPacketWriter.Write((Int16)nm.m_args[4]);
                                            break;
                                        case Main.LastCardDifficulty.Normal:
                                            serverPacketWriter.Write((Int16)nm.m_args[0]);
                                            serverPacketWriter.Write((Int16)nm.m_args[1]);
                                            serverPacketWriter.Write((Int16)nm.m_args[2]);
                                            serverPacketWriter.Write((Int16)nm.m_args[3]);
                                            break;
                                        case Main.LastCardDifficulty.Easy:
                                            serverPacketWriter.Write((Int16)nm.m_args[0]);
                                            serverPacketWriter.Write((Int16)nm.m_args[1]);
                                            serverPacketWriter.Write((Int16)nm.m_args[2]);
                                            break;
                                        case Main.LastCardDifficulty.Newbie:
                                            serverPacketWriter.Write((Int16)nm.m_args[0]);
                                            serverPacketWriter.Write((Int16)nm.m_args[1]);
                                            break;
                                    }
                                    break;
                                // Three Int32 values followed by a request ID issued for this
                                // recipient gamer. The client reads them as new seed, next value
                                // and next pattern, then records the ID as a pending response.
                                case NetworkMessage.MessageType.LastCard_Ended:
                                     serverPacketWriter.Write((Int32)nm.m_args[0]);
                                     serverPacketWriter.Write((Int32)nm.m_args[1]);
                                     serverPacketWriter.Write((Int32)nm.m_args[2]);
                                     requestID = this.serverMessages.Requests.GetNextRequestID(gamer, m_gameTime.TotalGameTime, nm.m_type, nm.m_args);
                                     serverPacketWriter.Write((Int32)requestID);
                                    break;
                                // The host applies the same flag to itself as it writes, once per
                                // remote machine.
                                case NetworkMessage.MessageType.EnableGameplay:
                                    serverPacketWriter.Write((Boolean)nm.m_args[0]);
                                    Server._EnableGameplayInput = (Boolean)nm.m_args[0];
                                    break;
                                // The team comes from the subject gamer's Player when the packet
                                // is built, not from the arguments.
                                case NetworkMessage.MessageType.PlayerTeam:
                                    this.serverPacketWriter.Write((Int32)(GetGamerForID(nm.m_Id).Tag as Player).m_team);
                                    break;
                                // Sends the host's current pause flag rather than a value from the
                                // arguments.
                                case NetworkMessage.MessageType.PauseGame:
                                    serverPacketWriter.Write(Main._GamePaused);
                                    break;
                                // Here the single argument is an Int32 array of at least six
                                // values, written out as six Int32 fields.
                                case NetworkMessage.MessageType.Records:
                                    Int32[] records = (Int32[])nm.m_args[0];
                                    serverPacketWriter.Write(records[0]); serverPacketWriter.Write(records[1]); serverPacketWriter.Write(records[2]);
                                    serverPacketWriter.Write(records[3]); serverPacketWriter.Write(records[4]); serverPacketWriter.Write(records[5]);
                                    break;
                                // PlayCard, DrawCard, SuitChosen and CheckCard each end with a
                                // request ID from Requests, tied to the recipient gamer, the
                                // current time, the type and the arguments. The client answers
                                // with RequestResponse, and the host retires the ID in
                                // Server_ReadClientData.
                                case NetworkMessage.MessageType.PlayCard:
                                    this.serverPacketWriter.Write((Int32)nm.m_args[0]);
                                    this.serverPacketWriter.Write((Int32)nm.m_args[1]);
                                    requestID = this.serverMessages.Requests.GetNextRequestID(gamer, m_gameTime.TotalGameTime, nm.m_type, nm.m_args);
                                    this.serverPacketWriter.Write(requestID);
                                    break;
                                case NetworkMessage.MessageType.DrawCard:
                                    this.serverPacketWriter.Write((Int32)nm.m_args[0]); // draw amount
                                    this.serverPacketWriter.Write((Int32)nm.m_args[1]); // identity
                                    requestID = this.serverMessages.Requests.GetNextRequestID(gamer, m_gameTime.TotalGameTime, nm.m_type, nm.m_args);
                                    this.serverPacketWriter.Write(requestID);
                                    break;
                                case NetworkMessage.MessageType.SuitChosen:
                                    this.serverPacketWriter.Write((Int32)nm.m_args[0]);
                                    requestID = this.serverMessages.Requests.GetNextRequestID(gamer, m_gameTime.TotalGameTime, nm.m_type, nm.m_args);
                                    this.serverPacketWriter.Write(requestID);
                                    break;
                                case NetworkMessage.MessageType.CheckCard:
                                    this.serverPacketWriter.Write((Int32)nm.m_args[0]);
                                    requestID = this.serverMessages.Requests.GetNextRequestID(gamer, m_gameTime.TotalGameTime, nm.m_type, nm.m_args);
                                    this.serverPacketWriter.Write(requestID);
                                    break;
                                // A Boolean (removed by the host or not) followed by the dropped
                                // gamer's Id as a Byte. The client compares that Byte with its own
                                // gamer's Id.
                                case NetworkMessage.MessageType.GamerDropped:
                                    this.serverPacketWriter.Write((Boolean)nm.m_args[0]);
                                    this.serverPacketWriter.Write((Byte)nm.m_args[1]);
                                    break;
                                // Only the Byte Id of the gamer removed to make room for guests;
                                // the client compares it with its own gamer's Id.
                                case NetworkMessage.MessageType.GamerDroppedForGuests:
                                    this.serverPacketWriter.Write((Byte)nm.m_args[0]);
                                    break;
                                // Seven Int32 fields from Main's statics in this order: stats
                                // type, session type, match type, cards per player, last-card
                                // difficulty, round minutes, total players. The enums are cast to
                                // Int32, and the three plain fields must be Int32 too, because the
                                // client reads each one with ReadInt32.
                                case NetworkMessage.MessageType.GameSettings:
                                     this.serverPacketWriter.Write((Int32)Main._enum_statsType);
                                     this.serverPacketWriter.Write((Int32)Main._enum_sessionType);
                                     this.serverPacketWriter.Write((Int32)Main._enum_MatchType);
                                     this.serverPacketWriter.Write(Main._CardsPerPlayer);
                                     this.serverPacketWriter.Write((Int32)Main._enum_LastCardDifficulty);
                                     this.serverPacketWriter.Write(Main._RoundMinutes);
                                     this.serverPacketWriter.Write(Main._TotalPlayers);
                                     break;
                                // Two strings passed unchanged to InitializeIndexes_ForceClient on
                                // each client.
                                case NetworkMessage.MessageType.SeatIndexes:
                                     this.serverPacketWriter.Write((String)nm.m_args[0]);
                                     this.serverPacketWriter.Write((String)nm.m_args[1]);
                                    break;
                                // Sends Main._RoundTimeLeft; clients play the countdown sound when
                                // it is below 11.
                                case NetworkMessage.MessageType.TimeLeft:
                                    this.serverPacketWriter.Write(Main._RoundTimeLeft);
                                    break;
                                // A string of seat indexes and the round time left, stored on the
                                // client in Server._indexesNotResponding and Main._RoundTimeLeft.
                                case NetworkMessage.MessageType.PlayerNotResponding:
                                    this.serverPacketWriter.Write((String)nm.m_args[0]);
                                    this.serverPacketWriter.Write(Main._RoundTimeLeft);
                                    break;
                                // Two strings for the joining console; only the console where the
                                // message's gamer ID is local acts on them.
                                case NetworkMessage.MessageType.InitializeJoiningConsole:
                                    this.serverPacketWriter.Write((String)nm.m_args[0]);
                                    this.serverPacketWriter.Write((String)nm.m_args[1]);
                                    break;
                                case NetworkMessage.MessageType.ToggleTeamChat:
                                    this.serverPacketWriter.Write((Boolean)nm.m_args[0]);
                                    break;
                                // Fourteen fields in a fixed order that Client_ReadServerData
                                // reads back one by one. The second field is the host's live
                                // Server._turn rather than an argument, so the joiner receives the
                                // turn current when the packet is built.
                                case NetworkMessage.MessageType.ConfigureJoiningConsole:
                                    this.serverPacketWriter.Write((String)nm.m_args[0]); // _moves_card
                                    this.serverPacketWriter.Write(Server._turn);
                                    this.serverPacketWriter.Write((Boolean)nm.m_args[2]);
                                    this.serverPacketWriter.Write((Int32)nm.m_args[3]); // _checks
                                    this.serverPacketWriter.Write((Int32)nm.m_args[4]); // _askingForLastCard
                                    this.serverPacketWriter.Write((String)nm.m_args[5]); // text_lastCard
                                    this.serverPacketWriter.Write((Int32)nm.m_args[6]); // pattern ID
                                    this.serverPacketWriter.Write((Int32)nm.m_args[7]);
                                    this.serverPacketWriter.Write((Int32)nm.m_args[8]);
                                    this.serverPacketWriter.Write((Int32)nm.m_args[9]);
                                    this.serverPacketWriter.Write((String)nm.m_args[10]); // Winner
                                    this.serverPacketWriter.Write((Boolean)nm.m_args[11]); // Winner
                                    this.serverPacketWriter.Write((String)nm.m_args[12]); // teams winner
                                    this.serverPacketWriter.Write((Int32)nm.m_args[13]); // suit chosen
                                    break;
                                // Both error types carry one string. The drop variant also makes
                                // the targeted console answer with DropMessageReceived.
                                case NetworkMessage.MessageType.ErrorMessage:
                                    this.serverPacketWriter.Write((String)nm.m_args[0]);
                                    break;
                                case NetworkMessage.MessageType.ErrorMessage_DropGamer:
                                    this.serverPacketWriter.Write((String)nm.m_args[0]);
                                    break;
                                // Besides sending the turn, the host clears m_synchronizing on
                                // every Player and enables gameplay input, the same steps each
                                // client takes when it reads this message.
                                case NetworkMessage.MessageType.AllGamersSynced:
                                    this.serverPacketWriter.Write(Server._turn);
                                    Server._EnableGameplayInput = true;

                                    // Everyone is synchronized with their environment
                                    foreach (Player player in Main.GetAllPlayers())
                                    {
                                        player.m_synchronizing = false;
                                    }
                                    break;
                                // No payload. The host stores this frame's time as it writes, and
                                // each client stores its own frame time on receipt.
                                case NetworkMessage.MessageType.StartLobbyCountDown:
                                    Main._liveMatchCountDown_Started = m_gameTime.TotalGameTime;
                                    break;
                                case NetworkMessage.MessageType.HaltLobbyCountDown:
                                    Main._liveMatchCountDown_Started = TimeSpan.Zero;
                                    break;
                            } // End of switch messageType

                            // Broadcast message
                            if (serverPacketWriter.Length > 0)
                                localGamer.SendData(serverPacketWriter, nm.m_sendDataOptions, gamer);
                        } // End of iterating packets ForEach in sessions

                    }
                }

                // Runs after every remote machine has been served, so each message reaches all of
                // them before it is discarded. If an exception interrupts the loop this line is
                // skipped, and the whole queue is written again next frame.
                this.serverMessages.Messages.Clear();
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }

        /// <summary>
        /// Client side of the host path. For one local gamer it receives every pending host packet,
        /// reads the type and the subject gamer ID, and dispatches. Relayed input is applied only
        /// to gamers not local here. Game events are skipped on a joining machine while their
        /// payload and request IDs are still consumed, and targeted messages act only where the ID
        /// is local. Replies are only queued in ClientMessages or PendingResponses here.
        /// </summary>
        public void Client_ReadServerData(LocalNetworkGamer clientGamer, Main main)
        {
            try
            {
                // Get the outgoing ID
                Int32 clientConsoleGamerID = 0;
                // Pending responses are tagged with the receiving gamer's own Id, whether or not
                // it has a Player attached.
                if (clientGamer.Tag != null)
                {
                    clientConsoleGamerID = clientGamer.Id;
                }
                else
                {
                    clientConsoleGamerID = clientGamer.Id;
                }

                // Read all packets sent from other clients
                while (clientGamer.IsDataAvailable)
                {
                            // Read packet
                            NetworkGamer sender;
                            // One message per packet, so decoding starts at the type field each
                            // time.
                            clientGamer.ReceiveData(this.serverPacketReader, out sender);

                            // Read content of packet
                            NetworkMessage.MessageType messageType = (NetworkMessage.MessageType)serverPacketReader.ReadInt16();
                            // The subject or target gamer the host wrote into the header, not the
                            // packet's sender.
                            Int32 senderGamerID = this.serverPacketReader.ReadInt32();
                            Int32 requestID = 0;
                            
                            // Intended field used for some objects
                            Int32 nextValue = 0;
                            Int32 nextPattern = 0;
                            Int32 index = 0;
                            Int32 newSeed = 0;

                            switch (messageType)
                            {
                                // Echoed input is skipped for gamers local to this console, whose
                                // state already comes from the gamepad in Update_Begin, and for
                                // gamers without a Player.
                                case NetworkMessage.MessageType.Button_A:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.A, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.Button_B:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.B, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.Button_X:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.X, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.Button_Y:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.Y, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.DPad_Up:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadUp, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.DPad_Down:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadDown, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.DPad_Left:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadLeft, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                case NetworkMessage.MessageType.DPad_Right:
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Buttons(Buttons.DPadRight, ButtonState.Pressed, ButtonState.Released);
                                    break;
                                // Both stick pairs are read before the local check, so the packet
                                // is fully consumed even when the gamer is local. The first pair
                                // holds the current left and right sticks, the second the previous
                                // ones.
                                case NetworkMessage.MessageType.Thumbsticks:
                                    GamePadThumbSticks sticksLeft = new Microsoft.Xna.Framework.Input.GamePadThumbSticks(this.serverPacketReader.ReadVector2(), this.serverPacketReader.ReadVector2());
                                    GamePadThumbSticks sticksRight = new Microsoft.Xna.Framework.Input.GamePadThumbSticks(this.serverPacketReader.ReadVector2(), this.serverPacketReader.ReadVector2());


                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                        (GetGamerForID(senderGamerID).Tag as Player).m_controllerState.SetState_Current_Thumbsticks(sticksLeft, sticksRight);
                                    break;
                                // Only stores the host's seed in Server._deckSeed; no reply is
                                // queued.
                                case NetworkMessage.MessageType.DeckSeed:
                                    Server._deckSeed = this.serverPacketReader.ReadInt32();
                                    break;
                                // Both values are consumed even on a joining machine. On any other
                                // console they go to a GameQueue entry named
                                // AddClient_LastCardButton at this frame's time.
                                case NetworkMessage.MessageType.LastCard_Button:
                                    newSeed = this.serverPacketReader.ReadInt32();
                                    nextValue = this.serverPacketReader.ReadInt32();

                                    // Required to do events related to clicked to master machine
                                    if (!this.IsJoiningMachine)
                                    {
                                        Main._GameQueues.Add(new GameQueue("AddClient_LastCardButton", m_gameTime.TotalGameTime, SharedCode.Shared.Interval.Milliseconds, 1, 1, new object[] { newSeed, nextValue }));
                                    }
                                    break;
                                case NetworkMessage.MessageType.LastCard_Pattern:
                                    Int16[] patt = null;
                                    // Must mirror the host's table exactly: Expert and Insane read
                                    // six Int16 values, Hard five, Normal four, Easy three, Newbie
                                    // two, and Off reads none and only empties the pattern. Each
                                    // branch replaces Server._lastCardPattern rather than
                                    // appending to it.
                                    switch (Main._enum_LastCardDifficulty)
                                    {
                                        case Main.LastCardDifficulty.Expert:
                                        case Main.LastCardDifficulty.Insane:
                                            patt = new Int16[6] { serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), 
                                            serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16() };
                                            Server._lastCardPattern.Clear();
                                            Server._lastCardPattern.AddRange(patt);
                                            break;
                                        case Main.LastCardDifficulty.Hard:
                                            patt = new Int16[5] { serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), 
                                            serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16() };
                                            Server._lastCardPattern.Clear();
                                            Server._lastCardPattern.AddRange(patt);
                                            break;
                                        case Main.LastCardDifficulty.Normal:
                                            patt = new Int16[4] { serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), 
                                            serverPacketReader.ReadInt16() };
                                            Server._lastCardPattern.Clear();
                                            Server._lastCardPattern.AddRange(patt);
                                            break;
                                        case Main.LastCardDifficulty.Easy:
                                            patt = new Int16[3] { serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16() };
                                            Server._lastCardPattern.Clear();
                                            Server._lastCardPattern.AddRange(patt);
                                            break;
                                        case Main.LastCardDifficulty.Newbie:
                                            patt = new Int16[2] { serverPacketReader.ReadInt16(), serverPacketReader.ReadInt16() };
                                            Server._lastCardPattern.Clear();
                                            Server._lastCardPattern.AddRange(patt);
                                            break;
                                        case Main.LastCardDifficulty.Off:
                                            Server._lastCardPattern.Clear();
                                            break;
                                    }
                                    break;
                                // Payload order is three Int32 values and then the request ID,
                                // which is read after the event call and recorded even on a
                                // joining machine.
                                case NetworkMessage.MessageType.LastCard_Ended:
                                    newSeed = this.serverPacketReader.ReadInt32();
                                    nextValue = this.serverPacketReader.ReadInt32();
                                    nextPattern = this.serverPacketReader.ReadInt32();

                                    if (!this.IsJoiningMachine)
                                    {
                                        main.ForceEvent_LastCardEnded(m_gameTime, newSeed, nextValue, nextPattern);
                                    }

                                    // Respond to the message we received
                                    requestID = this.serverPacketReader.ReadInt32();
                                    // Recorded in PendingResponses with this console's gamer Id;
                                    // PlayCard, DrawCard, SuitChosen and CheckCard record their
                                    // IDs the same way.
                                    _responses.Add(new Responses(requestID, clientConsoleGamerID));
                                    break;
                                // Sets this console's gameplay-input switch to the host's value.
                                case NetworkMessage.MessageType.EnableGameplay:
                                    Server._EnableGameplayInput = this.serverPacketReader.ReadBoolean();
                                    break;
                                // Applied only when the subject gamer has a Player; the raw Int32
                                // is cast straight to Player.Team.
                                case NetworkMessage.MessageType.PlayerTeam:
                                    nextValue = this.serverPacketReader.ReadInt32();
                                    if (GetGamerForID(senderGamerID).Tag != null)
                                    {
                                        (GetGamerForID(senderGamerID).Tag as Player).m_team = (Player.Team)nextValue;
                                    }
                                    break;
                                // The pause flag and this frame's time are passed to
                                // Main.PauseGame.
                                case NetworkMessage.MessageType.PauseGame:
                                    Boolean isPaused = this.serverPacketReader.ReadBoolean();
                                    Main.PauseGame(isPaused, m_gameTime.TotalGameTime);
                                    break;
                                // Six Int32 record values for the subject gamer, applied only when
                                // that gamer is remote; this console's own gamers are skipped.
                                case NetworkMessage.MessageType.Records:
                                    Int32[] records = new Int32[6] { this.serverPacketReader.ReadInt32(), this.serverPacketReader.ReadInt32(),  this.serverPacketReader.ReadInt32(),
                                        this.serverPacketReader.ReadInt32(), this.serverPacketReader.ReadInt32(), this.serverPacketReader.ReadInt32()};
                                    if (!GetGamerForID(senderGamerID).IsLocal && GetGamerForID(senderGamerID).Tag != null)
                                    {
                                        Main.Records_AssignToPlayer((GetGamerForID(senderGamerID).Tag as Player), records);
                                        (GetGamerForID(senderGamerID).Tag as Player).m_recordsReceived = true;
                                    }
                                    break;
                        
                                // Here the request ID is read and recorded before the card is
                                // played. All three fields are already read at that point, so the
                                // play call cannot disturb decoding. An unknown identity plays
                                // nothing, but the response is still recorded.
                                case NetworkMessage.MessageType.PlayCard:
                                    Int32 card = this.serverPacketReader.ReadInt32();
                                    Int32 cardIdentity = this.serverPacketReader.ReadInt32();
                                    requestID = this.serverPacketReader.ReadInt32();
                                    _responses.Add(new Responses(requestID, clientConsoleGamerID));

                                    // Required to do events related to clicked to master machine
                                    if (!this.IsJoiningMachine)
                                    {
                                        if (main.GetCardForIdentity(cardIdentity) != null)
                                        {
                                            main.GetCardForIdentity(cardIdentity).PlaySpecificCard(card);
                                        }
                                    }
                                    break;
                                // Draw amount and card identity come first, then the request ID
                                // after the draw call; a joining machine skips the draw.
                                case NetworkMessage.MessageType.DrawCard:
                                    Int32 amount = this.serverPacketReader.ReadInt32(); // amount
                                    Int32 identity = this.serverPacketReader.ReadInt32(); // identity
                                    
                                    if (!this.IsJoiningMachine)
                                    {
                                        main.GetCardForIdentity(identity).DrawCard(amount);
                                    }

                                    // Respond to the message we received
                                    requestID = this.serverPacketReader.ReadInt32();
                                    _responses.Add(new Responses(requestID, clientConsoleGamerID));
                                    break;
                                // The suit is stored even on a joining machine; only the
                                // suit-chosen event handler is skipped there.
                                case NetworkMessage.MessageType.SuitChosen:
                                    Main._SelectedSuitToChoose = this.serverPacketReader.ReadInt32(); // Int32
                                    if (!this.IsJoiningMachine)
                                    {
                                        main.HandleEvent_ChooseSuitEnded(m_gameTime);
                                    }

                                    // Respond to the message we received
                                    requestID = this.serverPacketReader.ReadInt32();
                                    _responses.Add(new Responses(requestID, clientConsoleGamerID));
                                    break;
                                // The checked index goes to main.PlayerCheck with this frame's
                                // time, except on a joining machine.
                                case NetworkMessage.MessageType.CheckCard:
                                    index = this.serverPacketReader.ReadInt32();
                                    if (!this.IsJoiningMachine)
                                    {
                                        main.PlayerCheck(index, m_gameTime);
                                    }

                                    // Respond to the message we received
                                    requestID = this.serverPacketReader.ReadInt32();
                                    _responses.Add(new Responses(requestID, clientConsoleGamerID));
                                    break;
                                // Every client receives this message. Only the console whose
                                // receiving gamer's Id matches the Byte shows a notice: removed by
                                // the host when the Boolean is true, lost connection otherwise.
                                case NetworkMessage.MessageType.GamerDropped:
                                    Boolean isRemoved = this.serverPacketReader.ReadBoolean();
                                    if (clientGamer.Id == this.serverPacketReader.ReadByte())
                                    {
                                        if (isRemoved)
                                        { Main._ShowRemovedByHost = true; }
                                        else
                                        { Main._ShowLostConnection = true; }
                                    }

                                    break;
                                // Shows the removed-for-guests notice and clears the joining
                                // display, only on the console whose gamer Id matches.
                                case NetworkMessage.MessageType.GamerDroppedForGuests:
                                    if (clientGamer.Id == this.serverPacketReader.ReadByte())
                                    {
                                        Main._ShowRemovedForGuests = true;
                                        main._ShowJoining = false;
                                    }
                                    break;
                                // Read in the host's order and turned back into enums through
                                // Enum.ToObject, then Initialize_LastCardDifficulty runs. The
                                // difficulty stored here also decides how many Int16 values later
                                // LastCard_Pattern packets are read with.
                                case NetworkMessage.MessageType.GameSettings:
                                    Main._enum_statsType = (Main.StatsType)Enum.ToObject(typeof(Main.StatsType), this.serverPacketReader.ReadInt32());
                                    Main._enum_sessionType = (Main.SessionType)Enum.ToObject(typeof(Main.SessionType), this.serverPacketReader.ReadInt32());
                                    Main._enum_MatchType = (Main.MatchType)Enum.ToObject(typeof(Main.MatchType), this.serverPacketReader.ReadInt32());
                                    Main._CardsPerPlayer = this.serverPacketReader.ReadInt32();
                                    Main._enum_LastCardDifficulty = (Main.LastCardDifficulty)Enum.ToObject(typeof(Main.LastCardDifficulty), this.serverPacketReader.ReadInt32());
                                    Main._RoundMinutes = this.serverPacketReader.ReadInt32();
                                    Main._TotalPlayers = this.serverPacketReader.ReadInt32();
                                    main.Initialize_LastCardDifficulty();
                                    Main._lobbyActivity.Add((NetworkSession.Host).Gamertag + " changed the settings");
                                    break;
                                // The lobby line names the subject gamer from the header ID.
                                case NetworkMessage.MessageType.PlayerChangedReady:
                                    Main._lobbyActivity.Add(GetGamerForID(senderGamerID).Gamertag + " is Ready");
                                    break;
                                // C# evaluates the two ReadString calls left to right, so the
                                // first string written becomes the first argument.
                                case NetworkMessage.MessageType.SeatIndexes:
                                    main.InitializeIndexes_ForceClient(this.serverPacketReader.ReadString(), this.serverPacketReader.ReadString());
                                    break;
                                case NetworkMessage.MessageType.TimeLeft:
                                    Main._RoundTimeLeft = this.serverPacketReader.ReadInt32();
                                    // Every TimeLeft packet with a value below 11 plays the sound:
                                    // 11 is silent, while each value from 10 down plays it once
                                    // per packet.
                                    if (Main._RoundTimeLeft < 11)
                                    {
                                        Main._sound.Play("countDown");
                                    }
                                    break;
                                case NetworkMessage.MessageType.PlayerNotResponding:
                                    Server._indexesNotResponding = this.serverPacketReader.ReadString();
                                    Main._RoundTimeLeft = this.serverPacketReader.ReadInt32();
                                    break;
                                // Both strings are read on every console so the packet is
                                // consumed. Only the console where the target gamer is local
                                // initializes its indexes and replies with the Boolean result.
                                case NetworkMessage.MessageType.InitializeJoiningConsole:
                                    String _moves_card = this.serverPacketReader.ReadString();
                                    String _mySeatIndex = this.serverPacketReader.ReadString();
                                    if (GetGamerForID(senderGamerID).IsLocal)
                                    {
                                        Boolean isReady = main.InitializeIndexes_JoiningClient(_moves_card, _mySeatIndex);
                                        this.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.InitializeJoiningConsole_Complete, senderGamerID, SendDataOptions.ReliableInOrder, new object[] { isReady }));
                                    }
                                    break;
                                // Sets the team-chat flag for the subject gamer on every console.
                                case NetworkMessage.MessageType.ToggleTeamChat:
                                    (GetGamerForID(senderGamerID).Tag as Player).m_teamChatOn = this.serverPacketReader.ReadBoolean();
                                    break;
                                // The error stays only on the console that owns the target gamer;
                                // elsewhere the text just read is replaced with an empty string.
                                case NetworkMessage.MessageType.ErrorMessage:
                                    main._errorMessage = this.serverPacketReader.ReadString();
                                    if (!GetGamerForID(senderGamerID).IsLocal)
                                    { main._errorMessage = ""; }
                                    break;
                                // Second step of the drop handshake. The targeted console keeps
                                // the text and queues DropMessageReceived with Reliable delivery,
                                // and other consoles blank the text.
                                case NetworkMessage.MessageType.ErrorMessage_DropGamer:
                                    main._errorMessage = this.serverPacketReader.ReadString();
                                    if (GetGamerForID(senderGamerID).IsLocal)
                                    {
                                        this.ClientMessages.Add(new ClientMessage(NetworkMessage.MessageType.DropMessageReceived, senderGamerID, SendDataOptions.Reliable, new object[] { senderGamerID }));
                                    }
                                    else
                                    { main._errorMessage = ""; }
                                    break;
                                // All fourteen fields are read before the local check so the
                                // reader stays aligned; their order matches the host's
                                // ConfigureJoiningConsole case.
                                case NetworkMessage.MessageType.ConfigureJoiningConsole:
                                    String _turnsMovesCard = this.serverPacketReader.ReadString();
                                    Int32 _turn = this.serverPacketReader.ReadInt32();
                                    Boolean _resultChecked = this.serverPacketReader.ReadBoolean();
                                    Int32 _checks = this.serverPacketReader.ReadInt32();
                                    Int32 _askingToSeeLastCard = this.serverPacketReader.ReadInt32();
                                    String _text_lastCard = this.serverPacketReader.ReadString();
                                    Int32 _lastCardPatternID = this.serverPacketReader.ReadInt32();
                                    Int32 _numPlayersNotRespond = this.serverPacketReader.ReadInt32();
                                    Int32 _numPlayersRespond = this.serverPacketReader.ReadInt32();
                                    Int32 _timeLeft = this.serverPacketReader.ReadInt32();

                                    String _winner = this.serverPacketReader.ReadString();
                                    Boolean _twoOutTie = this.serverPacketReader.ReadBoolean();
                                    String _winningTeam = this.serverPacketReader.ReadString();
                                    Globals.Suit _selectedSuit = (Globals.Suit)this.serverPacketReader.ReadInt32();

                                    if (GetGamerForID(senderGamerID).IsLocal)
                                    {
                                        main.NetworkSession_ConfigureJoiningConsole(_turnsMovesCard, _resultChecked, _checks, _askingToSeeLastCard, _text_lastCard,
                                            _lastCardPatternID, _numPlayersNotRespond, _numPlayersRespond, _timeLeft, _winner, _twoOutTie, _winningTeam, _selectedSuit);

                                        // The host's turn is adopted only after the console is
                                        // configured, and this is the value later echoed in
                                        // ConfigureJoiningConsole_Complete.
                                        Server._turn = _turn;

                                        // The completion reply is queued only when the Boolean
                                        // read into _twoOutTie is true, and it is sent on the next
                                        // Update_Begin.
                                        if (_twoOutTie)
                                        {
                                            clientMessages.Add(new ClientMessage(NetworkMessage.MessageType.ConfigureJoiningConsole_Complete, senderGamerID, SendDataOptions.ReliableInOrder));
                                        }
                                    }
                                    break;
                                // Adopts the host's turn, enables input and clears m_synchronizing
                                // on every Player, which lets Client_WriteClientData send input
                                // and ClientReady for those players again.
                                case NetworkMessage.MessageType.AllGamersSynced:
                                    Server._turn = this.serverPacketReader.ReadInt32();
                                    Server._EnableGameplayInput = true;

                                    // Everyone is synchronized with their environment
                                    foreach (Player player in Main.GetAllPlayers())
                                    {
                                        player.m_synchronizing = false;
                                    }
                                    break;
                                // Start stores this console's own frame time, not the host's, and
                                // Halt resets it to TimeSpan.Zero.
                                case NetworkMessage.MessageType.StartLobbyCountDown:
                                    Main._liveMatchCountDown_Started = m_gameTime.TotalGameTime;
                                    break;
                                case NetworkMessage.MessageType.HaltLobbyCountDown:
                                    Main._liveMatchCountDown_Started = TimeSpan.Zero;
                                    break;
                            } // End of switch messageType
                }
            }
            catch (Exception e) { SharedCode.Error.Write_Ex(e); }
        }
    }
}
