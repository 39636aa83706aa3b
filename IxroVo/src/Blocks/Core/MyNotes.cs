/*
 * Shows the signed-in person's notes in one scrolling list. The list is backed by a single
 * observable collection holding a header row, optional per-day section rows, note rows and a
 * footer row. OnLoadAsync restores the saved filter, GetInitialDataAsync fetches the first page
 * through a block action, and ConfigureContent binds a ListView to the collection; after that,
 * GetMyNotesAsync appends 20-note pages as rows near the end appear. Delete, edit, link-to-person,
 * connection and reminder actions each call a block action and then patch or rebuild the
 * collection. UpdateFirstAndLastItem runs after each change so rounded card shapes and dividers
 * match each row's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;
using FluentValidation;
using FluentValidation.Results;
using Humanizer;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Core.MyNotes;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Blocks;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.UI.Views.Notes;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using ActivityIndicator = Microsoft.Maui.Controls.ActivityIndicator;
using IconButton = IxroVo.UI.Views.IconButton;
using Shapes = Microsoft.Maui.Controls.Shapes;

namespace IxroVo.Blocks.Core
{
    /// <summary>
    /// All list state lives in one InternalViewModel, and every view is built in code. The
    /// configuration type supplies GroupNotesByDate, EnableSwipeForOptions and the page and note
    /// type guids read throughout the block.
    /// </summary>
    [BlockTypeGuid( "9BDE231C-B6A7-4753-BBB8-1531F6362387" )]
    public class MyNotes : BlockBase<Rock.Common.Mobile.Blocks.Core.MyNotes.Configuration, IxroVo.ViewModels.BlockViewModel<Rock.Common.Mobile.Blocks.Core.MyNotes.Configuration>>
    {
        /// <summary>
        /// The one state object shared by every view this block builds: rows, paging position,
        /// filters and loading flags are bound to it or read from it. The field is readonly, so the
        /// instance made in the constructor stays for the block's life.
        /// </summary>
        private readonly InternalViewModel _viewModel;

        /// <summary>
        /// Set while a swipe gesture runs, between SwipeStarted and SwipeEnded. ShowNoteDetails
        /// checks it so that a tap ending a swipe does not also open the note.
        /// </summary>
        private bool _isSwiping = false;

        private readonly IValueConverter _inverseBooleanConverter = new InverseBooleanConverter();

        /// <summary>
        /// One instance of each converter serves every row's bindings. The two item-index
        /// converters have no fields, so sharing them carries no per-row state.
        /// </summary>
        private readonly IMultiValueConverter _itemIndexPaddingConverter = new ItemIndexPaddingConverter();

        private readonly IMultiValueConverter _itemIndexStrokeShapeConverter = new ItemIndexStrokeShapeConverter();

        /// <summary>
        /// DeleteNoteAsync compares a note's NoteTypeEntityTypeGuid with this guid and the next
        /// one. A note that has an EntityId and whose note type matches either guid gets a prompt
        /// offering to delete the linked entity as well.
        /// </summary>
        private readonly Guid _reminderEntityTypeGuid = new Guid( "46cc0d74-be46-4d5d-a6f1-0811645721ac" );
        private readonly Guid _connectionRequestEntityTypeGuid = new Guid( "36b0d0c7-8125-48fa-9da2-729aaa65f718" );
        /// <summary>
        /// Passed as EntityTypeGuid to the add-reminder page, so the new reminder is created
        /// against this entity type.
        /// </summary>
        private readonly Guid _personAliasEntityTypeGuid = new Guid( "90f5e87b-f0d5-4617-8ae9-eb57e673f36f" );

        /// <summary>
        /// Swipe views whose SwipeEnded fired since the last CloseSwipes. Starting a new swipe
        /// closes and clears them, so at most the row being swiped stays open.
        /// </summary>
        private readonly List<SwipeView> _openSwipeViews = new List<SwipeView>();

        public MyNotes()
        {
            // The view model exists before any view is built, because each view binds to it as
            // soon as it is created.
            _viewModel = new InternalViewModel();
            Expands = true;
        }

        /// <summary>
        /// Common row type for the list, so headers, footers and notes can share one collection.
        /// DeleteNoteAsync uses Date to find the section header that belongs to a note's day.
        /// </summary>
        private interface INoteItem
        {
            DateTime Date { get; set; }
        }

        /// <summary>
        /// Used to wrap a date
        /// </summary>
        private class NoteGroupHeader : INoteItem
        {
            /// <inheritdoc />
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Marker row kept first in Notes. NoteTemplateSelector renders it as the title bar with
        /// the filter button.
        /// </summary>
        private class GlobalHeader : INoteItem
        {
            /// <inheritdoc />
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Marker row kept last in Notes; its template holds the bottom loading spinner.
        /// GetMyNotesAsync inserts each new page at Count - 1, just before it.
        /// </summary>
        private class GlobalFooter : INoteItem
        {
            /// <inheritdoc />
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Picks a cell template from each row's runtime type. The type tests run in order, and
        /// anything that is none of the three marker types gets ItemTemplate; in this collection
        /// that means a note.
        /// </summary>
        private class NoteTemplateSelector : DataTemplateSelector
        {
            public DataTemplate GlobalHeaderTemplate { get; set; }

            public DataTemplate HeaderTemplate { get; set; }

            public DataTemplate ItemTemplate { get; set; }

            public DataTemplate GlobalFooterTemplate { get; set; }

            protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
            {
                switch ( item )
                {
                    case GlobalHeader _:
                        return GlobalHeaderTemplate;

                    case NoteGroupHeader _:
                        return HeaderTemplate;

                    case GlobalFooter _:
                        return GlobalFooterTemplate;

                    default:
                        return ItemTemplate;
                }
            }
        }

        /// <summary>
        /// Adds commands to the view model.
        /// </summary>
        public class NoteItemViewModel : BindableObjectWrapper
        {
            /// <summary>
            /// Wraps an object through BindableObjectWrapper. GetItemView fills the five commands
            /// afterwards, each tied to one note, so that buttons in a note's own XAML template can
            /// bind to them.
            /// </summary>
            public NoteItemViewModel( object baseObject ) : base( baseObject )
            {

            }

            public AsyncCommand DeleteNote { get; set; }

            public AsyncCommand EditNote { get; set; }

            public AsyncCommand AddConnection { get; set; }

            public AsyncCommand AddReminder { get; set; }

            public AsyncCommand LinkToPerson { get; set; }
        }

        private class NoteItemDateGroup : List<NoteItemBagBindable>
        {
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Client-side copy of a NoteItemBag that lives in the row collection. IsFirstItem and
        /// IsLastItem go through GetValue/SetValue, so existing cells restyle when
        /// UpdateFirstAndLastItem changes them. The other properties are plain auto-properties set
        /// once when the bag is copied; an edited note is replaced by a new instance in
        /// UpdateSingleNote instead.
        /// </summary>
        private class NoteItemBagBindable : ViewModelBindableObject, INoteItem
        {
            /// <inheritdoc />
            public Guid Guid { get; set; }

            /// <inheritdoc/>
            public int Id { get; set; }

            /// <inheritdoc/>
            public int? EntityId { get; set; }

            /// <inheritdoc/>
            public Guid? EntityGuid { get; set; }

            /// <inheritdoc/>
            public string? EntityName { get; set; }

            /// <inheritdoc/>
            public string? NoteText { get; set; }

            /// <inheritdoc/>
            public string? NoteTypeName { get; set; }

            /// <inheritdoc/>
            public string EntityTypeName { get; set; }

            /// <inheritdoc/>
            public Guid NoteTypeGuid { get; set; }

            /// <inheritdoc/>
            public DateTime CreatedDateTime { get; set; }

            /// <inheritdoc/>
            public string? Template { get; set; }

            /// <inheritdoc/>
            public int NoteTypeEntityTypeId { get; set; }

            /// <inheritdoc/>
            public bool IsAlert { get; set; }

            /// <inheritdoc/>
            public bool IsPrivateNote { get; set; }

            /// <inheritdoc />
            public bool IsLastItem
            {
                get
                {
                    return GetValue<bool>( nameof( IsLastItem ) );
                }

                set
                {
                    SetValue( value, nameof( IsLastItem ) );
                }
            }

            /// <inheritdoc />
            public bool IsFirstItem
            {
                get
                {
                    return GetValue<bool>( nameof( IsFirstItem ) );
                }

                set
                {
                    SetValue( value, nameof( IsFirstItem ) );
                }
            }

            /// <inheritdoc />
            public DateTime Date { get; set; }

            /// <inheritdoc />
            public Guid? NoteTypeEntityTypeGuid { get; set; }

            /// <summary>
            /// Copies a NoteItemBag to this bindable object type.
            /// </summary>
            /// <param name="bag"></param>
            /// <returns></returns>
            public static NoteItemBagBindable CopyFromBag( NoteItemBag bag )
            {
                // Copies every field except Date, IsFirstItem and IsLastItem. Grouped loads and
                // UpdateSingleNote set Date to the note's day, while ungrouped loads leave it at
                // its default. UpdateFirstAndLastItem sets the two flags.
                return new NoteItemBagBindable
                {
                    Guid = bag.Guid,
                    Id = bag.Id,
                    EntityId = bag.EntityId,
                    EntityGuid = bag.EntityGuid,
                    EntityName = bag.EntityName,
                    NoteText = bag.NoteText,
                    NoteTypeName = bag.NoteTypeName,
                    EntityTypeName = bag.EntityTypeName,
                    NoteTypeGuid = bag.NoteTypeGuid,
                    CreatedDateTime = bag.CreatedDateTime,
                    Template = bag.Template,
                    NoteTypeEntityTypeId = bag.NoteTypeEntityTypeId,
                    IsAlert = bag.IsAlert,
                    IsPrivateNote = bag.IsPrivateNote,
                    NoteTypeEntityTypeGuid = bag.NoteTypeEntityTypeGuid
                };
            }
        }

        /// <summary>
        /// Bindable state for the block. Properties that use GetValue/SetValue notify their
        /// bindings. LinkPersonNoteTypes, LastDateDisplayed, PersonLinkViewModel, Index and HasMore
        /// are plain properties; only this block's code reads them, and none of them is bound.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            #region Data

            /// <summary>
            /// Rows in display order: one GlobalHeader, then the notes, then one GlobalFooter. When
            /// grouping by date, each day's notes are preceded by a NoteGroupHeader. Assigning a
            /// new collection updates the ListView's ItemsSource binding; edits made in place reach
            /// the list through the collection's own change events.
            /// </summary>
            public ObservableRangeCollection<INoteItem> Notes
            {
                get
                {
                    return GetValue<ObservableRangeCollection<INoteItem>>( nameof( Notes ) );
                }
                set
                {
                    SetValue( value, nameof( Notes ) );
                }
            }

            public List<ListItemViewModel> LinkPersonNoteTypes { get; set; }

            public List<NoteType> ViewableNoteTypes
            {
                get
                {
                    return GetValue<List<NoteType>>( nameof( ViewableNoteTypes ) );
                }
                set
                {
                    SetValue( value, nameof( ViewableNoteTypes ) );
                }
            }

            public bool ShowLinkedNotes
            {
                get
                {
                    return GetValue<bool>( nameof( ShowLinkedNotes ) );
                }
                set
                {
                    SetValue( value, nameof( ShowLinkedNotes ) );
                }
            }

            public bool ShowStandaloneNotes
            {
                get
                {
                    return GetValue<bool>( nameof( ShowStandaloneNotes ) );
                }
                set
                {
                    SetValue( value, nameof( ShowStandaloneNotes ) );
                }
            }

            /// <summary>
            /// The applied filter. It is sent with every page request and saved as the
            /// "FilterValues" user preference.
            /// </summary>
            public FilterOptionsBag SelectedFilterValues
            {
                get
                {
                    return GetValue<FilterOptionsBag>( nameof( SelectedFilterValues ) );
                }
                set
                {
                    SetValue( value, nameof( SelectedFilterValues ) );
                    // IsFilterActive has no storage of its own and is computed from this bag, so
                    // its change is raised here for the filter button's binding.
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            /// <summary>
            /// Working copy edited by the filter sheet. ShowFilterSheetAsync fills it from
            /// SelectedFilterValues each time the sheet opens, and it is assigned to
            /// SelectedFilterValues only when Done is pressed with a changed value. Dismissing the
            /// sheet any other way leaves the applied filter as it was.
            /// </summary>
            public FilterOptionsBag TemporaryFilterValues
            {
                get
                {
                    return GetValue<FilterOptionsBag>( nameof( TemporaryFilterValues ) );
                }
                set
                {
                    SetValue( value, nameof( TemporaryFilterValues ) );
                }
            }

            /// <summary>
            /// Has Filters Applied.
            /// </summary>
            public bool IsFilterActive
            {
                get
                {
                    // A null filter bag counts as no filter.
                    if ( SelectedFilterValues == null )
                    {
                        return false;
                    }

                    // True when anything narrows the list: either association switch on, a note
                    // type chosen, a positive WithinDays, or a custom range. For example
                    // WithinDays 30 with everything else off gives true, while the default bag
                    // built in OnLoadAsync gives false.
                    if ( SelectedFilterValues.ShowStandaloneNotes || SelectedFilterValues.ShowLinkedNotes )
                    {
                        return true;
                    }

                    // A null or empty type list counts as no type limit.
                    if ( SelectedFilterValues.LimitToNoteTypes?.Any() == true )
                    {
                        return true;
                    }

                    if (SelectedFilterValues.WithinDays > 0 )
                    {
                        return true;
                    }

                    if ( SelectedFilterValues.UseCustomDateRange )
                    {
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// The last date currently displayed for grouping.
            /// </summary>
            public DateTime? LastDateDisplayed { get; internal set; }

            /// <summary>
            /// Guard for GetMyNotesAsync. It stays set for the whole page request, so rows
            /// appearing meanwhile cannot start a second, overlapping request.
            /// </summary>
            public bool LoadingMore
            {
                get
                {
                    return GetValue<bool>( nameof( LoadingMore ) );
                }
                set
                {
                    SetValue( value, nameof( LoadingMore ) );
                }
            }

            /// <summary>
            /// Drives the spinner in the GlobalFooter row. It is set only for scroll-triggered
            /// loads; a filter reload passes false and uses the header spinner instead.
            /// </summary>
            public bool ShowBottomLoadingIndicator
            {
                get
                {
                    return GetValue<bool>( nameof( ShowBottomLoadingIndicator ) );
                }
                set
                {
                    SetValue( value, nameof( ShowBottomLoadingIndicator ) );
                }
            }

            public PersonLinkViewModel PersonLinkViewModel { get; set; }

            #endregion

            /// <summary>
            /// Header spinner. ShowFilterSheetAsync sets it before a reload, and ReloadNotesAsync
            /// clears it after the request, whether or not the request succeeded.
            /// </summary>
            public bool ShowLoadingIndicator
            {
                get
                {
                    return GetValue<bool>( nameof( ShowLoadingIndicator ) );
                }
                set
                {
                    SetValue( value, nameof( ShowLoadingIndicator ) );
                }
            }

            /// <summary>
            /// Offset of the next page when notes are not grouped by date. It is set to the first
            /// page's count, advanced by each later page's count, and reset to 0 on reload; for
            /// example, two pages of 20 leave it at 40. When grouping, LastDateDisplayed plays this
            /// role instead.
            /// </summary>
            public int? Index { get; set; }

            /// <summary>
            /// Starts true so the first GetMyNotesAsync call runs. After each response it takes the
            /// server's HasMore; once it is false, page loads return at once until ReloadNotesAsync
            /// sets it back to true.
            /// </summary>
            public bool HasMore { get; set; } = true;
        }

        /// <summary>
        /// Single-choice date field for the filter sheet with the choices All, Last 7 Days, Last 30
        /// Days and Custom Range. The choice is exposed as SelectedValue using the codes "All",
        /// "Last7Days", "Last30Days" and "CustomRange". GetFilterView watches SelectedValue,
        /// DateRangeStart and DateRangeEnd through PropertyChanged and maps them onto the working
        /// filter. The rows are built only after the control has a parent.
        /// </summary>
        private class CustomDateFilter : ContentView, IRockField, IRockValidation
        {
            private InternalViewModel _viewModel;

            #region Bindable Properties

            /// <summary>
            /// The bindable property for <see cref="Label"/>.
            /// </summary>
            public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ),
                typeof( string ),
                typeof( CustomDateFilter ),
                string.Empty,
                defaultBindingMode: BindingMode.OneWay );

            /// <summary>
            /// The bindable property for <see cref="IsRequired"/>.
            /// </summary>
            public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ),
                typeof( bool ),
                typeof( CustomDateFilter ),
                false,
                defaultBindingMode: BindingMode.OneWay );

            /// <summary>
            /// The bindable property for <see cref="SelectedValue"/>.
            /// </summary>
            public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create( nameof( SelectedValue ),
                typeof( string ),
                typeof( CustomDateFilter ),
                string.Empty,
                defaultBindingMode: BindingMode.OneWay );

            /// <summary>
            /// The bindable property for <see cref="Unlabeled"/>.
            /// </summary>
            public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create( nameof( Unlabeled ),
                typeof( bool ),
                typeof( CustomDateFilter ),
                defaultValue: false, defaultBindingMode: BindingMode.OneWay, propertyChanged: ResetViewLayout );

            /// <summary>
            /// The bindable property for <see cref="DateRangeStart"/>.
            /// </summary>
            public static readonly BindableProperty DateRangeStartProperty = BindableProperty.Create( nameof( DateRangeStart ),
                typeof( DateTime? ),
                typeof( CustomDateFilter ),
                null,
                defaultBindingMode: BindingMode.OneWay );

            /// <summary>
            /// The bindable property for <see cref="DateRangeEnd"/>.
            /// </summary>
            public static readonly BindableProperty DateRangeEndProperty = BindableProperty.Create( nameof( DateRangeEnd ),
                typeof( DateTime? ),
                typeof( CustomDateFilter ),
                null,
                defaultBindingMode: BindingMode.OneWay );

            /// <summary>
            /// Rebuilds the rows when Unlabeled changes, but only once the control is attached.
            /// Before that, OnParentSet does the first build, so setting Unlabeled in an
            /// initializer causes no extra work.
            /// </summary>
            private static void ResetViewLayout( BindableObject bindable, object oldValue, object newValue )
            {
                if ( ( ( CustomDateFilter ) bindable ).Parent != null )
                {
                    ( ( CustomDateFilter ) bindable ).SetupView();
                }
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets or sets a value indicating whether this does not use a label.
            /// </summary>
            /// <value>
            ///   <c>true</c> if unlabeled; otherwise, <c>false</c>.
            /// </value>
            public bool Unlabeled
            {
                get
                {
                    return ( bool ) GetValue( UnlabeledProperty );
                }

                set
                {
                    SetValue( UnlabeledProperty, value );
                }
            }

            /// <summary>
            /// Gets or sets the label.
            /// </summary>
            /// <value>
            /// The label.
            /// </value>
            public string Label
            {
                get
                {
                    return ( string ) GetValue( LabelProperty );
                }

                set
                {
                    SetValue( LabelProperty, value );
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this is required.
            /// </summary>
            /// <value>
            ///   <c>true</c> if required; otherwise, <c>false</c>.
            /// </value>
            public bool IsRequired
            {
                get
                {
                    return ( bool ) GetValue( IsRequiredProperty );
                }

                set
                {
                    SetValue( IsRequiredProperty, value );
                }
            }

            /// <summary>
            /// Gets or sets the selected value.
            /// </summary>
            /// <value>
            /// The selected value.
            /// </value>
            public string SelectedValue
            {
                get
                {
                    return ( string ) GetValue( SelectedValueProperty );
                }

                set
                {
                    SetValue( SelectedValueProperty, value );
                }
            }

            /// <inheritdoc/>
            public bool IsIndividualLayoutRequired => false;

            /// <inheritdoc/>
            public bool IsBareField => true;

            /// <inheritdoc/>
            public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

            /// <inheritdoc/>
            public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

            /// <summary>
            /// Gets or sets the date range start.
            /// </summary>
            /// <value>
            /// The date range start.
            /// </value>
            public DateTime? DateRangeStart
            {
                get
                {
                    return ( DateTime? ) GetValue( DateRangeStartProperty );
                }

                set
                {
                    SetValue( DateRangeStartProperty, value );
                }
            }

            /// <summary>
            /// Gets or sets the date range end.
            /// </summary>
            /// <value>
            /// The date range end.
            /// </value>
            public DateTime? DateRangeEnd
            {
                get
                {
                    return ( DateTime? ) GetValue( DateRangeEndProperty );
                }

                set
                {
                    SetValue( DateRangeEndProperty, value );
                }
            }

            #endregion

            public CustomDateFilter()
            {
                _viewModel = new InternalViewModel();
            }

            protected override void OnParentSet()
            {
                base.OnParentSet();

                // Builds the rows when the control is attached. When the parent is cleared, the
                // existing Content is kept.
                if ( Parent != null )
                {
                    SetupView();
                }
            }

            protected void SetupView()
            {
                // Each call replaces Content with a fresh stack of four option rows, discarding
                // the old rows and their bindings. SelectedValue and the two dates live in this
                // control's bindable properties, so the new rows pick up the same state.
                var stackLayout = new StackLayout()
                    .AddCssClass( "single-select-layout" );

                Content = stackLayout;

                stackLayout.Add( GetStandardOptionView( "All", "All" ) );

                stackLayout.Add( GetStandardOptionView( "Last 7 Days", "Last7Days" ) );

                stackLayout.Add( GetStandardOptionView( "Last 30 Days", "Last30Days" ) );

                stackLayout.Add( GetCustomRangeView() );
            }

            private View GetStandardOptionView( string text, string value )
            {
                // Builds one tappable row: the label in the star column, the check icon in the
                // auto column, and a divider across both columns in the second row. Tapping sets
                // SelectedValue to this row's code, which shows this row's check and hides the
                // others through their own bindings. For example, tapping "Last 7 Days" sets
                // "Last7Days", and only the row built with that value passes the equality test.
                var layout = new Grid();

                layout.ColumnDefinitions.Add( new ColumnDefinition
                {
                    Width = GridLength.Star
                } );

                layout.ColumnDefinitions.Add( new ColumnDefinition
                {
                    Width = GridLength.Auto
                } );

                layout.RowDefinitions.Add( new RowDefinition
                {
                    Height = GridLength.Auto
                } );

                layout.RowDefinitions.Add( new RowDefinition
                {
                    Height = GridLength.Auto
                } );

                var label = new Label
                {
                    Text = text,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "option-label text-interface-strong" );
                layout.Add( label, 0 );

                var selectedIcon = new Icon
                {
                    IconClass = "check",
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    IconFamily = IconFamily.FontAwesomeSolid
                }.AddCssClass( "text-primary-strong selected-icon" );
                layout.Add( selectedIcon, 1 );

                // The lambda captures this row's value, so each row's check compares SelectedValue
                // against its own code.
                selectedIcon.SetBinding( IsVisibleProperty, new Binding( nameof( SelectedValue ), converter: new CustomValueConverter<string, bool>( str => str == value ), source: this ) );

                layout.GestureRecognizers.Add( new TapGestureRecognizer
                {
                    Command = new Command( () =>
                    {
                        SelectedValue = value;
                    } )
                } );

                var divider = new Divider()
                    .ColumnSpan( 2 )
                    .Row( 1 )
                    .AddCssClass( "my-12" );
                layout.Add( divider );

                return layout;
            }

            private View GetCustomRangeView()
            {
                // Same row shape as a standard option, but the second row holds the start and end
                // date pickers instead of a divider. The pickers bind to DateRangeStart and
                // DateRangeEnd on this control, and GetFilterView copies changes to those
                // properties into the working filter.
                var layout = new Grid();

                layout.ColumnDefinitions.Add( new ColumnDefinition
                {
                    Width = GridLength.Star
                } );

                layout.ColumnDefinitions.Add( new ColumnDefinition
                {
                    Width = GridLength.Auto
                } );

                layout.RowDefinitions.Add( new RowDefinition
                {
                    Height = GridLength.Auto
                } );

                layout.RowDefinitions.Add( new RowDefinition
                {
                    Height = GridLength.Auto
                } );

                layout.GestureRecognizers.Add( new TapGestureRecognizer
                {
                    Command = new Command( () =>
                    {
                        // Sets only SelectedValue; the dates already held stay as they are.
                        SelectedValue = "CustomRange";
                    } )
                } );

                var label = new Label
                {
                    Text = "Custom Range",
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "option-label text-interface-strong" );
                layout.Add( label, 0 );

                var selectedIcon = new Icon
                {
                    IconClass = "check",
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    IconFamily = IconFamily.FontAwesomeSolid
                }.AddCssClass( "text-primary-strong selected-icon" );
                layout.Add( selectedIcon, 1 );

                selectedIcon.SetBinding( IsVisibleProperty, new Binding( nameof( SelectedValue ), converter: new CustomValueConverter<string, bool>( str => str == "CustomRange" ), source: this ) );

                // The start frame takes column 0, the "to" label the auto column 1 and the end
                // frame column 2, so the two pickers share the remaining width equally.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition{ Width = GridLength.Star },
                        new ColumnDefinition{ Width = GridLength.Auto },
                        new ColumnDefinition{ Width = GridLength.Star }
                    }
                }.AddCssClass( "mt-4 gap-column-4" ).ColumnSpan( 2 );

                var startDatePicker = new IxroVo.Cms.DatePicker()
                    .Column( 0 );
                startDatePicker.SetBinding( IxroVo.Cms.DatePicker.SelectedDateProperty, new Binding( nameof( DateRangeStart ), source: this ) );
                var startDayFrame = new StyledBorderView
                {
                    Content = startDatePicker,
                    VerticalOptions = LayoutOptions.Center
                }
                    .StyleDefaultCard( false )
                    .Padding( 8 );
                grid.Add( startDayFrame );

                var dateLabel = new Label
                {
                    Text = "to",
                }
                    .AddCssClass( "text-interface-medium" )
                    .Center()
                    .Column( 1 );
                grid.Add( dateLabel );

                var endDatePicker = new IxroVo.Cms.DatePicker();
                var endDayFrame = new StyledBorderView
                {
                    Content = endDatePicker,
                    VerticalOptions = LayoutOptions.Center
                }
                    .StyleDefaultCard( false )
                    .Padding( 8 )
                    .Column( 2 );
                endDatePicker.SetBinding( IxroVo.Cms.DatePicker.SelectedDateProperty, new Binding( nameof( DateRangeEnd ), source: this ) );
                grid.Add( endDayFrame );

                // The picker grid is hidden unless "CustomRange" is selected. Its dates stay set
                // while hidden, so switching back shows the previous range.
                grid.SetBinding( IsVisibleProperty, new Binding( nameof( SelectedValue ), converter: new CustomValueConverter<string, bool>( str => str == "CustomRange" ), source: this ) );
                layout.Add( grid, 0, 1 );

                return layout;
            }

            #region IRockField implementation

            /// <summary>
            /// Raised by both Validate and ValidateAsync, after validation runs and before the
            /// result is returned to the caller.
            /// </summary>
            public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

            /// <summary>
            /// Gets the validator.
            /// </summary>
            /// <returns>InlineValidator&lt;CustomDateFilter&gt;.</returns>
            protected virtual InlineValidator<CustomDateFilter> GetValidator()
            {
                // A new validator is built on each call, so it reflects the current IsRequired and
                // Label. With IsRequired false it has no rules and any value passes. With
                // IsRequired true, a blank SelectedValue fails; for example, with Label "Dates"
                // the message is "Dates is required."
                var validator = new InlineValidator<CustomDateFilter>();

                if ( IsRequired )
                {
                    validator
                        .RuleFor( p => p.SelectedValue )
                        .Must( p => p.IsNotNullOrWhiteSpace() )
                        .WithMessage( $"{Label} is required." );
                }

                return validator;
            }

            /// <inheritdoc/>
            public ValidationResult Validate()
            {
                // The synchronous and asynchronous paths run the same rules and notify listeners
                // the same way.
                var result = GetValidator().Validate( this );

                ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

                return result;
            }

            /// <inheritdoc/>
            public async Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
            {
                var result = await GetValidator().ValidateAsync( this, cancellation );
                ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );
                return result;
            }

            #endregion
        }

        /// <summary>
        /// A view model for Link to Person.
        /// </summary>
        private class PersonLinkViewModel : ViewModelBindableObject
        {
            #region Properties

            /// <summary>
            /// Filled by the person picker through a OneWayToSource binding in GetLinkToPersonView.
            /// LinkToPersonAsync refuses to continue while it is null.
            /// </summary>
            public PersonPicker.PersonSearchResult SelectedPerson
            {
                get
                {
                    return GetValue<PersonPicker.PersonSearchResult>( nameof( SelectedPerson ) );
                }
                set
                {
                    SetValue( value, nameof( SelectedPerson ) );
                }
            }

            /// <summary>
            /// Note type guid kept as a string, because the note type picker's SelectedValue binds
            /// to it. It starts as the note's current type, and LinkToPersonAsync converts it back
            /// with AsGuid.
            /// </summary>
            public string SelectedNoteType
            {
                get
                {
                    return GetValue<string>( nameof( SelectedNoteType ) );
                }
                set
                {
                    SetValue( value, nameof( SelectedNoteType ) );
                }
            }

            /// <summary>
            /// IsAlert, IsPrivate and PinToTop are all recomputed together from the switch list
            /// whenever its selection changes.
            /// </summary>
            public bool IsAlert
            {
                get
                {
                    return GetValue<bool>( nameof( IsAlert ) );
                }
                set
                {
                    SetValue( value, nameof( IsAlert ) );
                }
            }

            public bool IsPrivate
            {
                get
                {
                    return GetValue<bool>( nameof( IsPrivate ) );
                }
                set
                {
                    SetValue( value, nameof( IsPrivate ) );
                }
            }

            public bool PinToTop
            {
                get
                {
                    return GetValue<bool>( nameof( PinToTop ) );
                }
                set
                {
                    SetValue( value, nameof( PinToTop ) );
                }
            }

            #endregion
        }

        private class ItemIndexPaddingConverter : IMultiValueConverter
        {
            /// <summary>
            /// Reads IsFirstItem and IsLastItem, in that order, from a MultiBinding; the bindings
            /// in GetItemView must keep that order. It returns the outer border's padding as left,
            /// top, right, bottom. A first item gets (1,1,1,0), a last item (1,0,1,1) and a middle
            /// item (1,0,1,0), so stacked rows form one continuous outline.
            /// </summary>
            public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
            {
                var isFirst = ( bool ) values[0];
                var isLast = ( bool ) values[1];

                if ( isFirst && isLast )
                {
                    return 1;
                }
                else if ( isFirst )
                {
                    return new Thickness( 1, 1, 1, 0 );
                }
                else if ( isLast )
                {
                    return new Thickness( 1, 0, 1, 1 );
                }
                else
                {
                    return new Thickness( 1, 0, 1, 0 );
                }
            }

            public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
            {
                throw new NotSupportedException();
            }
        }

        private class ItemIndexStrokeShapeConverter : IMultiValueConverter
        {
            /// <summary>
            /// Same inputs in the same order; returns the clip shape. The first item gets radius-8
            /// top corners, the last item radius-8 bottom corners, a lone item all four, and middle
            /// rows a plain rectangle, so a group of notes reads as one rounded card. CornerRadius
            /// arguments run top-left, top-right, bottom-left, bottom-right. Each call returns a
            /// new shape, so no two borders share one.
            /// </summary>
            public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
            {
                var isFirst = ( bool ) values[0];
                var isLast = ( bool ) values[1];

                if ( isFirst && isLast )
                {
                    return new Shapes.RoundRectangle
                    {
                        CornerRadius = 8
                    };
                }
                else if ( isFirst )
                {
                    return new Shapes.RoundRectangle
                    {
                        CornerRadius = new CornerRadius( 8, 8, 0, 0 )
                    };
                }
                else if ( isLast )
                {
                    return new Shapes.RoundRectangle
                    {
                        CornerRadius = new CornerRadius( 0, 0, 8, 8 )
                    };
                }
                else
                {
                    return new Shapes.Rectangle();
                }
            }

            public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Stops with a warning box when no one is signed in, before any block action runs.
        /// Otherwise it restores the saved filter, using a bag with everything off when the
        /// preference is missing or FromJsonOrNull yields null. It then loads the first page and
        /// builds the list view.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Check for anonymous authentication, since we currently require authentication for this block.
            if ( AppState.Current.CurrentPerson == null )
            {
                Content = new VerticalStackLayout
                {
                    Children =
                            {
                                new NotificationBox
                                {
                                    Text = "You must be logged in to view your notes.",
                                    NotificationType = NotificationType.Warning
                                }
                            }
                };

                return;
            }

            //// Get Note items from API.
            _viewModel.SelectedFilterValues = GetBlockUserPreference( "FilterValues" )?.FromJsonOrNull<FilterOptionsBag>() ?? new FilterOptionsBag { ShowStandaloneNotes = false, ShowLinkedNotes = false, DateRangeEnd = null, DateRangeStart = null, LimitToNoteTypes = new List<Guid>(), WithinDays = 0 };
            // The filter must be restored before this call, because the initial request sends it.
            await GetInitialDataAsync();

            //// Configure content view.
            ConfigureContent();
        }

        private async Task GetInitialDataAsync()
        {
            // Count 20 matches the page size GetMyNotesAsync asks for; a null BeforeDate asks for
            // the newest notes.
            var initialPayload = new Dictionary<string, object>
            {
                ["options"] = new GetMyNotesRequestBag
                {
                    Count = 20,
                    BeforeDate = null,
                    Filter = _viewModel.SelectedFilterValues
                }
            };
            var result = await InvokeBlockActionAsync<GetInitialDataResponseBag>( "GetInitialData", initialPayload );
            if ( !result.IsSuccess )
            {
                // On failure, Notes and the type lists keep their previous values.
                await ToastHelper.ShowToastAsync( "Failed to load initial data.", ToastHelper.ToastDuration.Short );
                return;
            }

            // A new collection replaces any earlier one, so the header is the first row regardless
            // of what was loaded before.
            _viewModel.Notes = new ObservableRangeCollection<INoteItem> { new GlobalHeader() };

            // Set date last display date. Add Note bags to note collection.
            if ( ViewModel.ConfigurationValues.GroupNotesByDate )
            {
                // Group notes by Date.
                var dateGroups = result.Data.Notes.OrderByDescending( n => n.CreatedDateTime ).GroupBy( n => n.CreatedDateTime.Date ).ToList();
                // Notes are sorted newest first and grouped by the calendar day of
                // CreatedDateTime. GroupBy keeps keys in the order they first appear, so days also
                // come out newest first. For example, two notes from one day and one from the day
                // before give: header, note, note, header, note.
                foreach ( var group in dateGroups )
                {
                    // Add date header.
                    _viewModel.Notes.Add( new NoteGroupHeader { Date = group.Key } );

                    // Loop through group and add note items. Mark the first and last items.
                    foreach ( var note in group )
                    {
                        // Attach the date to make this easier to work with.
                        var noteBag = NoteItemBagBindable.CopyFromBag( note );
                        noteBag.Date = group.Key;

                        _viewModel.Notes.Add( noteBag );
                    }
                }

                // The last group is the oldest day shown, and GetMyNotesAsync sends it as
                // BeforeDate for the next page.
                _viewModel.LastDateDisplayed = dateGroups.LastOrDefault()?.Key.Date;
            }
            else
            {
                // Convert the bags to escapable bags
                _viewModel.Notes.AddRange( result.Data.Notes.Select( NoteItemBagBindable.CopyFromBag ) );
                // The offset of the next page: the notes loaded, without the GlobalHeader.
                _viewModel.Index = result.Data.Notes.Count;
            }

            // These lists feed the edit sheets, the note type filter and the link-to-person
            // picker. They are assigned only here, so a filter reload keeps the types from the
            // first load.
            _viewModel.ViewableNoteTypes = result.Data.ViewableNoteTypes;
            _viewModel.HasMore = result.Data.HasMore;
            _viewModel.LinkPersonNoteTypes = result.Data.LinkPersonNoteTypes;

            // The footer must be the last row, because every later page is inserted at Count - 1.
            _viewModel.Notes.Add( new GlobalFooter() );
            // Flags are computed once all rows are in place, so the first and last note of each
            // day, or of the whole list, get their rounded corners.
            UpdateFirstAndLastItem( _viewModel.Notes );
        }

        private async Task ReloadNotesAsync()
        {
            // Used after the filter changes. Clearing both paging cursors and setting HasMore lets
            // GetMyNotesAsync fetch the first page for the new filter, which it inserts before the
            // footer exactly as it does for a scroll page.
            _viewModel.LastDateDisplayed = null;
            _viewModel.Index = 0;
            _viewModel.HasMore = true;
            // Keeps the GlobalHeader and GlobalFooter, which hold the title, filter button and
            // bottom spinner, and the footer-relative insert in GetMyNotesAsync depends on them.
            _viewModel.Notes.RemoveAll( n => n is NoteItemBagBindable || n is NoteGroupHeader );

            // Passing false keeps the bottom spinner hidden, since the header spinner is already
            // showing.
            await GetMyNotesAsync( false );
            // GetMyNotesAsync shows its own toast on failure, so the header spinner is simply
            // cleared here either way.
            _viewModel.ShowLoadingIndicator = false;
        }

        /// <summary>
        /// Gets my notes.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task GetMyNotesAsync( bool showBottomIndicator )
        {
            // Returns at once when the server reported nothing more, or while another page request
            // is running. The same check applies to the call from ReloadNotesAsync.
            if ( !_viewModel.HasMore || _viewModel.LoadingMore )
            {
                return;
            }

            // Set before the first await, so a second call from ListView_ItemAppearing on the same
            // thread sees it and returns.
            _viewModel.LoadingMore = true;
            if ( showBottomIndicator )
            {
                _viewModel.ShowBottomLoadingIndicator = true;
            }

            var options = new GetMyNotesRequestBag
            {
                Count = 20,
                Filter = _viewModel.SelectedFilterValues
            };

            // Grouped paging goes by date, with BeforeDate set to the oldest day shown. Ungrouped
            // paging goes by position, with Index counting the notes already loaded. The other
            // field is left unset.
            if ( ViewModel.ConfigurationValues.GroupNotesByDate )
            {
                options.BeforeDate = _viewModel.LastDateDisplayed;
            }
            else
            {
                options.Index = _viewModel.Index;
            }

            var payload = new Dictionary<string, object>
            {
                ["options"] = options
            };
            var result = await InvokeBlockActionAsync<GetMyNotesResponseBag>( "GetMyNotes", payload );

            // Both flags are cleared so a later scroll can retry; HasMore and the rows stay as
            // they were.
            if ( !result.IsSuccess )
            {
                _viewModel.LoadingMore = false;
                _viewModel.ShowBottomLoadingIndicator = false;
                await ToastHelper.ShowToastAsync( "Failed to load notes.", ToastHelper.ToastDuration.Short );
                return;
            }

            //// Add Note bags to note collection. Mark the first and last items.
            var newNotes = new List<INoteItem>();
            if ( ViewModel.ConfigurationValues.GroupNotesByDate )
            {
                // Group notes by Date.
                var dateGroups = result.Data.Notes.OrderByDescending( n => n.CreatedDateTime ).GroupBy( n => n.CreatedDateTime.Date ).ToList();
                // Same grouping as in GetInitialDataAsync, but the rows collect in newNotes so the
                // page can be flagged and inserted with one InsertRange.
                foreach ( var group in dateGroups )
                {
                    // Add date header.
                    newNotes.Add( new NoteGroupHeader { Date = group.Key } );

                    // Loop through group and add note items. Mark the first and last items.
                    foreach ( var note in group )
                    {
                        // Attach the date to make this easier to work with.
                        var noteBag = NoteItemBagBindable.CopyFromBag( note );
                        noteBag.Date = group.Key;

                        newNotes.Add( noteBag );
                    }
                }

                // Moves the date cursor to the oldest day on this page.
                _viewModel.LastDateDisplayed = dateGroups.LastOrDefault()?.Key.Date;
            }
            else
            {
                // Convert the bags to escapable bags
                newNotes.AddRange( result.Data.Notes.Select( NoteItemBagBindable.CopyFromBag ) );
                // The next page starts after the notes of this one; the header and footer are not counted.
                _viewModel.Index += newNotes.Count;
            }

            // Flags the new page on its own before insertion. The last line of the method
            // recomputes the flags across the whole list.
            UpdateFirstAndLastItem( newNotes );

            // Since the new notes may not be displaying with grouped items, mark the items correct for presentation purposes.
            if ( _viewModel.Notes.Any() && !ViewModel.ConfigurationValues.GroupNotesByDate )
            {
                // Get the last item in the notes and mark it is not the last item. This will ensure that the bottom of the card is not rounded.
                if ( _viewModel.Notes.Last() is NoteItemBagBindable lastItem )
                {
                    lastItem.IsLastItem = false;
                }

                // Get the first new item and mark it as not the first item.
                if ( newNotes.FirstOrDefault() is NoteItemBagBindable firstNewItem )
                {
                    firstNewItem.IsFirstItem = false;
                }
            }

            // Insert the notes before the global footer. Only grouped notes will have a header that needs to be added in this method.
            _viewModel.Notes.InsertRange( _viewModel.Notes.Count - 1, newNotes );
            // InsertRange at Count - 1 put the page just before the GlobalFooter. For example,
            // with a header, 20 notes and the footer (Count 22), the page went in at index 21.
            _viewModel.HasMore = result.Data.HasMore;
            _viewModel.LoadingMore = false;
            _viewModel.ShowBottomLoadingIndicator = false;
            // Recomputing across every note makes the note that was last before this page stop
            // being marked last.
            UpdateFirstAndLastItem( _viewModel.Notes );
        }

        /// <summary>
        /// Deletes the note given an item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Task.</returns>
        private async Task DeleteNoteAsync( NoteItemBagBindable item )
        {
            // A note tied to an entity, whose note type belongs to one of the two entity types in
            // the fields, first asks whether to delete that entity too. Every other note is
            // deleted directly with DeleteLinkedEntity false. After the server confirms, the row
            // is removed, and its section header too if it held the day's last note.
            bool deleteLinkedEntity = false;

            if ( item.EntityId != null &&
                ( item.NoteTypeEntityTypeGuid == _reminderEntityTypeGuid ||
                item.NoteTypeEntityTypeGuid == _connectionRequestEntityTypeGuid ) )
            {
                // Cancelling or dismissing the sheet returns without calling the server. The
                // linked-entity choice is recognised by rebuilding the same "Note and …" text from
                // EntityTypeName.
                var result = await this.GetXamPage().DisplayActionSheet( "Delete Note", "Cancel", null, "Note Only", $"Note and {item.EntityTypeName}" );

                if ( result.IsNullOrWhiteSpace() || result == "Cancel" )
                {
                    return;
                }

                if ( result == $"Note and {item.EntityTypeName}" )
                {
                    deleteLinkedEntity = true;
                }
            }

            var payload = new Dictionary<string, object>
            {
                ["options"] = new DeleteNoteRequestBag { NoteGuid = item.Guid, DeleteLinkedEntity = deleteLinkedEntity }
            };

            var result2 = await InvokeBlockActionAsync( "DeleteNote", payload );

            // A failed delete shows a toast and leaves every row in place.
            if ( !result2.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "Failed to delete note.", ToastHelper.ToastDuration.Short );
                return;
            }

            // The row is found by reference, so the exact object shown is removed. If the list was
            // rebuilt with new objects meanwhile, nothing matches and only the flags are
            // recomputed.
            var toBeRemoved = _viewModel.Notes.FirstOrDefault( n => n == item );
            if ( toBeRemoved != null )
            {
                // iOS edits the bound collection in place. Other platforms edit a copy and then
                // assign a new collection, which makes the ListView reload all its rows.
                if ( OperatingSystem.IsIOS() )
                {
                    _viewModel.Notes.Remove( toBeRemoved );

                    // If there are no notes in this group, remove the header. This should be done platform agnostic, but it is not broken on android.
                    if ( !_viewModel.Notes.Any( n => n is NoteItemBagBindable && n.Date == item.Date ) )
                    {
                        // Get the group header if it exists. This will not exist if notes are not grouped by date.
                        var noteHeader = _viewModel.Notes.FirstOrDefault( n => n is NoteGroupHeader && n.Date == item.Date );
                        if ( noteHeader != null )
                        {
                            _viewModel.Notes.Remove( noteHeader );
                        }
                    }
                }
                else
                {
                    // ToList copies the row references, so removals here leave the bound
                    // collection untouched until the new collection is assigned.
                    var notes = _viewModel.Notes.ToList();
                    notes.Remove( toBeRemoved );

                    // If there are no notes in this group, remove the header. This should be done platform agnostic, but it is not broken on android.
                    if ( !notes.Any( n => n is NoteItemBagBindable && n.Date == item.Date ) )
                    {
                        // Get the group header if it exists. This will not exist if notes are not grouped by date.
                        var noteHeader = notes.FirstOrDefault( n => n is NoteGroupHeader && n.Date == item.Date );
                        if ( noteHeader != null )
                        {
                            notes.Remove( noteHeader );
                        }
                    }

                    _viewModel.Notes = new ObservableRangeCollection<INoteItem>( notes );
                }
            }

            // Recomputing lets the neighbour of a removed first or last note take over its rounded
            // corners.
            UpdateFirstAndLastItem( _viewModel.Notes );
            await ToastHelper.ShowToastAsync( "The note was successfully deleted.", ToastHelper.ToastDuration.Short );
        }

        /// <summary>
        /// Updates the note with the given Guid from the <see cref="EditNoteView"/> passed in.
        /// </summary>
        /// <param name="noteGuid"></param>
        /// <param name="editNoteView"></param>
        /// <returns></returns>
        private async Task UpdateNoteAsync( Guid noteGuid, EditNoteView editNoteView )
        {
            // The text is trimmed before sending, so leading and trailing spaces are not saved.
            // NoteTypeGuid.Value throws when the view holds no type; ShowEditNoteSheetAsync starts
            // it at the note's own type.
            var payload = new Dictionary<string, object>
            {
                ["options"] = new UpdateNoteRequestBag
                {
                    NoteGuid = noteGuid,
                    NoteText = editNoteView.Text.Trim(),
                    NoteTypeGuid = editNoteView.NoteTypeGuid.Value,
                    IsAlert = editNoteView.IsAlert,
                    IsPrivate = editNoteView.IsPrivate
                }
            };
            var result = await InvokeBlockActionAsync( "UpdateNote", payload );

            // On failure the sheet still closes; on success the edited note is reloaded into the list.
            if ( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "Failed to update note.", ToastHelper.ToastDuration.Short );
            }
            else
            {
                await UpdateSingleNote( noteGuid );
            }

            // Dismissal finds the sheet from the edit view, so the sheet that holds this editor is
            // the one closed.
            await CoverSheetHelper.DismissClosestCoverSheetAsync( editNoteView );
        }

        private void ConfigureContent()
        {
            // One ListView shows the whole block. HasUnevenRows lets each note size to its own
            // template. GetItemView builds a note's view when the cell receives that note, and
            // RetainElement gives each row its own cell instead of recycling cells between rows.
            var collectionView = new ListView( ListViewCachingStrategy.RetainElement )
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new NoteTemplateSelector
                {
                    GlobalHeaderTemplate = new DataTemplate( () => new IxroVo.Cms.ViewCell
                    {
                        View = GetHeaderView()
                    } ),
                    HeaderTemplate = new DataTemplate( () => new IxroVo.Cms.ViewCell
                    {
                        View = GetSectionHeaderView()
                    } )
                    ,
                    ItemTemplate = new DataTemplate( () => new IxroVo.Cms.ViewCell
                    {
                        View = GetItemView( )
                    } ),
                    GlobalFooterTemplate = new DataTemplate(() => new IxroVo.Cms.ViewCell
                    {
                        View = GetGlobalFooterView()
                    } )
                }
            }.AddCssClass( "bg-interface-softer" );
            // Binding Notes by name, rather than assigning it once, means assigning a new
            // collection to Notes swaps the list's rows. Delete and single-note refresh both rely
            // on this.
            collectionView.SetBinding( ListView.ItemsSourceProperty, new Binding( nameof( _viewModel.Notes ), source: _viewModel ) );
            collectionView.ItemAppearing += ListView_ItemAppearing;

            Content = collectionView;
        }

        private void ListView_ItemAppearing( object sender, ItemVisibilityEventArgs e )
        {
            // Starts loading the next page once a note within five rows of the end appears. Header
            // and footer rows never trigger it. The load starts on the UI thread, so LoadingMore is
            // set before the next row appears, and is fire-and-forget, so any failure shows only
            // as the toast inside it.
            if ( e.Item is NoteItemBagBindable && e.ItemIndex >= _viewModel.Notes.Count - 5 )
            {
                // Load more data
                _ = GetMyNotesAsync( true );
            }
        }

        private View GetSectionHeaderView()
        {
            // Day title for a NoteGroupHeader row. It binds Date on the row's binding context and
            // formats it as full month name, day and year.
            var label = new Label
            {
                VerticalOptions = LayoutOptions.End,
            }
                .AddCssClass( "title3 bold text-interface-stronger" );
            label.SetBinding( Label.TextProperty, new Binding( nameof( NoteItemBagBindable.Date ), stringFormat: "{0:MMMM d, yyyy}" ) );

            var contentView = new ContentView
            {
                Content = label
            }
                .AddCssClass( "mx-16 mb-8" );
            contentView.VerticalOptions = LayoutOptions.Fill;

            return contentView;
        }

        private View GetHeaderView()
        {
            // Title row for the GlobalHeader: the title, the reload spinner in column 1, a
            // stretching empty column 2, and the filter button in column 3 that opens
            // ShowFilterSheetAsync.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Auto }
                }
            }.AddCssClass( "gap-column-4 m-16" );
            grid.VerticalOptions = LayoutOptions.Fill;

            var title = new Label
            {
                Text = "My Notes"
            }
                .CenterVertical().AddCssClass( "title1 bold text-interface-strongest" );
            grid.Add( title );

            var loadingIndicator = new ActivityIndicator()
                .AddCssClass( "text-interface-medium" )
                .Column( 1 )
                .CenterVertical();
            loadingIndicator.SetBinding( ActivityIndicator.IsRunningProperty, new Binding( nameof( _viewModel.ShowLoadingIndicator ), source: _viewModel ) );
            loadingIndicator.SetBinding( IsVisibleProperty, new Binding( nameof( _viewModel.ShowLoadingIndicator ), source: _viewModel ) );
            grid.Add( loadingIndicator );

            var filterButton = IconButton.GetDefaultFilterMenuButton()
                .Column( 3 );
            filterButton.Command = new AsyncCommand( ShowFilterSheetAsync );
            // The button's active look follows IsFilterActive, which is raised whenever
            // SelectedFilterValues is assigned.
            filterButton.SetBinding( IconButton.IsActiveProperty, new Binding( nameof( _viewModel.IsFilterActive ), source: _viewModel ) );
            grid.Add( filterButton );

            return grid;
        }

        private View GetItemView( )
        {
            // Returns an empty container and fills it once it receives a NoteItemBagBindable,
            // since each note carries its own XAML Template. The template sits in a grid with a
            // divider row beneath it. Two nested borders take their padding and corner shape from
            // IsFirstItem and IsLastItem, so a change to those flags restyles the row without
            // rebuilding it.
            var outerContainer = new ContentView()
                .AddCssClass( "mx-16" );

            outerContainer.BindingContextChanged += ( sender, args ) =>
            {
                // Setting outerContainer.BindingContext at the end raises this event again. The
                // context is then a NoteItemViewModel, so this type test prevents a second build.
                if ( sender is ContentView layout && layout.BindingContext is NoteItemBagBindable item )
                {
                    // The XAML arrives with each note from the block action and is loaded here,
                    // once per row.
                    var itemContainer = new ContentView().WrapAndLoadFromXaml( item.Template );

                    var borderContent = new Grid
                    {
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Star },
                            new RowDefinition { Height = GridLength.Auto }
                        }
                    }
                        .AddCssClass( "bg-interface-softest" );
                    borderContent.Add( itemContainer );

                    // Add a row with a divider.
                    var dividerContainer = new ContentView
                    {
                        MinimumHeightRequest = 1
                    }.AddCssClass( "bg-interface-softest" );

                    var divider = new Divider()
                        .AddCssClass( "mx-16" );

                    // The divider under a note is hidden for the last note of its group, so no
                    // line sits against the card's rounded bottom.
                    divider.SetBinding( IsVisibleProperty, new Binding( nameof( NoteItemBagBindable.IsLastItem ), converter: _inverseBooleanConverter, source: item ) );

                    dividerContainer.Content = divider;
                    borderContent.Add( dividerContainer, column: 0, row: 1 );

                    // Add the classes that are bound to the item to mimic the notes list.
                    var itemLastBehavior = new AddCssClassWhenTrueBehavior
                    {
                        ClassName = "pb-8",
                        FalseClassName = "pb-0"
                    };
                    // Only the card's top and bottom edges get inner spacing: the last note gets
                    // pb-8, the first gets pt-8, and middle rows get 0 for both.
                    itemLastBehavior.SetBinding( AddCssClassWhenTrueBehavior.ValueProperty, new Binding( nameof( NoteItemBagBindable.IsLastItem ), source: item ) );
                    borderContent.Behaviors.Add( itemLastBehavior );

                    var itemFirstBehavior = new AddCssClassWhenTrueBehavior
                    {
                        ClassName = "pt-8",
                        FalseClassName = "pt-0"
                    };
                    itemFirstBehavior.SetBinding( AddCssClassWhenTrueBehavior.ValueProperty, new Binding( nameof( NoteItemBagBindable.IsFirstItem ), source: item ) );
                    borderContent.Behaviors.Add( itemFirstBehavior );

                    // mainBorder clips the content to the card shape. The outer border has the
                    // bg-interface-soft background and 1-unit outer padding from
                    // ItemIndexPaddingConverter, which leaves a thin band of that background
                    // around the card. Both borders take the same stroke shape, so the band
                    // follows the rounded corners.
                    var mainBorder = new Border
                    {
                        StrokeThickness = 0d,
                        VerticalOptions = LayoutOptions.Fill
                    };

                    var border = new Border
                    {
                        StrokeThickness = 0d,
                        VerticalOptions = LayoutOptions.Fill
                    }.AddCssClass( "bg-interface-soft" );

                    // With swipe options on, the content is wrapped in a SwipeView that offers
                    // delete and edit, plus linking actions for notes without an EntityId.
                    if ( ViewModel.ConfigurationValues.EnableSwipeForOptions )
                    {
                        mainBorder.Content = WrapInSwipeView( borderContent, item );
                    }
                    else
                    {
                        mainBorder.Content = borderContent;
                    }

                    border.Content = mainBorder;

                    mainBorder.SetBinding( Border.StrokeShapeProperty, new MultiBinding
                    {
                        Bindings = {
                            new Binding( nameof( NoteItemBagBindable.IsFirstItem ), source: item) ,
                            new Binding( nameof( NoteItemBagBindable.IsLastItem ), source: item)
                        },
                        Converter = _itemIndexStrokeShapeConverter
                    } );

                    border.SetBinding( Border.PaddingProperty, new MultiBinding
                    {
                        Bindings = {
                            new Binding( nameof( NoteItemBagBindable.IsFirstItem ), source: item) ,
                            new Binding( nameof( NoteItemBagBindable.IsLastItem ), source: item)
                        },
                        Converter = _itemIndexPaddingConverter
                    } );

                    border.SetBinding( Border.StrokeShapeProperty, new MultiBinding
                    {
                        Bindings = {
                            new Binding( nameof( NoteItemBagBindable.IsFirstItem ), source: item) ,
                            new Binding( nameof( NoteItemBagBindable.IsLastItem ), source: item)
                        },
                        Converter = _itemIndexStrokeShapeConverter
                    } );

                    // Add class that is bound to the item to mimic the notes list.
                    var lastCheckBehavior = new AddCssClassWhenTrueBehavior
                    {
                        ClassName = "mb-16",
                        FalseClassName = "mb-0"
                    };
                    // The last note of a group gets a bottom margin, separating it from the next
                    // day's header or from the footer.
                    lastCheckBehavior.SetBinding( AddCssClassWhenTrueBehavior.ValueProperty, new Binding( nameof( NoteItemBagBindable.IsLastItem ), source: item ) );
                    border.Behaviors.Add( lastCheckBehavior );

                    // The five commands built next each capture this row's item, so buttons in the
                    // template act on that note.
                    outerContainer.Content = border;

                    // Attach the binding context for the inner component. This contains the commands, properties, and the escapable binding.
                    outerContainer.BindingContext = new NoteItemViewModel( BindingContext )
                    {
                        DeleteNote = new AsyncCommand( async () => await DeleteNoteAsync( item ) ),
                        EditNote = new AsyncCommand( async () => await ShowEditNoteSheetAsync( item ) ),
                        LinkToPerson = new AsyncCommand( async () => await ShowLinkToPersonAsync( item ) ),
                        AddConnection = new AsyncCommand( async () => await ShowAddConnectionAsync( item ) ),
                        AddReminder = new AsyncCommand( async () => await ShowAddReminderAsync( item ) )
                    };
                }
            };

            return outerContainer;
        }

        private View GetGlobalFooterView()
        {
            // Add a row with a loading indicator.
            var dividerContainer = new Grid();
            // Footer row holding only the bottom spinner; while ShowBottomLoadingIndicator is
            // false the spinner is hidden and takes no space.
            var loadingIndicator = new ActivityIndicator
            {
                MaximumHeightRequest = 24,
                MaximumWidthRequest = 24
            }
                .CenterHorizontal();

            loadingIndicator.SetBinding( ActivityIndicator.IsRunningProperty, new Binding( nameof( _viewModel.ShowBottomLoadingIndicator ), source: _viewModel ) );
            loadingIndicator.SetBinding( IsVisibleProperty, new Binding( nameof( _viewModel.ShowBottomLoadingIndicator ), source: _viewModel ) );
            dividerContainer.Add( loadingIndicator );

            return dividerContainer;
        }

        private async Task ShowAddConnectionAsync( NoteItemBagBindable bag )
        {
            // Opens the configured connection page as a cover sheet, passing the note's guid, the
            // configured connection note type and the note text. With waitUntilDismiss, the await
            // lasts until the sheet closes, and UpdateSingleNote then reloads the note so the row
            // reflects changes made there. AddConnectionPageGuid.Value throws when no page is
            // configured.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), ViewModel.ConfigurationValues.AddConnectionPageGuid.Value,
                new ShowCoverSheetParameters
                {
                    Parameters = new List<Parameter>
                    {
                        new Parameter { Name = "LinkedNoteGuid", Value = bag.Guid },
                        new Parameter { Name = "LinkedNoteTypeGuid", Value = ViewModel.ConfigurationValues.ConnectionNoteTypeGuid },
                        new Parameter { Name = "Comments", Value = bag.NoteText }
                    }
                }, waitUntilDismiss: true );
            await UpdateSingleNote( bag.Guid );
        }

        private async Task UpdateSingleNote( Guid noteGuid )
        {
            // Fetches one note by guid and replaces the matching row with a fresh copy, then
            // recomputes flags and assigns a new collection, which rebuilds the ListView. A failed
            // request shows a toast and changes nothing.
            var payload = new Dictionary<string, object>
            {
                ["noteGuid"] = noteGuid
            };
            var result = await InvokeBlockActionAsync<NoteItemBag>( "GetSingleNote", payload );
            if ( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "Failed to load note.", ToastHelper.ToastDuration.Short );
                return;
            }

            var note = result.Data;

            // Convert the bags to escapable bags
            var updatedNoteItem = NoteItemBagBindable.CopyFromBag( note );
            // Setting Date to the creation day keeps the note matched to its NoteGroupHeader,
            // which DeleteNoteAsync uses to remove an emptied day.
            updatedNoteItem.Date = note.CreatedDateTime.Date;

            var notes = _viewModel.Notes.ToList();
            // IndexOf works on the copy because ToList keeps the same references as the bound
            // collection. No match gives -1, the write is skipped, and the unchanged rows are
            // still reassigned.
            var index = notes.IndexOf( _viewModel.Notes.FirstOrDefault( n => n is NoteItemBagBindable noteItem && noteItem.Guid == noteGuid ) );

            if ( index >= 0 )
            {
                notes[index] = updatedNoteItem;
            }


            UpdateFirstAndLastItem( notes );
            _viewModel.Notes = new ObservableRangeCollection<INoteItem>( notes );
        }

        private async Task ShowAddReminderAsync( NoteItemBagBindable bag )
        {
            // Follows the ShowAddConnectionAsync pattern with the reminder page. It passes the
            // configured reminder note type, _personAliasEntityTypeGuid as the entity type and the
            // note text as ReminderText, and reloads the note after the sheet closes.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), ViewModel.ConfigurationValues.AddReminderPageGuid.Value, new ShowCoverSheetParameters
            {
                Parameters = new List<Parameter>
                {
                    new Parameter { Name = "LinkedNoteGuid", Value = bag.Guid },
                    new Parameter { Name = "LinkedNoteTypeGuid", Value = ViewModel.ConfigurationValues.ReminderNoteTypeGuid },
                    new Parameter { Name = "EntityTypeGuid", Value = _personAliasEntityTypeGuid },
                    new Parameter { Name = "ReminderText", Value = bag.NoteText }
                }
            }, waitUntilDismiss: true );

            await UpdateSingleNote( bag.Guid );
        }

        private SwipeView WrapInSwipeView( View content, NoteItemBagBindable bag )
        {
            // ios view for each note group
            var swipeView = new SwipeView
            {
                Content = content
            };

            // Right swipe items, delete then edit, are added for every note.
            var editLinkButton = IconSwipeItem.NewDeleteItem();
            editLinkButton.Command = new AsyncCommand( async () => await DeleteNoteAsync( bag ) );
            var editNoteButton = new IconSwipeItem
            {
                IconClass = "pencil-alt",
                IconFamily = IconFamily.FontAwesomeSolid,
                IconStyleClass = "text-interface-softest",
                Command = new AsyncCommand( () => ShowEditNoteSheetAsync( bag ) )
            }.AddCssClass( "bg-interface-medium" );

            swipeView.RightItems = new SwipeItems
            {
                editLinkButton,
                editNoteButton
            };

            // Left items exist only for a note with no EntityId. Link to person is always added;
            // add connection and add reminder are added when their pages are configured. For
            // example, a standalone note with only the reminder page set gets two left items.
            if ( !bag.EntityId.HasValue )
            {
                IList<IconSwipeItem> leftButtons = new List<IconSwipeItem>();
                var linkToPersonButton = new IconSwipeItem
                {
                    IconClass = "fa fa-user",
                    IconFamily = IconFamily.FontAwesomeSolid,
                    IconStyleClass = "text-interface-softest",
                    Command = new AsyncCommand( () => ShowLinkToPersonAsync( bag ) )
                }.AddCssClass( "bg-warning-strong" );
                leftButtons.Add( linkToPersonButton );

                if ( ViewModel.ConfigurationValues.AddConnectionPageGuid != null )
                {
                    var addConnectionButton = new IconSwipeItem
                    {
                        IconClass = "fa fa-plug",
                        IconStyleClass = "text-interface-softest",
                        IconFamily = IconFamily.FontAwesomeSolid,
                        Command = new AsyncCommand( async () => await ShowAddConnectionAsync( bag ) )
                    }.AddCssClass( "bg-info-strong" );
                    leftButtons.Add( addConnectionButton );
                }

                if ( ViewModel.ConfigurationValues.AddReminderPageGuid != null )
                {
                    var addReminderButton = new IconSwipeItem
                    {
                        IconClass = "fa fa-bell",
                        IconStyleClass = "text-interface-softest",
                        IconFamily = IconFamily.FontAwesomeSolid,
                        Command = new AsyncCommand( async () => await ShowAddReminderAsync( bag ) ),
                    }.AddCssClass( "bg-success-strong" );
                    leftButtons.Add( addReminderButton );
                }

                swipeView.LeftItems = new SwipeItems( leftButtons );
            }

            // Records this view as open once its swipe finishes, so the next swipe to start can
            // close it.
            swipeView.SwipeEnded += ( s, e ) =>
            {
                _isSwiping = false;
                _openSwipeViews.Add( ( SwipeView ) s );
            };

            // Starting a swipe closes every view recorded so far, so other open rows snap shut.
            swipeView.SwipeStarted += ( s, e ) =>
            {
                _isSwiping = true;
                CloseSwipes();
            };

            return swipeView;
        }

        private void CloseSwipes()
        {
            // Closes each recorded view with animation, taking them from the front, and removes
            // it, leaving the list empty.
            while ( _openSwipeViews.Count > 0 )
            {
                _openSwipeViews[0].Close( true );
                _openSwipeViews.RemoveAt( 0 );
            }
        }

        /// <summary>
        /// Selects the first and last item in each group.
        /// </summary>
        /// <param name="notes"></param>
        private void UpdateFirstAndLastItem( IList<INoteItem> notes )
        {
            // Considers note rows only, skipping headers and footer, in list order. When grouping
            // by date it groups them by Date; otherwise all notes form one group. For example, day
            // one holding A and B and day two holding C gives A first, B last and C both;
            // ungrouped, A is first, C is last and B is neither. Only the flags change; the row
            // order is untouched.
            var itemNotes = notes.Where( ni => ni is NoteItemBagBindable ).Cast<NoteItemBagBindable>().ToList();

            if ( ViewModel.ConfigurationValues.GroupNotesByDate )
            {
                // Group noties by date and reorder
                var dateGroups = itemNotes.GroupBy( ni => ni.Date ).ToList();
                foreach ( var dateGroup in dateGroups )
                {
                    var groups = dateGroup.ToList();
                    for ( var i = 0; i < groups.Count; i++ )
                    {
                        groups[i].IsFirstItem = i == 0;
                        groups[i].IsLastItem = i == groups.Count - 1;
                    }
                }
            }
            else
            {
                // Do a total reordering
                for ( var i = 0; i < itemNotes.Count; i++ )
                {
                    itemNotes[i].IsFirstItem = i == 0;
                    itemNotes[i].IsLastItem = i == itemNotes.Count - 1;
                }
            }
        }

        /// <summary>
        /// Shows a Link To Person sheet.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task ShowLinkToPersonAsync( NoteItemBagBindable item )
        {
            // Create the view model and set up defaults.
            var vm = new PersonLinkViewModel
            {
                SelectedNoteType = item.NoteTypeGuid.ToString()
            };
            // Stored on _viewModel because LinkToPersonAsync reads the selections from there.
            // Opening the sheet again replaces it.
            _viewModel.PersonLinkViewModel = vm;

            // Create the StackLayout to be presented and wrap in a ContentPage to pass in a Title
            var layout = GetLinkToPersonView( item, vm );
            // The ContentPage gives the sheet its title. Done runs LinkToPersonAsync, which
            // dismisses the sheet itself.
            var page = new ContentPage
            {
                Title = "Link to Person",
                Content = layout
            }.AddCssClass( "p-16" );

            // Create the done button to peform the save and dismissal of the sheet.
            var doneButton = new Button
            {
                Text = "Done",
                Command = new AsyncCommand( async () => await LinkToPersonAsync( item, layout ) )
            };

            // Present the sheet and pass in the Content and the button.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), page, new ShowCoverSheetParameters
            {
                PrimaryActionButton = doneButton
            } );
        }

        /// <summary>
        /// Performs the save and dismissing of the link-to-person cover sheet.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="layout"></param>
        /// <returns></returns>
        private async Task LinkToPersonAsync( NoteItemBagBindable item, View layout )
        {
            // With no person selected, it shows a toast and keeps the sheet open. Otherwise it
            // sends the person, the note, the chosen type and the three flags. On success it
            // reloads the note, and either way it dismisses the sheet found from layout.
            if ( _viewModel.PersonLinkViewModel.SelectedPerson == null )
            {
                await ToastHelper.ShowToastAsync( "Please select a person.", ToastHelper.ToastDuration.Short );
                return;
            }

            var payload = new Dictionary<string, object>
            {
                ["options"] = new LinkToPersonRequestBag
                {
                    PersonGuid = _viewModel.PersonLinkViewModel.SelectedPerson.Guid,
                    NoteGuid = item.Guid,
                    NoteTypeGuid = _viewModel.PersonLinkViewModel.SelectedNoteType.AsGuid(),
                    IsAlert = _viewModel.PersonLinkViewModel.IsAlert,
                    IsPrivate = _viewModel.PersonLinkViewModel.IsPrivate,
                    PinToTop = _viewModel.PersonLinkViewModel.PinToTop
                }
            };
            var result = await InvokeBlockActionAsync( "LinkToPerson", payload );

            if ( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "Failed to link note to person.", ToastHelper.ToastDuration.Short );
            }
            else
            {
                await UpdateSingleNote( item.Guid );
            }

            await CoverSheetHelper.DismissClosestCoverSheetAsync( layout );
        }

        /// <summary>
        /// Returns the Link to Person view.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="vm"></param>
        /// <returns></returns>
        private View GetLinkToPersonView( NoteItemBagBindable item, PersonLinkViewModel vm )
        {
            // Three fields: a required person picker that only writes into vm, a required note
            // type picker filled from LinkPersonNoteTypes, and a switch list for the three flags.
            var fieldContainer = new FieldContainer
            {
                FieldLayout = IxroVo.UI.FieldLayout.Individual
            };

            var picker = new PersonPicker
            {
                Label = "Person",
                IsRequired = true
            };
            // With OneWayToSource, the picker writes its selection into vm and nothing flows back,
            // so the picker starts empty.
            picker.SetBinding( PersonPicker.SelectedPersonProperty, new Binding( nameof( vm.SelectedPerson ), BindingMode.OneWayToSource, source: vm ) );
            fieldContainer.Fields.Add( picker );

            var noteTypePicker = new IxroVo.Cms.Picker
            {
                Label = "Note Type",
                IsRequired = true
            };
            // Populate the picker with getter from the server.
            _viewModel.LinkPersonNoteTypes.Select( t => new PickerItem { Text = t.Text, Value = t.Value } ).ToList().ForEach( noteTypePicker.Items.Add );
            // Binding SelectedValue to SelectedNoteType preselects the note's current type when it
            // appears among the listed values.
            noteTypePicker.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, new Binding( nameof( vm.SelectedNoteType ), source: vm ) );
            fieldContainer.Fields.Add( noteTypePicker );

            var flagList = new SwitchList
            {
                Unlabeled = true
            };
            flagList.Options.Add( new Parameter { Name = "Is Alert", Value = nameof( vm.IsAlert ) } );
            flagList.Options.Add( new Parameter { Name = "Is Private", Value = nameof( vm.IsPrivate ) } );
            flagList.Options.Add( new Parameter { Name = "Pin To Top", Value = nameof( vm.PinToTop ) } );
            // Each switch's value is the matching property name, so a selection maps straight onto
            // the booleans. For example, choosing Is Alert and Pin To Top sets IsAlert and
            // PinToTop true and IsPrivate false.
            flagList.PropertyChanged += ( s, e ) =>
            {
                if ( s is SwitchList switchList && e.PropertyName == SwitchList.SelectedValuesProperty.PropertyName )
                {
                    vm.IsAlert = switchList.SelectedValues.Contains( nameof( vm.IsAlert ) );
                    vm.IsPrivate = switchList.SelectedValues.Contains( nameof( vm.IsPrivate ) );
                    vm.PinToTop = switchList.SelectedValues.Contains( nameof( vm.PinToTop ) );
                }
            };

            fieldContainer.Fields.Add( flagList );

            return fieldContainer;
        }

        private async Task ShowNoteDetails( NoteItemBagBindable bag )
        {
            // Returns while a swipe is under way. Otherwise it pushes an edit view onto the
            // nearest NavigationPage, seeded with the note's values and limited to note types of
            // the note's entity type. The view gets no save button, and this method saves nothing.
            if ( _isSwiping )
            {
                return;
            }

            // Get allowed note types from this bag.
            var allowedNoteTypes = _viewModel.ViewableNoteTypes.Where( nt => nt.EntityTypeId == bag.NoteTypeEntityTypeId ).Select( t => new Rock.Common.Mobile.Blocks.Core.Notes.NoteType { Guid = t.Guid, Name = t.Name, IsMentionEnabled = t.IsMentionEnabled, UserSelectable = t.UserSelectable } ).ToList();

            // Populate with attributes
            var editNoteView = new EditNoteView( null, false, false )
            {
                NoteTypeGuid = bag.NoteTypeGuid,
                Text = bag.NoteText,
                AllowedNoteTypes = allowedNoteTypes,
                IsPrivate = bag.IsPrivateNote,
                IsAlert = bag.IsAlert
            };

            // Wrap it in a page so we can pass the title
            var page = new ContentPage
            {
                Title = "Edit Note",
                Content = editNoteView
            }.AddCssClass( "p-16" );

            await this.ClosestAncestor<NavigationPage>().Navigation.PushAsync( page );
        }

        /// <summary>
        /// Shows the edit note sheet.
        /// </summary>
        /// <param name="bag">The bag.</param>
        /// <returns>Task.</returns>
        private async Task ShowEditNoteSheetAsync( NoteItemBagBindable bag )
        {
            // Get allowed note types from this bag.
            var allowedNoteTypes = _viewModel.ViewableNoteTypes.Where( nt => nt.EntityTypeId == bag.NoteTypeEntityTypeId ).Select( t => new Rock.Common.Mobile.Blocks.Core.Notes.NoteType { Guid = t.Guid, Name = t.Name, IsMentionEnabled = t.IsMentionEnabled, UserSelectable = t.UserSelectable } ).ToList();
            // The editor offers only note types whose EntityTypeId matches the note's
            // NoteTypeEntityTypeId, converted to the notes library's NoteType. The Done button is
            // created first because EditNoteView takes it in its constructor.
            var saveButton = new Button { Text = "Done" };

            // Populate with attributes
            var editNoteView = new EditNoteView( saveButton, false, false )
            {
                NoteTypeGuid = bag.NoteTypeGuid,
                Text = bag.NoteText,
                AllowedNoteTypes = allowedNoteTypes,
                IsPrivate = bag.IsPrivateNote,
                IsAlert = bag.IsAlert
            };

            // Wrap it in a page so we can pass the title
            var page = new ContentPage
            {
                Title = "Edit Note",
                Content = editNoteView
            }.AddCssClass( "p-16" );

            // The bindable property does not function for the save button in this case.
            saveButton.SetBinding( VisualElement.IsEnabledProperty, new Binding( nameof( editNoteView.Text ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: editNoteView ) );

            // Captures bag.Guid, so the update targets this note even if its row object is
            // replaced while the sheet is open. UpdateNoteAsync closes the sheet itself.
            saveButton.Command = new AsyncCommand( async () => await UpdateNoteAsync( bag.Guid, editNoteView ) );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), page, new ShowCoverSheetParameters { PrimaryActionButton = saveButton } );
        }

        /// <summary>
        /// Shows the filter sheet async.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ShowFilterSheetAsync()
        {
            // The working copy is built field by field, with LimitToNoteTypes copied into a new
            // list, so the sheet's edits do not reach SelectedFilterValues before Done.
            _viewModel.TemporaryFilterValues = new FilterOptionsBag { DateRangeEnd = _viewModel.SelectedFilterValues.DateRangeEnd, DateRangeStart = _viewModel.SelectedFilterValues.DateRangeStart, LimitToNoteTypes = _viewModel.SelectedFilterValues.LimitToNoteTypes.ToList(), ShowLinkedNotes = _viewModel.SelectedFilterValues.ShowLinkedNotes, ShowStandaloneNotes = _viewModel.SelectedFilterValues.ShowStandaloneNotes, UseCustomDateRange = _viewModel.SelectedFilterValues.UseCustomDateRange, WithinDays = _viewModel.SelectedFilterValues.WithinDays };

            var filterView = new ContentView
            {
                Content = GetFilterView()
            };
            // Done validates, then compares the old and new filters through their JSON text. Only
            // when they differ does it apply the new filter, save the preference, close the sheet
            // and reload. For example, turning an association switch on and back off yields
            // identical JSON, so the sheet closes without a reload.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), filterView, new ShowCoverSheetParameters
            {
                SheetTitle = "Filters",
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( async () =>
                    {
                        // Validate
                        if ( _viewModel.TemporaryFilterValues.UseCustomDateRange && ( _viewModel.TemporaryFilterValues.DateRangeStart == null || _viewModel.TemporaryFilterValues.DateRangeEnd == null ) )
                        {
                            // A custom range needs both ends; the sheet stays open so the range
                            // can be completed.
                            await ToastHelper.ShowToastAsync( "Please select a valid date range.", ToastHelper.ToastDuration.Short );
                            return;
                        }

                        var serialized = _viewModel.SelectedFilterValues.ToJson();
                        var newSerialized = _viewModel.TemporaryFilterValues.ToJson();

                        if ( serialized == newSerialized )
                        {
                            // Return if the same, no point reloading.
                            await CoverSheetHelper.DismissClosestCoverSheetAsync( filterView );

                            return;
                        }

                        _viewModel.SelectedFilterValues = _viewModel.TemporaryFilterValues;
                        SetBlockUserPreferenceAsync( "FilterValues", _viewModel.SelectedFilterValues.ToJson() );

                        // The sheet closes before the reload begins, so the header spinner set
                        // next shows on the list while notes load.
                        await CoverSheetHelper.DismissClosestCoverSheetAsync( filterView );

                        // show an indicator
                        _viewModel.ShowLoadingIndicator = true;

                        await ReloadNotesAsync();
                    } )
                }
            } );
        }

        /// <summary>
        /// Gets the filter view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetFilterView()
        {
            //// add note types
            //// use custom date, within days and date range
            //// linked, standalone

            //// create a fieldcontainer
            var fieldContainer = new FieldContainer
            {
                FieldLayout = IxroVo.UI.FieldLayout.Individual
            }.AddCssClass( "p-16" );

            // Builds three fields (note types, dates and note association). Each starts from
            // SelectedFilterValues and writes every change into TemporaryFilterValues through a
            // PropertyChanged handler. Each handler is attached after its field's starting value
            // is set, so setting those values does not touch the working copy.
            var noteTypesSwithList = new SwitchList
            {
                Label = "Note Type"
            };
            fieldContainer.Fields.Add( noteTypesSwithList );

            if ( _viewModel.ViewableNoteTypes != null )
            {
                foreach ( var noteType in _viewModel.ViewableNoteTypes )
                {
                    // Option values are note type guids as strings, and the handler below parses
                    // them back with Guid.Parse.
                    noteTypesSwithList.Options.Add( new Parameter { Name = noteType.Name, Value = noteType.Guid.ToString() } );
                }
            }

            // With no types chosen, every switch starts off, which IsFilterActive treats as no
            // type limit.
            if ( _viewModel.SelectedFilterValues.LimitToNoteTypes.Any() )
            {
                noteTypesSwithList.SelectedValues = _viewModel.SelectedFilterValues.LimitToNoteTypes.Select( v => v.ToString() ).ToList();
            }

            noteTypesSwithList.PropertyChanged += ( sender, args ) =>
            {
                if ( sender is SwitchList layout && args.PropertyName == SwitchList.SelectedValuesProperty.PropertyName )
                {
                    // The list is replaced on every change, so it always mirrors the switches;
                    // turning all of them off leaves an empty list.
                    _viewModel.TemporaryFilterValues.LimitToNoteTypes = layout.SelectedValues.Select( v => Guid.Parse( v ) ).ToList();
                }
            };

            var resultDateFilter = new CustomDateFilter
            {
                Label = "Dates"
            };

            fieldContainer.Fields.Add( resultDateFilter );

            // The saved filter is shown as one of the four choices. A custom range takes
            // precedence; otherwise WithinDays 7 or 30 selects that preset, and WithinDays 0 shows
            // All.
            if ( _viewModel.SelectedFilterValues.UseCustomDateRange )
            {
                resultDateFilter.SelectedValue = "CustomRange";
                resultDateFilter.DateRangeStart = _viewModel.SelectedFilterValues.DateRangeStart;
                resultDateFilter.DateRangeEnd = _viewModel.SelectedFilterValues.DateRangeEnd;
            }
            else
            {
                if ( _viewModel.SelectedFilterValues.WithinDays == 7 )
                {
                    resultDateFilter.SelectedValue = "Last7Days";
                }
                else if ( _viewModel.SelectedFilterValues.WithinDays == 30 )
                {
                    resultDateFilter.SelectedValue = "Last30Days";
                }
                else
                {
                    resultDateFilter.SelectedValue = "All";
                }
            }

            resultDateFilter.PropertyChanged += ( sender, args ) =>
            {
                if ( !( sender is CustomDateFilter layout ) )
                {
                    return;
                }

                if ( args.PropertyName == CustomDateFilter.SelectedValueProperty.PropertyName )
                {
                    // The presets set WithinDays and turn the custom range off, leaving the stored
                    // range dates as they are. CustomRange copies the dates currently in the
                    // pickers; later picker changes arrive through the two branches below.
                    switch ( layout.SelectedValue )
                    {
                        case "All":
                            _viewModel.TemporaryFilterValues.WithinDays = 0;
                            _viewModel.TemporaryFilterValues.UseCustomDateRange = false;
                            break;
                        case "Last7Days":
                            _viewModel.TemporaryFilterValues.WithinDays = 7;
                            _viewModel.TemporaryFilterValues.UseCustomDateRange = false;
                            break;
                        case "Last30Days":
                            _viewModel.TemporaryFilterValues.WithinDays = 30;
                            _viewModel.TemporaryFilterValues.UseCustomDateRange = false;
                            break;
                        case "CustomRange":
                            _viewModel.TemporaryFilterValues.UseCustomDateRange = true;
                            _viewModel.TemporaryFilterValues.DateRangeStart = layout.DateRangeStart;
                            _viewModel.TemporaryFilterValues.DateRangeEnd = layout.DateRangeEnd;
                            break;
                    }
                }
                else if ( args.PropertyName == CustomDateFilter.DateRangeStartProperty.PropertyName )
                {
                    _viewModel.TemporaryFilterValues.DateRangeStart = layout.DateRangeStart;
                }
                else if ( args.PropertyName == CustomDateFilter.DateRangeEndProperty.PropertyName )
                {
                    _viewModel.TemporaryFilterValues.DateRangeEnd = layout.DateRangeEnd;
                }
            };

            // Two switches whose selections are handled as the strings "0" for linked and "1" for
            // standalone. With both off, ShowLinkedNotes and ShowStandaloneNotes stay false, which
            // IsFilterActive counts as inactive.
            var standaloneLayout = new SwitchList
            {
                Label = "Note Association"
            };
            fieldContainer.Fields.Add( standaloneLayout );
            standaloneLayout.Options.Add( new Parameter { Name = "Linked Note", Value = 0 } );
            standaloneLayout.Options.Add( new Parameter { Name = "Standalone Note", Value = 1 } );

            var selected = new List<string>();
            if ( _viewModel.SelectedFilterValues.ShowLinkedNotes )
            {
                selected.Add( "0" );
            }

            if ( _viewModel.SelectedFilterValues.ShowStandaloneNotes )
            {
                selected.Add( "1" );
            }

            standaloneLayout.SelectedValues = selected;

            standaloneLayout.PropertyChanged += ( sender, args ) =>
            {
                if ( sender is SwitchList layout && args.PropertyName == SwitchList.SelectedValuesProperty.PropertyName )
                {
                    // A null SelectedValues counts as neither switch being on.
                    _viewModel.TemporaryFilterValues.ShowLinkedNotes = layout.SelectedValues?.Contains( "0" ) == true;
                    _viewModel.TemporaryFilterValues.ShowStandaloneNotes = layout.SelectedValues?.Contains( "1" ) == true;
                }
            };

            // The fields sit in a scroll view with safe-area padding, so they can scroll when they
            // exceed the sheet's height.
            return new IxroVo.Cms.ScrollView
            {
                Content = fieldContainer,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Behaviors =
                {
                    new SafeAreaPaddingBehavior()
                }
            };
        }
    }
}
