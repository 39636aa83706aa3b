/*
 * Builds a person search panel: a text box whose text is bound to a private view model, above a
 * scrolling list of result rows fed from that view model. Pressing the return key runs
 * SearchAsync, and so does pausing typing when a stop threshold is given. SearchAsync queries the
 * People search endpoint and maps each returned record into a bindable FormattedSearchResult.
 * Every keystroke cancels the request in flight through the shared CancellationTokenSource, so
 * only the latest text can fill the list. Tapping a row expands its details and collapses the
 * others, while tapping its select icon records SelectedPerson, raises PersonSelected and can
 * dismiss an enclosing cover sheet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.Utilities;
using ActivityIndicator = Microsoft.Maui.Controls.ActivityIndicator;

using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace IxroVo.UI.Views;

/// <summary>
/// A searchable list of people.
/// </summary>
internal class PersonSearchView : ContentView
{
    #region Events

    /// <summary>
    /// Occurs when a person is selected.
    /// </summary>
    public event EventHandler PersonSelected;

    #endregion Events

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether [automatic dismiss].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [automatic dismiss]; otherwise, <c>false</c>.
    /// </value>
    public bool AutoDismiss { get; set; } = false;

    /// <summary>
    /// Set by a result's select icon just before PersonSelected fires. Handlers read it here
    /// because the event carries only EventArgs.Empty.
    /// </summary>
    internal FormattedSearchResult SelectedPerson { get; private set; }

    #endregion Properties

    #region Fields

    /// <summary>
    /// Shared by SearchAsync and SearchField_TextChanged: each search replaces it, and each
    /// keystroke cancels whichever source is current. Starting with an instance gives the first
    /// cancel something to act on.
    /// </summary>
    private CancellationTokenSource _cts = new CancellationTokenSource();

    /// <summary>
    /// Delay handed to UserStoppedTypingBehavior. At zero, as the parameterless constructor leaves
    /// it, no behavior is added, so searches run only from the return key.
    /// </summary>
    private int StoppedTypingBehaviorThreshold { get; }
    /// <summary>
    /// When true, the search field takes focus once it is ready. The parameterless constructor
    /// leaves it false.
    /// </summary>
    private bool AutoFocus { get; }

    /// <summary>
    /// Both converters must exist before SetContent runs, because GetNoResultsView reads them while
    /// building its visibility binding.
    /// </summary>
    private IValueConverter _inverseBooleanConverter { get; set; }
    private IValueConverter _stringIsNotNullOrWhitespaceConverter { get; set; }

    /// <summary>
    /// Binding source for the search text, results and loading flag. Views bind to it with an
    /// explicit source, so each result row's BindingContext stays free for its own item.
    /// </summary>
    private readonly InternalViewModel _viewModel = new InternalViewModel();

    #endregion Fields

    #region Inner Classes

    /// <summary>
    /// Holds the state shared by the search field, results list, loading indicator and empty view,
    /// and raises change notifications from each setter.
    /// </summary>
    private class InternalViewModel : BindableObject
    {
        private string _searchText = string.Empty;
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Changing is raised before the assignment and Changed after it, so listeners see
                // both the old and the new state.
                OnPropertyChanging();
                _searchText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replaced as a whole rather than edited in place. SearchAsync assigns a fresh collection
        /// before and after each request, and the setter's notification rebinds the list.
        /// </summary>
        private IList<FormattedSearchResult> _searchResults;
        public IList<FormattedSearchResult> SearchResults
        {
            get => _searchResults;
            set
            {
                OnPropertyChanging();
                _searchResults = value;
                OnPropertyChanged();
            }
        }

        private bool _isLoading;
        /// <summary>
        /// _hasSearched becomes true the first time loading starts and is never cleared, so results
        /// count as visible from the first search on.
        /// </summary>
        private bool _hasSearched;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                OnPropertyChanging();
                // IsResultsVisible is computed from _isLoading, so it gets its own notifications
                // around the change.
                OnPropertyChanging(nameof( IsResultsVisible ));
                _isLoading = value;

                if ( value )
                {
                    _hasSearched = true;
                }

                OnPropertyChanged();
                OnPropertyChanged( nameof( IsResultsVisible ) );
            }
        }

        /// <summary>
        /// False before any search and while one runs. For example, after a search finishes,
        /// _hasSearched is true and _isLoading is false, which gives true.
        /// </summary>
        public bool IsResultsVisible => _hasSearched && !_isLoading;
    }

    /// <summary>
    /// One display row built by SearchAsync. Only IsExpanded and IsSelected are bindable
    /// properties, so only they refresh a shown row when changed; the other values are set once,
    /// before the item is added to the list.
    /// </summary>
    public class FormattedSearchResult : BindableObject
    {
        /// <summary>
        /// Both flags default to false with OneWay binding; the item template's expander and select
        /// icon bind to them.
        /// </summary>
        internal static BindableProperty IsExpandedProperty = BindableProperty.Create( nameof( IsExpanded ), typeof( bool ), typeof( FormattedSearchResult ), false, BindingMode.OneWay );
        internal static BindableProperty IsSelectedProperty = BindableProperty.Create( nameof( IsSelected ), typeof( bool ), typeof( FormattedSearchResult ), false, BindingMode.OneWay );

        public Guid Guid { get; set; }

        public Guid PrimaryAliasGuid { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }

        public string AgeText { get; set; }
        public string SpouseName { get; set; }

        public string CampusName { get; set; }

        public string ConnectionStatusName { get; set; }

        public Color ConnectionStatusColor { get; set; }

        public bool IsExpanded
        {
            get => ( bool ) GetValue( IsExpandedProperty );
            set => SetValue( IsExpandedProperty, value );
        }
        public bool IsSelected
        {
            get => ( bool ) GetValue( IsSelectedProperty );
            set => SetValue( IsSelectedProperty, value );
        }

        public string DetailText { get; set; }

        public string Email { get; set; }
        public string Address { get; set; }
        public List<string> PhoneNumbers { get; set; }
    }

    /// <summary>
    /// Age grouping from the search response. Its name, "Unknown", "Adult" or "Child", becomes
    /// AgeText when no formatted age is returned.
    /// </summary>
    public enum AgeClassification
    {
        Unknown = 0,
        Adult = 1,
        Child = 2
    }

    /// <summary>
    /// Shape of each record deserialized from the People search response. SearchAsync copies only
    /// some of these fields into FormattedSearchResult, for example SpouseNickName rather than
    /// SpouseName, and the campus short code when it has text.
    /// </summary>
    private class PersonSearchResult
    {
        // Fields relating directly to the Person entity

        public int Id { get; set; }

        public Guid Guid { get; set; }

        public Guid PrimaryAliasGuid { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeceased { get; set; }

        public bool IsBusiness { get; set; }

        public string ImageUrl { get; set; }

        public string ImageHtmlTag { get; set; }

        public int Age { get; set; }

        public string FormattedAge { get; set; }

        public AgeClassification AgeClassification { get; set; }

        public string Gender { get; set; }

        public string ConnectionStatus { get; set; }

        public string ConnectionStatusColor { get; set; }

        public string RecordStatus { get; set; }

        // Fields relating to Person details
        public string Email { get; set; }

        public string SpouseName { get; set; }

        public string SpouseNickName { get; set; }

        public string CampusName { get; set; }

        public string CampusShortCode { get; set; }

        public string Address { get; set; }

        public List<PersonSearchPhoneNumber> PhoneNumbers { get; set; }

        /// <summary>
        /// Gets or sets the picker item details HTML.
        /// </summary>
        public string PickerItemDetailsHtml { get; set; }

        /// <summary>
        /// Gets or sets the search details HTML.
        /// </summary>
        public string SearchDetailsHtml { get; set; }

        /// <summary>
        /// Gets or sets the image HTML.
        /// </summary>
        public string PickerItemDetailsImageHtml { get; set; }

        /// <summary>
        /// Gets or sets the person information HTML.
        /// </summary>
        public string PickerItemDetailsPersonInfoHtml { get; set; }
    }

    /// <summary>
    /// One phone entry, which SearchAsync renders as Type and Number joined by a colon and a space.
    /// </summary>
    private class PersonSearchPhoneNumber
    {
        public string Type { get; set; }

        public string Number { get; set; }

        public bool IsUnlisted { get; set; }
    }

    /// <summary>
    /// These values are cast to int for Grid placement, so their declaration order must match the
    /// order passed to Rows.Define and Columns.Define in GetResultItemTemplate.
    /// </summary>
    private enum ItemRows
    {
        Title,
        Subtitle,
        Expander,
        Divider
    }

    private enum ItemColumns
    {
        SelectIcon,
        Avatar,
        Content
    }

    #endregion Inner Classes

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="PersonSearchView"/> class.
    /// </summary>
    public PersonSearchView()
    {
        // Leaves StoppedTypingBehaviorThreshold at 0 and AutoFocus false, so this view searches
        // only on the return key and does not take focus.
        _inverseBooleanConverter = new InverseBooleanConverter();
        _stringIsNotNullOrWhitespaceConverter = new StringIsNotNullOrWhiteSpaceConverter();

        Effects.Add( new Effects.OnAttachedListenerEffect() );

        SetContent();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PersonSearchView"/> class.
    /// </summary>
    /// <param name="stoppedTypingBehaviorThreshold">The stopped typing behavior threshold.</param>
    /// <param name="autoFocus">if set to <c>true</c> [automatic focus].</param>
    public PersonSearchView( int stoppedTypingBehaviorThreshold, bool autoFocus )
    {
        // The threshold and focus flag are assigned before SetContent because GetSearchField reads
        // them while building the field; assigned afterward, they would have no effect.
        StoppedTypingBehaviorThreshold = stoppedTypingBehaviorThreshold;
        AutoFocus = autoFocus;
        _inverseBooleanConverter = new InverseBooleanConverter();
        _stringIsNotNullOrWhitespaceConverter = new StringIsNotNullOrWhiteSpaceConverter();

        Effects.Add( new Effects.OnAttachedListenerEffect() );

        SetContent();
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// Stacks the search field in an auto-height top row over the results area, which takes the
    /// remaining height.
    /// </summary>
    private void SetContent()
    {
        var layout = new Grid
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        }.AddCssClass( "gap-row-16" );

        // In legacy style mode the row gap is also set directly as a property, alongside the CSS
        // class.
        if ( ApplicationDetails.UseLegacyStyleMode() )
        {
            layout.RowSpacing = 16;
        }

        layout.Add( GetSearchField(), column: 0 );
        layout.Add( GetResultsCollection(), column: 0, row: 1 );

        Content = layout;
    }

    private View GetSearchField()
    {
        var borderView = new StyledBorderView()
                                .AddCssClass( "search-frame" )
                                .StyleDefaultCard();

        // Legacy style mode sizes the search frame with fixed padding, margin and a height of 48.
        if ( ApplicationDetails.UseLegacyStyleMode() )
        {
            borderView.Padding = new Thickness( 20, 0 );
            borderView.Margin = new Thickness( 12, 12, 12, 0 );
            borderView.HeightRequest = 48;
        }

        var innerLayout = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star }
            }
        }.AddCssClass( "search-field-layout gap-column-16" );

        var searchIcon = new Icon
        {
            IconClass = "search",
            VerticalOptions = LayoutOptions.Center
        }.AddCssClass( "search-icon text-interface-medium" );

        if ( ApplicationDetails.UseLegacyStyleMode() )
        {
            searchIcon.AddCssClass( "text-gray-600" );
        }

        innerLayout.Add( searchIcon, column: 0 );

        // Both the return key and the optional stopped-typing behavior run SearchAsync, each
        // through its own AsyncCommand.
        var searchField = new TextBox
        {
            ReturnType = ReturnType.Search,
            ReturnCommand = new AsyncCommand( SearchAsync ),
            ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
            Placeholder = "Search individuals",
            IsTextPredictionEnabled = false,
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center
        };

        innerLayout.Add( searchField, column: 1 );

        if ( StoppedTypingBehaviorThreshold != 0 )
        {
            // MinimumLengthThreshold 0 lets the behavior fire even after the text is cleared. That
            // sends SearchAsync down its blank-text branch, which empties the list.
            searchField.Behaviors.Add( new UserStoppedTypingBehavior
            {
                MinimumLengthThreshold = 0,
                StoppedTypingTimeThreshold = StoppedTypingBehaviorThreshold,
                Command = new AsyncCommand( SearchAsync )
            } );
        }

        // Every edit cancels the request in flight before any debounced search starts, so results
        // for older text are dropped.
        searchField.TextChanged += SearchField_TextChanged;
        
        if ( AutoFocus )
        {
            searchField.FocusWhenReady();
        }

        // Entry.Text binds both ways by default, so typing writes SearchText, which SearchAsync
        // and the empty view's message both read.
        searchField.SetBinding( Entry.TextProperty, new Binding( nameof( _viewModel.SearchText ), BindingMode.Default, source: _viewModel ) );

        borderView.Content = innerLayout;

        return borderView;
    }

    /// <summary>
    /// Places the loading indicator in an auto-height row above a scrolling stack whose children
    /// are generated from SearchResults.
    /// </summary>
    private View GetResultsCollection()
    {
        var layout = new Grid
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        };

        layout.Add( GetActivityIndicatorView(), row: 0 );

        var collectionView = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Fill
        }.AddCssClass( "py-16" );

        // The empty view appears when the bound list has no items. Its own IsVisible binding
        // further limits it to non-blank text while no search is loading.
        BindableLayout.SetEmptyView( collectionView, GetNoResultsView() );

        // Single and last items get the template without a divider, while first and middle items
        // get one. A line therefore separates each pair of rows, but none trails the list.
        BindableLayout.SetItemTemplateSelector( collectionView, new IndexTemplateSelector()
        {
            ItemTemplate = new DataTemplate( () => GetResultItemTemplate( isLast: false ) ),
            SingleItemTemplate = new DataTemplate( () => GetResultItemTemplate( isLast: true ) ),
            FirstItemTemplate = new DataTemplate( () => GetResultItemTemplate( isLast: false ) ),
            LastItemTemplate = new DataTemplate( () => GetResultItemTemplate( isLast: true ) )
        } );

        collectionView.SetBinding( BindableLayout.ItemsSourceProperty, new Binding( nameof( _viewModel.SearchResults ), BindingMode.OneWay, source: _viewModel ) );

        layout.Add( new Cms.ScrollView { Content = collectionView }, 0, 1 );

        return new StyledBorderView { Content = layout }
            .AddCssClass( "p-0 person-search-collection-frame" );
    }

    private View GetActivityIndicatorView()
    {
        // IsRunning stays true; the indicator is shown and hidden only through IsVisible, which is
        // bound to IsLoading.
        var activityIndicator = new ActivityIndicator
        {
            HeightRequest = 24,
            IsRunning = true
        }.AddCssClass( "search-loading-indicator" );

        activityIndicator.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( _viewModel.IsLoading ), BindingMode.OneWay, source: _viewModel ) );

        activityIndicator.Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault( "" );

        return activityIndicator;
    }
    
    /// <summary>
    /// Keeps at most one row expanded. The target state is read before all rows are collapsed:
    /// tapping an open row gives expand false, so it ends closed, while tapping a closed row closes
    /// the others and opens it.
    /// </summary>
    private void ExpandOrCollapseItem( FormattedSearchResult item )
    {
        var expand = !item.IsExpanded;

        _viewModel.SearchResults
            .ToList()
            .ForEach( i => i.IsExpanded = false );

        if ( expand )
        {
            item.IsExpanded = true;
        }
    }

    /// <summary>
    /// Builds one result row. The select icon and avatar span the title and subtitle rows, name and
    /// campus sit on the title row, age and spouse below them, then the collapsible details and,
    /// unless isLast, a divider. Bindings without a source resolve against the row's
    /// FormattedSearchResult.
    /// </summary>
    private View GetResultItemTemplate( bool isLast )
    {
        var itemTemplate = new Grid
        {
            RowDefinitions = Rows.Define( ( ItemRows.Title, GridLength.Auto ),
                                            ( ItemRows.Subtitle, GridLength.Auto ),
                                            ( ItemRows.Expander, GridLength.Auto ),
                                            ( ItemRows.Divider, GridLength.Auto ) ),
            ColumnDefinitions = Columns.Define( ( ItemColumns.SelectIcon, GridLength.Auto ),
                                                ( ItemColumns.Avatar, GridLength.Auto ),
                                                ( ItemColumns.Content, GridLength.Star ) )
        }.AddCssClass( "result-item-view gap-column-8" );

        if ( ApplicationDetails.UseLegacyStyleMode() )
        {
            itemTemplate.ColumnSpacing = 8;
        }

        // Tapping the row toggles its details through GridItem_Tapped, which finds the item from
        // the grid's BindingContext.
        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += GridItem_Tapped;

        itemTemplate.GestureRecognizers.Add( tapGestureRecognizer );

        var selectIconView = new Icon
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            IconFamily = IconFamily.FontAwesomeRegular,
            FontSize = 24,
            Command = new Command<FormattedSearchResult>( selectedPerson =>
            {
                // Setting IsSelected switches the bound icon from circle to dot-circle.
                // SelectedPerson is assigned before the event is raised, so handlers can read it.
                selectedPerson.IsSelected = true;
                SelectedPerson = selectedPerson;
                PersonSelected?.Invoke( this, EventArgs.Empty );
                // Dismissal is attempted only when AutoDismiss is on and the view sits inside a
                // cover sheet.
                if ( AutoDismiss && this.IsInCoverSheet() )
                {
                    CoverSheetHelper.DismissClosestCoverSheetAsync( this );
                }
            } )
        }
        .Column( ( int ) ItemColumns.SelectIcon )
        .Row( ( int ) ItemRows.Title )
        .RowSpan( 2 )
        .AddCssClass( "text-primary-strong" );

        // The binding path "." passes the row's own FormattedSearchResult as the command
        // parameter.
        selectIconView.SetBinding( Icon.CommandParameterProperty, new Binding( "." ) );
        selectIconView.SetBinding( Icon.IconClassProperty, new Binding( nameof( FormattedSearchResult.IsSelected ), BindingMode.OneWay,
                                                                        converter: new CustomValueConverter<bool, string>( x => x ? "dot-circle" : "circle" ) ) );

        itemTemplate.Add( selectIconView );

        var avatarImage = new Avatar
        {
            ShowStroke = false,
            VerticalOptions = LayoutOptions.Center
        }
        .Row( ( int ) ItemRows.Title )
        .RowSpan( 2 )
        .Column( ( int ) ItemColumns.Avatar );

        avatarImage.SetBinding( Avatar.SourceProperty, new Binding( nameof( FormattedSearchResult.ImageUrl ) ) );

        itemTemplate.Add( avatarImage );

        // The name fills the star column, and the campus label takes only its natural width at the
        // right.
        var titleLayout = new Grid { ColumnDefinitions = [ new ColumnDefinition( GridLength.Star ), new ColumnDefinition( GridLength.Auto ) ] }
            .Row( ( int ) ItemRows.Title )
            .Column( ( int ) ItemColumns.Content );

        var nameLabel = new Label { VerticalOptions = LayoutOptions.Center }
            .AddCssClass( "body bold text-interface-stronger" );

        if ( ApplicationDetails.UseLegacyStyleMode() )
        {
            nameLabel.FontAttributes = FontAttributes.Bold;
        }

        nameLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.Name ) );

        var campusLabel = new Label { VerticalOptions = LayoutOptions.Start }
            .AddCssClass( "caption1 text-interface-strong" );

        campusLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.CampusName ) );

        titleLayout.Add( nameLabel, column: 0, row: 0 );
        titleLayout.Add( campusLabel, column: 1, row: 0 );

        itemTemplate.Add( titleLayout );

        var subtitleLayout = new StackLayout { Orientation = StackOrientation.Horizontal }
            .Row( ( int ) ItemRows.Subtitle )
            .Column( ( int ) ItemColumns.Content )
            .AddCssClass( "spacing-8" );

        if ( ApplicationDetails.UseLegacyStyleMode() )
        {
            subtitleLayout.Spacing = 8;
        }

        var ageLabel = new Label()
            .AddCssClass( "footnote text-interface-strong" );

        ageLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.AgeText ) );

        var spouseLabel = new Label { VerticalOptions = LayoutOptions.Center }
            .AddCssClass( "footnote text-interface-strong" );

        spouseLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.SpouseName ) );

        subtitleLayout.Add( ageLabel );
        subtitleLayout.Add( spouseLabel );

        itemTemplate.Add( subtitleLayout );

        // The expander starts in the avatar column and spans two columns, so details sit under the
        // avatar and text while the select icon column stays empty.
        var detailsExpander = new Expander { Content = GetResultDetailTemplate() }
            .Row( ( int ) ItemRows.Expander )
            .Column( ( int ) ItemColumns.Avatar )
            .ColumnSpan( 2 );

        // Driven by the item's IsExpanded flag, which ExpandOrCollapseItem sets.
        detailsExpander.SetBinding( CommunityToolkit.Maui.Views.Expander.IsExpandedProperty, nameof( FormattedSearchResult.IsExpanded ) );

        itemTemplate.Add( detailsExpander );

        if ( !isLast )
        {
            // Spans all three columns of the row grid.
            var divider = new Divider()
                .Row( ( int ) ItemRows.Divider )
                .ColumnSpan( itemTemplate.ColumnDefinitions.Count );

            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                divider.AddCssClass( "my-16" );
            }

            itemTemplate.Add( divider );
        }

        return itemTemplate;
    }

    /// <summary>
    /// Detail card inside the expander. The first row holds the email, a connection status dot and
    /// the status name; the second holds the address and the third the phone list, all bound to the
    /// row's item.
    /// </summary>
    private View GetResultDetailTemplate()
    {
        var borderView = new StyledBorderView()
                                .StyleDefaultCard( false )
                                .AddCssClass( "result-detail-view p-16 mt-8" );

        var layout = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 4,
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            },
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };

        var emailAddressLabel = new Label { FontSize = 12, Margin = new Thickness( 0, 0, 12, 0 ) }
            .AddCssClass( "result-detail-text" );

        emailAddressLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.Email ) );

        var statusIconView = new Ellipse { WidthRequest = 12, HeightRequest = 12, VerticalOptions = LayoutOptions.Center, Stroke = Colors.White, StrokeThickness = 2 };
        statusIconView.SetBinding( Ellipse.FillProperty, nameof( FormattedSearchResult.ConnectionStatusColor ) );

        var connectionStatusLabel = new Label { VerticalOptions = LayoutOptions.Center, FontSize = 12, Margin = new Thickness( 0, 0, 6, 0 ) }
            .AddCssClass( "result-detail-connection-status" );

        connectionStatusLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.ConnectionStatusName ) );

        var addressLabel = new Label { FontSize = 12, Margin = new Thickness( 0, 0, 12, 0 ) }
            .AddCssClass( "result-detail-text" );

        addressLabel.SetBinding( Label.TextProperty, nameof( FormattedSearchResult.Address ) );

        var phoneNumberLayout = new StackLayout
        {
            Spacing = 4
        };

        // Each string in PhoneNumbers becomes one label, bound through "." to the string itself.
        phoneNumberLayout.SetBinding( BindableLayout.ItemsSourceProperty, new Binding( nameof( FormattedSearchResult.PhoneNumbers ) ) );

        BindableLayout.SetItemTemplate( phoneNumberLayout, new DataTemplate( () =>
        {
            var label = new Label { FontSize = 12, Margin = new Thickness( 0, 0, 12, 0 ) }
                .AddCssClass( "result-detail-text" );

            label.SetBinding( Label.TextProperty, new Binding( "." ) );

            return label;
        } ) );

        layout.Add( emailAddressLabel, column: 0, row: 0 );
        layout.Add( statusIconView, column: 1, row: 0 );
        layout.Add( connectionStatusLabel, column: 2, row: 0 );
        layout.Add( addressLabel, column: 0, row: 1 );
        layout.Add( phoneNumberLayout, column: 0, row: 2 );

        borderView.Content = layout;

        return borderView;
    }

    /// <summary>
    /// Used as the list's empty view, with a message built from the current search text; for
    /// example, the text Sam gives No results for "Sam".
    /// </summary>
    private View GetNoResultsView()
    {
        var icon = new Icon
        {
            IconClass = "search",
            FontSize = 48,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        }.AddCssClass( "text-interface-medium" );

        var noResultsLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        }.AddCssClass( "h4 no-results-title body bold text-interface-strongest" );

        noResultsLabel.SetBinding( Label.TextProperty, new Binding( nameof( _viewModel.SearchText ), BindingMode.OneWay, source: _viewModel,
                                                                    converter: new CustomValueConverter<string, string>( s => $"No results for \"{s}\"" ) ) );

        var subtitleLabel = new Label
        {
            Text = "Check the spelling or try a new search.",
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        }.AddCssClass( "text-gray-600 footnote no-results-subtitle text-interface-strong" );

        var layout = new StackLayout
        {
            icon,
            new VerticalStackLayout
            {
                Children =
                {
                    noResultsLabel,
                    subtitleLabel
                },
                HorizontalOptions = LayoutOptions.Center
            }
        }.AddCssClass( "spacing-8" );

        // AllTrueMultiConverter requires both conditions: the text must be non-blank and no search
        // may be loading. This hides the message for blank text and during a request, when the
        // list has just been emptied.
        layout.SetBinding( VisualElement.IsVisibleProperty, new MultiBinding
        {
            Converter = new AllTrueMultiConverter(),
            Bindings = new Collection<BindingBase>
            {
                new Binding( nameof( _viewModel.SearchText ), converter: _stringIsNotNullOrWhitespaceConverter, source: _viewModel ),
                new Binding( nameof( _viewModel.IsLoading ), converter: _inverseBooleanConverter, source: _viewModel )
            }
        } );

        return layout;
    }

    /// <summary>
    /// Runs a search for the current SearchText and fills SearchResults, coordinating with other
    /// calls through _cts.
    /// </summary>
    private async Task SearchAsync()
    {
        // If this is called again before the results are returned, cancel the old request
        _cts?.Cancel();
        // The local copy lets this call tell, after the await, whether it is still the current
        // search.
        var cts = _cts = new CancellationTokenSource();

        // Start by clearing results
        _viewModel.SearchResults = new ObservableCollection<FormattedSearchResult>();

        // Blank text ends the search here with an empty list and loading off. Because SearchText
        // is blank, the empty view stays hidden as well.
        if ( _viewModel.SearchText.IsNullOrWhiteSpace() )
        {
            _viewModel.IsLoading = false;
            return;
        }

        // Setting IsLoading also marks the view as having searched, and it hides the empty view
        // while the indicator shows.
        _viewModel.IsLoading = true;

        // Execute the search
        var rockClient = RestServices.ApplicationApi.GetRockClient();
        // Queries the People search endpoint with the current text as name and includeDetails set
        // to "True", which is how bool.ToString writes true.
        var request = new RestSharp.RestRequest( "/api/People/Search" );
        request.AddQueryParameter( "name", _viewModel.SearchText );
        request.AddQueryParameter( "includeDetails", true.ToString() );

        // The token lets a later search or a keystroke cancel this request.
        var response = await rockClient.ExecuteAsync<List<PersonSearchResult>>( request, cts.Token );

        // A newer search or a keystroke cancelled this request. Stopping here keeps stale results
        // from overwriting the list for newer text. It also leaves loading state to a newer
        // search, if one has started.
        if ( cts.Token.IsCancellationRequested )
        {
            // When a keystroke cancelled this request, _cts still points at this source, so
            // loading is turned off here.
            if ( cts == _cts )
            {
                _viewModel.IsLoading = false;
            }

            return;
        }

        // On failure the list stays the empty collection assigned above. With loading off and text
        // present, the no-results view shows.
        if ( !response.IsSuccessful )
        {
            _viewModel.IsLoading = false;
            return;
        }

        // Format the results
        var formattedResults = new ObservableCollection<FormattedSearchResult>();

        foreach ( var result in response.Data )
        {
            var formattedResult = new FormattedSearchResult
            {
                Guid = result.Guid,
                PrimaryAliasGuid = result.PrimaryAliasGuid,
                Name = result.Name,
                ImageUrl = result.ImageUrl,
                AgeText = result.FormattedAge.IsNotNullOrWhiteSpace() ? result.FormattedAge : result.AgeClassification.ToString(),
                SpouseName = result.SpouseNickName,
                CampusName = result.CampusShortCode.IsNotNullOrWhiteSpace() ? result.CampusShortCode : result.CampusName,
                ConnectionStatusName = result.ConnectionStatus,
                ConnectionStatusColor = result.ConnectionStatusColor.AsColorOrDefault( "#cccccc" ),
                Email = result.Email,
                Address = result.Address?.Replace( "\r\n", " " )
            };

            var phoneNumbers = new List<string>();

            // Each phone becomes a "Type: Number" string, and the detail card shows these one per
            // label.
            foreach ( var phoneNumber in result.PhoneNumbers )
            {
                phoneNumbers.Add( $"{phoneNumber.Type}: {phoneNumber.Number}" );
            }

            formattedResult.PhoneNumbers = phoneNumbers;

            // Convert relative image URL to absolute
            if ( formattedResult.ImageUrl != null && formattedResult.ImageUrl.StartsWith( "/" ) )
            {
                // Trailing slashes are trimmed from BaseUrl, so joining it with the image path's
                // leading slash leaves exactly one slash between them.
                formattedResult.ImageUrl = AppState.Current.BaseUrl.TrimEnd( '/' ) + formattedResult.ImageUrl;
            }

            formattedResults.Add( formattedResult );
        }

        // Results are assigned before IsLoading turns off. In the other order, the no-results view
        // could briefly show over the empty list assigned at the start.
        _viewModel.SearchResults = formattedResults;
        _viewModel.IsLoading = false;
    }

    #endregion Methods

    #region Event Handlers

    /// <summary>
    /// The row grid's BindingContext is its FormattedSearchResult; any other sender or context is
    /// ignored.
    /// </summary>
    private void GridItem_Tapped( object sender, TappedEventArgs e )
    {
        if ( sender is Grid grid && grid.BindingContext is FormattedSearchResult formattedResult )
        {
            ExpandOrCollapseItem( formattedResult );
        }
    }

    private void SearchField_TextChanged( object sender, TextChangedEventArgs e )
    {
        // Cancelling on each text change means a request only completes if the text stays
        // unchanged until its response arrives.
        _cts?.Cancel();
    }

    #endregion Event Handlers
}
