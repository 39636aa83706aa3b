// Stands in for the phone's UI thread (Android's main looper): MAUI on plain net10.0 has no
// dispatcher, so this one runs every queued piece of work, in order, on one "UI" thread.

using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace IxroVo.Stubs.Device
{
    /// <summary>
    /// One UI thread with a queue; it is the dispatcher of every thread, as the phone has one UI thread.
    /// </summary>
    public sealed class DeviceDispatcher : IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;

        /// <summary>
        /// The single UI thread of this device.
        /// </summary>
        public static DeviceDispatcher Current { get; } = new DeviceDispatcher();

        private DeviceDispatcher()
        {
            _thread = new Thread( Run ) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        /// <summary>
        /// Gets a value indicating whether the caller is off the UI thread.
        /// </summary>
        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        /// <summary>
        /// Gets a value indicating whether the UI thread has nothing queued or running.
        /// </summary>
        public bool IsIdle => Volatile.Read( ref _pending ) == 0;

        /// <summary>
        /// Queues the action to run on the UI thread.
        /// </summary>
        public bool Dispatch( Action action )
        {
            Interlocked.Increment( ref _pending );
            _queue.Add( action );
            return true;
        }

        /// <summary>
        /// Queues the action to run on the UI thread after the delay.
        /// </summary>
        public bool DispatchDelayed( TimeSpan delay, Action action )
        {
            Task.Delay( delay ).ContinueWith( _ => Dispatch( action ) );
            return true;
        }

        /// <summary>
        /// Creates a timer whose ticks run on the UI thread.
        /// </summary>
        public IDispatcherTimer CreateTimer()
        {
            return new DeviceTimer( this );
        }

        /// <summary>
        /// Runs the function on the UI thread and waits for it; runs it in place when already there.
        /// </summary>
        public T Invoke<T>( Func<T> func )
        {
            if ( !IsDispatchRequired )
            {
                return func();
            }

            var done = new TaskCompletionSource<T>();
            Dispatch( () =>
            {
                try
                {
                    done.SetResult( func() );
                }
                catch ( Exception ex )
                {
                    done.SetException( ex );
                }
            } );

            return done.Task.GetAwaiter().GetResult();
        }

        IDispatcher IDispatcherProvider.GetForCurrentThread() => this;

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext( new UiContext( this ) );

            foreach ( var action in _queue.GetConsumingEnumerable() )
            {
                try
                {
                    action();
                }
                catch ( Exception ex )
                {
                    // On the phone this would end the app; here it is shown and the UI thread goes on.
                    Console.Error.WriteLine( $"UI thread: {ex}" );
                }
                finally
                {
                    Interlocked.Decrement( ref _pending );
                }
            }
        }

        /// <summary>
        /// Sends await continuations that started on the UI thread back to it.
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            private readonly DeviceDispatcher _dispatcher;

            public UiContext( DeviceDispatcher dispatcher )
            {
                _dispatcher = dispatcher;
            }

            public override void Post( SendOrPostCallback d, object state ) => _dispatcher.Dispatch( () => d( state ) );

            public override void Send( SendOrPostCallback d, object state ) => _dispatcher.Invoke( () => { d( state ); return true; } );

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// A timer that raises Tick on the UI thread.
        /// </summary>
        private sealed class DeviceTimer : IDispatcherTimer
        {
            private readonly DeviceDispatcher _dispatcher;
            private Timer _timer;

            public DeviceTimer( DeviceDispatcher dispatcher )
            {
                _dispatcher = dispatcher;
            }

            public TimeSpan Interval { get; set; }

            public bool IsRepeating { get; set; } = true;

            public bool IsRunning => _timer != null;

            public event EventHandler Tick;

            public void Start()
            {
                Stop();
                _timer = new Timer( _ => _dispatcher.Dispatch( OnTick ), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan );
            }

            public void Stop()
            {
                _timer?.Dispose();
                _timer = null;
            }

            private void OnTick()
            {
                if ( _timer == null )
                {
                    return;
                }

                if ( !IsRepeating )
                {
                    Stop();
                }

                Tick?.Invoke( this, EventArgs.Empty );
            }
        }
    }
}
