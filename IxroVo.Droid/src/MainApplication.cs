using Android.App;
using Android.OS;
using AndroidX.Core.App;
using Firebase;
using IxroVo.Droid.Firebase;
using IxroVo.PushNotification;
using Xamarin.Forms;

namespace IxroVo.Droid
{
    [Application]
    public class MainApplication : Android.App.Application, Android.App.Application.IActivityLifecycleCallbacks
    {
        private int _activeActivityCounter;
        /// <summary>
        /// The count goes up on start and down on stop, so the app counts as foreground while any
        /// activity is started.
        /// </summary>
        public bool IsForeground => _activeActivityCounter > 0;

        public MainApplication( nint handle, Android.Runtime.JniHandleOwnership transfer )
            : base( handle, transfer )
        {
        }

        /// <summary>
        /// Called when the application is first created.
        /// </summary>
        public override void OnCreate( )
        {
            base.OnCreate( );

            // Callbacks are registered for this process, so the counter and the resume check cover
            // every activity.
            RegisterActivityLifecycleCallbacks( this );

            // Upon creation, we want to register for push notifications.
            if ( "YOUR_FIREBASE_APPLICATION_ID".IsNotNullOrWhiteSpace() &&
                "YOUR_FIREBASE_SENDER_ID".IsNotNullOrWhiteSpace() )
            {
                // Firebase is only set up when the application and sender ids are non-blank,
                // matching the same check in MainActivity.OnStart.
                InitializeFirebase( );
            }
        }

        /// <summary>
        /// Initializes the push notification manager. If you do not need the push notification/analytics handling, this method
        /// can be completely removed (watch the compiler errors for "PushNotificationManager").
        /// </summary>
        private void InitializeFirebase( )
        {
            // Setup Firebase options.
            var firebaseOptions = new FirebaseOptions.Builder( )
                .SetApplicationId( "YOUR_FIREBASE_APPLICATION_ID" )
                .SetProjectId( "YOUR_FIREBASE_PROJECT_ID" )
                .SetGcmSenderId( "YOUR_FIREBASE_SENDER_ID" )
                .SetApiKey( "YOUR_FIREBASE_API_KEY" )
                .Build( );

            // FirebaseApp must be initialized with these options before
            // PushNotificationManager.Initialize below.
            global::Firebase.FirebaseApp.InitializeApp( this, firebaseOptions );

            //
            // Version 26 requires a notification channel.
            //
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
            {
                // The channel id and name are set before Initialize, so they are already in place
                // when it runs.
                PushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                PushNotificationManager.DefaultNotificationChannelName = "General";
            }

            PushNotificationManager.IconResource = 2131231100;

            PushNotificationManager.Initialize( this, new PushNotificationHandler( this ), shortenBadgeCountTimeout: false, clearBadgeCountOnTap: false, suppressNotificationsWhenForegrounded: true );

            // This callback is the most important thing here to monitor, as it allows us to detect when the string token representing
            // this device has changed. This can happen for various unspecified reasons, and the current token would no longer be valid
            // requiring new tokens to be copied to the cloud server.
            PushNotificationManager.Instance.OnTokenRefresh += Firebase_OnTokenRefresh;

            //
            // Version 26 requires a channel.
            //
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
            {
                var channelId = PushNotificationManager.DefaultNotificationChannelId;
                var channelName = PushNotificationManager.DefaultNotificationChannelName;
                var notificationManager = ( NotificationManager ) Android.App.Application.Context.GetSystemService( Android.App.Application.NotificationService );
                // This runs on every launch. Creating a channel whose id already exists does not
                // override an importance the user has changed.
                notificationManager.CreateNotificationChannel( new NotificationChannel( channelId, channelName, NotificationImportance.High ) );
            }
        }

        /// <summary>
        /// Called after an activity has been created
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        public void OnActivityCreated( Activity activity, Bundle savedInstanceState )
        {
        }

        /// <summary>
        /// Called when an activity has been destroyed
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void OnActivityDestroyed( Activity activity )
        {
        }

        /// <summary>
        /// Called when an activity has been paused
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void OnActivityPaused( Activity activity )
        {
        }

        /// <summary>
        /// Called when an activity has been resumed
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void OnActivityResumed( Activity activity )
        {
            // The user may have updated the push notification permissions.
            // Be sure to broadcast the new status.
            if ( AppState.Current != null )
            {
                //
                // Check if the permission changed
                //
                var notificationManager = NotificationManagerCompat.From( Android.App.Application.Context );
                var isSystemEnabled = notificationManager.AreNotificationsEnabled( );
                // The unboxing cast throws if the value is missing or not a bool, so
                // core_NotificationsAreEnabled must be set whenever AppState.Current exists.
                var appStatus = ( bool ) AppState.Current.AppValues[ "core_NotificationsAreEnabled" ];

                //
                // If the permission changed, then update our app values.
                //
                if ( appStatus != isSystemEnabled )
                {
                    // The value is only written when it differs, so an unchanged permission does
                    // not rewrite the app value.
                    AppState.Current.AppValues[ "core_NotificationsAreEnabled" ] = isSystemEnabled;
                }
            }
        }

        /// <summary>
        /// Called when the state of the activity has been saved
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="outState">The out state.</param>
        public void OnActivitySaveInstanceState( Activity activity, Bundle outState )
        {
        }

        /// <summary>
        /// Called when an activity has been started
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void OnActivityStarted( Activity activity )
        {
            _activeActivityCounter++;
        }
        
        /// <summary>
        /// Called when an activity has been stopped.
        /// When an activity has not been started, onActivityStopped is not called.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void OnActivityStopped( Activity activity )
        {
            // Stop is only reported for activities that were started, so the counter never drops
            // below zero.
            _activeActivityCounter--;
        }

        /// <summary>
        /// Handles the OnTokenRefresh of a Firebase class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="FirebasePushNotificationTokenEventArgs"/> instance containing the event data.</param>
        private void Firebase_OnTokenRefresh( object source, FirebasePushNotificationTokenEventArgs e )
        {
            ( Xamarin.Forms.Application.Current as App )?.UpdatePushNotificationToken( e.Token, false );
        }
    }
}
