// Stands in for what the phone's platform gives MAUI's elements: the services of their MauiContext,
// with the screen's alerts (MAUI looks them up by key), the effects factory the platforms register,
// and a watch on the work still running (animations, HTTP requests) so the host knows when the app
// has settled.

using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Internals;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The app's services, plus the screen's alert, action sheet and prompt, and a watched animation manager.
    /// </summary>
    public sealed class HostServices : IKeyedServiceProvider
    {
        private readonly IServiceProvider _services;
        private readonly Func<TextScreen> _screen;
        private AnimationWatch _animations;
        private IServiceProvider _platform;

        /// <summary>
        /// Creates the services over the built app's services.
        /// </summary>
        public HostServices( IServiceProvider services, Func<TextScreen> screen )
        {
            _services = services;
            _screen = screen;
            HttpWatch.Start();
        }

        /// <summary>
        /// Gets a value indicating whether an animation is still running.
        /// </summary>
        public bool Animating => _animations?.Busy ?? false;

        /// <summary>
        /// Gets a value indicating whether an HTTP request is still running.
        /// </summary>
        public bool Requesting => HttpWatch.InFlight > 0;

        /// <inheritdoc/>
        public object GetService( Type serviceType )
        {
            if ( serviceType == typeof( IAnimationManager ) )
            {
                return _animations ??= new AnimationWatch( ( IAnimationManager ) _services.GetService( serviceType ) );
            }

            var service = _services.GetService( serviceType );

            if ( service == null && serviceType.Name == "EffectsFactory" )
            {
                // MAUI registers it only for its platforms; of the app's effects only the attached listener does something here.
                _platform ??= MauiApp.CreateBuilder( false ).ConfigureEffects( effects => effects.Add<IxroVo.UI.Effects.OnAttachedListenerEffect, AttachedEffect>() ).Build().Services;
                service = _platform.GetService( serviceType );
            }

            return service;
        }

        /// <inheritdoc/>
        public object GetKeyedService( Type serviceType, object serviceKey )
        {
            return serviceKey switch
            {
                "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>( _screen().Alert ),
                "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>( _screen().ActionSheet ),
                "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>( _screen().Prompt ),
                _ => ( _services as IKeyedServiceProvider )?.GetKeyedService( serviceType, serviceKey )
            };
        }

        /// <inheritdoc/>
        public object GetRequiredKeyedService( Type serviceType, object serviceKey )
        {
            return GetKeyedService( serviceType, serviceKey ) ?? throw new InvalidOperationException( $"No service for {serviceType}." );
        }

        /// <summary>
        /// The phone's attached-listener effect (Droid/Effects/OnAttachedListenerEffect): tells the element,
        /// or else the effect's callbacks, that its view was attached to or detached from the window.
        /// </summary>
        private sealed class AttachedEffect : Microsoft.Maui.Controls.Platform.PlatformEffect
        {
            protected override void OnAttached() => Notify( true );

            protected override void OnDetached() => Notify( false );

            private void Notify( bool attached )
            {
                var effect = Element.Effects.OfType<IxroVo.UI.Effects.OnAttachedListenerEffect>().FirstOrDefault();

                Element.Dispatcher.Dispatch( ( Element as IxroVo.UI.Effects.IAttachedListener ) is { } listener
                    ? ( attached ? listener.OnAttachedToWindow : listener.OnDetachedFromWindow )
                    : () => ( attached ? effect?.OnAttachedToWindow : effect?.OnDetachedFromWindow )?.Invoke() );
            }
        }

        /// <summary>
        /// MAUI's animation manager, noting the animations that have not finished (endless ones aside).
        /// </summary>
        private sealed class AnimationWatch : IAnimationManager
        {
            private readonly IAnimationManager _inner;
            private readonly List<Microsoft.Maui.Animations.Animation> _running = new List<Microsoft.Maui.Animations.Animation>();

            public AnimationWatch( IAnimationManager inner )
            {
                _inner = inner;
            }

            public bool Busy
            {
                get
                {
                    lock ( _running )
                    {
                        _running.RemoveAll( a => a.HasFinished || a.IsDisposed || a.Repeats );
                        return _running.Count > 0;
                    }
                }
            }

            public ITicker Ticker => _inner.Ticker;

            public double SpeedModifier
            {
                get => _inner.SpeedModifier;
                set => _inner.SpeedModifier = value;
            }

            public bool AutoStartTicker
            {
                get => _inner.AutoStartTicker;
                set => _inner.AutoStartTicker = value;
            }

            public void Add( Microsoft.Maui.Animations.Animation animation )
            {
                lock ( _running )
                {
                    _running.Add( animation );
                }

                _inner.Add( animation );
            }

            public void Remove( Microsoft.Maui.Animations.Animation animation )
            {
                lock ( _running )
                {
                    _running.Remove( animation );
                }

                _inner.Remove( animation );
            }
        }

        /// <summary>
        /// Counts the HTTP requests in flight (through .NET's own HTTP diagnostics).
        /// </summary>
        private sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private static int _inFlight;
            private static int _started;

            public static int InFlight => Volatile.Read( ref _inFlight );

            public static void Start()
            {
                if ( Interlocked.Exchange( ref _started, 1 ) == 0 )
                {
                    DiagnosticListener.AllListeners.Subscribe( new HttpWatch() );
                }
            }

            public void OnNext( DiagnosticListener listener )
            {
                if ( listener.Name == "HttpHandlerDiagnosticListener" )
                {
                    listener.Subscribe( this );
                }
            }

            public void OnNext( KeyValuePair<string, object> value )
            {
                if ( value.Key == "System.Net.Http.HttpRequestOut.Start" )
                {
                    Interlocked.Increment( ref _inFlight );
                }
                else if ( value.Key == "System.Net.Http.HttpRequestOut.Stop" )
                {
                    Interlocked.Decrement( ref _inFlight );
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError( Exception error )
            {
            }
        }
    }
}
