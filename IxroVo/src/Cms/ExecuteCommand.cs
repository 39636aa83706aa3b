using System;
using System.Threading;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using IxroVo.Commands;

namespace IxroVo.Cms
{
    /// <summary>
    /// This control will invoke a command for you.
    /// </summary>
    public class ExecuteCommand : ContentView
    {
        /// <summary>
        /// Used for executing the command.
        /// </summary>
        private Timer _timer;


        /// <summary>
        /// Used to track how many times the command has executed.
        /// </summary>
        private int _executionCount;


        /// <summary>
        /// The timer period
        /// </summary>
        private int _period;


        /// <summary>
        /// The timer due time
        /// </summary>
        private int _dueTime;


        #region Bindable Properties


        /// <summary>
        /// The BindableProperty used to bind a Delay
        /// </summary>
        public static readonly BindableProperty DelayProperty =
            BindableProperty.Create( nameof( Delay ), typeof( int ), typeof( ExecuteCommand ), 0 );
        /// <summary>
        /// Gets or sets the time in milliseconds to wait before executing the command, or the interval if we need to repeat.
        /// </summary>
        public int Delay
        {
            get => ( int ) GetValue( DelayProperty );
            set => SetValue( DelayProperty, value );
        }


        /// <summary>
        /// The BindableProperty used to bind a Repeat
        /// </summary>
        public static readonly BindableProperty RepeatProperty =
            BindableProperty.Create( nameof( Repeat ), typeof( bool ), typeof( ExecuteCommand ), false );
        /// <summary>
        /// Gets or sets whether the command should repeat at regular intervals.
        /// </summary>
        public bool Repeat
        {
            get => ( bool ) GetValue( RepeatProperty );
            set => SetValue( RepeatProperty, value );
        }

        
        /// <summary>
        /// The BindableProperty used to bind a RepeatCount
        /// </summary>
        public static readonly BindableProperty RepeatCountProperty =
            BindableProperty.Create( nameof( RepeatCount ), typeof( int ), typeof( ExecuteCommand ), -1 );
        /// <summary>
        /// Gets or sets the number of times the command should execute before stopping. -1 = infinite
        /// </summary>
        public int RepeatCount
        {
            get => ( int ) GetValue( RepeatCountProperty );
            set => SetValue( RepeatCountProperty, value );
        }


        /// <summary>
        /// The BindableProperty used to bind a StartWithExecution
        /// </summary>
        public static readonly BindableProperty StartWithExecutionProperty =
            BindableProperty.Create( nameof( StartWithExecution ), typeof( bool ), typeof( ExecuteCommand ), false );
        /// <summary>
        /// Gets or sets whether the command should be executed immediately.
        /// </summary>
        public bool StartWithExecution
        {
            get => ( bool ) GetValue( StartWithExecutionProperty );
            set => SetValue( StartWithExecutionProperty, value );
        }


        /// <summary>
        /// The BindableProperty used to bind a Command
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( ExecuteCommand ), null );
        /// <summary>
        /// Gets or sets the command to execute
        /// </summary>
        public ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }


        /// <summary>
        /// The BindableProperty used to bind a CommandParameter
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( ExecuteCommand ), null );
        /// <summary>
        /// Gets or sets the command parameter to use.
        /// </summary>
        public object CommandParameter
        {
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This is called when the Handler Changes
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // Dispose of any existing timer
            DisposeTimer();

            // Once the handler is detached, only the old timer is disposed and no new one is
            // started.
            if ( Handler == null )
            {
                return;
            }

            // Subscribing on every handler change could attach the handler more than once; the
            // Unloaded handler removes one subscription each time it runs.
            Unloaded += ExecuteCommand_Unloaded;

            // Set variables
            _executionCount = 0;
            // A period of -1 makes System.Threading.Timer fire once only, so a one-shot run is the
            // default.
            _period = -1;
            _dueTime = Delay;

            if ( Repeat )
            {
                // When repeating, Delay serves as both the first wait and the interval between
                // runs.
                _period = Delay;
            }
            
            if ( StartWithExecution )
            {
                // A due time of zero fires at once; later repeats still wait Delay between runs.
                _dueTime = 0;
            }

            // The callback runs on a thread-pool thread, which is why it dispatches to the UI
            // thread before touching the command.
            _timer = new Timer( ExecuteCallback, null, _dueTime, _period );
        }


        /// <summary>
        /// This is called when the contentview is unloaded
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs</param>
        private void ExecuteCommand_Unloaded( object sender, EventArgs e )
        {
            DisposeTimer();
            Unloaded -= ExecuteCommand_Unloaded;
        }


        /// <summary>
        /// Called when the timer callback is needed.
        /// </summary>
        /// <param name="state">The state.</param>
        private void ExecuteCallback( object state )
        {
            // The limit applies only when Repeat is set and RepeatCount is positive; -1 or 0 keeps
            // repeating with no limit. The count is checked before dispatch, but it is raised only
            // after the dispatched work ends, so short intervals or slow commands can run past the
            // limit.
            if ( Repeat && RepeatCount > 0 && _executionCount >= RepeatCount )
            {
                DisposeTimer();
                return;
            }

            Dispatcher.Dispatch( async () =>
            {                
                // Nothing happens when Command is null or cannot execute, and such ticks do not
                // count toward RepeatCount.
                if ( Command?.CanExecute( CommandParameter ) == true )
                {
                    // An AsyncCommand is awaited so the count goes up only after its work
                    // completes.
                    if ( Command is AsyncCommand asyncCommand )
                    {
                        await asyncCommand.ExecuteAsync( CommandParameter );
                    }
                    else
                    {
                        Command.Execute( CommandParameter );
                    }

                    _executionCount++;
                }
            } );
        }


        /// <summary>
        /// Disposes of the used timer
        /// </summary>
        private void DisposeTimer()
        {
            // This can run on a timer thread (from the callback) and on the UI thread, so callers
            // may race on _timer.
            _timer?.Dispose();
            _timer = null;
        }

        #endregion
    }
}
