/*
 * Opens the device's SMS composer, prefilled from the command parameter. A non-blank string is
 * turned into a recipient list by ListStringTypeConverter, while a SendSmsParameters supplies both
 * the message body and the recipients.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;

using IxroVo.Cms;

using Sms = Microsoft.Maui.ApplicationModel.Communication.Sms;

namespace IxroVo.Commands
{
    /// <summary>
    /// Sends an SMS message.
    /// </summary>
    public class SendSmsCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            SmsMessage? message = null;

            // A string parameter carries only recipients, so the composer opens with them and no
            // body text.
            if ( parameter is string text && text.IsNotNullOrWhiteSpace() )
            {
                message = new SmsMessage
                {
                    Recipients = ( List<string> ) new ListStringTypeConverter().ConvertFromInvariantString( text )
                };
            }
            else if ( parameter is SendSmsParameters smsParameters )
            {
                message = new SmsMessage( smsParameters.Message, smsParameters.Recipients );
            }

            // Still null for a null or blank parameter or any other type, which opens an empty
            // composer instead of doing nothing.
            if ( message == null )
            {
                await Sms.ComposeAsync();
            }
            else
            {
                await Sms.ComposeAsync( message );
            }
        }
    }
}
