/*
 * Opens a cover sheet for adding, editing or viewing a connection request activity. It first asks
 * the block for data: fresh activity options when no activity Guid is given, or the existing
 * activity's details otherwise. On failure it shows an alert and stops. It then narrows the
 * connector list to the activity types' connection types, removes duplicates and sorts it by name.
 * Both the sheet's save command and its Done button call ActivityDetailSaveAsync with the same
 * activity Guid, and Done is hidden in read-only mode.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock;
using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;
using IxroVo;
using IxroVo.Commands;

using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.ViewModels.Connection;

namespace IxroVo.Blocks.Connection
{
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, ConnectionRequestDetailViewModel>
    {

        private static class PageParameterKey
        {
            public const string ConnectionRequestGuid = "ConnectionRequestGuid";
            public const string ConnectionRequestId = "ConnectionRequestId";
        }

        /// <summary>
        /// A null activityGuid means a new activity. The default block parameters, plus
        /// activityGuid and readOnly, go to whichever block action is called.
        /// </summary>
        public async Task CreateOrEditActivityAsync( Guid? activityGuid = null, bool readOnly = false )
        {
            var parameters = GetDefaultParameters();
            parameters.Add( "activityGuid", activityGuid );
            parameters.Add( "readOnly", readOnly );

            ConnectionRequestActivityDetailBag activityOptions = null;

            // Get a list of activity options to populate things.
            if ( !activityGuid.HasValue )
            {
                var activityOptionsResponse = await InvokeBlockActionAsync<ActivityOptionsViewModel>( "GetActivityOptions", parameters );

                // A failed call or null data shows a generic alert and returns without opening any
                // sheet.
                if ( !activityOptionsResponse.IsSuccess || activityOptionsResponse.Data == null )
                {
                    await this.GetXamPage().DisplayAlert( "Error", "Unable to complete your request at this time.", "OK" );
                    return;
                }

                // Wraps the new-activity options in the same bag type the existing-activity path
                // returns, so the code below handles both. Its other fields stay at defaults, so
                // there is no preselected connector or type and no note.
                activityOptions = new ConnectionRequestActivityDetailBag
                {
                    ActivityOptions = activityOptionsResponse.Data
                };
            }
            else
            {
                var getExistingActivityOptionsResponse = await InvokeBlockActionAsync<ConnectionRequestActivityDetailBag>( "GetExistingActivityOptions", parameters );

                if ( !getExistingActivityOptionsResponse.IsSuccess || getExistingActivityOptionsResponse.Data == null )
                {
                    await this.GetXamPage().DisplayAlert( "Error", "Unable to complete your request at this time.", "OK" );
                    return;
                }

                activityOptions = getExistingActivityOptionsResponse.Data;
            }

            // This block with the selected connection types so the sheet will know which connector options to include.
            if ( activityOptions.ActivityOptions.ActivityTypes.Any() )
            {
                // This runs only when there is at least one activity type; otherwise no sheet
                // opens and no alert is shown. A connector is kept when any activity type has its
                // connection type, or has a null connection type, which matches every connector.
                // Grouping by Guid keeps the first entry per connector, so one listed under two
                // connection types appears once. The result is then sorted by last name, then
                // first name.
                var connectorOptions = activityOptions.ActivityOptions.Connectors
                    .Where( c => activityOptions.ActivityOptions.ActivityTypes.Any( t => t.ConnectionTypeGuid == c.ConnectionTypeGuid || t.ConnectionTypeGuid == null ) )
                    .GroupBy( c => c.Guid )
                    .Select( g => g.First() )
                    .OrderBy( c => c.LastName )
                    .ThenBy( c => c.FirstName )
                    .ToList();

                var detailView = new ActivityDetailView( activityOptions.ActivityOptions.ActivityTypes,
                    connectorOptions,
                    activityOptions.ActivityCurrentConnectorGuid,
                    activityOptions.ActivityTypeGuid,
                    _requestViewModel.PersonFullName,
                    activityOptions.Note,
                    activityOptions.ActivityType,
                    readOnly
                    ).AddCssClass( "add-activity-sheet p-16", true );

                // Only set the "preselect connector" if the connector is actually
                // in the connector options dropdown.
                if ( activityOptions.ActivityCurrentConnectorGuid != null )
                {
                    if ( connectorOptions.Any( c => c.Guid == activityOptions.ActivityCurrentConnectorGuid ) )
                    {
                        detailView.ConnectorGuid = activityOptions.ActivityCurrentConnectorGuid;
                    }
                }
                else
                {
                    // With no current connector on the activity, the current person is the
                    // default. If nobody is signed in, the default is null.
                    detailView.ConnectorGuid = AppState.Current.CurrentPerson?.Guid;
                }

                // The captured activityGuid passes through to the save, so the sheet saves against
                // the same activity it was opened for.
                detailView.SaveCommand = new AsyncCommand( async () =>
                {
                    await ActivityDetailSaveAsync( detailView, activityGuid );
                } );

                // For example, readOnly true gives "View Activity" even when a Guid is set, and a
                // Guid with readOnly false gives "Edit Activity".
                var title = readOnly ? "View Activity" : ( activityGuid.HasValue ? "Edit Activity" : "Add Activity" );
                await IxroVo.UI.CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(),
                    detailView,
                    new IxroVo.Cms.ShowCoverSheetParameters
                    {
                        SheetTitle = title,
                        PrimaryActionButton = new Microsoft.Maui.Controls.Button
                        {
                            Text = "Done",
                            Command = new AsyncCommand( async () =>
                            {
                                await ActivityDetailSaveAsync( detailView, activityGuid );
                            }),
                            IsVisible = !readOnly
                        }
                    } );
            }
        }

        /// <summary>
        /// Shows the activity sheet: a new activity when activityGuid is null, otherwise the
        /// existing one, read-only when asked. The sheet takes its title from that mode, so
        /// title is not used.
        /// </summary>
        private Task ShowActivityDetailAsync( Guid? activityGuid, bool readOnly, string title = "" )
        {
            return CreateOrEditActivityAsync( activityGuid, readOnly );
        }
    }
}
