/*
 * Turns media-button broadcasts into service commands: each key press is reduced to its down
 * event, mapped to an action string, and sent to MediaPlayerService through StartService.
 */
using Android.App;
using Android.Content;
using Android.Views;

namespace IxroVo.Droid.Media
{
    [BroadcastReceiver( Exported = true )]
    [IntentFilter( new[] { Intent.ActionMediaButton } )]
    public class RemoteControlBroadcastReceiver : BroadcastReceiver
    {
        public string ComponentName => Class.Name;

        public override void OnReceive( Context context, Intent intent )
        {
            if ( intent.Action != Intent.ActionMediaButton )
            {
                return;
            }

            var keyEvent = ( KeyEvent ) intent.GetParcelableExtra( Intent.ExtraKeyEvent );

            // Only the down half of each key press is handled, so one press sends one action and
            // not two; a missing key event is ignored.
            if ( keyEvent == null || keyEvent.Action != KeyEventActions.Down )
            {
                return;
            }

            string action;
            switch ( keyEvent.KeyCode )
            {
                // The headset hook and the play-pause key both map to the same toggle action.
                case Keycode.Headsethook:
                case Keycode.MediaPlayPause:
                    action = "rock.mobile.media.playpause";
                    break;
                case Keycode.MediaPause:
                    action = "rock.mobile.media.pause";
                    break;
                case Keycode.MediaPlay:
                    action = "rock.mobile.media.play";
                    break;
                case Keycode.MediaStop:
                    action = "rock.mobile.media.stop";
                    break;
                // Any other key code returns without starting the service.
                default:
                    return;
            }

            var intentAction = new Intent( context, typeof( MediaPlayerService ) );
            intentAction.SetAction( action );

            context.StartService( intentAction );
        }
    }
}
