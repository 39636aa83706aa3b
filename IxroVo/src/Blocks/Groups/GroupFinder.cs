/*
 * Lets the user choose group search filters (campus, day of week, time of day, attribute values
 * and a location), sends them to the server and shows the XAML it returns. OnLoadAsync fetches the
 * initial data. ConfigureControls builds a filter layout and a results layout and wraps them in a
 * container chosen by the configured transition. UpdateFilter then copies a server-supplied filter
 * into those controls. SearchForGroupsAsync reads the controls back into a GroupFilter, stores it
 * in CurrentFilter (which refreshes the filter button) and calls the "GetGroups" action;
 * ShowFilterAsync and ShowResultsAsync switch between the two layouts. Location rows share one
 * command that keeps a named location, geocodes a typed address or asks the device for its
 * position, leaving coordinates in fields that are read at search time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Markup;
using FluentValidation.Results;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

using Mopups.Animations;
using Mopups.Pages;
using Mopups.Services;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Blocks.Groups.GroupFinder;
using Rock.Common.Mobile.ViewModel;
using IxroVo.ViewModels;

using DayOfWeek = System.DayOfWeek;
using GroupFinderLocation = Rock.Common.Mobile.Blocks.Groups.GroupFinder.GroupFinderLocation;

namespace IxroVo.Blocks.Groups
{
    using Cms = IxroVo.Cms;

    /// <summary>
    /// Provides group finding functionality.
    /// </summary>
    /// <seealso cref="BlockBase{Configuration,BlockViewModel}" />
    [BlockTypeGuid("BAC6671E-4D6F-4428-A6FA-69B8BEADF55C")]
    public class GroupFinder : BlockBase<Configuration, BlockViewModel<Configuration>>
    {
        #region Constants

        /// <summary>
        /// Marks the "Provide New Address" row. SelectLocationAsync compares against it to open the
        /// address popup, and SearchForGroupsAsync compares against it to read _customLocation.
        /// </summary>
        private static Guid ProvideNewAddressGuid = new Guid( "83D4FA16-03EE-489C-B4AA-CF692CF946B5" );

        /// <summary>
        /// Marks the "Use My Current Location" row. Selecting it triggers geolocation, and a search
        /// then reads the coordinates from _currentLocation.
        /// </summary>
        private static Guid UseCurrentLocationGuid = new Guid( "3818615C-9F70-42D1-AFC2-8EC5ECA43911" );

        /// <summary>
        /// The transition duration (in milliseconds).
        /// </summary>
        private static uint TransitionDuration = 350;

        #endregion

        #region Fields

        /// <summary>
        /// The current filter the user has specified.
        /// </summary>
        private GroupFilter _currentFilter;

        /// <summary>
        /// The flip view
        /// </summary>
        private Cms.FlipView _flipView;

        /// <summary>
        /// The filter wrapper
        /// </summary>
        private SimpleExpander _filterExpander;

        /// <summary>
        /// The results wrapper
        /// </summary>
        private SimpleExpander _resultsExpander;

        /// <summary>
        /// The filter layout
        /// </summary>
        private Grid _filterLayout;

        /// <summary>
        /// The campus picker
        /// </summary>
        private Cms.Picker _campusPickerView;

        /// <summary>
        /// The day of week picker
        /// </summary>
        private Cms.Picker _dayOfWeekPickerView;

        /// <summary>
        /// The time of day picker
        /// </summary>
        private Cms.Picker _timeOfDayPickerView;

        /// <summary>
        /// The location picker
        /// </summary>
        private GroupFinderLocationPicker _locationPickerView;

        /// <summary>
        /// The filter button
        /// </summary>
        private IxroVo.UI.Views.IconButton _filterButton;

        /// <summary>
        /// The results layout
        /// </summary>
        private Grid _resultsLayout;

        /// <summary>
        /// The result content view
        /// </summary>
        private ContentView _resultContentView;

        /// <summary>
        /// The command object bound to the select location buttons
        /// </summary>
        private readonly ICommand _selectLocation;

        /// <summary>
        /// The current location
        /// </summary>
        private Location _currentLocation;

        /// <summary>
        /// The new location
        /// </summary>
        private Location _customLocation;

        /// <summary>
        /// The named locations
        /// </summary>
        private Dictionary<Guid, GroupFinderLocation> _namedLocations;

        /// <summary>
        /// The attribute fields
        /// </summary>
        private Dictionary<Guid, IxroVo.UI.IRockField> _attributeFields;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the current filter.
        /// </summary>
        /// <value>The current filter.</value>
        protected GroupFilter CurrentFilter
        {
            get => _currentFilter;

            set
            {
                // Every assignment, including null, refreshes the filter button so its active
                // styling follows the new filter. Before ConfigureControls has created a button,
                // UpdateFilterButton simply returns.
                _currentFilter = value;

                UpdateFilterButton();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public GroupFinder()
        {
            // Created once and handed to every location row view model, so a tap on any row
            // reaches SelectLocationAsync with that row's guid as the parameter.
            _selectLocation = new Commands.AsyncCommand( SelectLocationAsync );

            Expands = true;
        }

        #endregion

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // The returned data supplies the initial filter, the named locations, whether results
            // show straight away and the initial result XAML.
            var result = await InvokeBlockActionAsync<GetInitialDataResult>( "GetInitialData" );

            // On failure the whole block is replaced by a warning and no controls are built, so
            // none of the buttons or commands that use the control fields ever exist.
            if ( !result.IsSuccess )
            {
                Content = new Cms.NotificationBox
                {
                    NotificationType = Cms.NotificationType.Warning,
                    Text = result.ErrorMessage ?? "Unable to load data from the server."
                };

                return;
            }

            // Must run before UpdateFilter, which writes into the pickers, attribute fields and
            // named-location lookup built here.
            ConfigureControls( result.Data.ShowResults, result.Data.NamedLocations );

            UpdateFilter( result.Data.Filter );

            // The starting view is set without animation so the block first appears already in its
            // final state.
            if ( result.Data.ShowResults )
            {
                UpdateResults( result.Data.ResultContent );

                await ShowResultsAsync( false );
            }
            else
            {
                await ShowFilterAsync( false );
            }
        }

        /// <summary>
        /// Configures the controls that will be used.
        /// </summary>
        /// <param name="resultsVisible">if set to <c>true</c> [results visible].</param>
        /// <param name="namedLocations">The named locations.</param>
        private void ConfigureControls( bool resultsVisible, List<GroupFinderNamedLocation> namedLocations )
        {
            //
            // Create the filter layout.
            //
            _filterLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                }
            }.AddCssClass( "group-finder-filter gap-row-24" );

            // The header is configurable XAML. Wrapping it in a ContentView element gives
            // LoadFromXaml a single root to parse, and a parse error becomes a notification box in
            // row 0 instead of breaking the filter view.
            if ( ViewModel.ConfigurationValues.SearchHeader.IsNotNullOrWhiteSpace() )
            {
                try
                {
                    var xaml = XamlExtensions.WrapOuterXamlContent( ViewModel.ConfigurationValues.SearchHeader, nameof( ContentView ) );
                    _filterLayout.Add( new ContentView().LoadFromXaml( xaml ), row: 0 );
                }
                catch ( Exception ex )
                {
                    _filterLayout.Add( ex.GetNotificationBox( "An error occurred trying to display this content." ), row: 0 );
                }
            }

            // Also fills _attributeFields and _namedLocations, which HasFilterControls reads
            // further down, so this call has to come first.
            var filterControls = GetFilterControls( namedLocations );

            _filterLayout.Add( filterControls, row: 1 );

            var searchButton = new Button
            {
                Text = "Search",
                Command = new Commands.AsyncCommand( SearchForGroupsAsync )
            }.AddCssClass( "btn btn-primary group-finder-search-button" );

            // Row 2 keeps the Search button under the header (row 0) and the fields (row 1).
            _filterLayout.Add( searchButton, row: 2 );

            //
            // Create the results layout.
            //
            _resultsLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Star )
                }
            }.AddCssClass( "group-finder-results gap-row-8" );

            //
            // Add an option to go back to the filter options. This is only
            // possible if there are actually any filters to show.
            //
            if ( HasFilterControls() )
            {
                // The back-to-filter button exists only when there is something to go back to.
                // Otherwise _filterButton stays null and UpdateFilterButton does nothing.
                _filterButton = IxroVo.UI.Views.IconButton.GetDefaultFilterMenuButton()
                    .End();

                _filterButton.Command = new Commands.AsyncCommand( async () => await ShowFilterAsync() );

                // Brings the new button in line with CurrentFilter. On first load that is still
                // null, so the button starts inactive.
                UpdateFilterButton();

                // Grid.Add with no row or column places the button in row 0, column 0, the
                // auto-sized row above the results.
                _resultsLayout.Add( _filterButton );
            }

            _resultContentView = new ContentView();

            // The star-sized row gives the results all remaining height. UpdateResults swaps only
            // this view's content, so the filter button above it is kept.
            _resultsLayout.Add( _resultContentView, row: 1 );

            //
            // Create the layout that will hold our picker and results.
            //
            switch ( ViewModel.ConfigurationValues.ResultsTransition )
            {
                // Filter on the front face and results on the back; ShowFilterAsync and
                // ShowResultsAsync call SetFlipped to turn between them.
                case GroupFinderTransition.FlipView:
                {
                    _flipView = new Cms.FlipView
                    {
                        Duration = TransitionDuration,
                        IsHeightNormalized = false,
                        FrontView = _filterLayout,
                        BackView = _resultsLayout
                    }.AddCssClass( "group-finder-container" );

                    Content = _flipView;

                    break;
                }
                // The filter expander starts expanded and the results expander collapsed. Both
                // still start at height 0 until their first size allocation applies the initial
                // state.
                case GroupFinderTransition.Expand:
                {
                    _filterExpander = new SimpleExpander( _filterLayout, true );
                    _resultsExpander = new SimpleExpander( _resultsLayout, false );

                    var layout = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition( GridLength.Auto ),
                            new RowDefinition( GridLength.Star )
                        }
                    };

                    layout.Add( _filterExpander, row: 0 );
                    layout.Add( _resultsExpander, row: 1 );

                    Content = layout.AddCssClass( "group-finder-container" );

                    break;
                }
                // Used for FadeInOut and any other transition value. Both layouts start visible in
                // one grid until the initial ShowFilterAsync or ShowResultsAsync call hides one
                // through IsVisible (and opacity, for fades).
                default:
                {
                    var layout = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition( GridLength.Auto ),
                            new RowDefinition( GridLength.Star )
                        }
                    }.AddCssClass( "group-finder-container" );

                    layout.Add( _filterLayout, row: 0 );
                    layout.Add( _resultsLayout, row: 1 );
                    Content = layout;

                    break;
                }
            }
        }

        /// <summary>
        /// Determines if filter controls are available to be presented to the user.
        /// If there are none then there's no reason to provide a back button to go
        /// from the results to the filter.
        /// </summary>
        /// <returns><c>true</c> if filter controls are available; otherwise, <c>false</c>.</returns>
        private bool HasFilterControls()
        {
            // A search header on its own counts as filter content, so the back button appears even
            // when no filter field is enabled.
            if ( ViewModel.ConfigurationValues.ShowCampusFilter
                 || ViewModel.ConfigurationValues.ShowDayOfWeekFilter
                 || ViewModel.ConfigurationValues.ShowTimePeriodFilter
                 || ViewModel.ConfigurationValues.ShowLocationFilter
                 || ViewModel.ConfigurationValues.SearchHeader.IsNotNullOrWhiteSpace() )
            {
                return true;
            }

            // Reads the dictionary built in GetFilterControls, which is null until that method has
            // run.
            return _attributeFields.Any();
        }

        /// <summary>
        /// Gets the filter controls.
        /// </summary>
        /// <returns>View.</returns>
        private View GetFilterControls( List<GroupFinderNamedLocation> namedLocations )
        {
            // Individual layout lays each field out by itself. The location picker also reports
            // that it needs individual layout.
            var layout = new Cms.FieldContainer
            {
                FieldLayout = UI.FieldLayout.Individual
            };

            if ( ViewModel.ConfigurationValues.ShowCampusFilter )
            {
                _campusPickerView = new Cms.Picker
                {
                    Label = "Campus"
                }.AddCssClass( "campus-picker" );

                // A blank first item lets the user leave the campus unset.
                _campusPickerView.Items.Add( new Cms.PickerItem() );

                ViewModel.ConfigurationValues.Campuses.ForEach( item =>
                {
                    _campusPickerView.Items.Add( new Cms.PickerItem( item.Text, item.Value ) );
                } );

                layout.Fields.Add( _campusPickerView );
            }

            if ( ViewModel.ConfigurationValues.ShowDayOfWeekFilter )
            {
                _dayOfWeekPickerView = new Cms.Picker
                {
                    Label = "Day of Week"
                }.AddCssClass( "day-of-week-picker" );

                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem() );
                // Values are System.DayOfWeek numbers as strings, from Sunday "0" through Saturday
                // "6". UpdateFilter and SearchForGroupsAsync convert between these strings and
                // DayOfWeek through the same int cast.
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Sunday", $"{( int ) DayOfWeek.Sunday}" ) );
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Monday", $"{( int ) DayOfWeek.Monday}" ) );
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Tuesday", $"{( int ) DayOfWeek.Tuesday}" ) );
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Wednesday", $"{( int ) DayOfWeek.Wednesday}" ) );
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Thursday", $"{( int ) DayOfWeek.Thursday}" ) );
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Friday", $"{( int ) DayOfWeek.Friday}" ) );
                _dayOfWeekPickerView.Items.Add( new Cms.PickerItem( "Saturday", $"{( int ) DayOfWeek.Saturday}" ) );

                layout.Fields.Add( _dayOfWeekPickerView );
            }

            if ( ViewModel.ConfigurationValues.ShowTimePeriodFilter )
            {
                _timeOfDayPickerView = new Cms.Picker
                {
                    Label = "Time of Day"
                }.AddCssClass( "time-of-day-picker" );

                _timeOfDayPickerView.Items.Add( new Cms.PickerItem() );
                // Values are TimePeriodOfDay numbers as strings, converted back with an int cast
                // at search time.
                _timeOfDayPickerView.Items.Add( new Cms.PickerItem( "Morning", $"{( int ) TimePeriodOfDay.Morning}" ) );
                _timeOfDayPickerView.Items.Add( new Cms.PickerItem( "Afternoon", $"{( int ) TimePeriodOfDay.Afternoon}" ) );
                _timeOfDayPickerView.Items.Add( new Cms.PickerItem( "Evening", $"{( int ) TimePeriodOfDay.Evening}" ) );

                layout.Fields.Add( _timeOfDayPickerView );
            }

            // Rebuilt on each call and keyed by attribute guid. An attribute is added only when
            // its field type is found and returns a filter view, so configured attributes may have
            // no entry here.
            _attributeFields = new Dictionary<Guid, IxroVo.UI.IRockField>();
            if ( ViewModel.ConfigurationValues.Attributes != null )
            {
                foreach ( var attribute in ViewModel.ConfigurationValues.Attributes )
                {
                    var fieldType = FieldTypes.FieldType.GetFieldType( attribute.FieldTypeGuid );
                    var field = fieldType?.GetFilterView( attribute.ConfigurationValues );

                    if ( field != null )
                    {
                        field.Label = attribute.Name;
                        layout.Fields.Add( field );

                        // A second attribute with the same guid would make Dictionary.Add throw.
                        _attributeFields.Add( attribute.AttributeGuid, field );
                    }
                }
            }

            // Built even when the location filter is hidden, so UpdateFilter and
            // SearchForGroupsAsync always have a dictionary to query. ToDictionary throws if two
            // named locations share a guid.
            _namedLocations = namedLocations?.ToDictionary( n => n.Guid, n => n.Location ) ?? new Dictionary<Guid, GroupFinderLocation>();

            if ( ViewModel.ConfigurationValues.ShowLocationFilter )
            {
                _locationPickerView = new GroupFinderLocationPicker().AddCssClass( "location-picker" );
                var locations = new List<GroupFinderLocationPicker.GroupFinderLocationViewModel>();

                // Named locations come first, in server order, followed by the two fixed rows.
                // When any named location exists, index 0 is therefore the first one, which
                // UpdateFilter relies on when choosing a default selection.
                if ( namedLocations != null && namedLocations.Any() )
                {
                    foreach ( var namedLocation in namedLocations )
                    {
                        locations.Add( new GroupFinderLocationPicker.GroupFinderLocationViewModel( namedLocation.Guid, "home", namedLocation.Title, namedLocation.Description, _selectLocation ) );
                    }
                }

                locations.Add( new GroupFinderLocationPicker.GroupFinderLocationViewModel( ProvideNewAddressGuid, "plus-circle", "Provide New Address", null, _selectLocation ) );
                locations.Add( new GroupFinderLocationPicker.GroupFinderLocationViewModel( UseCurrentLocationGuid, "location-arrow", "Use My Current Location", null, _selectLocation ) );

                _locationPickerView.SetLocations( locations );

                layout.Fields.Add( _locationPickerView );
            }

            return layout;
        }

        /// <summary>
        /// Updates the filter button to reflect the current state of the filter.
        /// </summary>
        private void UpdateFilterButton()
        {
            // The button exists only when HasFilterControls was true during ConfigureControls.
            if ( _filterButton == null )
            {
                return;
            }

            if ( CurrentFilter == null )
            {
                _filterButton.IsActive = false;
                return;
            }

            //
            // Check if any filter options outside of location are used.
            //
            bool active = CurrentFilter.CampusGuid.HasValue || CurrentFilter.DayOfWeek.HasValue || CurrentFilter.TimePeriodOfDay.HasValue;

            //
            // If no options selected so far, check the attributes.
            //
            if ( !active )
            {
                // Reached only when no campus, day or time is set. Location is never part of the
                // active check.
                foreach ( var kvp in _attributeFields )
                {
                    //
                    // Find the attribute using a hopefully static field placement.
                    //
                    var attribute = ViewModel.ConfigurationValues.Attributes
                        .Single( a => a.AttributeGuid == kvp.Key );

                    //
                    // Convert the field value into an attribute filter.
                    //
                    var items = FieldTypes.FieldType.GetFieldType( attribute.FieldTypeGuid ).GetFilterEditValue( kvp.Value, attribute.ConfigurationValues );

                    // An attribute counts as in use when its value list has a non-blank second
                    // entry. For example, a two-entry list whose second entry is "x" makes the
                    // button active, while a one-entry list or a blank second entry does not.
                    if ( items.Count >= 2 && items[1].IsNotNullOrWhiteSpace() )
                    {
                        active = true;
                        break;
                    }
                }
            }

            // Both IsActive and the "active" CSS class are kept in step so styles can highlight
            // the button.
            if ( active )
            {
                _filterButton.IsActive = true;
                _filterButton.AddCssClass( "active" );
            }
            else
            {
                _filterButton.IsActive = false;
                _filterButton.RemoveCssClass( "active" );
            }
        }

        /// <summary>
        /// Updates the results content by parsing the XAML and loading any controls.
        /// </summary>
        /// <param name="xamlContent">Content of the xaml.</param>
        private void UpdateResults( string xamlContent )
        {
            ContentView view;

            // Null or whitespace content yields an empty view, which clears any earlier results.
            if ( xamlContent.IsNotNullOrWhiteSpace() )
            {
                try
                {
                    // Wrapped in a ContentView element so the server XAML has one root for
                    // LoadFromXaml.
                    xamlContent = XamlExtensions.WrapOuterXamlContent( xamlContent, nameof( ContentView ) );
                    view = new ContentView().LoadFromXaml( xamlContent );
                }
                catch ( Exception ex )
                {
                    // A parse failure shows an error box in place of the results rather than
                    // propagating.
                    view = new ContentView
                    {
                        Content = ex.GetNotificationBox( "An error occurred trying to display this content." )
                    };
                }
            }
            else
            {
                view = new ContentView();
            }

            // Only the inner content view changes, so the results layout and its filter button
            // stay in place.
            _resultContentView.Content = view;
        }

        /// <summary>
        /// Show the filter to the user, transitioning from the results view.
        /// </summary>
        /// <param name="animate">if set to <c>true</c> [animate].</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task ShowFilterAsync( bool animate = true )
        {
            //
            // Perform the transition and animation.
            //
            if ( ViewModel.ConfigurationValues.ResultsTransition == GroupFinderTransition.FlipView )
            {
                // Flipping to the front face shows the filter.
                await _flipView.SetFlipped( false, animate );
            }
            else if ( ViewModel.ConfigurationValues.ResultsTransition == GroupFinderTransition.Expand )
            {
                // The results collapse before the filter expands, so the two animations run one
                // after the other rather than together.
                await _resultsExpander.SetExpandedAsync( false, animate );
                await _filterExpander.SetExpandedAsync( true, animate );
            }
            else if ( ViewModel.ConfigurationValues.ResultsTransition == GroupFinderTransition.FadeInOut )
            {
                // With animate false the duration is 0, so the opacity still ends at 0 or 1 at
                // once. IsVisible is switched between the two fades so the hidden layout takes no
                // space.
                await _resultsLayout.FadeTo( 0, animate ? TransitionDuration : 0 );
                _resultsLayout.IsVisible = false;
                _filterLayout.IsVisible = true;
                await _filterLayout.FadeTo( 1, animate ? TransitionDuration : 0 );
            }
            else
            {
                // Plain stacked layout with no animation: only visibility changes.
                _resultsLayout.IsVisible = false;
                _filterLayout.IsVisible = true;
            }

            //
            // Ask the parent scroll view to update its layout.
            //
            var parentScroll = this.ClosestAncestor<ScrollView>();

            if ( parentScroll != null )
            {
                // Queued on the dispatcher so the invalidation runs after the current work instead
                // of inside it.
                Dispatcher.Dispatch( () =>
                {
                    parentScroll.InvalidateMeasure();
                    ( ( IView ) parentScroll ).InvalidateArrange();
                } );
            }
        }

        /// <summary>
        /// Show the results to the user, transitioning from the filter view.
        /// </summary>
        /// <param name="animate">if set to <c>true</c> [animate].</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task ShowResultsAsync( bool animate = true )
        {
            if ( ViewModel.ConfigurationValues.ResultsTransition == GroupFinderTransition.FlipView )
            {
                // Flipping to the back face shows the results.
                await _flipView.SetFlipped( true, animate );
            }
            else if ( ViewModel.ConfigurationValues.ResultsTransition == GroupFinderTransition.Expand )
            {
                // The filter collapses first, then the results expand, mirroring ShowFilterAsync.
                await _filterExpander.SetExpandedAsync( false, animate );
                await _resultsExpander.SetExpandedAsync( true, animate );
            }
            else if ( ViewModel.ConfigurationValues.ResultsTransition == GroupFinderTransition.FadeInOut )
            {
                // Same fade sequence as ShowFilterAsync with the layouts swapped; with animate
                // false the duration is 0.
                await _filterLayout.FadeTo( 0, animate ? TransitionDuration : 0 );
                _filterLayout.IsVisible = false;
                _resultsLayout.IsVisible = true;
                await _resultsLayout.FadeTo( 1, animate ? TransitionDuration : 0 );
            }
            else
            {
                _filterLayout.IsVisible = false;
                _resultsLayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Updates the filter controls to reflect the specified values.
        /// </summary>
        /// <param name="filter">The filter.</param>
        private void UpdateFilter( GroupFilter filter )
        {
            if ( _campusPickerView != null )
            {
                // A null filter or a null campus passes no guid string to SetSelection.
                _campusPickerView.SetSelection( filter?.CampusGuid.ToStringSafe() );
            }

            if ( _dayOfWeekPickerView != null )
            {
                // Interpolating a null int? gives an empty string. A filter with Wednesday gives
                // "3", which matches that picker item's value.
                _dayOfWeekPickerView.SetSelection( $"{( int? ) filter?.DayOfWeek}" );
            }

            if ( _timeOfDayPickerView != null )
            {
                _timeOfDayPickerView.SetSelection( $"{( int? ) filter?.TimePeriodOfDay}" );
            }

            if ( _locationPickerView != null )
            {
                // Only rows are selected here, never cleared; callers rely on the picker starting
                // with nothing selected.
                if ( filter?.Location != null )
                {
                    // Matching is by exact latitude and longitude equality against the named
                    // locations only; typed-address or device coordinates are not in that
                    // dictionary.
                    var locationGuid = _namedLocations.FirstOrDefault( l => l.Value.Latitude == filter.Location.Latitude && l.Value.Longitude == filter.Location.Longitude ).Key;

                    var selectedLocation = _locationPickerView.Locations.FirstOrDefault( l => l.Guid == locationGuid );
                    if ( selectedLocation != null )
                    {
                        selectedLocation.IsSelected = true;
                    }
                }

                // With no match and at least one named location, the first row (the first named
                // location, by build order) is selected by default.
                if ( !_locationPickerView.Locations.Any( l => l.IsSelected ) && _namedLocations.Any() )
                {
                    _locationPickerView.Locations[0].IsSelected = true;
                }
            }

            // Filter attributes are keyed by attribute Key, not guid. Unknown keys, and attributes
            // without a filter field, are skipped.
            if ( filter?.Attributes != null )
            {
                foreach ( var attributeFilter in filter.Attributes )
                {
                    var attribute = ViewModel.ConfigurationValues.Attributes.FirstOrDefault( a => a.Key == attributeFilter.Key );
                    var values = attributeFilter.Value;

                    if ( attribute != null && _attributeFields.ContainsKey( attribute.AttributeGuid ) )
                    {
                        var fieldType = FieldTypes.FieldType.GetFieldType( attribute.FieldTypeGuid );
                        var field = _attributeFields[attribute.AttributeGuid];

                        // The field type turns the stored value list back into the editor state,
                        // the reverse of GetFilterEditValue.
                        fieldType.SetFilterEditValue( field, attribute.ConfigurationValues, values );
                    }
                }
            }

            // Assigned last, because UpdateFilterButton reads the attribute field values that were
            // just written above.
            CurrentFilter = filter;
        }

        #region Location Picker Events

        /// <summary>
        /// Selects the location.
        /// </summary>
        /// <param name="parameter">The guid of the location as a string.</param>
        private async Task SelectLocationAsync( object parameter )
        {
            // The parameter is the row's guid; anything that does not parse as a guid is ignored.
            if ( !parameter.ToStringSafe().AsGuidOrNull().HasValue )
            {
                return;
            }

            var guid = parameter.ToStringSafe().AsGuid();
            var location = _locationPickerView.Locations.FirstOrDefault( l => l.Guid == guid );

            if ( location == null )
            {
                return;
            }

            // Clear the selected location.
            var selectedLocation = _locationPickerView.Locations.FirstOrDefault( l => l.IsSelected );
            if ( selectedLocation != null )
            {
                selectedLocation.IsSelected = false;

                if ( selectedLocation.Guid == ProvideNewAddressGuid )
                {
                    selectedLocation.Text = string.Empty;
                }

                // Tapping the row that is already selected only deselects it, toggling the choice
                // off.
                if ( selectedLocation.Guid == guid )
                {
                    return;
                }
            }

            // A named location needs nothing more; its coordinates are looked up in
            // _namedLocations at search time.
            location.IsSelected = true;

            if ( location.Guid == ProvideNewAddressGuid )
            {
                await SetLocationAsProvided( location );
            }
            else if ( location.Guid == UseCurrentLocationGuid )
            {
                await SetLocationAsCurrent( location );
            }
        }

        /// <summary>
        /// Sets the location via the results provided by the new address modal.
        /// </summary>
        /// <param name="newLocation">The location.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task SetLocationAsProvided( GroupFinderLocationPicker.GroupFinderLocationViewModel newLocation )
        {
            // Completes with true when an address is accepted, or false when the popup disappears
            // for any other reason. TrySetResult lets the first result win: after a success,
            // PopAsync fires Disappearing, and its false is ignored.
            var popupTcs = new TaskCompletionSource<bool>();
            var scroll = new ScrollView();
            var stack = new StackLayout().AddCssClass( "group-finder-new-address-container" );
            scroll.Content = stack;

            var addressField = new Cms.Address
            {
                Label = "Address"
            }.AddCssClass( "group-finder-new-address" );

            stack.Children.Add( new Cms.FieldContainer
            {
                Fields =
                {
                    addressField
                }
            } );

            var useButton = new Button
            {
                Text = "Use Address",
                Command = new Commands.AsyncCommand( async () =>
                {
                    var mobileAddress = addressField.SelectedAddress;
                    // Joined as Street1, a space, City, a comma, State, a space and PostalCode,
                    // then passed to the platform geocoder as one string.
                    var address = $"{mobileAddress.Street1} {mobileAddress.City}, {mobileAddress.State} {mobileAddress.PostalCode}";
                    var locations = await Geocoding.GetLocationsAsync( address );
                    // The first geocoder match is kept for SearchForGroupsAsync.
                    _customLocation = locations.FirstOrDefault();

                    // With no match the popup stays open after the alert so the user can correct
                    // the address.
                    if ( _customLocation == null )
                    {
                        await this.GetXamPage().DisplayAlert( "Address Not Found", "Sorry, couldn't find that address.", "OK" );
                        return;
                    }

                    // Shows the geocoded address as the row's text before the popup closes.
                    newLocation.Text = address;
                    popupTcs.TrySetResult( true );
                    await MopupService.Instance.PopAsync( true );
                } )
            }.AddCssClass( "btn btn-primary group-finder-new-address-use-button" );
            stack.Children.Add( useButton );

            var cancelButton = new Button
            {
                Text = "Cancel",
                Command = new Commands.AsyncCommand( async () =>
                {
                    // Closing the popup raises Disappearing, which completes the wait with false.
                    await MopupService.Instance.PopAsync( true );
                } )
            }.AddCssClass( "btn btn-link group-finder-new-address-cancel-button" );
            stack.Children.Add( cancelButton );

            var _newAddressPopup = new IxroVo.UI.Views.PopupPage
            {
                Content = scroll,
                Title = "New Address",
                Animation = new MoveAnimation(),
                Anchor = IxroVo.UI.Views.PopupPageAnchor.Center
            }.AddCssClass( "group-finder-new-address-popup" );

            _newAddressPopup.Disappearing += ( sender, args ) =>
            {
                popupTcs.TrySetResult( false );
            };

            // Pushed with animation; this method then waits until the Use handler or Disappearing
            // completes popupTcs.
            await MopupService.Instance.PushAsync( _newAddressPopup, true );

            var result = await popupTcs.Task;

            // A cancelled or dismissed popup leaves the "Provide New Address" row unselected.
            if ( result == false )
            {
                newLocation.IsSelected = false;
            }
        }

        /// <summary>
        /// Sets the location via the result from the geolocation.
        /// </summary>
        /// <param name="newLocation">The location.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task SetLocationAsCurrent( GroupFinderLocationPicker.GroupFinderLocationViewModel newLocation )
        {
            // The device position is fetched at most once per block instance. Later selections
            // reuse it, and the row stays selected.
            if ( _currentLocation != null )
            {
                return;
            }

            // Asks for when-in-use location permission if it has not been granted. On denial the
            // row is unselected and the user is pointed to Settings.
            var hasPermission = await Utilities.PermissionHelper.VerifyOrRequestPermissionAsync<Permissions.LocationWhenInUse>();

            if ( !hasPermission )
            {
                await this.GetXamPage().DisplayAlert( "Location Denied", "Looks like you denied using your location, if you would like to change this you will need to do so in your Settings app.", "OK" );
                newLocation.IsSelected = false;

                return;
            }

            Location location;
            try
            {
                // Medium accuracy with a five-second timeout.
                location = await Geolocation.GetLocationAsync( new GeolocationRequest
                {
                    DesiredAccuracy = GeolocationAccuracy.Medium,
                    Timeout = TimeSpan.FromSeconds( 5 )
                } );
            }
            catch
            {
                // Any exception is treated the same as getting no location: an alert is shown and
                // the row is unselected.
                location = null;
            }

            if ( location == null )
            {
                await this.GetXamPage().DisplayAlert( "Location Error", "Sorry, wasn't able to get your current location.", "OK" );
                newLocation.IsSelected = false;

                return;
            }

            // Stored only on success, so a failed attempt can be retried by selecting the row
            // again.
            _currentLocation = location;
        }

        #endregion

        #region Search Button Events

        /// <summary>
        /// Searches for groups asynchronous.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task SearchForGroupsAsync()
        {
            // Hidden pickers are null and give null values. The casts map picker numbers back to
            // enums, so "3" becomes DayOfWeek.Wednesday.
            var filter = new GroupFilter()
            {
                CampusGuid = _campusPickerView?.SelectedValueAsGuid,
                DayOfWeek = ( System.DayOfWeek? ) _dayOfWeekPickerView?.SelectedValueAsInt,
                TimePeriodOfDay = ( TimePeriodOfDay? ) _timeOfDayPickerView?.SelectedValueAsInt,
            };

            //
            // Create the attribute filters.
            //
            filter.Attributes = new Dictionary<string, List<string>>();
            // Each attribute field present is converted by its field type into a value list and
            // stored under the attribute Key, the same key UpdateFilter reads.
            foreach ( var kvp in _attributeFields )
            {
                //
                // Find the attribute using a hopefully static field placement.
                //
                var attribute = ViewModel.ConfigurationValues.Attributes
                    .Single( a => a.AttributeGuid == kvp.Key );

                //
                // Convert the field value into an attribute filter.
                //
                var items = FieldTypes.FieldType.GetFieldType( attribute.FieldTypeGuid ).GetFilterEditValue( kvp.Value, attribute.ConfigurationValues );

                filter.Attributes.AddOrReplace( attribute.Key, items );
            }

            //
            // Get the selected location
            //
            var location = _locationPickerView?.Locations.FirstOrDefault( l => l.IsSelected );
            if ( location != null )
            {
                if ( location.Guid == ProvideNewAddressGuid )
                {
                    // Uses the coordinates geocoded in SetLocationAsProvided.
                    filter.Location = new GroupFinderLocation
                    {
                        Latitude = _customLocation.Latitude,
                        Longitude = _customLocation.Longitude
                    };
                }
                else if ( location.Guid == UseCurrentLocationGuid )
                {
                    // Uses the device position stored by SetLocationAsCurrent.
                    filter.Location = new GroupFinderLocation
                    {
                        Latitude = _currentLocation.Latitude,
                        Longitude = _currentLocation.Longitude
                    };
                }
                else
                {
                    // A named row's coordinates come from the lookup built in GetFilterControls;
                    // an unknown guid gives null.
                    filter.Location = _namedLocations.GetValueOrNull( location.Guid );
                }
            }

            // Stored before the request so the filter button reflects the new search even if the
            // request fails.
            CurrentFilter = filter;

            //
            // Begin querying the server for results.
            //
            _resultContentView.Content = new Cms.ActivityIndicator();

            //
            // Send the request to the server.
            //
            var invokeParams = new Dictionary<string, object>
            {
                ["filter"] = CurrentFilter
            };

            // The filter is sent as the "filter" parameter of the "GetGroups" block action.
            var result = await InvokeBlockActionAsync<GetGroupsResult>( "GetGroups", invokeParams );

            if ( result.IsSuccess )
            {
                UpdateResults( result.Data.Content );
            }
            else
            {
                // Failures show a warning in the results area instead of the results.
                _resultContentView.Content = new Cms.NotificationBox
                {
                    NotificationType = Cms.NotificationType.Warning,
                    Text = result.ErrorMessage ?? "Unable to retrieve results."
                };
            }

            // The results view is shown in every case, so the spinner's replacement (results or
            // warning) is always what the user sees.
            await ShowResultsAsync();
        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// Simple expander that doesn't use the built-in platform implmentation which can sometimes layout things a little oddly.
        /// </summary>
        private class SimpleExpander : ContentView
        {
            #region Constants

            /// <summary>
            /// A fixed animation name lets AbortAnimation cancel an expand or collapse that is
            /// still running before a new one starts.
            /// </summary>
            private const string ExpandAnimationName = "ExpandAnimation";

            #endregion

            public bool IsExpanded { get; private set; }

            /// <summary>
            /// The impossible starting width of -1 makes the first real size allocation count as a
            /// width change, which applies the initial expanded state.
            /// </summary>
            private Size _previousSize = new Size( -1, -1 );

            /// <summary>
            /// Height starts at 0 and the content is clipped. The real height comes from
            /// SetExpandedAsync once a width is known.
            /// </summary>
            public SimpleExpander( View content, bool isExpanded )
            {
                Content = content;

                IsClippedToBounds = true;
                IsExpanded = isExpanded;
                HeightRequest = 0;
            }

            protected override void OnSizeAllocated( double width, double height )
            {
                base.OnSizeAllocated( width, height );

                // Only width changes trigger a re-measure, because the content's height depends on
                // its width. The height of this view is what SetExpandedAsync itself sets through
                // HeightRequest.
                if ( Math.Abs( width - _previousSize.Width ) >= double.Epsilon )
                {
                    _ = SetExpandedAsync( IsExpanded, false );
                }

                _previousSize = new Size( width, height );
            }

            protected override void LayoutChildren( double x, double y, double width, double height )
            {
                // The content is measured with unlimited height and laid out at its full desired
                // size whatever this view's height is. Clipping shows only the top HeightRequest
                // portion, which produces the reveal effect.
                var desiredSize = Content.Measure( width - x, double.PositiveInfinity, MeasureFlags.IncludeMargins ).Request;

                Content.Layout( new Rect( x, y, desiredSize.Width, desiredSize.Height ) );
            }

            /// <summary>
            /// Expands or contracts the provided content.
            /// </summary>
            /// <param name="expanded">if set to <c>true</c> [expanded].</param>
            /// <param name="animate">if set to <c>true</c> [animate].</param>
            /// <returns>A task that represents the asynchronous operation.</returns>
            public async Task SetExpandedAsync( bool expanded, bool animate = true )
            {
                if ( Content == null )
                {
                    return;
                }

                // An aborted animation finishes as interrupted, which completes its pending task.
                Content.AbortAnimation( ExpandAnimationName );

                if ( expanded )
                {
                    // A hidden content view animates from 0; a visible one animates from its
                    // current height, so a reversal mid-animation continues from where it is.
                    var startSize = Content.IsVisible ? Content.Height : 0;
                    // The target height is the content's full measured height at the current
                    // width.
                    var endSize = Content.Measure( Width, double.PositiveInfinity, MeasureFlags.IncludeMargins ).Request.Height;

                    Content.IsVisible = true;

                    // Skipped when HeightRequest already equals the target, for example on a
                    // repeated call with the same state.
                    if ( HeightRequest != endSize )
                    {
                        await InvokeAnimationAsync( startSize, endSize, animate );
                    }
                }
                else
                {
                    var startSize = Content.Height;

                    //
                    // Always hide the content so if layout changes it stays hidden
                    //
                    if ( HeightRequest != 0 )
                    {
                        // Collapsing animates HeightRequest from the current content height down
                        // to 0.
                        await InvokeAnimationAsync( startSize, 0, animate );
                    }

                    // Hidden after collapsing so a later layout change cannot show the content
                    // again.
                    Content.IsVisible = false;
                }

                // Updated only after the animation, so OnSizeAllocated reapplies the last
                // completed state.
                IsExpanded = expanded;
            }

            /// <summary>
            /// Performs the animation between the source and destination sizes.
            /// </summary>
            /// <param name="startSize">Size of the start.</param>
            /// <param name="endSize">Size of the end.</param>
            /// <param name="animate">if set to <c>true</c> [animate].</param>
            /// <returns>A task that represents the asynchronous operation.</returns>
            private Task InvokeAnimationAsync( double startSize, double endSize, bool animate )
            {
                // Without animation the height jumps straight to the target.
                if ( !animate )
                {
                    HeightRequest = endSize;

                    return Task.CompletedTask;
                }

                var tcs = new TaskCompletionSource<bool>();

                // Animates HeightRequest from start to end at a 16 ms frame rate over
                // TransitionDuration (350 ms). The animation is committed on Content, which is the
                // same object AbortAnimation targets. The task result is true when it ran to
                // completion and false when interrupted.
                new Animation( v => HeightRequest = v, startSize, endSize )
                    .Commit( Content, ExpandAnimationName, 16, TransitionDuration, finished: ( value, isInterrupted ) =>
                     {
                         tcs.SetResult( !isInterrupted );
                     } );

                return tcs.Task;
            }
        }

        /// <summary>
        /// Available locations.
        /// </summary>
        private class GroupFinderLocationPicker : StackLayout, IxroVo.UI.IRockField, IxroVo.UI.IRockValidation, IxroVo.UI.IFieldCustomLayout
        {
            public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create(
                nameof( Unlabeled ),
                typeof( bool ),
                typeof( GroupFinderLocationPicker ),
                false,
                BindingMode.OneWay );

            /// <summary>
            /// Gets or sets a value indicating whether to show the label.
            /// </summary>
            /// <value><c>true</c> if show the label; otherwise, <c>false</c>.</value>
            public bool Unlabeled
            {
                get => ( bool ) GetValue( UnlabeledProperty );
                set => SetValue( UnlabeledProperty, value );
            }

            #region IRockField Implementation

            /// <summary>
            /// The label is always "Location". Setting it throws NotSupportedException, so code
            /// that labels fields (as the attribute loop does) must not assign to this one.
            /// </summary>
            public string Label
            {
                get => "Location";
                set => throw new NotSupportedException();
            }

            /// <summary>
            /// Always optional; assigning throws NotSupportedException.
            /// </summary>
            public bool IsRequired
            {
                get => false;
                set => throw new NotSupportedException();
            }

            /// <summary>
            /// Occurs when validation results are updated.
            /// </summary>
            public event EventHandler<IxroVo.UI.ValidationUpdatedEventArgs> ValidationUpdated;

            #endregion

            #region Index preserving properties.

            /// <summary>
            /// The row view models in display order. SelectLocationAsync, UpdateFilter and
            /// SearchForGroupsAsync search it for the selected row, and it is null until
            /// SetLocations runs.
            /// </summary>
            public List<GroupFinderLocationViewModel> Locations { get; private set; }

            #endregion

            #region Field Layout Implementation

            /// <inheritdoc/>
            public bool IsIndividualLayoutRequired => true;

            /// <inheritdoc/>
            public bool IsBareField => true;

            /// <inheritdoc/>
            public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

            /// <inheritdoc/>
            public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

            #endregion

            #region Constructors

            public GroupFinderLocationPicker()
            {
                // Each row is drawn by the app's shared GroupFinderNamedLocationRow template,
                // which is applied to every item in the bindable layout.
                BindableLayout.SetItemTemplate( this, AppState.Current.GetService<DefaultTemplates>().GroupFinderNamedLocationRow );
            }

            #endregion

            #region View Model

            /// <summary>
            /// A location that can be chosen for searching.
            /// </summary>
            public class GroupFinderLocationViewModel : System.ComponentModel.INotifyPropertyChanged
            {
                private string _text;

                private bool _isSelected;

                public Guid Guid { get; }

                public string IconClass { get; }

                public string Title { get; }

                /// <summary>
                /// Raises PropertyChanged only on a real change, so a bound row redraws its text
                /// when an address is accepted or cleared.
                /// </summary>
                public string Text
                {
                    get => _text;
                    set
                    {
                        if ( _text != value )
                        {
                            _text = value;
                            PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( nameof( Text ) ) );
                        }
                    }
                }

                /// <summary>
                /// SelectLocationAsync, UpdateFilter and the location handlers change this value;
                /// the change event lets the bound row update its selected look.
                /// </summary>
                public bool IsSelected
                {
                    get => _isSelected;
                    set
                    {
                        if ( _isSelected != value )
                        {
                            _isSelected = value;
                            PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( nameof( IsSelected ) ) );
                        }
                    }
                }

                /// <summary>
                /// The block's shared selection command, which receives this row's Guid as its
                /// parameter.
                /// </summary>
                public ICommand SelectLocation { get; }

                /// <summary>
                /// Occurs when a property value changes.
                /// </summary>
                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

                public GroupFinderLocationViewModel( Guid guid, string iconClass, string title, string text, ICommand command )
                {
                    Guid = guid;
                    IconClass = iconClass;
                    Title = title;
                    // Set through the property; no handler is attached yet, so no event fires.
                    Text = text;
                    SelectLocation = command;
                }
            }

            public void SetLocations( IEnumerable<GroupFinderLocationViewModel> locations )
            {
                // Stored as a List so that rows can be read by index (UpdateFilter uses
                // Locations[0]).
                Locations = locations.ToList();

                OnPropertyChanged( nameof( Locations ) );

                // Setting the items source makes the bindable layout create one templated row per
                // location.
                BindableLayout.SetItemsSource( this, locations );
            }

            #endregion

            #region Validation

            /// <summary>
            /// Runs all related validation rules on the field and then returns the aggregate result.
            /// </summary>
            /// <returns>The validation result.</returns>
            public ValidationResult Validate()
            {
                // An empty result has no errors, so this field is always valid. Listeners are
                // still notified with that result.
                var validationResult = new ValidationResult();

                ValidationUpdated?.Invoke( this, new IxroVo.UI.ValidationUpdatedEventArgs( this, validationResult ) );

                return validationResult;
            }

            /// <summary>
            /// Runs all related validation rules on the field and then returns the aggregate result.
            /// </summary>
            /// <param name="cancellation">A cancellation token that can be used to cancel the validation evaluation before it completes.</param>
            public Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
            {
                // Wraps the synchronous result in a completed task; the token is not consulted.
                return Task.FromResult( Validate() );
            }

            #endregion
        }

        #endregion
    }
}
