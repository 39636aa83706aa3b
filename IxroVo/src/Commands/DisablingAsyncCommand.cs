using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace IxroVo.Commands
{
    /// <summary>
    /// A command that can be disabled by setting the <see cref="IsEnabled"/> property to True or False.
    /// Any controls bound to the command's CanExecute will
    /// automatically be disabled when <see cref="IsEnabled"/> is false.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.BindableObject" />
    /// <seealso cref="System.Windows.Input.ICommand" />
    public class DisablingAsyncCommand : BindableObject, ICommand
    {
        #region Bindable Properties

        /// <summary>
        /// The backing <see cref="BindableProperty"/> for the <see cref="IsEnabled"/> property.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create( nameof( IsEnabled ), typeof( bool ), typeof( DisablingAsyncCommand ), true, defaultBindingMode: BindingMode.OneWay, propertyChanged: ( bindable, oldValue, newValue ) =>
         {
             var command = bindable as DisablingAsyncCommand;

             // Every IsEnabled change raises CanExecuteChanged, so bound controls re-query
             // CanExecute.
             command.OnCanExecuteChanged();
         } );

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return ( bool ) GetValue( IsEnabledProperty ); }
            set { SetValue( IsEnabledProperty, value ); }
        }

        #endregion

        #region Fields

        private readonly ICommand _command;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DisablingAsyncCommand"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        public DisablingAsyncCommand( ICommand command )
        {
            // The command must not be null, because the next line subscribes to it.
            _command = command;
            // This forwards the inner command's changes, such as an AsyncCommand going busy and
            // back to idle, so bound controls react to both sources.
            _command.CanExecuteChanged += ( s, e ) => OnCanExecuteChanged();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisablingAsyncCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        public DisablingAsyncCommand( Action execute )
            : this( new AsyncCommand( execute ) )
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisablingAsyncCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        public DisablingAsyncCommand( Action<object> execute )
           : this( new AsyncCommand( execute ) )
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisablingAsyncCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        public DisablingAsyncCommand( Func<Task> execute )
            : this( new AsyncCommand( execute ) )
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisablingAsyncCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        public DisablingAsyncCommand( Func<object, Task> execute )
            : this( new AsyncCommand( execute ) )
        {

        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns></returns>
        public bool CanExecute( object parameter )
        {
            // IsEnabled is checked first; when it is false, the command is disabled regardless of
            // the inner command.
            if ( !IsEnabled )
            {
                return false;
            }

            if ( _command != null && !_command.CanExecute( parameter ) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.
        /// </param>
        public void Execute( object parameter )
        {
            // Neither IsEnabled nor CanExecute is checked here. An inner AsyncCommand re-checks
            // only its own CanExecute before running.
            _command.Execute( parameter );
        }

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        private void OnCanExecuteChanged()
        {
            // This is raised both for IsEnabled changes and for changes forwarded from the inner
            // command.
            CanExecuteChanged?.Invoke( this, EventArgs.Empty );
        }

        #endregion
    }
}
