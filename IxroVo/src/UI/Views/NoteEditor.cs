using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using FluentValidation;
using FluentValidation.Results;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


using RestSharp;

using MauiApp = Microsoft.Maui.Controls.Application;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Provides a <see cref="Microsoft.Maui.Controls.Editor"/> with an optional label that is displayed above the control.
    /// Also allows for notes to provide special syntax to reference other entities.
    /// </summary>
    public class NoteEditor : Editor, IRockField, IRockValidation
    {
        /// <summary>
        /// The label property
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof( Label ), typeof( string ), typeof( NoteEditor ), string.Empty, BindingMode.OneWay );

        /// <summary>
        /// The is required property
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( NoteEditor ), false, BindingMode.OneWay );

        /// <summary>
        /// The is mention enabled property
        /// </summary>
        public static readonly BindableProperty IsMentionEnabledProperty =
            BindableProperty.Create( nameof( IsMentionEnabled ), typeof( bool ), typeof( NoteEditor ), false, BindingMode.OneWay );

        /// <summary>
        /// Property to control the color of the mention text.
        /// </summary>
        public static BindableProperty MentionTextColorProperty =
            BindableProperty.Create( nameof(MentionTextColor), typeof( Color ), typeof( NoteEditor ), Colors.Blue, BindingMode.OneWay );

        /// <summary>
        /// The unlabeled property
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( NoteEditor ), false, BindingMode.OneWay );

        /// <summary>
        /// The collection view that will be displayed for mention selection.
        /// </summary>
        private CollectionView _collectionView;

        /// <summary>
        /// Backing property for the IsHorizontal property.
        /// </summary>
        private bool _horizontal = false;

        /// <summary>
        /// The input accessory view to be shown when mentions are available.
        /// </summary>
        internal View InputAccessoryView { get; private set; }

        /// <summary>
        /// Occurs when a mention is selected.
        /// </summary>
        internal event EventHandler<IxroVo.Utilities.MentionSource> SelectMention;

        /// <summary>
        /// The cancellation source that can be used to cancel a current mention search.
        /// </summary>
        private CancellationTokenSource _mentionCancellationTokenSource;

        /// <summary>
        /// The REST client to use for communicating with the server for mention lookup.
        /// </summary>
        private IRestClient _mentionClient;

        /// <summary>
        /// Gets a value indicating whether this view has previously been unlabeled.
        /// </summary>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );

            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// Gets or sets the label for this control.
        /// </summary>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );

            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// Gets a value indicating whether this instance is required.
        /// </summary>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );

            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// Property to control the color of the mention text.
        /// </summary>
        public Color MentionTextColor
        {
            get => ( Color ) GetValue( MentionTextColorProperty );

            set => SetValue( MentionTextColorProperty, value );
        }

        /// <summary>
        /// <c>true</c> if this instance is horizontal; otherwise <c>false</c>.
        /// </summary>
        public bool IsHorizontal
        {
            get => _horizontal;

            set
            {
                if ( _horizontal != value )
                {
                    _horizontal = value;
                    // The layout and height are applied only when the orientation actually
                    // changes. The heights are 41 for a single horizontal row and 130 for a
                    // vertical list, within the 200 maximum set on the collection.
                    _collectionView.ItemsLayout = new LinearItemsLayout( _horizontal ? ItemsLayoutOrientation.Horizontal : ItemsLayoutOrientation.Vertical );
                    _collectionView.HeightRequest = _horizontal ? 41 : 130;
                }
            }
        }

        /// <summary>
        /// The property to use in a <see cref="IxroVo.Utilities.MentionSource"/>
        /// when searching for mention text.
        /// </summary>
        public string MentionSourceToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mention enabled.
        /// </summary>
        public bool IsMentionEnabled
        {
            get => ( bool ) GetValue( IsMentionEnabledProperty );

            set => SetValue( IsMentionEnabledProperty, value );
        }

        /// <summary>
        /// The view model that will be used by the input accessory view.
        /// </summary>
        private InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="NoteEditor" /> class.
        /// </summary>
        public NoteEditor()
        {
            // ClearMentions writes to the collection view that CreateAccessoryView creates, so the
            // two calls cannot be swapped.
            CreateAccessoryView();

            ClearMentions();
        }

        /// <summary>
        /// Handles when a property is changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            /*
                Fix Android thickness adjustment where negative values are not allowed
            */

            if ( propertyName == "Margin" )
            {
                // A negative side is clamped to zero and the other sides are kept. Assigning
                // Margin raises this handler again, but by then all sides are non-negative, so the
                // reassignment does not loop.
                if ( Margin.Left < 0
                     || Margin.Top < 0
                     || Margin.Right < 0
                     || Margin.Bottom < 0 )
                {
                    Margin = new Thickness( Math.Max( Margin.Left, 0 ), Math.Max( Margin.Top, 0 ), Math.Max( Margin.Right, 0 ), Math.Max( Margin.Bottom, 0 ) );
                }
            }
        }

        /// <summary>
        /// Creates the accessory view that will show mention results.
        /// </summary>
        private void CreateAccessoryView()
        {
            var collection = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout( ItemsLayoutOrientation.Vertical ),
                ItemTemplate = new DataTemplate( GetItemTemplate ),
                MaximumHeightRequest = 200,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems
            }.AddCssClass( "note-editor-mention-list bg-interface-softest" );

            var loadingIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault()
            }.AddCssClass( "note-editor-mention-loading-indicator h-24" );

            loadingIndicator.IsVisible = true;
            loadingIndicator.IsRunning = true;

            var loadingIndicatorContentView = new ContentView
            {
                Content = loadingIndicator
            }.AddCssClass( "note-editor-mention-loading-indicator-cv p-12 bg-interface-softest" );

            collection.SelectionChanged += Collection_SelectionChanged;
            collection.SelectionMode = SelectionMode.Single;

            var inputAccessoryViewFrame = new StyledBorderView
            {
                CornerRadius = 0,
                Padding = new Thickness( 0, 4, 0, 0 ),
                Shadow = new Shadow
                {
                    Opacity = 0.2f,
                    Offset = new Point( 0, 2 ),
                    Radius = 2,
                    Brush = new SolidColorBrush( Colors.Black )
                },
                BackgroundColor = Colors.Transparent
            }.AddCssClass( "note-editor-accessory-view" );

            // The frame shows the spinner while loading and the result list otherwise. Both views
            // are built once here and swapped, never recreated.
            inputAccessoryViewFrame.SetBinding( Border.ContentProperty, new Binding( nameof( InternalViewModel.IsLoadingMentions ), BindingMode.Default, new IxroVo.Utilities.CustomValueConverter<bool, View>( b => b ? loadingIndicatorContentView : collection ), source: _viewModel ) );

            // When the content is swapped, the CSS classes of the newly attached view and the
            // frame's size have to be refreshed. This is dispatched so it runs after the binding
            // has finished replacing the content.
            inputAccessoryViewFrame.PropertyChanged += ( s, e ) =>
            {
                if ( e.PropertyName == nameof( Border.Content ) )
                {
                    Dispatcher.Dispatch( () =>
                    {
                        inputAccessoryViewFrame.ReloadCssStyles();
                        inputAccessoryViewFrame.InvalidateMeasureNonVirtual( Microsoft.Maui.Controls.Internals.InvalidationTrigger.Undefined );
                    } );
                }
            };

            var multiBinding = new MultiBinding
            {
                Bindings =
                {
                    new Binding( nameof( InternalViewModel.IsLoadingMentions ), BindingMode.Default, source: _viewModel ),
                    new Binding( nameof( InternalViewModel.HasMentions ), BindingMode.Default, source: _viewModel )
                },
                Converter = new IxroVo.Utilities.AnyTrueMultiConverter()
            };

            // The accessory stays visible while loading or while there are results, and hides only
            // when both flags are false.
            inputAccessoryViewFrame.SetBinding( IsVisibleProperty, multiBinding );

            InputAccessoryView = inputAccessoryViewFrame;
            // The view is parented to the application rather than to this editor, presumably so
            // app-level styles resolve for a view that sits outside the page's visual tree.
            InputAccessoryView.Parent = MauiApp.Current;

            // IsHorizontal and ClearMentions dereference this field, so CreateAccessoryView must
            // run before either of them. The constructor relies on that order.
            _collectionView = collection;
        }

        /// <summary>
        /// Gets the item template that will be used to display the mention options.
        /// </summary>
        /// <returns>A view that represents the mention selection item.</returns>
        private object GetItemTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            }.AddCssClass( "py-8" );

            grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
            grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = 48 } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );

            var photo = new IxroVo.Cms.Image
            {
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "note-editor-mention-image" );
            photo.SetBinding( IxroVo.Cms.Image.SourceProperty, nameof( IxroVo.Utilities.MentionSource.PhotoUrl ) );
            photo.Transformations.Add( new IxroVo.Cms.CircleTransformation() );

            var name = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "note-editor-mention-name body bold text-interface-stronger" );
            name.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, nameof( IxroVo.Utilities.MentionSource.Name ) );

            var campusTag = new IxroVo.Cms.Tag
            {
                Type = "info"
            };
            campusTag.SetBinding( IxroVo.Cms.Tag.TextProperty, nameof( IxroVo.Utilities.MentionSource.CampusName ) );
            // The campus tag is hidden when the campus name is null or whitespace, rather than
            // shown empty.
            campusTag.SetBinding( IsVisibleProperty, nameof( IxroVo.Utilities.MentionSource.CampusName ), converter: new IxroVo.Utilities.StringIsNotNullOrWhiteSpaceConverter() );

            var grid2 = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            grid2.RowDefinitions.Add( new RowDefinition() { Height = GridLength.Auto } );

            grid2.ColumnDefinitions.Add( new ColumnDefinition() { Width = GridLength.Star } );
            grid2.ColumnDefinitions.Add( new ColumnDefinition() { Width = GridLength.Auto } );

            var email = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "note-editor-mention-subtitle text-muted text-interface-strong footnote" );

            // Fix to support Rock v16 CSS Utilities
            if ( IxroVo.Utilities.ApplicationDetails.UseLegacyStyleMode() )
            {
                email.Margin = new Thickness( 0, 0, 8, 4 );
            }

            email.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, nameof( IxroVo.Utilities.MentionSource.Email ) );

            grid2.Add( name, 0, 0 );
            grid2.Add( campusTag, 1 );

            // The photo spans both rows in the first column, which is 48 wide. The name and campus
            // row sits above the email in the second column.
            grid.Add( photo, 0, 1, 0, 2 );
            grid.Add( grid2, 1, 0 );
            grid.Add( email, 1, 1 );

            return grid;
        }

        /// <summary>
        /// Gets the server URL to be used for downloading the given URL.
        /// </summary>
        /// <param name="url">The URL to be resolved.</param>
        /// <returns>The full URL for the request on the device.</returns>
        private string GetServerUrl( string url )
        {
            // Any string containing "://" counts as absolute, whatever its scheme. For example,
            // "/GetImage.ashx?id=5" becomes BaseUrl + "/GetImage.ashx?id=5".
            if ( url.Contains( "://" ) )
            {
                return url;
            }
            else
            {
                return AppState.Current.BaseUrl + url;
            }
        }

        /// <summary>
        /// Gets the mentions that should be displayed for the provided text.
        /// </summary>
        /// <param name="prefix">The prefix text.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A list of mention sources.</returns>
        private async Task<List<IxroVo.Utilities.MentionSource>> GetMentionsAsync( string prefix, CancellationToken cancellationToken )
        {
            // These are early exits that never touch the network. They cover mentions being
            // disabled, a blank prefix, or a server older than the version that provides the
            // search endpoint. Each returns an empty list rather than null, so callers can always
            // call Any().
            if ( !IsMentionEnabled
                || prefix.IsNullOrWhiteSpace()
                || AppState.Current.RockServerVersion < new Version( "1.16.0.7" ) )
            {
                return new List<IxroVo.Utilities.MentionSource>();
            }

            //
            // Give a tiny delay to allow for new change notifications to possibly
            // cancel this operation and not make a REST request.
            //
            await Task.Delay( 500 );

            if ( cancellationToken.IsCancellationRequested )
            {
                return new List<IxroVo.Utilities.MentionSource>();
            }

            // The loading flag is raised only after the delay and the cancellation check, so the
            // spinner never shows for searches that were cancelled before they reached the server.
            _viewModel.IsLoadingMentions = true;

            // The REST client is created on first use and reused for every later search made by
            // this editor.
            var client = _mentionClient ?? ( _mentionClient = IxroVo.RestServices.ApplicationApi.GetClient() );

            var request = new RestRequest( "/v2/Controls/NoteEditorMentionSearch", Method.POST );

            request.AddJsonBody( new NoteEditorMentionSearchOptionsBag
            {
                Name = prefix
            } );

            // The token is not passed to the request, so a cancelled search still waits for the
            // server. Its result is then ignored by the caller's cancellation check.
            var result = await client.ExecuteAsync<NoteEditorMentionSearchResultsBag>( request );

            // The flag is cleared whether or not the request succeeded. The accessory view picks
            // the spinner or the list from this value alone.
            _viewModel.IsLoadingMentions = false;

            if ( !result.IsSuccessful )
            {
                return new List<IxroVo.Utilities.MentionSource>();
            }

            // Image URLs that have no scheme are treated as server-relative and prefixed with the
            // app's base URL. An absolute URL is passed through unchanged.
            return result.Data.Items.Select( i => new IxroVo.Utilities.MentionSource( i.Identifier, i.DisplayName, GetServerUrl( i.ImageUrl ), i.Email, i.CampusName ) ).ToList();
        }

        /// <summary>
        /// Cancels any existing mention query and clears the results.
        /// </summary>
        public void ClearMentions()
        {
            _mentionCancellationTokenSource?.Cancel();

            // Results are replaced with an empty list instead of null, and both flags are reset,
            // which hides the accessory view.
            _collectionView.ItemsSource = new List<IxroVo.Utilities.MentionSource>();
            _viewModel.HasMentions = false;
            _viewModel.IsLoadingMentions = false;
        }

        /// <summary>
        /// Shows the mentions that match the provided query text.
        /// </summary>
        /// <param name="prefix">The prefix to be used for querying mention matches.</param>
        public void ShowMentions( string prefix )
        {
            _mentionCancellationTokenSource?.Cancel();

            _mentionCancellationTokenSource = new CancellationTokenSource();
            // Each call replaces the token source, so only the newest query may publish results.
            // Any earlier task sees its own token cancelled and drops what it fetched, even if its
            // request finished later than the new one.
            var cancellationToken = _mentionCancellationTokenSource.Token;

            Task.Run( async () =>
            {
                var mentions = await GetMentionsAsync( prefix, cancellationToken );

                // A result that arrives after ClearMentions or a newer ShowMentions is discarded
                // here, so stale matches never overwrite the list the user is looking at.
                if ( cancellationToken.IsCancellationRequested )
                {
                    return;
                }

                // Task.Run moves the work off the UI thread, so setting ItemsSource and the view
                // model flags has to be marshalled back to the main thread.
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    _viewModel.HasMentions = mentions.Any();
                    _collectionView.ItemsSource = mentions;
                } );
            } );
        }

        #region IRockControl

        /// <summary>
        /// Gets the fluent validator that will be used to validate this object.
        /// </summary>
        /// <returns></returns>
        protected virtual InlineValidator<NoteEditor> GetValidator()
        {
            var validator = new InlineValidator<NoteEditor>();

            // The rule applies only when IsRequired is set. The message captures Label at the time
            // GetValidator is called, and because a new validator is built on every validation,
            // label changes are reflected.
            _ = validator.RuleFor( tb => tb.Text )
                .NotEmpty()
                .When( tb => tb.IsRequired )
                .WithMessage( $"{Label} is required." );

            return validator;
        }

        /// <summary>
        /// Occurs when <see cref="IRockValidation"/> is updated.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> that represents the result of the validation operation.</returns>
        public ValidationResult Validate()
        {
            var result = GetValidator().Validate( this );

            // Listeners are told about every validation result, passing or failing, before it is
            // returned.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Asynchronously validates this instance.
        /// </summary>
        /// <param name="cancellation">The cancellation.</param>
        /// <returns>A <see cref="Task" /> that represents the asynchronous operation.</returns>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var result = await GetValidator().ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        #endregion

        /// <summary>
        /// Called when the selection in the mention list has changed.
        /// </summary>
        /// <param name="sender">The object that issued the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void Collection_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // A selection change that leaves nothing selected raises no event. The selection is
            // not cleared here, so choosing the same item a second time raises no further change.
            if ( e.CurrentSelection.Any() )
            {
                SelectMention?.Invoke( this, e.CurrentSelection.First() as IxroVo.Utilities.MentionSource );
            }
        }

        /// <summary>
        /// Internal view model that will be bound to the accessory view.
        /// </summary>
        private class InternalViewModel : IxroVo.Utilities.ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets a value indicating whether there are mentions currently being
            /// loaded for display.
            /// </summary>
            public bool IsLoadingMentions
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets a value indicating whether there are mentions available to display.
            /// </summary>
            public bool HasMentions
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }
        }

        /// <summary>
        /// Represents the bag that is sent to the server to query for mention matches.
        /// </summary>
        public class NoteEditorMentionSearchOptionsBag
        {
            /// <summary>
            /// Gets or sets the name that the given individual should be named.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string Name { get; set; }
        }

        /// <summary>
        /// Represents the results that were returned from the server.
        /// </summary>
        private class NoteEditorMentionSearchResultsBag
        {
            /// <summary>
            /// Gets or sets the items that represent the individuals that match the provided options.
            /// </summary>
            /// <value>
            /// The items.
            /// </value>
            public List<NoteMentionItemBag> Items { get; set; }
        }

        /// <summary>
        /// An item returned by the mention search.
        /// </summary>
        private class NoteMentionItemBag
        {
            /// <summary>
            /// Gets or sets The display name for the mention.
            /// </summary>
            public string DisplayName { get; set; }

            /// <summary>
            /// Gets or sets The identifier of the person being mentioned.
            /// </summary>
            public string Identifier { get; set; }

            /// <summary>
            /// Gets or sets URL of the person's profile image.
            /// </summary>
            public string ImageUrl { get; set; }

            /// <summary>
            /// Gets or sets The mention source person's email address.
            /// </summary>
            public string Email { get; set; }

            /// <summary>
            /// Gets or sets the person's campus name.
            /// </summary>
            public string CampusName { get; set; }
        }
    }
}
