/*
 * Opens the device's email composer, pre-filled from the command parameter when the parameter
 * provides content.
 */
using Microsoft.Maui.ApplicationModel.Communication;

using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.Commands
{
    public class SendEmailCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            EmailMessage message = null;
            if ( parameter is string recipients && recipients.IsNotNullOrWhiteSpace() )
            {
                // The string is converted to a recipient list by ListStringTypeConverter, so one
                // parameter can name several addresses.
                message = new EmailMessage
                {
                    // convert the string to a list of recipients
                    To = (List<string>)( new ListStringTypeConverter().ConvertFromInvariantString( recipients ) ),
                };
            }
            else if ( parameter is SendEmailParameters sendEmailParameters )
            {
                message = new EmailMessage
                {
                    Subject = sendEmailParameters.Subject,
                    Body = sendEmailParameters.Message,
                    To = sendEmailParameters.Recipients,
                };
            }

            // A null, empty or whitespace string, or a parameter of any other type, leaves message
            // null, so a blank composer opens with no recipients, subject or body.
            if ( message is null )
            {
                await Email.ComposeAsync();
            }
            else
            {
                await Email.ComposeAsync( message );
            }
        }
    }
}
