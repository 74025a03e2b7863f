using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using SharedCode;

namespace NORBETRO
{
    /// <summary>
    /// Tracks requests awaiting a reply, each with an ID, a gamer and a start time. RemoveRequestID
    /// and RemoveGamerRequests mark them dead, and ClearDeadRequests drops them. Until then, dead
    /// requests still count in every check below.
    /// </summary>
    public class Requests
    {
        /// <summary>
        /// Lets check if the requested ID has responded
        /// </summary>
        private class RequestItem
        {
            public int m_Identity;
            public NetworkGamer m_networkGamer;
            public bool m_dead;
            public TimeSpan m_startTime;
            NetworkMessage.MessageType m_messageType;
            public object[] m_args;

            public RequestItem(NetworkGamer networkGamer, int identity, TimeSpan startTime, NetworkMessage.MessageType messageType, object[] args)
            {
                m_networkGamer = networkGamer;
                m_Identity = identity;
                m_dead = false;
                m_startTime = startTime;

                this.m_messageType = messageType;
                this.m_args = args;
            }
        }

        /// <summary>
        /// Incremented before use, so IDs start at 1 and 0 is never handed out while the counter
        /// stays positive.
        /// </summary>
        int m_LastCreatedID;
        private List<RequestItem> m_Requests;
        public Requests()
        {
            this.m_Requests = new List<RequestItem>();
            this.m_LastCreatedID = 0;
        }

        static bool Predicate_RemoveRequests( RequestItem request )
        {
            return request.m_dead;
        }

