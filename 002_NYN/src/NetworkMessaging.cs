using System;
using System.Linq;

using Microsoft.Xna.Framework.Net;

using SharedCode;

namespace NORBETRO
{
    /// <summary>
    /// Server-side message list that also owns a Requests tracker. Reset clears both, requests
    /// first.
    /// </summary>
    public class ServerMessages : NetworkMessages
    {
        private Requests requests = new Requests();
        public Requests Requests
        {
            get { return requests; }
        }

        #region Methods

        // Let each function returne the ID of the message added.
        // Requests can be made with the ID since it is added at the same time.
        public int Add( ServerMessage message )
        {
            // We should be aware off the LocalServers create message as well.
            // A GamerJoined message must come back from the server to add this gamer to the local client messages.
            try
            {
                // For a ServerMessage argument, C# picks this overload over the inherited virtual
                // Add(NetworkMessage). Both append the same way.
                this.Messages.Add( message );
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }

            // The returned index stays valid only until the list is cleared or reordered. If the
            // add threw, it points at the previous last message, or is -1 for an empty list.
            return this.Messages.Count - 1; // Trival on the client, but very useful on the server.
        }

        public override void Reset()
        {
            this.requests.Reset();
            base.Reset();
        }
        #endregion
    }

    /// <summary>
    /// Keeps no request tracking, so its Reset only empties the message list.
    /// </summary>
    public class ClientMessages : NetworkMessages
    {
        // Let each function returne the ID of the message added.
        // Requests can be made with the ID since it is added at the same time.
        public int Add( ClientMessage message )
        {
            // We should be aware off the LocalServers create message as well.
            // A GamerJoined message must come back from the server to add this gamer to the local client messages.
            try
            {
                this.Messages.Add( message );
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }

            return this.Messages.Count - 1; // Trival on the client, but very useful on the server.
        }

        public override void Reset()
        {
            base.Reset();
        }
    }

    public class NetworkMessage
    {
        /// <summary>
        /// Members are numbered by position from 0 (RecipientIndex is 0, Button_A is 1), so
        /// inserting or reordering one shifts every later value.
        /// </summary>
        public enum MessageType : Int16
        {
            RecipientIndex,
            Button_A,
            Button_B,
            Button_X,
            Button_Y,
            DPad_Up,
            DPad_Down,
            DPad_Left,
            DPad_Right,
            Thumbsticks,
            DeckSeed,
            LastCard_Button,
            LastCard_Pattern,
            LastCard_Ended,
            EnableGameplay,
            ClientReady,
            PlayerTeam,
            PauseGame,

            Records,
            PlayCard,
            DrawCard,
            CheckCard,
            SuitChosen,
            RequestResponse,
            GamerDropped,
            GamerDroppedForGuests,
            SwitchTurn,
            GameSettings,
            PlayerChangedReady,

            SeatIndexes,

            PlayerNotResponding,

            TimeLeft,

            InitializeJoiningConsole,
            InitializeJoiningConsole_Complete,
            ConfigureJoiningConsole,
            ConfigureJoiningConsole_Complete,
            AllGamersSynced,

            ToggleTeamChat,

            ErrorMessage,
            ErrorMessage_DropGamer,
            DropMessageReceived,

            StartLobbyCountDown,
            HaltLobbyCountDown,
        }

        public MessageType m_type;
        /// <summary>
        /// Left at 0 when the constructor without an Id is used.
        /// </summary>
        public int m_Id;

        /// <summary>
        /// Holds the params array itself, so an array passed directly by the caller is shared, not
        /// copied.
        /// </summary>
        public object[] m_args;
        public SendDataOptions m_sendDataOptions;

        protected NetworkMessage( MessageType type, SendDataOptions sendDataOptions, params object[] args )
        {
            try
            {
                m_type = type;
                m_args = args;
                m_sendDataOptions = sendDataOptions;
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }

        protected NetworkMessage( MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args )
        {
            try
            {
                m_Id = Id;
                m_type = type;
                m_args = args;
                m_sendDataOptions = sendDataOptions;
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
        }
    }

    /// <summary>
    /// A ClientMessage always takes an Id. Only ServerMessage has the form without one.
    /// </summary>
    public class ClientMessage : NetworkMessage
    {
        public ClientMessage( MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args )
            :base( type, Id, sendDataOptions, args )
        {
        }
    }

    public class ServerMessage : NetworkMessage
    {
        public ServerMessage( MessageType type, SendDataOptions sendDataOptions, params object[] args )
            :base( type, sendDataOptions, args )
        {
        }
        public ServerMessage( MessageType type, int Id, SendDataOptions sendDataOptions, params object[] args )
            :base( type, Id, sendDataOptions, args )
        {
        }
    }
}
