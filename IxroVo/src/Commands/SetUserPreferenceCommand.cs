using System.Threading.Tasks;

using IxroVo.Utilities;

namespace IxroVo.Commands
{
    /// <summary>
    /// Sets the value of a user preference for the mobile client.
    /// </summary>
    public class SetUserPreferenceCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object? parameter )
        {
            // Non-string parameters are ignored; parsing of the string is left to the preferences
            // helper.
            if ( !( parameter is string parms ) )
            {
                return;
            }

            await PreferencesHelper.SetUserPreferenceAsync( parms );
        }
    }
}