        public int GetNextRequestID(NetworkGamer networkGamer, TimeSpan totalGameTime, NetworkMessage.MessageType messageType, object[] args)
        {
            int requestID = 0;
            try
            {
                this.m_LastCreatedID++;

                requestID = m_LastCreatedID;

                // Associate an id with a network gamer.
                // So please this Request ID with these args.
                // Then when a response comes back, check for a RequestID message and take action.
                this.m_Requests.Add(new RequestItem(networkGamer, m_LastCreatedID, totalGameTime, messageType, args));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return requestID;
        }

        /// <summary>
        /// True when any tracked request belongs to a gamer whose Tag is a Player with
        /// m_synchronizing false. Requests with no gamer never count.
        /// </summary>
        public bool IsServerHalted()
        {
            int haltCount = 0;
            try
            {
                // Check to see if all players have responded
                // If not then we should not send to them since they are not synced.
                foreach (RequestItem request in m_Requests)
                {
                    //if we have the gamer, then they are an XBOX live gamer not a computer gamer
                    if (request.m_networkGamer != null
                        && request.m_networkGamer.Tag is Player
                        // You cannot drop the host so lets check for gamers that we are still waiting for.
                        && ((request.m_networkGamer.Tag as Player).m_synchronizing == false))
                    {
                        haltCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return (haltCount > 0);
        }


        /// <summary>
        /// Returns the first gamer whose request is more than 2 whole seconds old and writes that
        /// age to timeDelayed. At 2.9 s a request does not qualify; at 3.0 s it does. When null is
        /// returned, timeDelayed is left as it was.
        /// </summary>
        public NetworkGamer GetDelayedGamer(GameTime gameTime, ref int timeDelayed)
        {
            // Joining gamers have their clock restarted, so they never time out while joining. The
            // loop stops at the first late request, so joining gamers after it are not refreshed
            // on this call.
            foreach (RequestItem request in m_Requests)
            { 
                // Check for the status of the console.
                if(JoiningGamers.Exists( request.m_networkGamer ))
                {
                    // Lets give the joining gamer more time, but keep the previous state active.
                    request.m_startTime = gameTime.TotalGameTime;
                }
                else if((gameTime.TotalGameTime.Subtract(request.m_startTime)).Seconds > 2)
                {
                    timeDelayed = gameTime.TotalGameTime.Subtract(request.m_startTime).Seconds;
                    return request.m_networkGamer;
                }
            }
            return null;
        }

        /// <summary>
        /// Same rule with a limit in whole seconds chosen by the caller. A late request made
        /// without a gamer returns null, which looks the same as no gamer being late.
        /// </summary>
        public NetworkGamer GetDisconnectedGamer( GameTime gameTime, int dropAfterSeconds )
        {
            foreach ( RequestItem request in m_Requests ) 
            { 
                // Check for the status of the console.
                if ( JoiningGamers.Exists( request.m_networkGamer ) )
                {
                    // Lets give the joining gamer more time, but keep the previous state active.
                    request.m_startTime = gameTime.TotalGameTime;
                }
                else if( (gameTime.TotalGameTime.Subtract(request.m_startTime)).Seconds > dropAfterSeconds )
                {
                    return request.m_networkGamer;
                }
            }
            return null;
        }

        /// <summary>
        /// Marks every request with this ID but leaves the list unchanged. An unknown ID does
        /// nothing.
        /// </summary>
        public void RemoveRequestID( int requestID )
        {
            // A ReplyID message told us which ID was triggered so we can update that one.
            for ( int i = 0; i < this.m_Requests.Count; ++i )
            {
                if ( m_Requests[i].m_Identity == requestID )
                {
                    this.m_Requests[i].m_dead = true;
                }
            }
        }

        /// <summary>
        /// Called with null, this marks every request made without a gamer.
        /// </summary>
        public void RemoveGamerRequests( NetworkGamer gamer )
        {
            for ( int i = 0; i < this.m_Requests.Count; ++i )
            {
                if ( m_Requests[i].m_networkGamer == gamer )
                {
                    this.m_Requests[i].m_dead = true;
                }
            }
        }

        public void ClearDeadRequests()
        {
            // Removal is kept apart from marking so the list is never changed while the foreach
            // loops above walk it.
            this.m_Requests.RemoveAll( Predicate_RemoveRequests );
        }

        // Prepare for next game.
        public void Reset()
        {
            try
            {
                // The next ID is 1 again, so IDs from before the reset can match new requests.
                this.m_LastCreatedID = 0;
                this.m_Requests.Clear();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
namespace NORBETRO
{
    /// <summary>
    /// Networking classes for keeping track of messages.
    /// </summary>
    public class NetworkMessages
    {
        #region Properties

        // Messages to Let gamers know what happened to the server and occured locally as well.
        private List<NetworkMessage> m_messages;
        /// <summary>
        /// Returns the live list, so callers who add to it directly bypass Add and its error
        /// logging.
        /// </summary>
        public List<NetworkMessage> Messages
        {
            get { return m_messages; }
        }

        #endregion

        #region Methods

        public NetworkMessages()
        {
            m_messages = new List<NetworkMessage>();
        }

        // Let each function returne the ID of the message added.
        // Requests can be made with the ID since it is added at the same time.
        public virtual int Add( NetworkMessage message )
        {
            // We should be aware off the LocalServers create message as well.
            // A GamerJoined message must come back from the server to add this gamer to the local client messages.
            try
            {
                this.m_messages.Add( message );
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }

            return this.m_messages.Count - 1; // Trival on the client, but very useful on the server.
        }

        /// <summary>
        /// Checks for a message of the type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        // Although this can be seen as slow, it actually is not.
        // When a message is preset, it is instantly sent. So in order to have multiple messages in a queue,
        // something must be currently happening that takes prefence. Otherwise a message would have already been sent.
        public bool MessageExists( NetworkMessage.MessageType type )
        {
            try
            {
                foreach ( NetworkMessage item in m_messages )
                {
                    if ( item.m_type == type )
                    {
                        return true;
                    }
                }
            }
            catch ( Exception ex )
            {
                Error.Write_Ex( ex );
            }
            return false;
        }

        // Prepare for next game.
        public virtual void Reset()
        {
            try
            {
                m_messages.Clear();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        #endregion
    }
}
