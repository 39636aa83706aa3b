/*
 * Shows the SMS conversations for one of the user's phone numbers and keeps that list live over a
 * real-time topic. On load it fetches the phone numbers and picks the saved choice or the first
 * one. It then builds the grid, starts connecting to the topic in the background and loads
 * conversations through a block action. Topic events replace, insert or mark rows as read on the
 * main thread; a disconnect shows a reconnecting banner and retries until the block is detached.
 * Every view binds to one shared InternalViewModel, which is the only state the UI reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Humanizer;
using Rock.Common.Mobile.Blocks.Communication.SmsConversationList;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using Rock.RealTime.Client;

namespace IxroVo.Blocks.Communication
{
    using Cms = IxroVo.Cms;

    /// <summary>
    /// The block type GUID ties this class to its server block definition; keep it unchanged or the
    /// server will not match this block.
    /// </summary>
    [BlockTypeGuid( "E16DC868-101F-4944-BE6C-29D858D9821D" )]
    public class SmsConversationList : ContentBase<Rock.Common.Mobile.Blocks.Communication.SmsConversationList.Configuration, Rock.Common.Mobile.Blocks.Content.CallbackResponse>
        , IAttachedListener
    {
        #region Internal Classes

        /// <summary>
        /// Holds the page-level state that the header, list, empty label, spinner and reconnecting
        /// banner all bind to; the visibility flags are computed from IsLoading and the
        /// conversation count.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            public IList<ConversationViewModel> Conversations
            {
                get
                {
                    return GetValue<IList<ConversationViewModel>>();
                }
                // Replacing the list moves the change handler from the old collection to the new
                // one, so a discarded list can no longer raise visibility notifications. A plain
                // IList is wrapped in an ObservableCollection so live inserts from the topic can
                // still be observed.
                set
                {
                    if ( GetValue<IList<ConversationViewModel>>() is ObservableCollection<ConversationViewModel> oldCollection )
                    {
                        oldCollection.CollectionChanged -= Conversations_CollectionChanged;
                    }

                    if ( value is ObservableCollection<ConversationViewModel> newCollection )
                    {
                        newCollection.CollectionChanged += Conversations_CollectionChanged;
                        SetValue( value );
                    }
                    else
                    {
                        newCollection = new ObservableCollection<ConversationViewModel>( value );
                        newCollection.CollectionChanged += Conversations_CollectionChanged;
                        SetValue( newCollection );
                    }

                    // The computed visibility flags have no backing value, so they are raised by
                    // hand whenever either input changes.
                    OnPropertyChanged( nameof( IsResultsVisible ) );
                    OnPropertyChanged( nameof( IsNoResultsVisible ) );
                }
            }

            public PhoneNumberBag PhoneNumber
            {
                get
                {
                    return GetValue<PhoneNumberBag>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public bool IsLoading
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );

                    OnPropertyChanged( nameof( IsResultsVisible ) );
                    OnPropertyChanged( nameof( IsNoResultsVisible ) );
                }
            }

            /// <summary>
            /// Results show only after loading has finished and at least one conversation exists; a
            /// null list counts as empty.
            /// </summary>
            public bool IsResultsVisible => !IsLoading && Conversations?.Count > 0;

            /// <summary>
            /// Exactly one of the results view and this empty view is visible once loading ends;
            /// while loading, both are false and only the spinner shows.
            /// </summary>
            public bool IsNoResultsVisible => !IsLoading && ( Conversations?.Count ?? 0 ) == 0;

            /// <summary>
            /// Drives both the banner visibility and its spinner; set true in
            /// DisconnectedFromServer and false after a successful connect.
            /// </summary>
            public bool IsReconnecting
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The visibility flags can only change when the count crosses zero. An Add whose new
            /// items are fewer than the resulting count means the list was already non-empty. For
            /// example, inserting 1 row into 5 gives a count of 6, and 1 &lt; 6 skips the update;
            /// inserting 1 into an empty list gives 1 &lt; 1, which is false, so the flags are
            /// raised. Replace, Remove and Reset always re-raise them.
            /// </summary>
            private void Conversations_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
            {
                if ( e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count < Conversations.Count )
                {
                    return;
                }

                OnPropertyChanged( nameof( IsResultsVisible ) );
                OnPropertyChanged( nameof( IsNoResultsVisible ) );
            }
        }

        /// <summary>
        /// One row in the conversation list, built from a server ConversationMessageBag; rows are
        /// matched to real-time events by ConversationKey.
        /// </summary>
        private class ConversationViewModel : ViewModelBindableObject
        {
            public string ConversationKey
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string ConversationName
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public DateTimeOffset? MessageDateTime
            {
                get
                {
                    return GetValue<DateTimeOffset?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string PreviewText
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public bool IsRead
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public Guid PersonGuid
            {
                get
                {
                    return GetValue<Guid>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string Initials
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string PhotoUrl
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public bool IsNamelessPerson
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Maps the bag's fields across and derives the display-only values: initials,
            /// conversation name and preview text.
            /// </summary>
            public static ConversationViewModel CreateFromBag( ConversationMessageBag bag )
            {
                var viewModel = new ConversationViewModel
                {
                    ConversationKey = bag.ConversationKey,
                    IsNamelessPerson = bag.IsNamelessPerson,
                    IsRead = bag.IsRead,
                    MessageDateTime = bag.MessageDateTime,
                    PersonGuid = bag.PersonGuid,
                    PhotoUrl = bag.PhotoUrl
                };

                
                if ( bag.IsNamelessPerson )
                {
                    // Nameless contacts get a fixed "#" and the placeholder image rather than
                    // name-based initials.
                    viewModel.Initials = "#";
                }
                else
                {
                    // Takes the first letter of up to three space-separated words and upper-cases
                    // them; repeated spaces are dropped by RemoveEmptyEntries. For example, "mary
                    // ann smith jones" gives "MAS".
                    viewModel.Initials = bag.FullName.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries )
                        .Take( 3 )
                        .Select( s => $"{s[0]}" )
                        .JoinStrings( string.Empty ).ToUpper();
                }

                if ( bag.IsNamelessPerson )
                {
                    // A nameless contact is shown by phone number. ContactKey is formatted through
                    // the app's phone formats when possible and shown raw otherwise.
                    if ( AppState.Current.PhoneFormats.TryFormatNumber( bag.ContactKey, out string formattedNumber, out _ ) )
                    {
                        viewModel.ConversationName = formattedNumber;
                    }
                    else
                    {
                        viewModel.ConversationName = bag.ContactKey;
                    }
                }
                else
                {
                    viewModel.ConversationName = bag.FullName;
                }

                if ( bag.Message.IsNotNullOrWhiteSpace() )
                {
                    viewModel.PreviewText = bag.Message;
                }
                else
                {
                    // A blank message body is shown as "Image", so a row never has an empty
                    // preview.
                    viewModel.PreviewText = "Image";
                }

                return viewModel;
            }
        }

        #endregion

        #region Constructors

        public SmsConversationList()
        {
            // Attaches the listener effect that goes with the IAttachedListener callbacks;
            // detaching is where the real-time topic is released.
            Effects.Add( new OnAttachedListenerEffect() );

            Expands = true;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Single binding source for every view this block builds; item templates instead bind to
        /// each row's own context.
        /// </summary>
        private readonly InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// Non-null only while connected. It is assigned on the main thread after joining succeeds
        /// and cleared on disconnect or detach, so null checks on it decide whether server calls
        /// are made.
        /// </summary>
        private Topic _topic;

        /// <summary>
        /// Kept so the reconnecting banner row can be animated between 0 and 32 in height; it is
        /// null until ConfigureContent runs.
        /// </summary>
        private RowDefinition _reconnectingRowDefinition;

        /// <summary>
        /// Phone numbers available to the user, already cleaned; this list is also the ItemsSource
        /// for the number picker.
        /// </summary>
        private List<PhoneNumberBag> _phoneNumbers = new List<PhoneNumberBag>();

        /// <summary>
        /// Cancelled once on detach. It aborts any pending topic connection through the linked
        /// token and stops DisconnectedFromServer from scheduling more reconnects.
        /// </summary>
        private readonly CancellationTokenSource _isFinished = new CancellationTokenSource();

        private readonly IValueConverter _inverseBooleanConverter = new InverseBooleanConverter();

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // The phone numbers must load first: the rest of the setup, including the topic join,
            // uses the selected number's Guid.
            var result = await InvokeBlockActionAsync<List<PhoneNumberBag>>( "GetPhoneNumbers" );

            if ( !result.IsSuccess || result.Data == null )
            {
                Content = GetErrorView( result.ErrorMessage ?? "Unable to retrieve phone numbers from server." );
                return;
            }

            _phoneNumbers = result.Data.Select( pn => CleanPhoneNumberBag( pn ) ).ToList();

            if ( !_phoneNumbers.Any() )
            {
                Content = GetErrorView( "There are not any phone numbers available for you to use." );
                return;
            }

            // A saved preference wins only if that number is still in the returned list; otherwise
            // the first number is used.
            _viewModel.PhoneNumber = GetPreviouslySelectedPhoneNumber() ?? _phoneNumbers[0];

            // The grid is built before the topic connects, so the reconnecting row exists when
            // connection results animate it.
            ConfigureContent();

            // The connection is started but not awaited, so conversations load while the topic
            // connects; connection failures are handled inside ConnectToTopic.
            _ = Task.Run( async () =>
            {
                await ConnectToTopic( firstAttempt: true );
            } );

            await UpdateConversationsAsync();
        }

        /// <summary>
        /// Gets the error view.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>View.</returns>
        private View GetErrorView( string message )
        {
            var layout = new StackLayout();

            layout.Children.Add( new NotificationBox
            {
                NotificationType = NotificationType.Warning,
                Text = message
            } );

            return layout;
        }

        /// <summary>
        /// Configures the content.
        /// </summary>
        private void ConfigureContent()
        {
            // Row 0 is the header and row 1 is the reconnecting banner, collapsed to height 0. Row
            // 2 takes the remaining space and stacks the results, empty-state and loading views.
            // Row 3 is a 1-unit divider.
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            _reconnectingRowDefinition = new RowDefinition { Height = 0 };
            grid.RowDefinitions.Add( _reconnectingRowDefinition );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );
            grid.RowDefinitions.Add( new RowDefinition( 1 ) );

            grid.Add( GetHeaderView(), 0, 0 );
            grid.Add( GetReconnectingView(), 0, 1 );
            // These three share one cell; their visibility bindings keep only one of them shown at
            // a time.
            grid.Add( GetResultsView(), 0, 2 );
            grid.Add( GetNoResultsView(), 0, 2 );
            grid.Add( GetLoadingView(), 0, 2 );
            grid.Add( new Divider { VerticalOptions = LayoutOptions.Start }.AddCssClass( "header-separator" ), 0, 3 );

            Content = grid;
        }

        /// <summary>
        /// Gets the results view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetResultsView()
        {
            // IndexTemplateSelector chooses a template by the item's position, so the first item
            // gets top padding and the closing item skips its separator.
            var view = new CollectionView()
            {
                ItemTemplate = new IndexTemplateSelector
                {
                    ItemTemplate = new DataTemplate( () => GetResultItemTemplate( false, false ) ),
                    SingleItemTemplate = new DataTemplate( () => GetResultItemTemplate( false, true ) ),
                    FirstItemTemplate = new DataTemplate( () => GetResultItemTemplate( true, false ) ),
                    LastItemTemplate = new DataTemplate( () => GetResultItemTemplate( false, true ) )
                }
            };

            view.AddCssClass( "sms-conversations-list-collection p-16" );

            // Each new collection assigned to Conversations raises a change, so the list rebinds
            // after every reload.
            view.SetBinding( CollectionView.ItemsSourceProperty, new Binding( nameof( _viewModel.Conversations ), source: _viewModel ) );
            view.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( _viewModel.IsResultsVisible ), source: _viewModel ) );

            return view;
        }

        /// <summary>
        /// Gets the reconnecting view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetReconnectingView()
        {
            var grid = new Grid
            {
                ColumnSpacing = 16,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );

            var activityIndicator = new Microsoft.Maui.Controls.ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center
            };

            activityIndicator.AddCssClass( "text-primary-strong h-16 w-16" );

            // A legacy-style app colours the spinner from appearance settings; otherwise the CSS
            // classes above apply.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                activityIndicator.Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault();
            }

            activityIndicator.SetBinding( Microsoft.Maui.Controls.ActivityIndicator.IsRunningProperty, new Binding( nameof( _viewModel.IsReconnecting ), source: _viewModel ) );

            var label = new Label
            {
                Text = "Reconnecting...",
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "reconnecting-text text-warning-strong body bold" );

            grid.Add( activityIndicator, 0, 0 );
            grid.Add( label, 1, 0 );

            // The banner's height is driven by its grid row's animated height, not by the frame;
            // the visibility binding hides it once reconnecting ends.
            var frame = new Frame
            {
                Content = grid,
                VerticalOptions = LayoutOptions.Start,
                Padding = 0,
                HasShadow = false
            };

            frame.AddCssClass( "reconnecting-view bg-warning-soft py-4" );

            frame.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( _viewModel.IsReconnecting ), source: _viewModel ) );

            return frame;
        }

        /// <summary>
        /// Gets the loading view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetLoadingView()
        {
            var activityIndicator = new Cms.ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Start
            };

            activityIndicator.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( _viewModel.IsLoading ), source: _viewModel ) );

            return activityIndicator;
        }

        /// <summary>
        /// Gets the header view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetHeaderView()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            }.AddCssClass( "header-view h-64 bg-interface-softest" );

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );

            var phoneNumberLabel = new Label
            {
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "title body bold text-interface-stronger" );
            // Binds through the selected number to its Description, which CleanPhoneNumberBag
            // fills in with the formatted number when it is blank.
            phoneNumberLabel.SetBinding( Label.TextProperty, new Binding( $"{nameof( _viewModel.PhoneNumber )}.Description", source: _viewModel ) );

            var phoneNumberSelectionChevron = new Cms.Icon
            {
                IconClass = "chevron-down",
                IconFamily = IconFamily.FontAwesome,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "expand-icon ml-4 text-interface-stronger" );

            // The title is centered with 48 units of side margin, which keeps it clear of the
            // end-aligned plus icon sharing the same grid cell.
            var phoneNumberLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness( 48, 0 ),
                Children =
                {
                    phoneNumberLabel,
                    phoneNumberSelectionChevron
                }
            };
            // Tapping the number or its chevron opens the picker sheet.
            phoneNumberLayout.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = new AsyncCommand( ShowPhoneNumberSelectionAsync )
            } );

            // Opens person search to start a new conversation.
            var newIcon = new Cms.Icon
            {
                Command = new AsyncCommand( ShowPersonSearchAsync ),
                IconClass = "plus",
                IconFamily = IconFamily.MaterialDesignIcons,
                FontSize = 28,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "new-icon text-primary-strong mr-16" );

            grid.Add( phoneNumberLayout, 0, 0 );
            grid.Add( newIcon, 0, 0 );

            return grid;
        }

        /// <summary>
        /// Gets the result item template.
        /// </summary>
        /// <param name="isFirst">If this is the first item.</param>
        /// <param name="isLast">If this is the last item.</param>
        /// <returns>View.</returns>
        private View GetResultItemTemplate( bool isFirst, bool isLast )
        {
            // Bindings here have no source, so they resolve against the row's
            // ConversationViewModel set by the CollectionView.
            var view = new Grid().AddCssClass( "conversation" );

            if ( isFirst )
            {
                view.AddCssClass( "pt-16" );
            }

            view.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            view.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            // Columns are: unread dot (24), avatar (50), name and preview (star), date (auto) and
            // chevron (auto).
            view.ColumnDefinitions.Add( new ColumnDefinition { Width = 24 } );
            view.ColumnDefinitions.Add( new ColumnDefinition { Width = 50 } );
            view.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            view.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            view.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );

            var unreadIcon = new Cms.Icon
            {
                IconClass = "circle",
                IconFamily = IconFamily.FontAwesomeSolid,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 12,
                HeightRequest = 12
            }.AddCssClass( "unread-icon" );
            // The unread dot shows only while IsRead is false, through the inverse converter.
            unreadIcon.SetBinding( IsVisibleProperty, new Binding( nameof( ConversationViewModel.IsRead ), converter: _inverseBooleanConverter ) );

            view.Add( unreadIcon, 0, 0 );
            Grid.SetRowSpan( unreadIcon, 2 );

            // The photo avatar and the nameless placeholder share column 1; their opposite
            // IsNamelessPerson bindings show exactly one of them.
            var personAvatar = new Cms.Image
            {
                HeightRequest = 42,
                WidthRequest = 42,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "recipient-profile-image mr-8" );
            personAvatar.SetBinding( IsVisibleProperty, new Binding( nameof( ConversationViewModel.IsNamelessPerson ), converter: _inverseBooleanConverter ) );
            personAvatar.SetBinding( Cms.Image.SourceProperty, new Binding( nameof( ConversationViewModel.PhotoUrl ) ) );
            personAvatar.Transformations.Add( new CircleTransformation() );

            view.Add( personAvatar, 1, 0 );
            Grid.SetRowSpan( personAvatar, 2 );

            var nonPerson = new Cms.Image
            {
                WidthRequest = 48,
                HeightRequest = 48,
                BackgroundColor = Color.FromArgb( "#9da3af" ),
                Source = "resource://IxroVo.Resources.icon-person-unknown-person.svg",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            nonPerson.Transformations.Add( new CircleTransformation() );
            nonPerson.SetBinding( IsVisibleProperty, new Binding( nameof( ConversationViewModel.IsNamelessPerson ) ) );

            view.Add( nonPerson, 1, 0 );
            Grid.SetRowSpan( nonPerson, 2 );

            var personName = new Label
            {
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            }.AddCssClass( "title body bold text-interface-stronger" );
            personName.SetBinding( Label.TextProperty, new Binding( nameof( ConversationViewModel.ConversationName ) ) );

            view.Add( personName, 2, 0 );

            var dateLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "date caption2 text-interface-medium" );
            // The date text comes from GetShortDate each time MessageDateTime changes.
            dateLabel.SetBinding( Label.TextProperty, new Binding( nameof( ConversationViewModel.MessageDateTime ), converter: new CustomValueConverter<DateTimeOffset?, string>( GetShortDate ) ) );

            view.Add( dateLabel, 3, 0 );

            // The chevron and the tap gesture exist only when a conversation page is configured,
            // since there is nowhere to navigate otherwise.
            if ( ViewModel.ConfigurationValues.ConversationPageGuid.HasValue )
            {
                var moreIcon = new Cms.Icon
                {
                    IconClass = "chevron-right",
                    IconFamily = IconFamily.FontAwesomeSolid,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "more-icon caption2 text-interface-medium ml-4 mr-16" );

                view.Add( moreIcon, 4, 0 );
            }
            else
            {
                // Without a chevron, the date takes over the empty last column.
                view.SetColumnSpan( dateLabel, 2 );
            }

            var previewText = new Label
            {
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            }.AddCssClass( "subtitle footnote text-interface-strong" );
            previewText.SetBinding( Label.TextProperty, new Binding( nameof( ConversationViewModel.PreviewText ) ) );

            view.Add( previewText, 2, 1 );
            // The preview spans the name and date columns, so two lines of text get the full
            // width.
            view.SetColumnSpan( previewText, 2 );

            //
            // Add the separator on everything but the last row.
            //
            if ( !isLast )
            {
                var separator = new Divider
                {
                    Margin = new Thickness( 0, 16, 0, 16 )
                };

                // The separator goes into a third row that the grid adds itself; it starts at the
                // avatar column and spans 4 columns to the right edge.
                view.Add( separator, 1, 2 );
                view.SetColumnSpan( separator, 4 );
            }

            if ( ViewModel.ConfigurationValues.ConversationPageGuid.HasValue )
            {
                var gestureRecognizer = new TapGestureRecognizer
                {
                    Command = new AsyncCommand<ConversationViewModel>( SelectConversationAsync )
                };
                // The "." path passes the row's own ConversationViewModel as the command
                // parameter.
                gestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "." );

                view.GestureRecognizers.Add( gestureRecognizer );
            }

            return view;
        }

        /// <summary>
        /// Gets the no results view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetNoResultsView()
        {
            var label = new Label
            {
                Text = "No conversations exist. Start a new one.",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "no-conversations" );

            label.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( _viewModel.IsNoResultsVisible ), source: _viewModel ) );

            return label;
        }

        /// <summary>
        /// Gets the short date.
        /// </summary>
        /// <param name="dateTimeOffset">The date time offset.</param>
        /// <returns>System.String.</returns>
        private string GetShortDate( DateTimeOffset? dateTimeOffset )
        {
            // A missing timestamp shows no text rather than a default date.
            if ( !dateTimeOffset.HasValue )
            {
                return string.Empty;
            }

            var date = dateTimeOffset.Value.LocalDateTime;
            var now = RockDateTime.Now;

            // Messages from today show only the time; older ones get a relative phrase from
            // Humanizer, measured against RockDateTime.Now.
            if ( date.Date == now.Date )
            {
                return date.ToShortTimeString();
            }

            return date.Humanize( true, now );
        }

        /// <summary>
        /// Returns a copy with the number formatted for display, leaving the server's bag as it
        /// was; a blank Description falls back to that formatted number.
        /// </summary>
        private PhoneNumberBag CleanPhoneNumberBag( PhoneNumberBag phoneNumber )
        {
            var cleanedPhoneNumber = new PhoneNumberBag
            {
                Guid = phoneNumber.Guid,
                ContactKey = phoneNumber.ContactKey,
                PhoneNumber = AppState.Current.PhoneFormats.FormatNumber( phoneNumber.PhoneNumber ),
                Description = phoneNumber.Description
            };

            if ( cleanedPhoneNumber.Description.IsNullOrWhiteSpace() )
            {
                cleanedPhoneNumber.Description = cleanedPhoneNumber.PhoneNumber;
            }

            return cleanedPhoneNumber;
        }

        /// <summary>
        /// Updates the conversations.
        /// </summary>
        private async Task UpdateConversationsAsync()
        {
            // IsLoading hides both the results and the empty view while the request runs, so stale
            // rows are not shown for the new number.
            _viewModel.IsLoading = true;

            var actionResult = await InvokeBlockActionAsync<List<ConversationMessageBag>>( "GetConversations", new Dictionary<string, object>
            {
                ["PhoneNumberGuid"] = _viewModel.PhoneNumber?.Guid
            } );

            if ( actionResult.IsSuccess && actionResult.Data != null )
            {
                var conversations = actionResult.Data.Select( m => ConversationViewModel.CreateFromBag( m ) );
                // A new collection is assigned instead of being edited in place; its setter
                // re-attaches the change handler and raises visibility.
                _viewModel.Conversations = new ObservableCollection<ConversationViewModel>( conversations );
            }
            else
            {
                // A failed request clears the list and shows the empty state, not an error.
                _viewModel.Conversations = new ObservableCollection<ConversationViewModel>();
            }

            _viewModel.IsLoading = false;
        }

        /// <summary>
        /// Shows the person search.
        /// </summary>
        /// <returns>A task to be awaited.</returns>
        private async Task ShowPersonSearchAsync()
        {
            // The AutoFocusPersonSearch query string value is parsed as a boolean; a missing or
            // unparseable value means autofocus is on.
            var autoFocus = ( RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.AutoFocusPersonSearch )
                .AsBooleanOrNull() ).GetValueOrDefault( true );
            var personSearchView = new PersonSearchView( ViewModel.ConfigurationValues.StoppedTypingBehaviorThreshold, autoFocus )
            {
                AutoDismiss = true
            };

            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                personSearchView.AddCssClass( "p-16" );
            }

            var personSearchViewPage = new ContentPage
            {
                Content = personSearchView,
                Title = "New Message"
            };

            // Waits until the sheet is dismissed. SelectedPerson is null when the user closes it
            // without choosing, and nothing more happens then.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), personSearchViewPage, waitUntilDismiss: true );

            var person = personSearchView.SelectedPerson;

            if ( person == null )
            {
                return;
            }

            await ShowConversationPageAsync( person.Guid );
        }

        /// <summary>
        /// Shows the phone number selection.
        /// </summary>
        /// <returns>A task to be awaited.</returns>
        private async Task ShowPhoneNumberSelectionAsync()
        {
            var view = new CollectionView
            {
                ItemTemplate = new IndexTemplateSelector
                {
                    ItemTemplate = new DataTemplate( () => GetPhoneNumberSelectionView( false, false ) ),
                    SingleItemTemplate = new DataTemplate( () => GetPhoneNumberSelectionView( true, true ) ),
                    FirstItemTemplate = new DataTemplate( () => GetPhoneNumberSelectionView( true, false ) ),
                    LastItemTemplate = new DataTemplate( () => GetPhoneNumberSelectionView( false, true ) )
                },
                SelectionMode = SelectionMode.Single
            }.AddCssClass( "phone-number-selection-collection" );
            // Picking a row closes the sheet at once; the selection is read after
            // ShowCoverSheetAsync returns.
            view.SelectionChangedCommand = new AsyncCommand( async () => await CoverSheetHelper.DismissClosestCoverSheetAsync( view ) );
            view.ItemsSource = _phoneNumbers;

            var phoneNumberSelectionViewPage = new ContentPage
            {
                Content = view,
                Title = "Phone Number"
            };

            // Dismissing without a selection leaves SelectedItem null, and the type check below
            // then skips the switch.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), phoneNumberSelectionViewPage, waitUntilDismiss: true );

            var item = view.SelectedItem;

            if ( item is PhoneNumberBag phoneNumber )
            {
                //
                // Bail out early if this is the phone number we are already on.
                //
                if ( phoneNumber.Guid == _viewModel.PhoneNumber.Guid )
                {
                    return;
                }

                // The old number's channel is left before the selection changes, so its events
                // stop arriving. The join below uses the new Guid, and the preference is saved so
                // the next load starts on this number.
                if ( _viewModel.PhoneNumber != null && _topic != null )
                {
                    await _topic.Server.InvokeAsync( "leaveSmsNumber", _viewModel.PhoneNumber.Guid );
                }

                _viewModel.PhoneNumber = phoneNumber;

                await SetBlockUserPreferenceAsync( BlockPreferenceKey.SelectedPhoneNumber, phoneNumber.Guid.ToStringSafe() );

                if ( _topic != null )
                {
                    await _topic.Server.InvokeAsync( "joinSmsNumber", _viewModel.PhoneNumber.Guid );
                }

                // Conversations are reloaded for the new number; the topic handler also filters by
                // ContactKey, so any stray events from the old number are ignored.
                await UpdateConversationsAsync();
            }
        }

        /// <summary>
        /// Gets the phone number selection view.
        /// </summary>
        /// <param name="isFirst">If this is the first item.</param>
        /// <param name="isLast">If this is the last item.</param>
        /// <returns>A view that represents the phone number in CollectionView.</returns>
        private View GetPhoneNumberSelectionView( bool isFirst, bool isLast )
        {
            var view = new Grid
            {
            }.AddCssClass("pl-16");

            // The first item gets top padding, and every item except the last gets a divider in
            // row 2.
            if ( isFirst )
            {
                view.AddCssClass( "pt-16" );
            }

            view.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            view.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            view.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            var description = new Label
            {

            }.AddCssClass( "body bold text-interface-stronger" );
            description.SetBinding( Label.TextProperty, new Binding( nameof( PhoneNumberBag.Description ) ) );

            var phoneNumber = new Label
            {

            }.AddCssClass( "footnote text-interface-strong" );
            phoneNumber.SetBinding( Label.TextProperty, new Binding( nameof( PhoneNumberBag.PhoneNumber ) ) );

            view.Add( description, 0, 0 );
            view.Add( phoneNumber, 0, 1 );

            //
            // Add the separator on everything but the last row.
            //
            if ( !isLast )
            {
                view.Add( new Divider
                {

                }.AddCssClass( "my-8" ), 0, 2 );
            }

            return view;
        }

        /// <summary>
        /// Determines whether the person has a conversation and opens that page.
        /// </summary>
        /// <param name="personGuid">The person unique identifier.</param>
        private async Task ShowConversationPageAsync( Guid personGuid )
        {
            // Without a configured conversation page there is no target, so search results and
            // taps do nothing.
            if ( !ViewModel.ConfigurationValues.ConversationPageGuid.HasValue )
            {
                return;
            }

            // The page receives both the current sending number and the person, which it needs to
            // open that pair's conversation.
            var aggregateParams = new Dictionary<string, string>
            {
                ["PhoneNumberGuid"] = _viewModel.PhoneNumber.Guid.ToString(),
                ["PersonGuid"] = personGuid.ToString()
            };

            await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.ConversationPageGuid.Value, NavigateMode.Push, aggregateParams );
        }

        /// <summary>
        /// Selects the conversation.
        /// </summary>
        /// <param name="conversation">The conversation.</param>
        private async Task SelectConversationAsync( ConversationViewModel conversation )
        {
            await ShowConversationPageAsync( conversation.PersonGuid );
        }

        #endregion

        #region IAttachedListener

        /// <inheritdoc/>
        public void OnAttachedToWindow()
        {

        }

        /// <inheritdoc/>
        public void OnDetachedFromWindow()
        {
            // Cancelling first stops pending connection attempts and any reconnect scheduling
            // before the topic is torn down.
            _isFinished.Cancel();

            if ( _topic != null )
            {
                // Leaving runs off the UI thread. The finally block disposes and clears the topic
                // even when leaving throws; the catch only swallows the error.
                _ = Task.Run( async () =>
                {
                    try
                    {
                        if ( _viewModel.PhoneNumber != null )
                        {
                            await _topic.Server.InvokeAsync( "leaveSmsNumber", _viewModel.PhoneNumber.Guid );
                            _viewModel.PhoneNumber = null;
                        }
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        _topic.Dispose();
                        _topic = null;
                    }
                } );
            }
        }

        /// <summary>
        /// Called when the topic is disconnected from the server.
        /// </summary>
        private void DisconnectedFromServer()
        {
            // Topic callbacks and ConnectToTopic run off the UI thread, so all UI and _topic
            // changes are marshalled to the main thread.
            MainThread.BeginInvokeOnMainThread( () =>
            {
                if ( _topic != null )
                {
                    _topic.Dispose();
                    _topic = null;
                }

                _viewModel.IsReconnecting = true;

                // The named animation is aborted first so a running collapse does not fight this
                // expand. The row grows from its current height to 32 over 350 ms, stepping every
                // 16 ms.
                this.AbortAnimation( "ReconnectingHeightAnimation" );

                if ( _reconnectingRowDefinition != null )
                {
                    var animation = new Animation( v => _reconnectingRowDefinition.Height = v, _reconnectingRowDefinition.Height.Value, 32, Easing.CubicOut );
                    animation.Commit( this, "ReconnectingHeightAnimation", rate: 16, length: 350 );
                }

                // Every failure leads back here, so this forms a retry loop that ends only when
                // _isFinished is cancelled on detach.
                if ( !_isFinished.IsCancellationRequested )
                {
                    _ = Task.Run( async () => { await ConnectToTopic( firstAttempt: false ); } );
                }
            } );
        }

        /// <summary>
        /// Connects to topic.
        /// </summary>
        /// <param name="firstAttempt">If this is the first attempt to connect to the topic.</param>
        private async Task ConnectToTopic( bool firstAttempt )
        {
            // Declared outside the try so the catch can dispose a topic that was obtained but not
            // fully set up.
            Topic topic = null;

            try
            {
                //
                // Use a different timeout for our cancellation so we can differentiate
                // between them when we catch an exception.
                //
                using ( var ctsTimeout = new CancellationTokenSource( firstAttempt ? 5000 : -1 ) )
                using ( var cts = CancellationTokenSource.CreateLinkedTokenSource( _isFinished.Token, ctsTimeout.Token ) )
                {
                    //
                    // Initialize local topic first since the _topic defines whether
                    // this block is actually connected or not. We don't want to set
                    // that until everything else is good to go.
                    // Use the generic topic interface so we don't need to send the same
                    // code out over and over.
                    //
                    topic = await AppState.Current.GetRealTimeTopicAsync( "Rock.RealTime.Topics.ConversationParticipantTopic", cts.Token );

                    // A null topic is handled like a dropped connection, which shows the banner
                    // and schedules a retry.
                    if ( topic == null )
                    {
                        DisconnectedFromServer();

                        return;
                    }

                    //
                    // Register events from the server that we will be listening for.
                    //

                    topic.On<ConversationMessageBag>( "NewSmsMessage", OnNewSmsMessage );
                    // Handlers are registered before joining, so events sent right after the join
                    // are not missed.
                    topic.On<string>( "ConversationMarkedAsRead", ConversationMarkedAsRead );

                    //
                    // Setup the connection to the topic.
                    //
                    await topic.Server.InvokeAsync( "joinSmsNumber", _viewModel.PhoneNumber.Guid );

                    //
                    // Handle what happens if our connection closes after
                    // we have already connected.
                    //
                    topic.OnDisconnected( DisconnectedFromServer );

                    // Publishing _topic last, on the main thread, marks the block as connected
                    // only after the join has worked, and collapses the banner back to height 0.
                    await MainThread.InvokeOnMainThreadAsync( () =>
                    {
                        _topic = topic;

                        _viewModel.IsReconnecting = false;

                        this.AbortAnimation( "ReconnectingHeightAnimation" );

                        if ( _reconnectingRowDefinition != null )
                        {
                            var animation = new Animation( v => _reconnectingRowDefinition.Height = v, _reconnectingRowDefinition.Height.Value, 0, Easing.CubicOut );
                            animation.Commit( this, "ReconnectingHeightAnimation", rate: 16, length: 350 );
                        }
                    } );
                }
            }
            catch ( Exception )
            {
                // The half-set-up topic is disposed before retrying, so a failed attempt does not
                // leave its handlers attached.
                topic?.Dispose();
                DisconnectedFromServer();
            }
        }

        /// <summary>
        /// Called when a new message has arrived.
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnNewSmsMessage( ConversationMessageBag message )
        {
            //
            // Make sure this is the phone number that this message belongs to.
            //
            if ( _viewModel.PhoneNumber?.ContactKey != message.RockContactKey )
            {
                // Events for the user's other numbers are dropped; a null selected number never
                // matches.
                return;
            }

            MainThread.BeginInvokeOnMainThread( () =>
            {
                // An existing conversation is replaced in place and keeps its position. An unknown
                // conversation is inserted at the top, and inserting into an empty list re-raises
                // the visibility flags.
                for ( int i = 0; i < _viewModel.Conversations.Count; i++ )
                {
                    if ( _viewModel.Conversations[i].ConversationKey == message.ConversationKey )
                    {
                        _viewModel.Conversations[i] = ConversationViewModel.CreateFromBag( message );
                        return;
                    }
                }

                _viewModel.Conversations.Insert( 0, ConversationViewModel.CreateFromBag( message ) );
            } );
        }

        /// <summary>
        /// Conversations the marked as read.
        /// </summary>
        /// <param name="conversationKey">The conversation key.</param>
        private void ConversationMarkedAsRead( string conversationKey )
        {
            // Only the first matching row is checked. One already read is left alone, and an
            // unknown key changes nothing.
            MainThread.BeginInvokeOnMainThread( () =>
            {
                for ( int i = 0; i < _viewModel.Conversations.Count; i++ )
                {
                    var conversation = _viewModel.Conversations[i];

                    if ( conversation.ConversationKey == conversationKey )
                    {
                        if ( conversation.IsRead )
                        {
                            break;
                        }

                        conversation.IsRead = true;

                        return;
                    }
                }
            } );
        }

        /// <summary>
        /// Gets the phone number that was returned in a previous session to display
        /// on block initalization.
        /// </summary>
        /// <returns>The Phone Number.</returns>
        private PhoneNumberBag GetPreviouslySelectedPhoneNumber()
        {
            // Returns null when no preference is stored, it is not a Guid, or that number is no
            // longer available; the caller then falls back to the first number.
            var selectedPhoneNumberGuid = GetBlockUserPreference( BlockPreferenceKey.SelectedPhoneNumber )?.AsGuidOrNull();

            if ( !selectedPhoneNumberGuid.HasValue )
            {
                return null;
            }

            return _phoneNumbers.FirstOrDefault( pnb => pnb.Guid == selectedPhoneNumberGuid );
        }

        #endregion

        #region Support Classes

        private static class PageParameterKey
        {
            public const string AutoFocusPersonSearch = "AutoFocusPersonSearch";
        }

        private static class BlockPreferenceKey
        {
            public const string SelectedPhoneNumber = "SelectedPhoneNumber";
        }

        #endregion
    }
}
