/*
 * Loads a group's members from the server, renders them through the block's configured template as
 * XAML, and lets the user narrow the list through a filter cover sheet. On load the server version
 * picks one of two paths: the legacy path makes one GetGroupDetails call and loads the template
 * into the block itself, while the newer path builds a three-row grid of header, activity
 * indicator and member list. Filter choices live in per-user block preferences whose keys are
 * prefixed with the group GUID. UpdateFilter reads them into the internal view model and _filter
 * before each fetch, and SaveFilterAsync writes them back before reloading the list. The internal
 * view model carries all bound state, including the member GUIDs handed to the entity-set command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using Newtonsoft.Json;

using Rock.Common.Mobile.Blocks.Groups.GroupMemberList;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IconButton = IxroVo.UI.Views.IconButton;
using ScrollView = IxroVo.Cms.ScrollView;

namespace IxroVo.Blocks.Groups
{
    /// <summary>
    /// A block that shows a list of all group members of a group.
    /// </summary>
    [BlockTypeGuid( "5A6D2ADB-03A7-4B55-8EAA-26A37116BFF1" )]
    public class GroupMemberList : BlockBase<Configuration, ViewModels.Groups.GroupMemberListViewModel>
    {
        #region Keys

        /// <summary>
        /// Passed as the entity type, together with the member GUIDs from the last load, to the
        /// entity-set command built in the constructor.
        /// </summary>
        private static readonly Guid PersonEntityTypeGuid = "72657ED8-D16E-492E-AC12-144C5E7567E7".AsGuid();

        /// <summary>
        /// A set of keys used to access page parameters.
        /// </summary>
        public static class PageParameterKeys
        {
            /// <summary>
            /// The group GUID of the group to access.
            /// </summary>
            public const string GroupGuid = "GroupGuid";

            /// <summary>
            /// Overrides the block setting to show or hide the Unknown option for the Gender filter.
            /// </summary>
            public const string ShowUnknownAsGenderFilterOption = "ShowUnknownAsGenderFilterOption";
        }

        /// <summary>
        /// A set of keys used for the block preferences.
        /// </summary>
        private class FilterKey
        {
            /// <summary>
            /// The key to save and recall the group roles setting.
            /// </summary>
            public const string GroupRoles = "filter-GroupRole";

            /// <summary>
            /// The key to save and recall the gender setting.
            /// </summary>
            public const string Gender = "filter-Gender";

            /// <summary>
            /// The key to save and recall the child groups setting.
            /// </summary>
            public const string ChildGroups = "filter-ChildGroup";

            /// <summary>
            /// The key to save and recall the group role type setting.
            /// </summary>
            public const string GroupRoleType = "filter-GroupRoleType";

            /// <summary>
            /// The key to save and recall the attendance setting.
            /// </summary>
            public const string Attendance = "filter-Attendance";

            /// <summary>
            /// The key to save and recall the include inactive setting.
            /// </summary>
            public const string IncludeInactive = "filter-IncludeInactive";
        }

        #endregion

        #region View Models

        /// <summary>
        /// This is the view model that is used by the page ViewModel
        /// for databinding, but is not available outside of this class.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Bound to the visibility of the activity indicator in grid row 1.
            /// GetMemberListContent sets it true while it fetches and clears it in its finally
            /// block.
            /// </summary>
            public bool IsRefreshing
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// This setter and each filter-selection setter below also raise a change for
            /// IsFilterActive, so the filter button's active state follows any change to a
            /// selection.
            /// </summary>
            public bool IncludeInactive
            {
                get => GetValue<bool>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            public List<Guid> SelectedChildGroups
            {
                get => GetValue<List<Guid>>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            public List<Guid> SelectedGroupRoles
            {
                get => GetValue<List<Guid>>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            public List<GroupRoleTypeSpecifier> SelectedGroupRoleTypes
            {
                get => GetValue<List<GroupRoleTypeSpecifier>>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            public List<Gender> SelectedGenders
            {
                get => GetValue<List<Gender>>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            public AttendanceFilterOptionBag SelectedAttendance
            {
                get => GetValue<AttendanceFilterOptionBag>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            /// <summary>
            /// True when at least one filter holds a value. A null list and an empty list both
            /// count as inactive, because `?.Count &gt; 0` is false for null. For example,
            /// SelectedGenders = [] with every other selection null or false gives false.
            /// </summary>
            public bool IsFilterActive
            {
                get
                {
                    if ( IncludeInactive )
                    {
                        return true;
                    }

                    if ( SelectedGroupRoles?.Count > 0 )
                    {
                        return true;
                    }

                    if ( SelectedGenders?.Count > 0 )
                    {
                        return true;
                    }

                    if ( SelectedChildGroups?.Count > 0 )
                    {
                        return true;
                    }

                    if ( SelectedGroupRoleTypes?.Count > 0 )
                    {
                        return true;
                    }

                    // Choosing "No Filter" on the filter page deserializes to null, so that choice
                    // clears this check.
                    if( SelectedAttendance != null )
                    {
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// GroupTitle is computed from GroupDetails, so its change is raised here to refresh
            /// the bound title label.
            /// </summary>
            public GroupDetailBag GroupDetails
            {
                get => GetValue<GroupDetailBag>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( GroupTitle ) );
                }
            }

            /// <summary>
            /// The count label reads Members, so its change is raised here.
            /// </summary>
            public List<Dictionary<string, object>> Members
            {
                get => GetValue<List<Dictionary<string, object>>>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( MembersCountDetailString ) );
                }
            }

            public string MembersCountDetailString
            {
                // With 12 loaded members and a total of 40, this reads "Showing 12 of 40". A null
                // side interpolates as empty text.
                get => $"Showing {Members?.Count} of {GroupDetails?.TotalGroupMemberCount}";
                set => SetValue( value );
            }

            public string GroupTitle
            {
                get => GroupDetails?.Title ?? "";
                set => SetValue( value );
            }

            /// <summary>
            /// Has no change notification. The entity-set command reads it only when it runs, so
            /// the command gets the GUIDs of the most recent load.
            /// </summary>
            public List<Guid> EntityItemGuids { get; set; }
        }

        /// <summary>
        /// Filter page for group member list filters.
        /// </summary>
        private class FilterPage : ContentPage
        {
            /// <summary>
            /// Each list stays null unless its block setting turns that filter on, so SetFilter and
            /// GetFilter check every one for null.
            /// </summary>
            private readonly SwitchList _includeInactiveSwitchList;
            private readonly SwitchList _groupRoleTypeSwitchList;
            private readonly SwitchList _groupRoleSwitchList;
            private readonly SwitchList _genderSwitchList;
            private readonly SwitchList _childGroupSwitchList;
            private readonly SingleSelectList _attendanceSingleSelectList;

            /// <summary>
            /// Assigned by ShowFilterAsync after construction and run through SaveAsync when the
            /// sheet's Done button is pressed.
            /// </summary>
            public ICommand SaveCommand { get; set; }

            /// <summary>
            /// Fields are added in a fixed order: inactive, role type, role, gender, subgroup,
            /// attendance. Each appears only when its setting allows it.
            /// </summary>
            public FilterPage( GroupDetailBag groupDetailBag, Configuration blockConfiguration )
            {
                var formLayout = new FieldContainer
                {
                    FieldLayout = FieldLayout.Individual
                }
                .AddCssClass( "p-16" );

                if ( blockConfiguration.ShowInactiveMembersFilter )
                {
                    _includeInactiveSwitchList = new SwitchList();
                    // A single switch. SetFilter selects it through bool.ToString(), and GetFilter
                    // parses the first selected value back with AsBooleanOrNull, so no selection
                    // reads as false.
                    _includeInactiveSwitchList.Options.Add( new Parameter { Name = "Include Inactive", Value = true } );

                    formLayout.Fields.Add( _includeInactiveSwitchList );
                }

                if ( blockConfiguration.ShowGroupRoleTypeFilter )
                {
                    _groupRoleTypeSwitchList = new SwitchList
                    {
                        Label = "Group Role Type",
                    };

                    foreach ( var groupRoleType in groupDetailBag.GroupRoleTypes )
                    {
                        // Option values are the enum's integer form. SetFilter casts the saved
                        // specifiers to int strings so they match, and GetFilter converts them
                        // back with ConvertToEnum.
                        _groupRoleTypeSwitchList.Options.Add( new Parameter
                        {
                            Name = groupRoleType.Text,
                            Value = groupRoleType.Value
                                .ConvertToEnumOrNull<GroupRoleTypeSpecifier>()
                                .ConvertToInt()
                        } );
                    }

                    formLayout.Fields.Add( _groupRoleTypeSwitchList );
                }

                if ( blockConfiguration.ShowGroupRoleFilter )
                {
                    _groupRoleSwitchList = new SwitchList
                    {
                        Label = "Group Role"
                    };

                    foreach ( var role in groupDetailBag.GroupRoles )
                    {
                        // GetFilter parses the selected values with AsGuid, so a role selection
                        // survives the round trip only when its value is a GUID string.
                        _groupRoleSwitchList.Options.Add( new Parameter
                        {
                            Name = role.Text,
                            Value = role.Value
                        } );
                    }

                    formLayout.Fields.Add( _groupRoleSwitchList );
                }

                if ( blockConfiguration.ShowGenderFilter )
                {
                    // Values are the integer form of Gender. SetFilter casts saved genders to int
                    // strings so they match these options.
                    _genderSwitchList = new SwitchList
                    {
                        Label = "Gender",
                        Options = new List<Parameter>
                        {
                            new Parameter { Name = "Male", Value = 1},
                            new Parameter { Name = "Female", Value = 2}
                        }
                    };

                    if ( blockConfiguration.ShowUnknownAsGenderFilterOption )
                    {
                        // Inserted at index 0 so Unknown is listed first. The setting may come
                        // from the query string override applied in ShowFilterAsync.
                        _genderSwitchList.Options.Insert( 0, new Parameter { Name = "Unknown", Value = 0 } );
                    }

                    formLayout.Fields.Add( _genderSwitchList );
                }

                // The subgroup switch list is added only when the group has child groups to choose
                // from.
                if ( blockConfiguration.ShowChildGroupFilter && groupDetailBag.ChildGroups.Any() )
                {
                    _childGroupSwitchList = new SwitchList { Label = "Subgroup" };
                    foreach ( var subgroup in groupDetailBag.ChildGroups )
                    {
                        _childGroupSwitchList.Options.Add( new Parameter { Name = subgroup.Text, Value = subgroup.Value } );
                    }

                    formLayout.Fields.Add( _childGroupSwitchList );
                }

                // Shown only when at least one week range is configured. Each configured range
                // adds three options.
                if ( blockConfiguration.ShowAttendanceFilter && ( blockConfiguration.AttendanceFilterShortWeekRange != null || blockConfiguration.AttendanceFilterLongWeekRange != null ) )
                {
                    _attendanceSingleSelectList = new SingleSelectList
                    {
                        Label = "Attendance",
                    };

                    // Default option if no attendance filter is applied,
                    _attendanceSingleSelectList.Options.Add( new Parameter { Name = "No Filter", Value = string.Empty } );
                    // Starts on the empty "No Filter" value. GetFilter deserializes empty text to
                    // null, meaning no attendance filter.
                    _attendanceSingleSelectList.SelectedValue = string.Empty;

                    // With a short range of 4, this adds the Attended, Absent and
                    // AttendanceAndNone options for 4 weeks. A long range adds the same three
                    // options for its own week count.
                    if ( blockConfiguration.AttendanceFilterShortWeekRange != null )
                    {
                        var shortWeekCount = blockConfiguration.AttendanceFilterShortWeekRange.Value;

                        _attendanceSingleSelectList.Options.Add( GetItemParameter( shortWeekCount, AttendanceFilterOptionType.Attended ) );
                        _attendanceSingleSelectList.Options.Add( GetItemParameter( shortWeekCount, AttendanceFilterOptionType.Absent ) );
                        _attendanceSingleSelectList.Options.Add( GetItemParameter( shortWeekCount, AttendanceFilterOptionType.AttendanceAndNone ) );
                    }

                    if ( blockConfiguration.AttendanceFilterLongWeekRange != null )
                    {
                        var longWeekCount = blockConfiguration.AttendanceFilterLongWeekRange.Value;

                        _attendanceSingleSelectList.Options.Add( GetItemParameter( longWeekCount, AttendanceFilterOptionType.Attended ) );
                        _attendanceSingleSelectList.Options.Add( GetItemParameter( longWeekCount, AttendanceFilterOptionType.Absent ) );
                        _attendanceSingleSelectList.Options.Add( GetItemParameter( longWeekCount, AttendanceFilterOptionType.AttendanceAndNone ) );
                    }

                    formLayout.Fields.Add( _attendanceSingleSelectList );
                }

                Content = new ScrollView
                {
                    Content = formLayout
                };
            }

            /// <summary>
            /// Builds one attendance option. The display name joins the option type's description
            /// with the week count, e.g. "... in the Last 4 Weeks", and the value is the JSON of an
            /// AttendanceFilterOptionBag holding the type and range. Using JSON as the value lets
            /// GetFilter rebuild the bag directly from the selection.
            /// </summary>
            private Parameter GetItemParameter( int count, AttendanceFilterOptionType option )
            {
                var filterOption = new AttendanceFilterOptionBag
                {
                    FilterType = option,
                    Range = count
                };

                return new Parameter
                {
                    Name = $"{option.GetDescription()} in the Last {count} Weeks",
                    Value = filterOption.ToJson()
                };
            }

            /// <summary>
            /// Pushes a saved filter into whichever lists exist. Values are converted to the same
            /// string forms the options use, so the matching options show as selected.
            /// </summary>
            public void SetFilter( FilterBag filter )
            {
                // Include Inactive is only switched on here, never off, so a false value leaves
                // the switch as constructed.
                if ( _includeInactiveSwitchList != null && filter.IncludeInactive )
                {
                    _includeInactiveSwitchList.SelectedValues = new List<string> { filter.IncludeInactive.ToString() };
                }

                if ( _groupRoleTypeSwitchList != null )
                {
                    _groupRoleTypeSwitchList.SelectedValues = filter.SelectedGroupTypeRoles?.Select( i => ( ( int ) i ).ToString() );
                }

                if ( _groupRoleSwitchList != null )
                {
                    _groupRoleSwitchList.SelectedValues = filter.SelectedGroupRoles?.Select( gr => gr.ToString() );
                }

                if ( _genderSwitchList != null )
                {
                    _genderSwitchList.SelectedValues = filter.SelectedGenders?.Select( g => ( ( int ) g ).ToString() );
                }

                if ( _childGroupSwitchList != null )
                {
                    _childGroupSwitchList.SelectedValues = filter.SelectedChildGroups?.Select( g => g.ToString() );
                }

                if ( _attendanceSingleSelectList != null ) 
                { 
                    // Matching relies on ToJson producing the same text as the option value built
                    // by GetItemParameter. A null selection selects "No Filter".
                    _attendanceSingleSelectList.SelectedValue = filter.SelectedAttendance?.ToJson() ?? string.Empty;
                }
            }

            /// <summary>
            /// Reads the current selections back into a FilterBag. A filter whose list was never
            /// built yields null, and a missing attendance list or the empty "No Filter" value
            /// deserializes to null.
            /// </summary>
            public FilterBag GetFilter()
            {
                var selectedAttendance = JsonConvert.DeserializeObject<AttendanceFilterOptionBag>( _attendanceSingleSelectList?.SelectedValue ?? string.Empty );

                return new FilterBag
                {
                    IncludeInactive = _includeInactiveSwitchList?.SelectedValues?.FirstOrDefault().AsBooleanOrNull() ?? false,
                    SelectedGenders = _genderSwitchList?.SelectedValues?.Select( s => s.ConvertToEnum<Gender>() ).ToList(),
                    SelectedGroupRoles = _groupRoleSwitchList?.SelectedValues?.Select( s => s.AsGuid() ).ToList(),
                    SelectedGroupTypeRoles = _groupRoleTypeSwitchList?.SelectedValues?.Select( s => s.ConvertToEnum<GroupRoleTypeSpecifier>() ).ToList(),
                    SelectedChildGroups = _childGroupSwitchList?.SelectedValues?.Select( s => s.AsGuid() ).ToList(),
                    SelectedAttendance = selectedAttendance
                };
            }

            /// <summary>
            /// Awaits an AsyncCommand so the Done button waits for saving, sheet dismissal and the
            /// list reload. Any other ICommand is run through the synchronous Execute.
            /// </summary>
            public async Task SaveAsync()
            {
                if ( SaveCommand is AsyncCommand command )
                {
                    await command.ExecuteAsync( null );
                }
                else
                {
                    SaveCommand?.Execute( null );
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The internal view model to be bound to our content.
        /// </summary>
        private InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// A class containing all the filter data.
        /// </summary>
        private FilterBag _filter;

        /// <summary>
        /// The member list content view.
        /// </summary>
        private View _memberListContent;

        /// <summary>
        /// The content layout view.
        /// </summary>
        private Grid _layout;

        #endregion

        #region Properties

        /// <summary>
        /// The group GUID of the Group.
        /// </summary>
        public Guid? GroupGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.GroupGuid )?.AsGuidOrNull();

        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupMemberList()
        {
            // The lambda reads _viewModel.EntityItemGuids each time it runs, not when it is built,
            // so later reloads are reflected.
            ViewModel.CreateEntitySetAndNavigate = new AsyncCommand( async param =>
            {
                var entitySetCommand = new CreateEntitySetAndNavigateCommand( PersonEntityTypeGuid, _viewModel.EntityItemGuids );

                await entitySetCommand.ExecuteAsync( param );
            } );

            Expands = true;
        }

        /// <summary>
        /// Called when the block is being loaded.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            if ( AppState.Current.RockServerVersion < new Version( 1, 15, 0, 0 ) )
            {
                await ConfigureLegacyContent();
            }
            else
            {
                await ConfigureContent();
            }
        }

        /// <summary>
        /// Gets the page content for displaying with the new filter options.
        /// </summary>
        private async Task ConfigureContent()
        {
            // Loads saved selections before the header binds, so the filter button starts in the
            // right active state. GetMemberListContent repeats this before every fetch.
            UpdateFilter(); 

            var layout = new Grid
            {
                RowDefinitions = { new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Star ) }
            }
            .AddCssClass( "gap-row-8" );
            
            // In legacy style mode the row spacing of 8 is set directly, alongside the gap-row-8
            // class.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                layout.RowSpacing = 8;
            }

            layout.Add( GetHeaderContent(), 0, 0 );
            layout.Add( new IxroVo.Cms.ActivityIndicator().Bind( IsVisibleProperty, nameof(_viewModel.IsRefreshing), source: _viewModel ), 0, 1 );

            // GroupDetails is only assigned when this fetch succeeds, which the check below relies
            // on.
            _memberListContent = await GetMemberListContent();

            layout.Add( _memberListContent, 0, 2 );

            // A failed first fetch replaces the whole block with an error. _layout then stays
            // null, and the filter button is never shown, so ReloadMemberListTemplate cannot run.
            if ( _viewModel.GroupDetails == null )
            {
                Content = GetErrorView( "An error occurred while trying to get the corresponding group member data." );
            }
            else
            {
                Content = layout;
                _layout = layout;
            }
        }

        /// <summary>
        /// Two-column header: the title and member-count labels are stacked in column 0, and the
        /// filter button spans both rows in column 1.
        /// </summary>
        private View GetHeaderContent()
        {
            var layout = new Grid
            {
                RowDefinitions = { new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ) },
                ColumnDefinitions = {new ColumnDefinition(), new ColumnDefinition( GridLength.Auto ) }
            }
            .AddCssClass( "group-member-list-header" );

            layout.Add( new Label
            {
            }
            .AddCssClass( "h3 member-list-title title1 bold text-interface-strongest" )
            .Bind( Label.TextProperty, nameof( _viewModel.GroupTitle ), source: _viewModel )
            .CenterVertical()
            .Row( 0 )
            .Column( 0 ) );

            layout.Add( new Label
            {
            }
            .AddCssClass( "subtitle member-list-subtitle text-gray-600 body text-interface-strong" )
            .Bind( Label.TextProperty, nameof( _viewModel.MembersCountDetailString ), source: _viewModel )
            .CenterVertical()
            .Row( 1 )
            .Column( 0 ) );

            var filterButton = IconButton.GetDefaultFilterMenuButton()
                .Bind( IconButton.IsActiveProperty, nameof( _viewModel.IsFilterActive ), source: _viewModel )
                .Row( 0 )
                .Column( 1 )
                .RowSpan( 2 )
                .CenterVertical();

            // Opens the filter cover sheet.
            filterButton.Command = new AsyncCommand( ShowFilterAsync );

            layout.Add( filterButton );

            return layout;
        }

        /// <summary>
        /// Gets the view that contains the main member list content.
        /// </summary>
        /// <returns>A new instance of <see cref="View"/> to be displayed for block members.</returns>
        private async Task<View> GetMemberListContent()
        {
            // Fetches the members under the current saved filter, fills the view model, builds
            // merge fields and renders the template. Every failure path returns a view instead of
            // throwing.
            try
            {
                _viewModel.IsRefreshing = true;
                // Rereads the preferences so the request uses what SaveFilterAsync has just
                // stored.
                UpdateFilter();

                var queryParams = new Dictionary<string, object>
                {
                    { "filterBag", _filter }
                };

                var actionResult = await InvokeBlockActionAsync<GroupDetailBag>( "GetGroupDetailsWithFilterOptions", queryParams );

                // On failure GroupDetails keeps its previous value. On the first load that value
                // is null, which makes ConfigureContent show the block-level error.
                if ( !actionResult.IsSuccess || actionResult.Data == null )
                {
                    return GetErrorView( "An error occurred while trying to get the corresponding group member data." );
                }

                _viewModel.GroupDetails = actionResult.Data;
                // Members is turned into its string form and parsed into a list of dictionaries,
                // so the template and the GUID extraction below can read properties by name.
                _viewModel.Members = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>( _viewModel.GroupDetails.Members.ToStringSafe() );

                var memberMergeFields = GetCommonMergeFields();

                // Falls back to Guid.Empty when no detail page is configured.
                memberMergeFields.Add( "DetailPage", ViewModel.ConfigurationValues.GroupMemberDetailPage ?? Guid.Empty );
                memberMergeFields.Add( "Title", _viewModel.GroupDetails.Title );

                List<Guid> members = new List<Guid>();
                // Adds the people only if Group By Person is turned on.
                if ( ViewModel.ConfigurationValues.GroupByPerson )
                {
                    members = _viewModel.Members
                        .Select( m => m.GetPropertyValue( "Guid" ).ToStringSafe().AsGuidOrNull() )
                        .Where( g => g != null && g != Guid.Empty )
                        .Select( g => g.Value )
                        .ToList();
                    memberMergeFields.Add( "People", _viewModel.Members );
                }
                else
                {
                    members = _viewModel.Members
                        .Select( m => m.GetPropertyValue( "PersonGuid" ).ToStringSafe().AsGuidOrNull() )
                        .Where( g => g != null && g != Guid.Empty )
                        .Select( g => g.Value )
                        .ToList();
                    memberMergeFields.Add( "Members", _viewModel.Members );
                }

                // Kept for the entity-set command built in the constructor.
                _viewModel.EntityItemGuids = members;

                var content = ViewModel.ResolveMergeFields( ViewModel.ConfigurationValues.Template, memberMergeFields );

                content = content.WrapOuterXamlContent();

                return GetXamlView( content );
            }
            catch ( Exception ex )
            {
                // Any exception becomes a notification box. The finally block clears IsRefreshing
                // on every path, including the early error return.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
            finally 
            {
                _viewModel.IsRefreshing = false;
            }
        }

        /// <summary>
        /// Generates a group prefixed filter key if a group guid is present, otherwise does nothing.
        /// </summary>
        /// <param name="groupGuid">The group guid.</param>
        /// <param name="key">The key.</param>
        /// <returns>A prefixed key.</returns>
        private string GetGroupPrefixedFilterKey( Guid? groupGuid, string key )
        {
            // For group X and "filter-Gender" this gives "X-filter-Gender", so each group keeps
            // its own filters. Without a group GUID the bare key is shared by every such page.
            if ( groupGuid != null )
            {
                return $"{groupGuid}-{key}";
            }

            return key;
        }

        /// <summary>
        /// Gets the filter data from the block user preferences, and assigns the filter data to the filter view model.
        /// </summary>
        private void UpdateFilter()
        {
            var groupGuid = GroupGuid;

            // A preference that is missing or fails to parse becomes null, which means no filter.
            // Include inactive falls back to false.
            _viewModel.SelectedGenders = GetBlockUserPreference( GetGroupPrefixedFilterKey( groupGuid, FilterKey.Gender ) )?.FromJsonOrNull<List<Gender>>();
            _viewModel.SelectedGroupRoles = GetBlockUserPreference( GetGroupPrefixedFilterKey( groupGuid, FilterKey.GroupRoles ) )?.FromJsonOrNull<List<Guid>>();
            _viewModel.SelectedGroupRoleTypes = GetBlockUserPreference( GetGroupPrefixedFilterKey( groupGuid, FilterKey.GroupRoleType ) )?.FromJsonOrNull<List<GroupRoleTypeSpecifier>>();
            _viewModel.SelectedChildGroups = GetBlockUserPreference( GetGroupPrefixedFilterKey( groupGuid, FilterKey.ChildGroups ) )?.FromJsonOrNull<List<Guid>>();
            _viewModel.SelectedAttendance = GetBlockUserPreference( GetGroupPrefixedFilterKey( groupGuid, FilterKey.Attendance ) )?.FromJsonOrNull<AttendanceFilterOptionBag>();
            _viewModel.IncludeInactive = GetBlockUserPreference( GetGroupPrefixedFilterKey( groupGuid, FilterKey.IncludeInactive ) )?.FromJsonOrNull<bool>() ?? false;

            // Built from the view model values just set, so the request filter and the filter
            // button state match.
            _filter = new FilterBag
            {
                SelectedAttendance = _viewModel.SelectedAttendance,
                SelectedGenders = _viewModel.SelectedGenders,
                SelectedGroupRoles = _viewModel.SelectedGroupRoles,
                SelectedGroupTypeRoles = _viewModel.SelectedGroupRoleTypes,
                SelectedChildGroups = _viewModel.SelectedChildGroups,
                IncludeInactive = _viewModel.IncludeInactive
            };
        }

        /// <summary>
        /// Shows a pop-up filter page that will allow the user to modify their filter options.
        /// </summary>
        private async Task ShowFilterAsync()
        {
            var config = ViewModel.ConfigurationValues;

            // A ShowUnknownAsGenderFilterOption query parameter that parses as a boolean overrides
            // the block setting. Otherwise the configured value is kept.
            config.ShowUnknownAsGenderFilterOption = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.ShowUnknownAsGenderFilterOption )?.AsBooleanOrNull()
                ?? ViewModel.ConfigurationValues.ShowUnknownAsGenderFilterOption;

            var filterPage = new FilterPage( _viewModel.GroupDetails, config )
            {
                Title = "Filters"
            }
            .AddCssClass( "filter-page" );

            // Saving is wired through SaveCommand, so FilterPage.SaveAsync can await it when Done
            // is pressed.
            filterPage.SaveCommand = new AsyncCommand( async () =>
            {
                await SaveFilterAsync( filterPage );
            } );

            // Prefills the page with the filter last loaded from preferences.
            filterPage.SetFilter( _filter );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), filterPage, new ShowCoverSheetParameters
            {
                SheetTitle = "Filters",
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( async () =>
                    {
                        await filterPage.SaveAsync();
                    } )
                }
            } );
        }

        /// <summary>
        /// Removes the old member list content and replaces it with a newly
        /// loaded member list template that uses the updated filter.
        /// </summary>
        private async Task ReloadMemberListTemplate()
        {
            // The old content is hidden and removed before the fetch, so only the row-1 activity
            // indicator shows while loading. The new content takes the same row 2.
            _memberListContent.IsVisible = false;

            _layout.Remove( _memberListContent );

            _memberListContent = await GetMemberListContent();

            _layout.Add( _memberListContent, 0, 2 );
        }

        /// <summary>
        /// Saves the current filter data via the block user preferences, and invokes the update member list task.
        /// </summary>
        /// <param name="filterPage">The filter page containing the new updated filter options.</param>
        /// <returns>A task for the awaitable.</returns>
        private async Task SaveFilterAsync( FilterPage filterPage )
        {
            var groupGuid = GroupGuid;
            var filter = filterPage.GetFilter();

            // Selections with no value, and Include Inactive when false, are written as null. Keys
            // get the same group prefix UpdateFilter reads with.
            var prefs = new Dictionary<string, string>
            {
                [GetGroupPrefixedFilterKey( groupGuid, FilterKey.Gender )] = filter.SelectedGenders?.ToJson(),
                [GetGroupPrefixedFilterKey( groupGuid, FilterKey.GroupRoles )] = filter.SelectedGroupRoles?.ToJson(),
                [GetGroupPrefixedFilterKey( groupGuid, FilterKey.GroupRoleType )] = filter.SelectedGroupTypeRoles?.ToJson(),
                [GetGroupPrefixedFilterKey( groupGuid, FilterKey.ChildGroups )] = filter.SelectedChildGroups?.ToJson(),
                [GetGroupPrefixedFilterKey( groupGuid, FilterKey.Attendance )] = filter.SelectedAttendance?.ToJson(),
                [GetGroupPrefixedFilterKey( groupGuid, FilterKey.IncludeInactive )] = filter.IncludeInactive ? filter.IncludeInactive.ToJson() : null
            };

            // Must finish before the reload, because GetMemberListContent rebuilds the filter from
            // these stored preferences.
            await SetBlockUserPreferencesAsync( prefs );

            // The sheet is dismissed before the reload, so the list refreshes behind the closed
            // sheet.
            await CoverSheetHelper.DismissClosestCoverSheetAsync( filterPage );

            await ReloadMemberListTemplate();
        }

        /// <summary>
        /// Gets the error view.
        /// </summary>
        /// <param name="message">The error message to display.</param>
        /// <returns>A new <see cref="View"/> that represents an error.</returns>
        private View GetErrorView(string message)
        {
            return new NotificationBox
            {
                NotificationType = NotificationType.Error,
                Text = message
            };
        }

        /// <summary>
        /// Gets the view from XAML that is used for content.
        /// </summary>
        /// <param name="content">The content to be displayed in XAML.</param>
        /// <returns>A new <see cref="View"/> that can be displayed as the content view.</returns>
        private View GetXamlView( string content )
        {
            // Blank template output yields null instead of a view.
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                var wrappedContent = content.WrapOuterXamlContent();

                // XAML parse failures are caught below and shown as a notification box.
                return new ContentView().LoadFromXaml( wrappedContent );
            }
            catch ( Exception ex)
            {
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        #endregion

        /// <summary>
        /// Configures the page content with the old XAML design.
        /// </summary>
        [Obsolete( "Obsoleted in Rock Server 1.15.0.14" )]
        private async Task ConfigureLegacyContent()
        {
            // Legacy path: there is no filter and no entity-set GUID list. The template result is
            // loaded into the block itself. Any failure, including the Members cast, replaces the
            // content with a notification box.
            try
            {
                var actionResult = await ExecuteBlockActionAsync<GroupDetails>( "GetGroupDetails", null );

                // Add in our custom merge variables.
                var memberMergeFields = GetCommonMergeFields();
                memberMergeFields.Add( "DetailPage", ViewModel.ConfigurationValues.GroupMemberDetailPage ?? Guid.Empty );
                memberMergeFields.Add( "Title", actionResult.Title );
                memberMergeFields.Add( "Members", ( List<Dictionary<string, object>> ) actionResult.Members );

                var content = ViewModel.ResolveMergeFields( ViewModel.ConfigurationValues.Template, memberMergeFields );

                content = content.WrapOuterXamlContent();

                this.LoadFromXaml( content );
            }
            catch ( Exception ex )
            {
                Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }
    }
}
