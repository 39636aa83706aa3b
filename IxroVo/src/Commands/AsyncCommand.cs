using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;

namespace IxroVo.Commands
{
    /// <summary>
    /// A command that can perform async operations as a result of its execution.
    /// </summary>
    /// <typeparam name="T">The expected data type of the command parameter.</typeparam>
    /// <seealso cref="AsyncCommand"/>
    public class AsyncCommand<T> : AsyncCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public AsyncCommand( Func<T, Task> execute, Func<object, bool> canExecute = null )
            : base( ( o ) => execute( ( T ) o ), canExecute )
        {

        }
    }

    /// <summary>
    /// A command that can perform async operations as a result of its execution.
    /// </summary>
    /// <seealso cref="System.Windows.Input.ICommand" />
    public class AsyncCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// This is set for the length of a run so that CanExecute reports false and a second run is
        /// refused.
        /// </summary>
        private bool _isExecuting;

        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;
#pragma warning disable CS0067
        /// <summary>
        /// Weak references let bound controls be collected without unsubscribing from
        /// CanExecuteChanged.
        /// </summary>
        private readonly WeakEventManager _weakEventManager = new WeakEventManager();
#pragma warning restore CS0067

        #endregion

        #region Events

        /// <summary>
        /// Occurs when changes occur that affect whether the command should ready.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _weakEventManager.AddEventHandler( value );
            }

            remove
            {
                _weakEventManager.RemoveEventHandler( value );
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
        /// </summary>
        public AsyncCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
        /// </summary>
        /// <param name="execute">The action to execute.</param>
        /// <param name="canExecute">Function that determines whether the command can execute.</param>
        public AsyncCommand( Action execute, Func<object, bool> canExecute = null )
            : this( ( o ) =>
            {
                execute();
                return Task.CompletedTask;
            }, canExecute )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
        /// </summary>
        /// <param name="execute">The action to execute.</param>
        /// <param name="canExecute">Function that determines whether the command can execute.</param>
        public AsyncCommand( Action<object> execute, Func<object, bool> canExecute = null )
            : this( ( o ) =>
            {
                execute( o );
                return Task.CompletedTask;
            }, canExecute )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public AsyncCommand( Func<Task> execute, Func<object, bool> canExecute = null )
            : this( ( o ) => execute(), canExecute )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
        /// </summary>
        /// <param name="execute">The asynchronous function to execute.</param>
        /// <param name="canExecute">Function that determines whether the command can execute.</param>
        public AsyncCommand( Func<object, Task> execute, Func<object, bool> canExecute = null ) : this()
        {
            // The parameterless constructor leaves this null for subclasses that override
            // ExecuteCommandAsync.
            _execute = execute ?? throw new ArgumentNullException( nameof( execute ) );
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns></returns>
        public virtual bool CanExecute( object parameter )
        {
            // With no canExecute delegate, any parameter is accepted while the command is idle.
            return !_isExecuting
                && ( _canExecute?.Invoke( parameter ) ?? true );
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public async Task ExecuteAsync( object parameter = null )
        {
            // The check and the busy flag are set under one lock, so two callers cannot both pass
            // CanExecute before either one marks the command busy.
            lock ( this )
            {
                if ( !CanExecute( parameter ) )
                {
                    return;
                }

                _isExecuting = true;
            }

            // This lets bound controls disable themselves for the duration of the run.
            RaiseCanExecuteChanged();

            try
            {
                // Any exception from the command is swallowed here, so callers awaiting
                // ExecuteAsync never see it.
                await ExecuteCommandAsync( parameter );
            }
            catch ( Exception )
            {
            }
            finally
            {
                // This runs on success and on failure alike, so the command always becomes
                // available again.
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Performs the actual command operations during <see cref="ExecuteAsync(object)"/>.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected virtual async Task ExecuteCommandAsync( object parameter )
        {
            // This is null when the parameterless constructor was used; subclasses then supply the
            // work by overriding this method.
            if ( _execute != null )
            {
                await _execute( parameter );
            }
        }

        /// <summary>
        /// Raises the can execute changed event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            _weakEventManager.HandleEvent( this, EventArgs.Empty, nameof( CanExecuteChanged ) );
        }

        // Explicitly defined ICommand implementation to satisfy compiler.
        bool ICommand.CanExecute( object parameter )
        {
            return CanExecute( parameter );
        }

        // Explicitly defined ICommand implementation to satisfy compiler.
        void ICommand.Execute( object parameter )
        {
            // The task is not awaited, so this returns at the command's first await.
            ExecuteAsync( parameter );
        }

        #endregion
    }
}
