using System;
using System.Threading;
using System.Threading.Tasks;

using Rock.RealTime.Client;
using Rock.RealTime.Client.Engines;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Manages the real-time engine.
    /// </summary>
    public class RealTimeEngineManager
    {
        /// <summary>
        /// The base URL for the request.
        /// </summary>
        private readonly string _baseUrl;

        /// <summary>
        /// The lock for thread synchronization.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// The open real-time engine. Only access this within a lock.
        /// </summary>
        private Engine _currentEngine;

        /// <summary>
        /// The current task that is actively attempting to connect the engine.
        /// Only access this within a lock.
        /// </summary>
        private Task _connectTask;

        /// <summary>
        /// Used to wake up other threads when _engine establishes a connection.
        /// </summary>
        private ManualResetEvent _engineChanged = new ManualResetEvent( false );

        /// <summary>
        /// Occurs when a new real-time engine is being prepared. This will give
        /// callers an opportunity to register new actions.
        /// </summary>
        public event EventHandler<Engine> PrepareEngine;

        /// <summary>
        /// Creates a new instance of the real-time engine manager.
        /// </summary>
        /// <param name="baseUrl">The base URL for requests.</param>
        public RealTimeEngineManager( string baseUrl )
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Resets the RealTime connection. Set to null and connect will
        /// eventually be called. 
        /// </summary>
        public void ResetRealTimeConnection()
        {
            Engine oldEngine;

            // Swapping the engine happens under the lock, but disconnecting happens outside it, so
            // no async work runs while the lock is held.
            lock ( _lock )
            {
                oldEngine = _currentEngine;

                // Null it out to signal that we are disconnecting.
                _currentEngine = null;
                // Setting the event wakes every current waiter. The fresh unsignaled event makes
                // later callers wait for the next change.
                _engineChanged.Set();
                _engineChanged = new ManualResetEvent( false );
            }

            // If we had an engine then we want to disconnect it. This way any
            // outstanding RPCs get terminated.
            if ( oldEngine != null )
            {
                // Disconnecting is fire-and-forget and any error is discarded, so a reset never
                // blocks or throws.
                _ = Task.Run( async () =>
                {
                    try
                    {
                        await oldEngine.DisconnectAsync( CancellationToken.None );
                    }
                    catch
                    {
                        // Do nothing.
                    }
                } );
            }
        }

        /// <summary>
        /// Gets the engine, starting a connection attempt if one is not
        /// already running. This keeps waiting for up to 30 minutes and
        /// throws an exception if no engine could be connected in that time
        /// or the cancellation token is signaled.
        /// </summary>
        /// <param name="cancellationToken">The token that stops waiting for the engine.</param>
        /// <returns>A real-time engine that is open for communication.</returns>
        public async Task<Engine> GetEngineAsync( CancellationToken cancellationToken )
        {
            // We want to loop forever until we get a connected engine or the attempt fails.
            var cutoffDate = DateTime.Now.AddMinutes( 30 );

            // The 30 minute cutoff is read from the local clock on each pass.
            while ( DateTime.Now < cutoffDate && !cancellationToken.IsCancellationRequested )
            {
                Task waitTask;

                lock ( _lock )
                {
                    if ( _currentEngine != null )
                    {
                        return _currentEngine;
                    }

                    // The wait is taken on the current event inside the lock, before any connect
                    // starts. That way a connection that completes right away still wakes this
                    // caller.
                    waitTask = _engineChanged.WaitOneAsync( cancellationToken, 30_000 );

                    if ( _connectTask == null )
                    {
                        // At most one connect task runs at a time, and every caller shares it.
                        _connectTask = Task.Run( ConnectEngineAsync );
                    }
                }

                await waitTask;
            }

            // This is reached when the cutoff passes or cancellation is requested.
            throw new Exception( "Unable to connect to RealTime engine." );
        }

        /// <summary>
        /// Connects the real-time engine.
        /// </summary>
        private async Task ConnectEngineAsync()
        {
            try
            {
                AsyncRetryPolicy retryPolicy = null;

                // There are up to 10 attempts. The first has no delay, and a retry policy is
                // created only after the first failure.
                for ( var i = 0; i < 10; i++ )
                {
                    if ( retryPolicy != null )
                    {
                        await retryPolicy.WaitForRetryAsync();
                    }

                    try
                    {
                        var engine = new AspNetEngine();

                        // Subscribers register their actions here, before the engine connects.
                        PrepareEngine?.Invoke( this, engine );

                        // A dropped connection clears the current engine, so the next
                        // GetEngineAsync starts a new connect.
                        engine.OnDisconnected( () =>
                        {
                            ResetRealTimeConnection();
                        } );

                        // Each attempt is limited to 10 seconds.
                        await engine.ConnectAsync( new Uri( _baseUrl ), new CancellationTokenSource( 10_000 ).Token );

                        lock ( _lock )
                        {
                            // The engine is published before the event is signalled, so woken
                            // waiters find it on their next check.
                            _currentEngine = engine;
                            _engineChanged.Set();
                            _engineChanged = new ManualResetEvent( false );
                        }

                        return;
                    }
                    catch ( Exception )
                    {
                        // Ignore exception.
                    }

                    // Backoff algorithm for determining how long to wait
                    // between retry attempts.
                    if ( retryPolicy == null )
                    {
                        retryPolicy = new AsyncRetryPolicy();
                    }
                }
            }
            finally
            {
                lock ( _lock )
                {
                    // Clearing this in finally means that, even after all 10 attempts fail, a
                    // later GetEngineAsync can start a new connect.
                    _connectTask = null;
                }
            }
        }
    }
}
