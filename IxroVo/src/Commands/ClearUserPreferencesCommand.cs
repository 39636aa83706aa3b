using System.Threading.Tasks;

using IxroVo.Utilities;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command that clears any user preferences that have been set in the Rock app.
    /// </summary>
    public class ClearUserPreferencesCommand : AsyncCommand
    {
        /// <inheritdoc />
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // Any parameter passed to this command is ignored.
            await PreferencesHelper.ClearPreferencesAsync();
        }
    }
}
