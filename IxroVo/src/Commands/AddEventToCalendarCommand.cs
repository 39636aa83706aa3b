/*
 * Adds an event built from Cms.AddEventToCalendarParameters to the device calendar through
 * PlatformUtils.Current, after asking for calendar read and write permission. CanExecute only
 * accepts that parameter type. ExecuteCommandAsync is run by the AsyncCommand base: it drops
 * incomplete input, stops with an alert if permission is refused, copies the fields into a
 * Utilities.CalendarEvent and ends with a confirmation alert.
 */
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command that adds an event to the device calendar.
    /// </summary>
    public class AddEventToCalendarCommand : AsyncCommand
    {
        /// <summary>
        /// Gets the originating page.
        /// Specify this as a fallback option for displaying a prompt when the command originates
        /// from a component that does not have <see cref="Page"/> binding context.
        /// </summary>
        public Page OriginatingPage { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddEventToCalendarCommand"/> class.
        /// </summary>
        /// <param name="originatingPage"></param>
        public AddEventToCalendarCommand( Page originatingPage = null )
        {
            OriginatingPage = originatingPage;
        }

        /// <inheritdoc />
        public override bool CanExecute( object parameter )
        {
            // The base check rejects a call while a previous run of this same instance is still in
            // progress.
            if ( !base.CanExecute( parameter ) )
            {
                return false;
            }

            if ( !( parameter is Cms.AddEventToCalendarParameters ) )
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // OriginatingPage may be null, in which case the application's main page shows the
            // alerts.
            var page = OriginatingPage ?? Application.Current.MainPage;

            Cms.AddEventToCalendarParameters eventParameters = parameter as Cms.AddEventToCalendarParameters;

            if ( eventParameters == null )
            {
                return;
            }

            // An event needs a start and a non-blank title. Without them the command ends
            // silently, with no alert.
            if ( eventParameters.StartDateTime is null || eventParameters.Title.IsNullOrWhiteSpace() || eventParameters.Title.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Write is requested before read, and both must come back Granted. Any other status,
            // such as Denied, takes the alert path.
            var writeResult = await Permissions.RequestAsync<Permissions.CalendarWrite>();
            var readResult = await Permissions.RequestAsync<Permissions.CalendarRead>();
            if ( writeResult != PermissionStatus.Granted || readResult != PermissionStatus.Granted )
            {
                await page.DisplayAlert( "Unable to access calendar.", "We couldn't access your calendar. You might need to grant permission in the settings application.", "OK" );
                return;
            }

            // Reading Value cannot fail here because a missing start returned above. An absent end
            // stays null on the event.
            Utilities.CalendarEvent calendarEvent = new Utilities.CalendarEvent()
            {
                Title = eventParameters.Title,
                Notes = eventParameters.Notes,
                StartDateTime = eventParameters.StartDateTime.Value.DateTime,
                EndDateTime = eventParameters.EndDateTime?.DateTime,
                AlarmInMinutes = eventParameters.AlarmInMinutes,
                Location = eventParameters.Location,
                TimeZoneId = eventParameters.TimeZoneId,
                Url = eventParameters.Url
            };

            PlatformUtils.Current.AddEventToCalendar( calendarEvent );

            await page.DisplayAlert( "Event created", "The event has been added to your calendar.", "OK" );
        }
    }
}
