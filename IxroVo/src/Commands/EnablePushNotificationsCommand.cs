using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command that allows the user to enable push notifications.
    /// </summary>
    public class EnablePushNotificationsCommand : AsyncCommand
    {
        /// <summary>
        /// Gets the originating page.
        /// Specify this as a fallback option for displaying a prompt when the command originates
        /// from a component that does not have <see cref="Page"/> binding context.
        /// </summary>
        public Page OriginatingPage { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnablePushNotificationsCommand"/> class.
        /// </summary>
        /// <param name="currentPage"></param>
        public EnablePushNotificationsCommand( Page currentPage = null )
        {
            OriginatingPage = currentPage;
        }

        /// <inheritdoc />
        public override bool CanExecute( object parameter )
        {
            if ( !base.CanExecute( parameter ) )
            {
                return false;
            }

            // Without a page there is nowhere to show the result alerts, so the command reports
            // that it cannot run.
            return OriginatingPage != null;
        }

        /// <inheritdoc />
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // A parameter of any other type is replaced by a new default instance rather than
            // rejected.
            var commandParameters = parameter as Cms.EnablePushNotificationsParameters ?? new Cms.EnablePushNotificationsParameters();

            var page = OriginatingPage;
            if ( page == null )
            {
                return;
            }

            var granted = await PlatformUtils.Current.RequestPushPermissionAsync();

            // A denial shows an alert only when a disabled message is supplied; otherwise the
            // command ends silently.
            if ( !granted )
            {
                if ( commandParameters.DisabledMessage.IsNotNullOrWhiteSpace() )
                {
                    await OriginatingPage.DisplayAlert( "Push notifications disabled",
                        commandParameters.DisabledMessage, "OK" );
                }
                return;
            }

            // Display the enabled message only if one is provided.
            if ( commandParameters.EnabledMessage.IsNotNullOrWhiteSpace() )
            {
                await OriginatingPage.DisplayAlert( "Push notifications enabled",
                    commandParameters.EnabledMessage, "OK" );
            }
        }
    }
}
