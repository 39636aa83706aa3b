using System;
using System.Windows.Input;

using Microsoft.Maui.ApplicationModel.Communication;

namespace IxroVo.Commands
{
    /// <summary>
    /// A command that triggers the processing of phoning a phone number from a command parameter.
    /// </summary>
    /// <seealso cref="System.Windows.Input.ICommand" />
    public class CallPhoneNumberCommand : ICommand
    {
        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // CanExecute never changes, so handlers are discarded and the event is never raised.
            add
            {
            }

            remove
            {
            }
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.
        /// </param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute( object parameter )
        {
            // This always returns true, so bound controls stay enabled; unusable parameters are
            // filtered in Execute instead.
            return true;
        }

        /// <summary>
        /// Confirms that the provided parameter is a non-empty phone number, then opens
        /// the phone dialer with that number.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute( object parameter )
        {
            var phoneNumber = parameter as string;

            // A null, non-string, empty or whitespace parameter does nothing rather than opening
            // the dialer.
            if ( phoneNumber != null && phoneNumber.IsNotNullOrWhiteSpace() )
            {
                // The string is passed on as is; no formatting or digit checking happens here.
                PhoneDialer.Open( phoneNumber );
            }
        }
    }
}
