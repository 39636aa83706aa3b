/*
 * Wraps a MAUI spinner so that it appears only after this view has been visible and attached to a
 * parent for 350 ms. OnParentSet and OnPropertyChanged start a one-shot timer. Its Elapsed handler
 * stops the timer and then shows and runs the spinner on the main thread. Hiding the view cancels
 * a pending timer and hides the spinner again.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.UI.Views;
using System.Timers;

namespace IxroVo.Cms
{
    /// <summary>
    /// Represents an activity indicator that displays a circular progress spinner.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.ContentView" />
    public class ActivityIndicator : Microsoft.Maui.Controls.ContentView
    {
        /// <summary>
        /// Null whenever no delay is pending; touched from both the UI thread and the timer's
        /// thread.
        /// </summary>
        private System.Timers.Timer _timer;

        private readonly Microsoft.Maui.Controls.ActivityIndicator _activityIndicator;

        public ActivityIndicator()
        {
            _activityIndicator = new Microsoft.Maui.Controls.ActivityIndicator
            {
                Margin = new Thickness( 12.0 ),

                IsVisible = false
            };

            // The inner control's color is set only when the appearance setting is not blank.
            if ( AppState.Current.AppearanceSettings.ActivityIndicatorColor.IsNotNullOrWhiteSpace() )
            {
                _activityIndicator.Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault( "" );
            }
            
            Content = _activityIndicator;
        }

        /// <summary>
        /// Invoked whenever the parent of the View is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( Parent != null && IsVisible )
            {
                StartTimer();
            }
        }

        /// <summary>
        /// Raises the <see cref="BindableObject.PropertyChanged" /> event and calls <see cref="BindableObject.OnPropertyChanged(string)" />.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( IsVisible ) )
            {
                // When visible but not yet parented, nothing starts here; OnParentSet starts the
                // timer once a parent is set.
                if ( IsVisible && Parent != null )
                {
                    StartTimer();
                }
                else if ( !IsVisible )
                {
                    StopTimer();

                    _activityIndicator.IsRunning = false;
                    _activityIndicator.IsVisible = false;
                }
            }
        }

        private void StartTimer()
        {
            // Repeated calls while a delay is pending keep the existing timer instead of starting
            // a second one.
            if ( _timer == null )
            {
                _timer = new System.Timers.Timer( 350 );
                _timer.Elapsed += Timer_Elapsed;
                _timer.Start();
            }
        }

        private void StopTimer()
        {
            // The atomic swap lets only one caller, either the hide path or Elapsed, stop and
            // dispose a given timer.
            var timer = System.Threading.Interlocked.Exchange( ref _timer, null );
            if ( timer != null )
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        private void Timer_Elapsed( object sender, ElapsedEventArgs e )
        {
            // Stopping first makes the timer fire once.
            StopTimer();

            if ( Parent != null )
            {
                // Elapsed runs off the UI thread, so the control is updated on the main thread.
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( () =>
                {
                    _activityIndicator.IsRunning = true;
                    _activityIndicator.IsVisible = true;
                } );
            }
        }
    }
}
