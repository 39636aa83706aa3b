/*
 * Opens the device's settings screen for this app when PlatformUtils reports that it can;
 * otherwise executing does nothing.
 */
using IxroVo;

namespace IxroVo.Commands
{
    public class OpenAppSettingsCommand : AsyncCommand
    {
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            var platformUtils = PlatformUtils.Current;

            if ( platformUtils.CanOpenApplicationSettings )
            {
                await platformUtils.OpenApplicationSettingsAsync();
            }
        }
    }
}
