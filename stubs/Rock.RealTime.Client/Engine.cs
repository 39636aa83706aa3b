// Stands in for the maker's Rock.RealTime.Client library (not served here): the real-time engine
// that joins topics and passes their messages on. The wire protocol is this stand-in's own, on
// SignalR (see Engines/AspNetEngine.cs).

using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;

namespace Rock.RealTime.Client
{
    /// <summary>
    /// A connection to the server's real-time hub, on which topics are joined.
    /// </summary>
    public abstract class Engine
    {
        /// <summary>
        /// The joined topics, by the topic object.
        /// </summary>
        private readonly ConcurrentDictionary<ITopicReceiver, bool> _topics = new ConcurrentDictionary<ITopicReceiver, bool>();

        /// <summary>
        /// Called when the connection is lost without <see cref="DisconnectAsync"/>.
        /// </summary>
        private Action _disconnected;

        /// <summary>
        /// The cookies sent with the connection (e.g. the sign-in cookie).
        /// </summary>
        public CookieContainer CookieContainer { get; } = new CookieContainer();

        /// <summary>
        /// Registers a handler for a connection lost without <see cref="DisconnectAsync"/>.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void OnDisconnected( Action handler )
        {
            _disconnected += handler;
        }

        /// <summary>
        /// Closes the connection. Joined topics are told they were disconnected.
        /// </summary>
        /// <param name="cancellationToken">Stops waiting for the close.</param>
        public abstract Task DisconnectAsync( CancellationToken cancellationToken );

        /// <summary>
        /// Joins a topic whose server methods are called through a <see cref="ServerTopic"/>.
        /// </summary>
        /// <param name="topicIdentifier">The topic's identifier.</param>
        /// <param name="cancellationToken">Stops waiting for the join.</param>
        /// <returns>The joined topic.</returns>
        public async Task<Topic> JoinTopicAsync( string topicIdentifier, CancellationToken cancellationToken )
        {
            return await JoinAsync( new Topic( this, topicIdentifier ), cancellationToken );
        }

        /// <summary>
        /// Joins a topic whose server methods are called through <typeparamref name="TServer"/>.
        /// </summary>
        /// <typeparam name="TServer">The proxy of the topic's server methods.</typeparam>
        /// <param name="topicIdentifier">The topic's identifier.</param>
        /// <param name="cancellationToken">Stops waiting for the join.</param>
        /// <returns>The joined topic.</returns>
        public async Task<Topic<TServer>> JoinTopicAsync<TServer>( string topicIdentifier, CancellationToken cancellationToken )
            where TServer : IServerTopic, new()
        {
            return await JoinAsync( new Topic<TServer>( this, topicIdentifier ), cancellationToken );
        }

        /// <summary>
        /// Asks the server to add this connection to a topic.
        /// </summary>
        /// <param name="topicIdentifier">The topic's identifier.</param>
        /// <param name="cancellationToken">Stops waiting for the join.</param>
        protected abstract Task JoinCoreAsync( string topicIdentifier, CancellationToken cancellationToken );

        /// <summary>
        /// Calls a server method of a topic.
        /// </summary>
        /// <param name="topicIdentifier">The topic's identifier.</param>
        /// <param name="methodName">The server method.</param>
        /// <param name="args">The method's arguments.</param>
        protected internal abstract Task InvokeCoreAsync( string topicIdentifier, string methodName, object[] args );

        /// <summary>
        /// Hands a message the server sent on a topic to the topic's handlers.
        /// </summary>
        /// <param name="topicIdentifier">The topic's identifier.</param>
        /// <param name="messageName">The message name.</param>
        /// <param name="args">The message's arguments as JSON.</param>
        protected void ReceiveMessage( string topicIdentifier, string messageName, JsonElement[] args )
        {
            foreach ( var topic in _topics.Keys.Where( t => t.Identifier == topicIdentifier ) )
            {
                topic.Receive( messageName, args );
            }
        }

        /// <summary>
        /// Tells every joined topic, and if <paramref name="unexpected"/> the engine's own
        /// handlers, that the connection has closed.
        /// </summary>
        /// <param name="unexpected">Whether the close was not asked for.</param>
        protected void ConnectionClosed( bool unexpected )
        {
            var topics = _topics.Keys.ToList();
            _topics.Clear();

            foreach ( var topic in topics )
            {
                topic.Disconnected();
            }

            if ( unexpected )
            {
                _disconnected?.Invoke();
            }
        }

        /// <summary>
        /// Stops passing messages to a topic.
        /// </summary>
        /// <param name="topic">The topic.</param>
        internal void Leave( ITopicReceiver topic )
        {
            _topics.TryRemove( topic, out _ );
        }

        /// <summary>
        /// Joins a topic on the server and starts passing its messages on.
        /// </summary>
        private async Task<TTopic> JoinAsync<TTopic>( TTopic topic, CancellationToken cancellationToken )
            where TTopic : ITopicReceiver
        {
            await JoinCoreAsync( topic.Identifier, cancellationToken );
            _topics[topic] = true;

            return topic;
        }
    }

    /// <summary>
    /// What the engine needs of a joined topic.
    /// </summary>
    internal interface ITopicReceiver
    {
        /// <summary>
        /// The topic's identifier.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Passes a message to the topic's handlers.
        /// </summary>
        void Receive( string messageName, JsonElement[] args );

        /// <summary>
        /// Tells the topic its connection has closed.
        /// </summary>
        void Disconnected();
    }
}
