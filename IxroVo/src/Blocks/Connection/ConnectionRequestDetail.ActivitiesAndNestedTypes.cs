using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using Humanizer;

using IxroVo.Cms;
using IxroVo.Blocks.Connection;
using IxroVo.Commands;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.ViewModels;
using IxroVo.ViewModels.Connection;
using IxroVo.Utilities;
using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.RestServices;
using System.Net;
using System.Collections.Generic;

using Picker = IxroVo.Cms.Picker;
using DatePicker = IxroVo.Cms.DatePicker;

namespace IxroVo.Blocks.Connection
{
    /// <summary>
    /// A block used to manage an individual person's connection request details including updating the request status and other related information.
    /// </summary>
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, ConnectionRequestDetailViewModel>
    {
        #region Command Methods

        /// <summary>
        /// Sends the manual connection requirement fulfillment, marks the connection status as connected, and closes the modal.
        /// </summary>
        private async Task MarkConnectedAsync()
        {
            // Snapshot of each manual requirement's checkbox state, keyed the same way as
            // _manualRequirements, so the server receives plain true/false values and not the
            // controls themselves.
            var manualRequirements = _manualRequirements.ToDictionary( r => r.Key, r => r.Value.IsChecked );

            var parameters = GetDefaultParameters();
            parameters.Add( "manualRequirements", manualRequirements );
            var actionResult = await InvokeBlockActionAsync<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.RequestViewModel>( "MarkRequestConnected", parameters );

            // A successful call that returns no request is treated as a failure too, because
            // ConfigureViewContent below needs the updated request to redraw the screen.
            if ( !actionResult.IsSuccess || actionResult.Data == null )
            {
                string errorString;
                if ( actionResult.StatusCode == HttpStatusCode.NotFound )
                {
                    errorString = "The connection request was not found.";
                }
                else if ( actionResult.StatusCode == HttpStatusCode.Unauthorized )
                {
                    errorString = "You are not authorized to connect this connection request.";
                }
                else
                {
                    // Any other failure shows the server's own message when it sent one, and a
                    // generic message only when ErrorMessage is null.
                    errorString = actionResult.ErrorMessage ?? "Could not connect the connection request.";
                }
                await this.GetXamPage().DisplayAlert( "Error", errorString, "OK" );

                return;
            }

            // Redraws the whole view from the request the server returned, so the connected state
            // comes from the server and not from local guesses.
            ConfigureViewContent( actionResult.Data );

            return;
        }

        #endregion

        #region Activities

        /// <summary>
        /// Gets the stack layout to display the activity item.
        /// </summary>
        /// <param name="requestViewModel">The request view model.</param>
        /// <param name="activity">The activity.</param>
        /// <param name="showReadMore">Whether to display the read more text and icon.</param>
        /// <param name="showSeparator">Whether to display the separator.</param>
        /// <returns>The activity item content.</returns>
        private View GetActivityItemContent( RequestViewModel requestViewModel, ActivityViewModel activity, bool showReadMore, bool showSeparator )
        {
            // Column 0 holds the avatar across both rows, column 1 the connector name over the
            // activity text, and column 2 the date and chevron. The text in row 1 spans columns 1
            // and 2.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition( GridLength.Auto ),
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Star )
                },
            }
                .AddCssClass( "activity-container bg-interface-softest p-16 gap-column-8" );

            // Activities that belong to a different connection request than the one shown get an
            // extra CSS class so they can be styled apart from this request's own activities.
            if ( requestViewModel.Id != activity.ConnectionRequestId )
            {
                grid.AddCssClass( "related-activity" );
            }

            var avatarControl = new Avatar
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }
                .AddCssClass( "activity-author-image w-48 h-48" );
            // An activity with no connector shows the default profile image, and further down its
            // name shows as "System".
            avatarControl.Source = activity.Connector != null
                ? activity.Connector.PhotoUrl
                : DefaultProfileImageUrl;

            grid.Add( avatarControl, 0, 0 );
            Grid.SetRowSpan( avatarControl, 2 );

            // Add Connector Name
            var activityTop = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = activity.Connector != null
                    ? $"{activity.Connector.FirstName} {activity.Connector.LastName}"
                    : "System",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            }
                    .AddCssClass( "title text-interface-stronger body bold" );
            grid.Add( activityTop, 1, 0 );

            var dateLabelChevronLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            }
                .AddCssClass( "date-label-chevron-layout spacing-4" );

            // Add date label
            var activityDateTop = new Label
            {
                VerticalOptions = LayoutOptions.Center
            }
                .AddCssClass( "activity-date caption2 text-interface-medium" );

            dateLabelChevronLayout.Add( activityDateTop );
            // Elapsed time measured from local now. For example, an activity created 3 hours ago
            // gives a span that Humanize turns into "3 hours", which then displays as "3 hours
            // ago".
            activityDateTop.Text = ( DateTime.Now - activity.CreatedDateTime ).Humanize() + " ago";

            if ( showReadMore )
            {
                // Add chevron-right for read more.
                var chevronRightIcon = new Icon
                {
                    IconClass = "chevron-right",
                    VerticalOptions = LayoutOptions.Center
                }
                    .AddCssClass( "activity-read-more-icon caption2 text-interface-medium" );

                dateLabelChevronLayout.Add( chevronRightIcon );
            }

            grid.Add( dateLabelChevronLayout, 2, 0 );

            // Add Activity
            var activityBottom = new Label
            {
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            }
                .AddCssClass( "activity-text text-interface-strong footnote" );

            // Combines the type and the note. For a note "Left voicemail" and type "Phone" the
            // text is "Phone: Left voicemail". An empty note with type "Phone" gives "Phone". With
            // no usable type the note is shown as it is.
            var activityText = activity.Note;
            if ( activityText.IsNotNullOrWhiteSpace() )
            {
                if ( activity.ActivityType.IsNotNullOrWhiteSpace() )
                {
                    activityText = activityText.Insert( 0, activity.ActivityType + ": " );
                }
            }
            else
            {
                if ( activity.ActivityType.IsNotNullOrWhiteSpace() )
                {
                    activityText = activity.ActivityType;
                }
            }

            activityBottom.Text = activityText;
            grid.Add( activityBottom, 1, 1 );
            Grid.SetColumnSpan( activityBottom, 2 );

            // With a separator the grid is wrapped together with a Divider, so the returned view,
            // and any gesture added to it later, covers the divider as well.
            if ( showSeparator )
            {
                var stackLayout = new StackLayout();
                stackLayout.Add( grid );
                stackLayout.Add( new Divider().AddCssClass( "mx-16" ) );

                return stackLayout;
            }

            return grid;
        }

        /// <summary>
        /// Gets the activity swipe view to display the activity item.
        /// </summary>
        /// <param name="requestViewModel">The request view model.</param>
        /// <param name="activity">The activity.</param>
        /// <param name="isLast">Indicates the last activity.</param>
        /// <returns>The activity item swipe view.</returns>
        private View GetActivityItemView( RequestViewModel requestViewModel, ActivityViewModel activity, bool isLast )
        {
            // Get activity item
            var activityItem = GetActivityItemContent( requestViewModel, activity, true, !isLast );
            // A tap opens the editor only for modifiable activities. Any other activity opens the
            // read-only view. Either way the command receives the activity's Guid.
            var tapGestureRecognizer = activity.IsModifiable ? _editActivityCommand : _viewActivityCommand;
            activityItem.GestureRecognizers.Add( new TapGestureRecognizer { Command = tapGestureRecognizer, CommandParameter = activity.Guid } );

            var deleteItem = IconSwipeItem.NewDeleteItem();
            deleteItem.Command = _deleteActivityCommand;
            deleteItem.CommandParameter = activity.Guid;

            var editItem = IconSwipeItem.NewEditItem();
            editItem.Command = _editActivityCommand;
            editItem.CommandParameter = activity.Guid;

            // Build swipe view
            var swipeView = new SwipeView
            {
                Content = activityItem
            };

            swipeView.RightItems.Add( deleteItem );
            swipeView.RightItems.Add( editItem );
            // Swiping is turned off for activities that cannot be modified, so their edit and
            // delete items cannot be reached.
            swipeView.IsEnabled = activity.IsModifiable;
            // Each finished swipe records its view so that CloseSwipes can close it later.
            swipeView.SwipeEnded += ( s, e ) =>
            {
                _openSwipeViews.Add( ( SwipeView ) s );
            };
            // Starting a new swipe first closes every recorded open swipe, which keeps at most one
            // activity's menu open at a time.
            swipeView.SwipeStarted += ( s, e ) =>
            {
                CloseSwipes();
            };

            return swipeView;
        }
        #endregion

        /// <summary>
        /// Closes, with animation, every swipe view recorded as open and empties the list. It takes
        /// items from the front until the list is empty.
        /// </summary>
        private void CloseSwipes()
        {
            while ( _openSwipeViews.Count > 0 )
            {
                _openSwipeViews[0].Close( true );
                _openSwipeViews.RemoveAt( 0 );
            }
        }

        /// <summary>
        /// Updates the validation controls when the validation fields required changes.
        /// </summary>
        private void EditRequestView_ValidationFieldsChanged( object sender, EventArgs e )
        {
            // The list is cleared before it is refilled so that fields that are no longer required
            // stop being validated.
            _editRequestValidator.ControlsToValidate.Clear();

            foreach ( var field in _editRequestView.GetFieldsToValidate() )
            {
                _editRequestValidator.ControlsToValidate.Add( field );
            }
        }

        /// <summary>
        /// Represents a Command with an Inner Command and a Command Parameter.
        /// Used when rendering a swipe view menu item with a command.
        /// </summary>
        private class InnerCommand
        {
            /// <summary>
            /// Gets or sets the command.
            /// </summary>
            /// <value>The command.</value>
            public AsyncCommand Command { get; set; }

            /// <summary>
            /// Gets or sets the command parameter.
            /// </summary>
            /// <value>The command parameter.</value>
            public object CommandParameter { get; set; }
        }

        /// <summary>
        /// Holds a set of attributes and their values.
        /// </summary>
        private class AttributesAndValuesViewModel
        {
            /// <summary>
            /// Gets or sets the attributes.
            /// </summary>
            /// <value>The attributes.</value>
            public Dictionary<string, ClientEditableAttributeValueViewModel> Attributes { get; set; }

            /// <summary>
            /// Gets or sets the values.
            /// </summary>
            /// <value>The values.</value>
            public Dictionary<string, string> Values { get; set; }
        }

        /// <summary>
        /// Form used to add, edit or view a single activity: activity type, note and connector.
        /// When it is read-only, every input is disabled.
        /// </summary>
        private class ActivityDetailView : ContentView
        {
            private ICommand _saveCommand;
            private Picker _activityTypePicker;
            private NoteEditor _noteEditor;
            private Picker _connectorPicker;

            public Guid? ActivityTypeGuid
            {
                get
                {
                    return _activityTypePicker.SelectedValueAsGuid;
                }
                set
                {
                    // The picker is set by the Guid's string form, which must match the values the
                    // items were built with in SetupContent.
                    _activityTypePicker.SelectedValue = value.ToString();
                }
            }

            public string Note
            {
                get
                {
                    return _noteEditor.Text;
                }
                set
                {
                    _noteEditor.Text = value;
                }
            }

            public Guid? ConnectorGuid
            {
                get
                {
                    return _connectorPicker.SelectedValueAsGuid;
                }
                set
                {
                    // A null Guid passes null to SetSelection. A value selects the connector item
                    // whose value is that Guid's string form.
                    _connectorPicker.SetSelection( value.HasValue ? value.Value.ToStringSafe() : null );
                }
            }

            public ICommand SaveCommand
            {
                get { return _saveCommand; }
                set
                {
                    // Raises change notifications around the assignment so that bindings to
                    // SaveCommand see the new command.
                    OnPropertyChanging();
                    _saveCommand = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ActivityDetailView"/> class.
            /// </summary>
            /// <param name="activityTypes">The activity types.</param>
            /// <param name="connectors">The connectors.</param>
            /// <param name="connectorGuid">The Activity related connector identifier.</param>
            public ActivityDetailView( IEnumerable<ListItemViewModel> activityTypes, IEnumerable<ConnectorItemViewModel> connectors, Guid? connectorGuid, Guid? activityTypeGuid, string requestorName, string note, string selectedActivityType, bool readOnly )
            {
                SetupContent( activityTypes, connectors, connectorGuid, activityTypeGuid, note, requestorName, selectedActivityType, readOnly );
            }

            private void SetupContent( IEnumerable<ListItemViewModel> activityTypes, IEnumerable<ConnectorItemViewModel> connectors, Guid? selectedActivityConnectorGuid, Guid? selectedActivityTypeGuid, string note, string requesterName, string selectedActivityType, bool readOnly )
            {
                var layout = new StackLayout()
                    .AddCssClass( "edit-activity" );

                var fieldContainer = new FieldContainer
                {
                    FieldLayout = FieldLayout.Individual,
                    IsEnabled = !readOnly
                };

                layout.Children.Add( fieldContainer );

                // Add the requestor's name.
                fieldContainer.Fields.Add( new Literal { Label = "Requester", Text = requesterName } );

                // Add activity type
                _activityTypePicker = new Picker
                {
                    Label = "Activity Type",
                    IsRequired = true
                }
                    .AddCssClass( "activity-type-picker" );

                // The blank first item stands for "no selection", which the required check can
                // then catch.
                _activityTypePicker.Items.Add( new PickerItem() );
                foreach ( var activityType in activityTypes )
                {
                    _activityTypePicker.Items.Add( new PickerItem( activityType.Text, activityType.Value ) );
                }

                // Selection happens only after all items are added, because SetSelection looks the
                // value up among the existing items.
                if ( selectedActivityTypeGuid != null )
                {
                    _activityTypePicker.SetSelection( selectedActivityTypeGuid.ToString() );
                }

                fieldContainer.Fields.Add( _activityTypePicker );

                // Add note
                _noteEditor = new NoteEditor
                {
                    Label = "Note",
                    HeightRequest = 120,
                    IsMentionEnabled = true
                }
                    .AddCssClass( "note-editor" );

                if ( note.IsNotNullOrWhiteSpace() )
                {
                    _noteEditor.Text = note;
                }

                fieldContainer.Fields.Add( _noteEditor );

                // Add connector picker
                _connectorPicker = new Picker
                {
                    Label = "Connector"
                };

                // The blank first item lets the activity have no connector. Index 0 is chosen
                // below when no connector is given.
                _connectorPicker.Items.Add( new PickerItem() );
                foreach ( var connector in connectors )
                {
                    _connectorPicker.Items.Add( new PickerItem( $"{connector.FirstName} {connector.LastName}", connector.Guid.ToString() ) );
                }

                if ( selectedActivityConnectorGuid != null )
                {
                    _connectorPicker.SetSelection( selectedActivityConnectorGuid.ToString() );
                }
                else
                {
                    // Set default selection to empty
                    _connectorPicker.SelectedIndex = 0;
                }

                fieldContainer.Fields.Add( _connectorPicker );

                // Will appear when an Activity is set to read-only, this returns the
                // activity that we are missing and sets it as our select.
                // This way we don't show a single picker option and can still see the
                // activity type.
                if ( readOnly )
                {
                    _activityTypePicker.IsEnabled = false;
                    // InputTransparent also blocks taps, so the read-only type picker cannot open
                    // even though it still shows its value.
                    _activityTypePicker.InputTransparent = true;
                    _noteEditor.IsEnabled = false;
                    _connectorPicker.IsEnabled = false;

                    _activityTypePicker.AddCssClass( "disabled" );
                    _noteEditor.AddCssClass( "disabled" );
                    _connectorPicker.AddCssClass( "disabled" );

                    // In read-only mode the activity's type may not be among activityTypes. A
                    // single item carrying the type's name is added under a fixed placeholder
                    // value and then selected, so the name still appears.
                    if ( selectedActivityType.IsNotNullOrWhiteSpace() )
                    {
                        var selectedActivityTypeItem = new PickerItem
                        {
                            Text = selectedActivityType,
                            Value = "selected-activity-type-supplemental"
                        };

                        _activityTypePicker.Items.Add( selectedActivityTypeItem );
                        _activityTypePicker.SetSelection( "selected-activity-type-supplemental" );
                    }
                }

                // Setup validator.
                var validator = new Validator();
                // All three inputs are validated together. Only the activity type picker is marked
                // IsRequired.
                validator.ControlsToValidate.Add( _activityTypePicker );
                validator.ControlsToValidate.Add( _noteEditor );
                validator.ControlsToValidate.Add( _connectorPicker );

                layout.Children.Add( validator );

                Content = layout;
            }
        }

        #region Transfer

        /// <summary>
        /// A mutable View Model for the Connection Request Transfer Bag
        /// </summary>
        private class ConnectionRequestTransferViewModel : ViewModelBindableObject
        {
            #region Properties

            /// <summary>
            /// Gets or sets the available opportunities.
            /// </summary>
            /// <value>The available opportunities.</value>
            public List<OpportunityTransferOptionBagBindable> AvailableOpportunities { get; set; }

            /// <summary>
            /// Gets or sets the available statuses.
            /// </summary>
            /// <value>The available statuses.</value>
            public List<Rock.Common.Mobile.ViewModel.ListItemViewModel> AvailableStatuses { get; set; }

            /// <summary>
            /// Gets or sets the selected opportunity.
            /// </summary>
            /// <value>The Selected Opportunity, this plays a role in other properties such as ShowCampusPicker.</value>
            public string SelectedOpportunityValue
            {
                get { return this.GetValue<string>(); }
                set 
                {
                    SetValue( value );
                    // SelectedOpportunity and the flags below are computed from this value, so
                    // each one raises its own change for bindings to refresh.
                    OnPropertyChanged( nameof( this.SelectedOpportunity) );
                    OnPropertyChanged( nameof( this.ShowCampusPicker) );
                    OnPropertyChanged( nameof( this.ShowStatusPicker) );
                    OnPropertyChanged( nameof( this.SelectedOpportunityName) );
                }
            }

            public string SelectedOpportunityName
            {
                get
                {
                    // Null when no opportunity matches the selected value.
                    return SelectedOpportunity?.OpportunityName;
                }
            }

            public OpportunityTransferOptionBagBindable SelectedOpportunity
            {
                // Matches on the Guid's string form against the picker value. The result is null
                // when nothing is selected or no opportunity matches.
                get { return AvailableOpportunities.FirstOrDefault( o => o.OpportunityGuid.ToString() == SelectedOpportunityValue ); }
            }

            public bool ShowCampusPicker
            {
                // False whenever no opportunity is selected. The same holds for ShowStatusPicker.
                get { return SelectedOpportunity?.ShowCampusOnTransfer ?? false; }
            }

            /// <summary>
            /// Gets or sets the show status picker.
            /// </summary>
            /// <value>The show status picker.</value>
            public bool ShowStatusPicker
            {
                get { return SelectedOpportunity?.ShowStatusOnTransfer ?? false; }
            }

            /// <summary>
            /// Gets or sets the selected status.
            /// </summary>
            /// <value>The selected status.</value>
            public string SelectedStatusValue
            {
                get { return this.GetValue<string>(); }
                set
                {
                    SetValue( value );
                    // Keeps the derived SelectedStatusGuid in step for bindings.
                    OnPropertyChanged( nameof(this.SelectedStatusGuid) );
                }
            }

            public Guid? SelectedStatusGuid
            {
                // Null when nothing is selected or the value is not a valid Guid.
                // SelectedCampusGuid and NewConnectorGuid follow the same rule.
                get { return SelectedStatusValue?.AsGuidOrNull(); }
            }

            public string SelectedCampusValue
            {
                get { return this.GetValue<string>(); }
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( this.SelectedCampusGuid ) );
                }
            }

            public Guid? SelectedCampusGuid
            {
                get { return SelectedCampusValue?.AsGuidOrNull(); }
            }

            public string SelectedConnectorOptionValue
            {
                get { return this.GetValue<string>(); }
                set
                {
                    SetValue( value );
                    // The connector picker's visibility depends on this option, so a change here
                    // must notify ShowConnectorPicker.
                    OnPropertyChanged( nameof( this.ShowConnectorPicker ) );
                }
            }

            /// <summary>
            /// Gets or sets the note.
            /// </summary>
            /// <value>The note.</value>
            public string Note
            {
                get { return this.GetValue<string>(); }
                set { SetValue( value );}
            }

            /// <summary>
            /// Gets or sets the name of the requester.
            /// </summary>
            /// <value>The name of the requester.</value>
            public string RequesterName
            {
                get { return this.GetValue<string>(); }
                set { SetValue( value );}
            }

            /// <summary>
            /// Gets or sets the name of the current connector.
            /// </summary>
            /// <value>The name of the current connector.</value>
            public string CurrentConnectorFullName
            {
                get { return this.GetValue<string>(); }
                set { SetValue( value );}
            }

            /// <summary>
            /// Gets or sets the new connector.
            /// </summary>
            /// <value>The new connector.</value>
            public string NewConnectorValue
            {
                get { return this.GetValue<string>(); }
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( this.NewConnectorGuid ) );
                }
            }

            public Guid? NewConnectorGuid
            {
                get { return NewConnectorValue?.AsGuidOrNull(); }
            }

            #endregion Properties

            /// <summary>
            /// Gets or sets a value indicating whether to show the connector picker.
            /// </summary>
            /// <value><c>true</c> if showing the connector picker; otherwise, <c>false</c>.</value>
            public bool ShowConnectorPicker
            {
                // True only when the value converts to the Connector option. Any other option, an
                // unknown value, or null hides the picker.
                get { return SelectedConnectorOptionValue?.ConvertToEnumOrNull<ConnectionRequestTransferConnectorOption>() == ConnectionRequestTransferConnectorOption.Connector; }
            }

            /// <summary>
            /// Converts from the bag model to a view
            /// </summary>
            /// <param name="bag">The bag.</param>
            /// <returns>ConnectionRequestTransferViewModel.</returns>
            public static ConnectionRequestTransferViewModel CopyFromBag( ConnectionRequestTransferBag bag)
            {
                // The bag's AvailableOpportunities and Requester must not be null, or the copy
                // fails. AvailableStatuses is assigned as the same list object the bag holds. The
                // selection values start unset.
                return new ConnectionRequestTransferViewModel
                {
                    AvailableOpportunities = bag.AvailableOpportunities.Select( a => OpportunityTransferOptionBagBindable.CopyFromBag( a ) ).ToList(),
                    AvailableStatuses = bag.AvailableStatuses,
                    CurrentConnectorFullName = bag.CurrentConnectorFullName,
                    RequesterName = bag.Requester.Text
                };
            }
        }

        /// <summary>
        /// The connection request transfer options.
        /// </summary>
        public class ConnectionRequestTransferBag
        {
            /// <summary>
            /// Gets or sets a list item view model representing the requester of this transfer.
            /// </summary>
            public Rock.Common.Mobile.ViewModel.ListItemViewModel Requester { get; set; }

            /// <summary>
            /// Gets or sets the available opportunities.
            /// </summary>
            /// <value>The available opportunities.</value>
            public List<OpportunityTransferOptionBag> AvailableOpportunities { get; set; }

            /// <summary>
            /// Gets or sets the available statuses.
            /// </summary>
            /// <value>The available statuses.</value>
            public List<Rock.Common.Mobile.ViewModel.ListItemViewModel> AvailableStatuses { get; set; }

            /// <summary>
            /// Gets or sets the current connector.
            /// </summary>
            /// <value>The current connector.</value>
            public string CurrentConnectorFullName { get; set; }
        }

        /// <summary>
        /// Mutable version of OpportunityTransferOptionBag that can be bound to the UIElement
        /// </summary>
        private class OpportunityTransferOptionBagBindable : ViewModelBindableObject
        {
            #region Properties

            /// <summary>
            /// Gets or sets a flag indicating if the Status picker will be shown during the transfer for this opportunity.
            /// </summary>
            /// <value><c>true</c> if [show status on transfer]; otherwise, <c>false</c>.</value>
            public bool ShowStatusOnTransfer
            {
                get { return this.GetValue<bool>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// Gets or sets a flag indicating if the Campus picker will be shown during the transfer for this opportunity.
            /// </summary>
            /// <value><c>true</c> if [show campus on transfer]; otherwise, <c>false</c>.</value>
            public bool ShowCampusOnTransfer
            {
                get { return this.GetValue<bool>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// Gets or sets the name of the opportunity.
            /// </summary>
            /// <value>The name of the opportunity.</value>
            public string OpportunityName
            {
                get { return this.GetValue<string>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// Gets or sets the unique identifier for the connection opportunity.
            /// </summary>
            public Guid OpportunityGuid
            {
                get { return this.GetValue<Guid>(); }
                set { SetValue( value ); }
            }

            #endregion Properties

            /// <summary>
            /// Copies the four fields into a bindable object so the picker and the visibility flags
            /// can bind to them.
            /// </summary>
            public static OpportunityTransferOptionBagBindable CopyFromBag(OpportunityTransferOptionBag bag)
            {
                return new OpportunityTransferOptionBagBindable
                {
                    ShowStatusOnTransfer = bag.ShowStatusOnTransfer,
                    ShowCampusOnTransfer = bag.ShowCampusOnTransfer,
                    OpportunityName = bag.OpportunityName,
                    OpportunityGuid = bag.OpportunityGuid
                };
            }
        }

        /// <summary>
        /// A mutable bag class containing the configured settings for a potential opportunity transfer
        /// </summary>
        public class OpportunityTransferOptionBag
        {
            #region Properties

            /// <summary>
            /// Gets or sets a flag indicating if the Status picker will be shown during the transfer for this opportunity.
            /// </summary>
            /// <value><c>true</c> if [show status on transfer]; otherwise, <c>false</c>.</value>
            public bool ShowStatusOnTransfer { get; set; }

            /// <summary>
            /// Gets or sets a flag indicating if the Campus picker will be shown during the transfer for this opportunity.
            /// </summary>
            /// <value><c>true</c> if [show campus on transfer]; otherwise, <c>false</c>.</value>
            public bool ShowCampusOnTransfer { get; set; }

            /// <summary>
            /// Gets or sets the name of the opportunity.
            /// </summary>
            /// <value>The name of the opportunity.</value>
            public string OpportunityName { get; set; }

            /// <summary>
            /// Gets or sets the unique identifier for the connection opportunity.
            /// </summary>
            public Guid OpportunityGuid { get; set; }

            #endregion Properties
        }

        /// <summary>
        /// The connection request transfer options.
        /// </summary>
        public class ConnectionRequestTransferOptions
        {
            /// <summary>
            /// Gets or sets the opportunity unique identifier.
            /// </summary>
            public Guid OpportunityGuid { get; set; }

            /// <summary>
            /// Gets or sets the status unique identifier.
            /// </summary>
            public Guid? StatusGuid { get; set; }

            /// <summary>
            /// Gets or sets the campus unique identifier.
            /// </summary>
            public Guid? CampusGuid { get; set; }

            /// <summary>
            /// Gets or sets the note.
            /// </summary>
            public string Note { get; set; }

            /// <summary>
            /// Gets or sets whether to use current connector.
            /// </summary>
            public bool UseCurrentConnector { get; set; }

            /// <summary>
            /// Gets or sets whether to use default connector.
            /// </summary>
            public bool UseDefaultConnector { get; set; }

            /// <summary>
            /// Gets or sets whether use no connector.
            /// </summary>
            public bool UseNoConnector { get; set; }

            /// <summary>
            /// Gets or sets the use select connector.
            /// </summary>
            public Guid? ConnectorGuid { get; set; }
        }

        #endregion

        #region Edit Request View

        private partial class EditRequestView : StackLayout
        {
            #region Fields

            /// <summary>
            /// Source lists for the connector and placement group pickers.
            /// </summary>
            private readonly List<ConnectorItemViewModel> _connectorSource;

            private readonly List<PlacementGroupItemViewModel> _placementGroupSource;
            private Guid? _originalPlacementGroupGuid;

            private Dictionary<ClientEditableAttributeValueViewModel, IRockField> _attributeFields;

            /// <summary>
            /// Callback that takes two Guids and returns the placement group member attributes
            /// paired with their values.
            /// </summary>
            private readonly Func<Guid, Guid, System.Threading.Tasks.Task<List<KeyValuePair<ClientEditableAttributeValueViewModel, string>>>> _getMemberAttributesCallback;

            #endregion

            #region Controls

            private Picker _connectorView;

            private TextEditor _commentsView;

            private Picker _campusView;

            private RadioButtonList _stateView;

            private RadioButtonList _statusView;

            private DatePicker _futureFollowUpDateView;

            private Picker _placementGroupView;

            private Picker _placementGroupRoleView;

            private Picker _placementGroupStatusView;

            /// <summary>
            /// Holds the member attribute fields for the chosen placement group. Its content is
            /// swapped as the group changes.
            /// </summary>
            private ContentView _placementGroupMemberAttributesContainerView;

            #endregion

            /// <summary>
            /// Occurs when the fields that need validation have changed.
            /// </summary>
            public event EventHandler ValidationFieldsChanged;
        }

        #endregion
    }
}
