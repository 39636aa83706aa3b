using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using IxroVo.Blocks;
using IxroVo.Cms;

namespace IxroVo.Commands
{
    /// <summary>
    /// A command that invokes another block's callback.
    /// </summary>
    /// <seealso cref="IxroVo.Commands.AsyncCommand" />
    public class CallbackCommand : AsyncCommand
    {
        #region Properties

        /// <summary>
        /// Gets the block containing the callback method to be invoked.
        /// </summary>
        public ICallbackBlock Block { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CallbackCommand"/> class.
        /// </summary>
        /// <param name="block">The block.</param>
        public CallbackCommand( ICallbackBlock block )
        {
            Block = block;
        }

        #endregion
        #region Commands

        /// <inheritdoc />
        protected override async Task ExecuteCommandAsync(object parameter)
        {
            if ( Block == null)
            {
                return;
            }

            Dictionary<string, object> arguments = null;
            string command = null;

            if ( parameter is string )
            {
                // The form is "name?query". Only the text between the first and second '?' is read
                // as arguments. For example, "Save?id=5" gives command "Save" and arguments {id:
                // "5"}.
                var parameters = parameter.ToString().Split('?');

                command = parameters[0];

                if (parameters.Length > 1) // parameter may be empty if command has no parameters
                {
                    arguments = parameters[1].QuerystringToParms().ToDictionary(a => a.Key, a => (object)a.Value);
                }
                else
                {
                    arguments = new Dictionary<string, object>();
                }
            }
            else if ( parameter is CallbackParameters )
            {
                var callbackParameters = ( CallbackParameters ) parameter;

                // A failed validation stops the callback before the block is called.
                if (callbackParameters.Validator != null)
                {
                    var results = await callbackParameters.Validator.ValidateAsync();
                    if (!results.IsValid )
                    {
                        return;
                    }
                }

                // Two parameters with the same name make ToDictionary throw, and that exception
                // ends the command.
                arguments = callbackParameters.Parameters.ToDictionary( p => p.Name, p => p.Value );
                command = callbackParameters.Name;
            }

            // A parameter of any other type leaves the command null, so nothing is invoked.
            if ( command.IsNullOrWhiteSpace() || arguments == null )
            {
                return;
            }

            // If the command name is prefixed with a colon,
            // we will invoke the command directly on the block.
            if ( command.StartsWith(":") )
            {
                command = command.Substring( 1 );
            }
            else
            {
                // The command must be prefixed with :, otherwise we
                // will assume the callback is a Rock block action.

                arguments = new Dictionary<string, object>
                {
                    { "Command", command },
                    { "Parameters", arguments }
                };

                // For example, "Save" becomes GetCallbackContent with {Command: "Save",
                // Parameters: {...}}.
                command = "GetCallbackContent";
            }

            // The CallbackParameters are only passed for that parameter form; string commands pass
            // null.
            await Block.ProcessCallbackCommandAsync( command, arguments, parameter as CallbackParameters );
        }
        #endregion
    }
}
