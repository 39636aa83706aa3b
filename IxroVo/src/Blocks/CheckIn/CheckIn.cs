using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.CheckIn;
using IxroVo.Cms;
using IxroVo.UI.Views.CheckIn;
using IxroVo.Utilities.CheckIn;
using IxroVo.ViewModels;
using Rock.ViewModels.Blocks.CheckIn;
using Rock.ViewModels.Utility;

namespace IxroVo.Blocks.CheckIn
{
    /// <summary>
    /// The block identifies itself to the host by this GUID, so the value must match the
    /// server-side block type it pairs with.
    /// </summary>
    [BlockTypeGuid( "85A9DDF0-D199-4D7B-887C-9AE8B3508444" )]
    public class CheckIn : BlockBase<Configuration, BlockViewModel<Configuration>>
    {
        /// <summary>
        /// Gets the configuration template identifier from the URI query string.
        /// </summary>
        public string ConfigurationTemplateId => ViewModel.ConfigurationValues.ConfigurationTemplateId ?? RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.ConfigurationTemplateId );

        /// <summary>
        /// Gets the area ids identifiers from the URI query string.
        /// </summary>
        public List<string> AreaIds => ViewModel.ConfigurationValues.AreaIds ?? RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.AreaIds )?.SplitDelimitedValues( "," )?.ToList();

        /// <summary>
        /// Gets the location ids identifiers from the URI query string.
        /// </summary>
        public List<string> LocationIds => ViewModel.ConfigurationValues.LocationIds ?? RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.LocationIds )?.SplitDelimitedValues( "," )?.ToList();

        /// <summary>
        /// Gets the kiosk id from the URI query string. If configured on the block, that value is returned instead.
        /// </summary>
        public string KioskId => ViewModel.ConfigurationValues.KioskId.IsNotNullOrWhiteSpace() ? ViewModel.ConfigurationValues.KioskId : RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.KioskId );

        /// <summary>
        /// Gets the self check-in indicator from the URI query string. Defaults to false if the parameter is missing or not boolean.
        /// </summary>
        public bool SelfCheckIn => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.SelfCheckIn ).AsBooleanOrNull() ?? false;

        /// <inheritdoc/>
        protected override Task OnLoadAsync()
        {
            // Without a signed-in person there is no family to search, so the check-in flow is
            // never started and the block shows either a login template or an error.
            if ( AppState.Current.CurrentPerson == null )
            {
                if ( ViewModel.ConfigurationValues.LoginScreenTemplate.IsNullOrWhiteSpace() )
                {
                    ShowNotification( "You must be logged in to check in.", NotificationType.Error );
                }
                else
                {
                    // The configured login template replaces the whole block content; nothing else
                    // is loaded until the page loads again with a person signed in.
                    Content = new ContentView().WrapAndLoadFromXaml( ViewModel.ConfigurationValues.LoginScreenTemplate );
                }

                return Task.CompletedTask;
            }

            // Settings configured on the block take priority over the query string for each value
            // passed here, except self check-in, which is read only from the query string.
            StartCheckInFlow();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckIn"/> class.
        /// </summary>
        public CheckIn()
        {
            Expands = true;
        }

        /// <summary>
        /// Starts the check-in flow.
        /// </summary>
        private void StartCheckInFlow()
        {
            // The session gets delegates rather than data, so every server call runs through this
            // block's actions and the view never calls the host directly.
            var session = new CheckInSession
            {
                GetFamilyMembers = GetFamilyMembersAsync,
                GetAttendeeOpportunities = GetAttendeeOpportunitiesAsync,
                SaveAttendance = SaveAttendanceAsync,
                ConfirmAttendance = ConfirmAttendanceAsync,
                SaveFamily = SaveFamilyAsync,
                ConfigurationTemplateId = ConfigurationTemplateId,
                KioskId = KioskId,
                AreaIds = AreaIds,
                LocationIds = LocationIds,
                SelfCheckIn = SelfCheckIn
            };

            // The loading view is built once here and handed to the check-in view, which decides
            // when to show it.
            var checkInView = new CheckInView( session, GetLoadingView() )
            {
                SuffixValues = ViewModel.ConfigurationValues.SuffixValues?.Select( lib => new ListItemBag { Text = lib.Text, Value = lib.Value } ).ToList(),
                GradeValues = ViewModel.ConfigurationValues.GradeValues?.Select( lib => new ListItemBag { Text = lib.Text, Value = lib.Value } ).ToList()
            };

            // Replacing Content discards any earlier notification or login view.
            Content = checkInView;
        }

        /// <summary>
        /// Gets the loading view.
        /// </summary>
        /// <returns></returns>
        private View GetLoadingView()
        {
            // A blank or whitespace loading template falls back to the built-in activity
            // indicator.
            if ( ViewModel.ConfigurationValues.LoadingScreenTemplate.IsNullOrWhiteSpace() )
            {
                return new IxroVo.Cms.ActivityIndicator();
            }

            return new ContentView().WrapAndLoadFromXaml( ViewModel.ConfigurationValues.LoadingScreenTemplate );
        }

        /// <summary>
        /// Invokes the API with the options specified by invoking the block action on the host.
        /// </summary>
        /// <param name="options">The options to use when retrieving families.</param>
        /// <returns>Information about the target family and their allowed check-in people.</returns>
        private async Task<Rock.ViewModels.Rest.CheckIn.FamilyMembersResponseBag> GetFamilyMembersAsync( Rock.ViewModels.Rest.CheckIn.FamilyMembersOptionsBag options )
        {
            // The action name and the "options" key must match the server block action and its
            // parameter name, or the call will not bind on the host.
            var result = await InvokeBlockActionAsync<Rock.ViewModels.Rest.CheckIn.FamilyMembersResponseBag>( "GetFamilyMembers",
                new Dictionary<string, object>
                {
                    ["options"] = options
                } );

            // Only Data is returned; the status of the action result is not checked, so a failed
            // call reaches the caller as whatever Data holds.
            return result.Data;
        }

        /// <summary>
        /// Invokes the API with the options specified by invoking the block action on the host.
        /// </summary>
        /// <param name="options">The options to use when retrieving family attendee opportunities.</param>
        /// <returns>Information about the family and their attendee opportunities.</returns>
        private async Task<Rock.ViewModels.Rest.CheckIn.AttendeeOpportunitiesResponseBag> GetAttendeeOpportunitiesAsync( Rock.ViewModels.Rest.CheckIn.AttendeeOpportunitiesOptionsBag options )
        {
            var result = await InvokeBlockActionAsync<Rock.ViewModels.Rest.CheckIn.AttendeeOpportunitiesResponseBag>( "GetAttendeeOpportunities",
                new Dictionary<string, object>
                {
                    ["options"] = options,
                } );

            return result.Data;
        }

        /// <summary>
        /// Invokes the API with the options specified by invoking the block action on the host.
        /// </summary>
        /// <param name="options">The options to use when saving attendance.</param>
        /// <returns>The response object after the attendance has been saved.</returns>
        private async Task<Rock.ViewModels.Rest.CheckIn.SaveAttendanceResponseBag> SaveAttendanceAsync( Rock.ViewModels.Rest.CheckIn.SaveAttendanceOptionsBag options )
        {
            // The same naming rule applies here: "SaveAttendance" and "options" must match the
            // server action exactly.
            var result = await InvokeBlockActionAsync<Rock.ViewModels.Rest.CheckIn.SaveAttendanceResponseBag>( "SaveAttendance",
                new Dictionary<string, object>
                {
                    ["options"] = options
                }
            );

            return result.Data;
        }

        /// <summary>
        /// Invokes the API with the options specified by invoking the block action on the host.
        /// </summary>
        /// <param name="options">The options to use when confirming attendance.</param>
        /// <returns>The response object after confirming attendance.</returns>
        private async Task<Rock.ViewModels.Rest.CheckIn.ConfirmAttendanceResponseBag> ConfirmAttendanceAsync( Rock.ViewModels.Rest.CheckIn.ConfirmAttendanceOptionsBag options )
        {
            var result = await InvokeBlockActionAsync<Rock.ViewModels.Rest.CheckIn.ConfirmAttendanceResponseBag>( "ConfirmAttendance",
                new Dictionary<string, object>
                {
                    ["options"] = options
                }
            );

            return result.Data;
        }

        /// <summary>
        /// Invokes the API with the options specified by invoking the block action on the host.
        /// </summary>
        /// <param name="options">The options to use when saving a family.</param>
        /// <returns>Information about the target family.</returns>
        private async Task<SaveFamilyResponseBag> SaveFamilyAsync( SaveFamilyOptionsBag options )
        {
            var result = await InvokeBlockActionAsync<SaveFamilyResponseBag>( "SaveFamily",
                new Dictionary<string, object>
                {
                    ["options"] = options,
                } );

            return result.Data;
        }

        /// <summary>
        /// Shows a custom notification.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="type">The type of notification.</param>
        private void ShowNotification( string message, NotificationType type )
        {
            // The notification replaces all block content, so it is used only where the check-in
            // flow has not started.
            Content = new NotificationBox
            {
                NotificationType = type,
                Text = message
            };
        }

        /// <summary>
        /// Keys for lightweight blocks on page.
        /// </summary>
        private static class PageParameterKey
        {
            /// <summary>
            /// These keys are matched against the page query string, so renaming one breaks
            /// existing links that pass it.
            /// </summary>
            public const string ConfigurationTemplateId = "ConfigurationTemplateId";
            public const string AreaIds = "AreaIds";
            public const string LocationIds = "LocationIds";
            public const string KioskId = "KioskId";
            public const string SelfCheckIn = "SelfCheckIn";
        }
    }
}
