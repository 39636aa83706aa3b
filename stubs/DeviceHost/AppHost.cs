// Stands in for the app's Android head (Droid/SplashActivity and Droid/MainActivity, and MAUI's
// MainApplication): starts the app on this machine as they do, and hosts its window on the text screen.

using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using IxroVo.Stubs.Device;
using IxroVo.Utilities;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The app running on this machine.
    /// </summary>
    public sealed class AppHost
    {
        private readonly HostSettings _settings;
        private readonly DeviceDispatcher _ui = DeviceDispatcher.Current;
        private MauiContext _context;
        private HostServices _services;
        private Task _restart = Task.CompletedTask;
        private PushService _push;

        /// <summary>
        /// Creates the host for the settings.
        /// </summary>
        public AppHost( HostSettings settings )
        {
            _settings = settings;
        }

        /// <summary>
        /// Gets the app.
        /// </summary>
        public App App { get; private set; }

        /// <summary>
        /// Gets the screen.
        /// </summary>
        public TextScreen Screen { get; private set; }

        /// <summary>
        /// Gets the error of the last start attempt, if it failed.
        /// </summary>
        public string StartError { get; private set; }

        /// <summary>
        /// Starts the app as the phone does and waits until its first page (or the start error) has settled.
        /// </summary>
        public void Start()
        {
            DeviceServices.Register();
            DevicePlatform.Install();

            // MainApplication: the MAUI app and the App.
            _ui.Invoke( () =>
            {
                var mauiApp = MauiProgram.CreateMauiApp();
                _services = new HostServices( mauiApp.Services, () => Screen );
                _context = new MauiContext( _services );
                Screen = new TextScreen( _context );
                App = ( App ) mauiApp.Services.GetRequiredService<IApplication>();
                Connect( new TextElementHandler(), App );
                return true;
            } );

            _push = new PushService( App, Screen );
            AttemptApplicationStart();
            Settle();
        }

        /// <summary>
        /// What SplashActivity and MainActivity do: a new AppState, the start, the configuration, then the window.
        /// </summary>
        public void AttemptApplicationStart()
        {
            ServerSwitcher.Apply( _settings );

            _ui.Invoke( () =>
            {
                AppState.Current?.Dispose();
                AppState.Current = new AppState( _settings.AppId, _settings.ApiUrl, _settings.ApiKey, _settings.ClearData );
                return true;
            } );

            StartupUtilities.AppStart( out var error );
            StartError = string.IsNullOrWhiteSpace( error ) ? null : error;

            if ( StartError != null )
            {
                _ui.Invoke( () => Screen.Alert( null, new AlertArguments( "Startup Error", StartError, "Retry", null ) ) )
                    .ContinueWith( _ => AttemptApplicationStart() );
                return;
            }

            Task.Run( () => App.LoadApplicationConfigurationAsync() ).GetAwaiter().GetResult();

            _ui.Invoke( () =>
            {
                AppState.Current.ReloadApplicationCommand = new Command( () => _restart = Task.Run( AttemptApplicationStart ) );
                AppState.Current.ChangeServerCommand = new Command( () => ServerSwitcher.Show( App, () => _restart = Task.Run( AttemptApplicationStart ) ) );

                if ( Screen.Window == null )
                {
                    Screen.Window = ( Window ) ( ( IApplication ) App ).CreateWindow( new ActivationState( _context ) );
                    Connect( new TextElementHandler(), Screen.Window );
                    ( ( IWindow ) Screen.Window ).Created();
                    ( ( IWindow ) Screen.Window ).Activated();
                }

                if ( _settings.Link != null )
                {
                    App.SendOnAppLinkRequestReceived( new Uri( _settings.Link ) );
                    _settings.Link = null;
                }

                return true;
            } );

            // MainActivity.OnStart.
            _push.Start();
        }

        /// <summary>
        /// Waits until the UI thread and the network are quiet for 300 ms (longer than the short delays the app awaits
        /// before it goes on, e.g. the reload command's 250 ms), a restart of the app has ended,
        /// animations have ended (waiting 3 s at most for them), and every shown element has its handler.
        /// </summary>
        public void Settle( int maxMilliseconds = 30000 )
        {
            var watch = Stopwatch.StartNew();
            var quiet = 0;

            while ( watch.ElapsedMilliseconds < maxMilliseconds )
            {
                Thread.Sleep( 50 );

                if ( !_ui.IsIdle || _services.Requesting || !_restart.IsCompleted || ( _services.Animating && watch.ElapsedMilliseconds < 3000 ) )
                {
                    quiet = 0;
                }
                else if ( ++quiet >= 6 )
                {
                    if ( _ui.Invoke( () => Screen.Draw().Attached ) == 0 )
                    {
                        return;
                    }

                    // Elements given a handler now start their own work (attached listeners): it is waited for too.
                    quiet = 0;
                }
            }
        }

        /// <summary>
        /// Gets the screen's text now.
        /// </summary>
        public string Show()
        {
            return _ui.Invoke( () => Screen.Draw().Text );
        }

        /// <summary>
        /// Carries out one command line (tap N, type N text, pick N choice, scroll [up], back, link URL, push, show), lets
        /// the app settle, and returns what the screen shows then (after a message, if any).
        /// </summary>
        public string Command( string line )
        {
            var parts = line.Trim().Split( ' ', 3, StringSplitOptions.RemoveEmptyEntries );
            var verb = parts.ElementAtOrDefault( 0 )?.ToLowerInvariant();
            var number = int.TryParse( parts.ElementAtOrDefault( 1 ), out var n ) ? n : 0;

            var message = _ui.Invoke( () => verb switch
            {
                "tap" => Screen.Act( "tap", number, null ),
                "type" or "pick" or "select" => Screen.Act( "type", number, parts.ElementAtOrDefault( 2 ) ?? string.Empty ),
                "scroll" => Screen.Scroll( parts.ElementAtOrDefault( 1 )?.ToLowerInvariant() == "up" ),
                "back" => Screen.Back(),
                "link" => Link( parts.ElementAtOrDefault( 1 ) ),
                "resume" => Resume(),
                "push" => _push.Deliver( line.Trim()[4..] ),
                "show" or null => null,
                _ => "commands: tap N | type N text | pick N choice | scroll [up] | back | link URL | resume | push (Title | Message | Key=Value ...) | show | quit"
            } );

            if ( verb == "type" && message == null )
            {
                // A person pauses after typing; the app's "stopped typing" timers (1 s) fire meanwhile.
                Thread.Sleep( 1500 );
            }

            Settle();
            return message == null ? Show() : message + "\n" + Show();
        }

        private string Resume()
        {
            // The app comes back to the front after a while away (it never slept here, which counts as long).
            ( ( IWindow ) Screen.Window ).Resumed();
            return null;
        }

        private string Link( string url )
        {
            App.SendOnAppLinkRequestReceived( new Uri( url ) );
            return null;
        }

        private void Connect( IElementHandler handler, IElement element )
        {
            handler.SetMauiContext( _context );
            handler.SetVirtualView( element );
        }
    }
}
