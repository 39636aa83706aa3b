// Stands in for the maker's Rock.RealTime.Client library (not served here): a joined topic, the
// handlers of its messages and the proxy of its server methods.

using System.Collections.Concurrent;
using System.Text.Json;

namespace Rock.RealTime.Client
{
    /// <summary>
    /// The proxy through which a topic's server methods are called.
    /// </summary>
    public interface IServerTopic
    {
        /// <summary>
        /// Connects the proxy to its topic; called once when the topic is joined.
        /// </summary>
        /// <param name="invoke">Calls a server method by name with arguments.</param>
        void Attach( Func<string, object[], Task> invoke );
    }

    /// <summary>
    /// A proxy that calls a topic's server methods by name.
    /// </summary>
    public class ServerTopic : IServerTopic
    {
        /// <summary>
        /// Calls a server method; set by <see cref="Attach"/>.
        /// </summary>
        private Func<string, object[], Task> _invoke;

        /// <inheritdoc/>
        public void Attach( Func<string, object[], Task> invoke )
        {
            _invoke = invoke;
        }

        /// <summary>
        /// Calls a server method of the topic.
        /// </summary>
        /// <param name="methodName">The method name.</param>
        /// <param name="args">The method's arguments.</param>
        /// <returns>A task that completes when the server has run the method.</returns>
        public Task InvokeAsync( string methodName, params object[] args )
        {
            return _invoke( methodName, args );
        }
    }

    /// <summary>
    /// A joined topic: receives the server's messages and calls its server methods.
    /// </summary>
    /// <typeparam name="TServer">The proxy of the topic's server methods.</typeparam>
    public class Topic<TServer> : ITopicReceiver, IDisposable
        where TServer : IServerTopic, new()
    {
        /// <summary>
        /// The engine the topic was joined on.
        /// </summary>
        private readonly Engine _engine;

        /// <summary>
        /// The message handlers by message name.
        /// </summary>
        private readonly ConcurrentDictionary<string, Action<JsonElement[]>> _handlers = new ConcurrentDictionary<string, Action<JsonElement[]>>( StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Called when the connection closes.
        /// </summary>
        private Action _disconnected;

        /// <summary>
        /// Creates a topic on an engine; the engine joins it.
        /// </summary>
        internal Topic( Engine engine, string identifier )
        {
            _engine = engine;
            Identifier = identifier;
            Server = new TServer();
            Server.Attach( ( methodName, args ) => engine.InvokeCoreAsync( identifier, methodName, args ) );
        }

        /// <summary>
        /// The topic's identifier.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// The proxy of the topic's server methods.
        /// </summary>
        public TServer Server { get; }

        /// <summary>
        /// Handles a message the server sends on the topic; its first argument is read as
        /// <typeparamref name="T"/>. A later handler for the same name replaces an earlier one.
        /// </summary>
        /// <typeparam name="T">The type of the message's argument.</typeparam>
        /// <param name="messageName">The message name.</param>
        /// <param name="handler">The handler.</param>
        public void On<T>( string messageName, Action<T> handler )
        {
            _handlers[messageName] = args => handler( args.Length > 0 ? args[0].Deserialize<T>( JsonSerializerOptions.Web ) : default );
        }

        /// <summary>
        /// Registers a handler for the close of the topic's connection.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void OnDisconnected( Action handler )
        {
            _disconnected += handler;
        }

        /// <summary>
        /// Stops receiving the topic's messages and disconnect notice.
        /// </summary>
        public void Dispose()
        {
            _engine.Leave( this );
        }

        /// <inheritdoc/>
        void ITopicReceiver.Receive( string messageName, JsonElement[] args )
        {
            if ( _handlers.TryGetValue( messageName, out var handler ) )
            {
                handler( args ?? Array.Empty<JsonElement>() );
            }
        }

        /// <inheritdoc/>
        void ITopicReceiver.Disconnected()
        {
            _disconnected?.Invoke();
        }
    }

    /// <summary>
    /// A joined topic whose server methods are called by name.
    /// </summary>
    public class Topic : Topic<ServerTopic>
    {
        /// <summary>
        /// Creates a topic on an engine; the engine joins it.
        /// </summary>
        internal Topic( Engine engine, string identifier )
            : base( engine, identifier )
        {
        }
    }
}
