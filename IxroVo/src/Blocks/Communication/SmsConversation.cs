using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using Parameter = RestSharp.Parameter;
using Rock.Common.Mobile.Blocks.Communication.SmsConversation;
using Rock.Common.Mobile.Blocks.Content;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using Rock.RealTime.Client;
using FilePicker = Microsoft.Maui.Storage.FilePicker;
using Image = IxroVo.Cms.Image;
using Configuration = Rock.Common.Mobile.Blocks.Communication.SmsConversation.Configuration;
using ViewCell = IxroVo.Cms.ViewCell;

#if __ANDROID__
#pragma warning disable CA1416
#endif

#pragma warning disable CA1062 // Validate arguments of public methods.

namespace IxroVo.Blocks.Communication
{
    using Cms = IxroVo.Cms;

    /// <summary>
    /// The SMS conversation.
    /// </summary>
    [BlockTypeGuid( "4ef4250e-2d22-426c-adac-571c1301d18e" )]
    public class SmsConversation : ContentBase<Configuration, CallbackResponse>, IAttachedListener, IPushNotificationBlock
    {
        private Microsoft.Maui.Controls.ListView _messagesListView;
        private Microsoft.Maui.Controls.RowDefinition _snippetRowDefinition;
        private Microsoft.Maui.Controls.RowDefinition _reconnectingRowDefinition;
        private Topic _topic;
        private readonly InternalViewModel _viewModel = new InternalViewModel();
        private bool _isKeyboardVisible;

        private bool _canLoadMore = true;
        private readonly IxroVo.Commands.AsyncCommand<DateTimeOffset> _loadMoreCommand;
        private readonly CancellationTokenSource _isFinished = new CancellationTokenSource();
        private bool _isAttached;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmsConversation"/> class.
        /// </summary>
        public SmsConversation()
        {
            Expands = true;

            Effects.Add( new OnAttachedListenerEffect() );
            Effects.Add( new SafeAreaPaddingEffect
            {
                Edges = SafeAreaEdge.Bottom
            } );

            _loadMoreCommand = new AsyncCommand<DateTimeOffset>( LoadAdditionalMessagesAsync );

            _viewModel.DismissKeyboardCommand = new Command( () =>
            {
            } );
        }

        #region ContentBase

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            var detailResponse = await InvokeBlockActionAsync<ConversationDetailBag>( "GetConversationDetails", new Dictionary<string, object>
            {
                ["RockPhoneNumberGuid"] = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.PhoneNumberGuid ).AsGuidOrNull(),
                ["PersonGuid"] = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.PersonGuid ).AsGuidOrNull()
            } );

            if ( !detailResponse.IsSuccess || detailResponse.Data == null )
            {
                Content = GetErrorView( detailResponse.ErrorMessage ?? "Unable to contact server." );
                return;
            }

            _viewModel.Detail = detailResponse.Data;
            _viewModel.Messages = new ObservableRangeCollection<ConversationMessageBag>( detailResponse.Data.Messages.OrderBy( m => m.MessageDateTime ) );
            _viewModel.IsReconnecting = true;
            ConfigureContent();

            _ = Task.Run( async () =>
            {
                await ConnectToTopic( true );
            } );

            /*
             * The list view is currently at opacity zero at this point.
             * Scroll to the bottom before we actually show the results to the user.
             */
            if ( _isAttached )
            {
                await ShowMessageResults();
            }

            _viewModel.IsLoading = false;
        }

        private View GetErrorView( string message )
        {
            return new StackLayout
            {
                Children =
                {
                    new NotificationBox
                    {
                        NotificationType = NotificationType.Warning,
                        Text = message
                    }
                }
            };
        }

        private void ConfigureContent()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                IgnoreSafeArea = true
            };

            _reconnectingRowDefinition = new RowDefinition
            {
                Height = 0
            };

            _snippetRowDefinition = new RowDefinition
            {
                Height = 0
            };

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            grid.RowDefinitions.Add( _reconnectingRowDefinition );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            grid.RowDefinitions.Add( _snippetRowDefinition );
            grid.Add( GetHeaderView(), 0, 0 );
            grid.Add( GetReconnectingView(), 0, 1 );
            grid.Add( new Divider { VerticalOptions = LayoutOptions.Start }.AddCssClass( "header-separator" ), 0, 2 );
            grid.Add( GetMessagesListView(), 0, 3 );
            grid.Add( GetLoadingView(), 0, 3 );
            grid.Add( GetNoResultsView(), 0, 3 );
            grid.Add( GetInputView(), 0, 4 );

            var snippetView = GetSnippetView();

            snippetView.SetBinding( VisualElement.IsVisibleProperty,
                new Binding
                {
                    Source = _snippetRowDefinition,
                    Path = nameof( _snippetRowDefinition.Height ),
                    Converter = new CustomValueConverter<GridLength, bool>( gl =>
                    {
                        return gl != 0;
                    } )
                } );

            grid.Add( snippetView, 0, 5 );

            /*
             * Wrap everything in a keyboard response view. Don't put
             * it in the KeyboardEffect, it can't handle working around
             * all the odd bugs like taking (0, 0) coordinates and translates
             * it to safe area.
             */
            Content = new KeyboardResponsiveView
            {
                Content = grid
            };
        }

        #endregion

        #region Views

        private View GetMessagesListView()
        {
            var listView = new ListView
            {
                ItemTemplate = new DataTemplate( () => GetResultItemTemplate() ),
                SeparatorVisibility = SeparatorVisibility.None,
                Opacity = 0,
                HasUnevenRows = true
            };

            listView.AddCssClass( "sms-conversation-collection bg-interface-softer" );

            listView.SetBinding( ListView.ItemsSourceProperty, new Binding { Path = nameof( InternalViewModel.Messages ), Source = _viewModel } );
            listView.SetBinding( VisualElement.IsVisibleProperty, new Binding { Path = nameof( InternalViewModel.IsResultsVisible ), Source = _viewModel } );
            listView.ItemAppearing += ResultsView_ItemAppearing;
            listView.ItemSelected += ResultsView_ItemSelected;

            _messagesListView = listView;

            return listView;
        }

        private void ResultsView_ItemSelected( object sender, SelectedItemChangedEventArgs e )
        {
            Dispatcher.Dispatch( async () =>
            {
                // On Android, prevents the tap effect from taking a little longer than it should, when showing user profile on tap.
                await Task.Yield();

                _viewModel.DismissKeyboardCommand?.Execute( null );
                HideSnippetPanel();

                if ( sender is ListView listView )
                {
                    listView.SelectedItem = null;
                }
            } );
        }

        /// <summary>
        /// Gets the reconnecting view.
        /// </summary>
        /// <returns>A <see cref="View"/> that contains the UI.</returns>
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

            /*
             * Legacy Style Mode
             * Properly apply the styling defined by the 'Custom Activity
             * Indicator Style' preference in Android.
             */
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                activityIndicator.Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault();
            }

            activityIndicator.SetBinding( Microsoft.Maui.Controls.ActivityIndicator.IsRunningProperty, new Binding
            {
                Source = _viewModel,
                Path = nameof( InternalViewModel.IsReconnecting )
            } );

            var label = new Label
            {
                Text = "Reconnecting...",
                VerticalOptions = LayoutOptions.Center
            };

            label.AddCssClass( "reconnecting-text text-warning-strong body bold" );

            grid.Add( activityIndicator, 0, 0 );
            grid.Add( label, 1, 0 );

            var frame = new Frame
            {
                Content = grid,
                VerticalOptions = LayoutOptions.Start,
                Padding = 0,
                HasShadow = false
            };

            frame.AddCssClass( "reconnecting-view bg-warning-soft py-4" );
            frame.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Source = _viewModel,
                Path = nameof( InternalViewModel.IsReconnecting )
            } );

            return frame;
        }

        /// <summary>
        /// Gets the loading view.
        /// </summary>
        /// <returns>A <see cref="View"/> that contains the UI for loading.</returns>
        private View GetLoadingView()
        {
            var activityIndicator = new IxroVo.Cms.ActivityIndicator();

            activityIndicator.SetBinding( VisualElement.IsVisibleProperty, new Binding { Path = nameof( InternalViewModel.IsLoading ), Source = _viewModel } );

            return activityIndicator;
        }

        /// <summary>
        /// Gets the header view.
        /// </summary>
        /// <returns>A <see cref="View"/> that contains the UI.</returns>
        private View GetHeaderView()
        {
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 }.AddCssClass( "header-view h-64 bg-interface-softest" );

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );

            var phoneIcon = new Icon
            {
                Command = new Command( CallPerson ),
                IconClass = "phone",
                IconFamily = IconFamily.MaterialDesignIcons,
                FontSize = 28,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            }.AddCssClass( "phone-icon text-primary-strong mr-16" );

            if ( string.IsNullOrWhiteSpace( _viewModel.Detail.PhoneNumber ) )
            {
                phoneIcon.IsEnabled = false;
                phoneIcon.AddCssClass( "phone-icon-disabled" );
            }

            var heroGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            }.AddCssClass( "gap-column-8" );

            heroGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            heroGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            heroGrid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );

            if ( _viewModel.Detail.PhotoUrl.IsNotNullOrWhiteSpace() )
            {
                var photo = new Image
                {
                    Source = _viewModel.Detail.PhotoUrl,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "profile-photo h-48 w-48" );

                photo.Transformations.Add( new CircleTransformation() );

                heroGrid.Add( photo, 0, 0 );
            }

            Label nameLabel, phoneNumberLabel;

            var titleStackLayout = new StackLayout
            {
                Children =
                {
                    (nameLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        MaxLines = 1,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        Margin = 0,
                        Padding = 0,
                    }.AddCssClass( "title conversation-title body bold text-interface-strong" )),

                    (phoneNumberLabel = new Label
                    {
                        MaxLines = 1,
                        LineBreakMode = LineBreakMode.TailTruncation
                    }.AddCssClass( "subtitle conversation-subtitle subheadline text-interface-strong" ))
                },
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "title-and-subtitle" );

            heroGrid.Add( titleStackLayout, 1, 0 );

            string phoneNumber = _viewModel.Detail.PhoneNumber == null
                ? "No SMS Number"
                : AppState.Current.PhoneFormats.FormatNumber( _viewModel.Detail.PhoneNumber );

            if ( !_viewModel.Detail.IsNamelessPerson )
            {
                /*
                 * Only show the name and the formatted phone number if they are not
                 * nameless. Otherwise we want to show the way it was requested.
                 */
                nameLabel.Text = _viewModel.Detail.FullName;
                phoneNumberLabel.Text = phoneNumber;
            }
            else
            {
                nameLabel.Text = phoneNumber;
            }

            /*
             * Add our two views to the grid now that we are finished configuring
             * them. This ensures MAUI has the correct context before it lays out
             * the Grid cells.
             */
            grid.Add( heroGrid, 1, 0 );
            grid.Add( phoneIcon, 2, 0 );

            return grid;
        }

        /// <summary>
        /// Gets the result item template.
        /// </summary>
        /// <returns>A <see cref="ViewCell"/> that contains the UI.</returns>
        private ViewCell GetResultItemTemplate()
        {
            var messageBubble = new IxroVo.UI.Views.SmsConversation.MessageBubble
            {
                Margin = new Thickness( 16, 8, 16, 8 )
            };

            messageBubble.SetBinding( IxroVo.UI.Views.SmsConversation.MessageBubble.MessageProperty, "." );

            return new ViewCell
            {
                View = messageBubble,
                SelectedBackgroundColor = Colors.Transparent
            };
        }

        /// <summary>
        /// Gets the no results message view.
        /// </summary>
        /// <returns>A <see cref="View"/> that describes the user interface.</returns>
        private View GetNoResultsView()
        {
            var label = new Label
            {
                Text = "No messages exist.",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "no-messages" );

            label.SetBinding( VisualElement.IsVisibleProperty, new Binding { Path = nameof( InternalViewModel.IsNoResultsVisible ), Source = _viewModel } );

            return label;
        }

        /// <summary>
        /// Gets the input view.
        /// </summary>
        /// <returns>A <see cref="View"/> that contains the UI.</returns>
        private View GetInputView()
        {
            var editor = new TextEditor
            {
                MaxLength = 2048,
                HideInputAccessoryView = true,
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.Center
            };

            _viewModel.DismissKeyboardCommand = new Command( _ =>
            {
                Dispatcher.DispatchAsync( async () =>
                {
                    await editor.HideSoftInputAsync( CancellationToken.None );
                } );
            } );

            editor.AutoSizeMaximumHeight = 94.92;

            /*
             * iOS can throw an error if the height was too small at the time
             * the KeyboardView first appears onscreen. This will most likely
             * not affect anyone because users can just type to resize, it's
             * just more of a visual bug than a crash.
             */
            if ( DeviceInfo.Platform == DevicePlatform.iOS )
            {
                editor.AutoSizeMaximumHeight += 20;
            }

            editor.SetBinding( Editor.TextProperty,
                new Binding
                {
                    Path = nameof( InternalViewModel.OutboundMessageText ),
                    Source = _viewModel
                } );

            /*
             * Send message button.
             */
            var sendMessageButton = new Icon
            {
                Command = new AsyncCommand( SendTextMessageAsync ),
                IconClass = "arrow-up",
                FontSize = 18,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness( 0, 0, 0, 0 )
            }.AddCssClass( "send-icon bg-primary-strong text-interface-softest" );

            var sendMessageButtonContainer = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(30)
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition(30)
                },

                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };

            sendMessageButtonContainer.Add( sendMessageButton, 0, 0 );

            SimpleRoundedCornerEffect.SetCornerRadius( sendMessageButtonContainer, 15 );

            if ( string.IsNullOrWhiteSpace( _viewModel.Detail.PhoneNumber ) )
            {
                sendMessageButton.IsEnabled = false;
                sendMessageButton.AddCssClass( "send-icon-disabled" );
            }

            var entryFrameController = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness( 16, 6, 6, 6 )
            };

            entryFrameController.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            entryFrameController.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            entryFrameController.ColumnDefinitions.Add( new ColumnDefinition { Width = 38 } );

            entryFrameController.Add( new ContentView { Content = editor }, 0, 0 );
            entryFrameController.Add( sendMessageButtonContainer, 1, 0 );

            var entryFrame = new StyledBorderView
            {
                CornerRadius = 20,
                Content = entryFrameController,
                Padding = 0,
            }.StyleDefaultCard( false ).AddCssClass( "input-frame" );

            /*
             * Picture button icon.
             */
            var pictureButtonIcon = new Icon
            {
                Command = new AsyncCommand( ShowAttachmentPickerAsync ),
                IconClass = "camera",
                FontSize = 26,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness( 0, 0, 0, 10 )
            }.AddCssClass( "camera-icon text-interface-medium" );

            /*
             * Note button icon.
             */
            var noteButtonIcon = new Icon
            {
                Command = new Command( () =>
                {
                    ShowSnippetPanel();
                } ),
                IconClass = "sticky-note",
                FontSize = 26,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness( 0, 0, 0, 10 )
            }.AddCssClass( "snippet-icon text-interface-medium" );

            noteButtonIcon.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Path = nameof( InternalViewModel.IsSnippetsVisible ),
                Source = _viewModel
            } );

            /*
             * Bottom panel
             */
            var controls = new Grid { ColumnSpacing = 6 }.AddCssClass( "input-view p-16 gap-column-8" );

            controls.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            controls.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            controls.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            controls.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            controls.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );

            controls.Add( pictureButtonIcon, 0, 0 );
            controls.Add( noteButtonIcon, 1, 0 );
            controls.Add( entryFrame, 2, 0 );

            return controls;
        }

        /// <summary>
        /// Gets the snippet view.
        /// </summary>
        /// <returns>A <see cref="View"/> that contains the UI.</returns>
        private View GetSnippetView()
        {
            var snippetView = new IxroVo.UI.Views.SmsConversation.SnippetPickerView
            {
                Command = new AsyncCommand<ListItemViewModel>( SelectSnippetAsync ),
                CloseCommand = new Command( () =>
                {
                    HideSnippetPanel();
                } ),
                ItemsSource = _viewModel.Detail.Snippets
            };

            snippetView.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Path = nameof( InternalViewModel.IsSnippetsVisible ),
                Source = _viewModel
            } );

            return snippetView;
        }

        #endregion

        #region Methods

        private void DisconnectedFromServer()
        {
            MainThread.BeginInvokeOnMainThread( () =>
            {
                if ( _topic != null )
                {
                    _topic.Dispose();
                    _topic = null;
                }

                _viewModel.IsReconnecting = true;
                this.AbortAnimation( "ReconnectingHeightAnimation" );

                if ( _reconnectingRowDefinition != null )
                {
                    var heightAnimation = new Animation( ( double v ) => _reconnectingRowDefinition.Height = v,
                        _reconnectingRowDefinition.Height.Value,
                        32, Easing.CubicOut );

                    heightAnimation.Commit( this, "ReconnectingHeightAnimation",
                        length: 350,
                        easing: null,
                        rate: 16 );
                }

                if ( !_isFinished.IsCancellationRequested )
                {
                    _ = Task.Run( async () =>
                    {
                        await ConnectToTopic( false );
                    } );
                }
            } );
        }

        private async Task ConnectToTopic( bool firstAttempt )
        {
            Topic topic = null;

            try
            {
                /*
                 * On the first attempt give up after a short timeout and drop
                 * down to our disconnection logic, which retries.
                 */
                using ( var ctsTimeout = new CancellationTokenSource( firstAttempt ? 5000 : -1 ) )
                using ( var cts = CancellationTokenSource.CreateLinkedTokenSource( _isFinished.Token, ctsTimeout.Token ) )
                {
                    topic = await AppState.Current.GetRealTimeTopicAsync( "Rock.RealTime.Topics.ConversationParticipantTopic", cts.Token );

                    if ( topic == null )
                    {
                        DisconnectedFromServer();
                        return;
                    }

                    topic.On<ConversationMessageBag>( "NewSmsMessage", OnNewSmsMessage );
                    topic.On<string>( "ConversationMarkedAsRead", ConversationMarkedAsRead );

                    await topic.Server.InvokeAsync( "joinSmsNumber",
                        new object[]
                        {
                            RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.PhoneNumberGuid ).AsGuid()
                        } );

                    topic.OnDisconnected( DisconnectedFromServer );

                    /*
                     * Switch to the UI thread before dealing with content views
                     * as Android is very picky about this.
                     */
                    await MainThread.InvokeOnMainThreadAsync( () =>
                    {
                        _topic = topic;

                        _viewModel.IsReconnecting = false;
                        this.AbortAnimation( "ReconnectingHeightAnimation" );

                        if ( _reconnectingRowDefinition != null )
                        {
                            var heightAnimation = new Animation( ( double v ) => _reconnectingRowDefinition.Height = v,
                                _reconnectingRowDefinition.Height.Value,
                                0, Easing.CubicOut );

                            heightAnimation.Commit( this, "ReconnectingHeightAnimation",
                                length: 350,
                                easing: null,
                                rate: 16 );
                        }
                    } );
                }
            }
            catch
            {
                topic?.Dispose();
                DisconnectedFromServer();
            }
        }

        private async Task LoadAdditionalMessagesAsync( DateTimeOffset firstMessageDate )
        {
            var parameters = new Dictionary<string, object>
            {
                ["ConversationKey"] = _viewModel.Detail.ConversationKey,
                ["BeforeDateTime"] = firstMessageDate.AddSeconds( 1 )
            };

            /*
             * NOTE: As of 13-JUL-2023, we dont care about what version of the Endpoint
             *       is being used because we know in this case data will always load
             *       properly.
             */
            var response = await InvokeBlockActionAsync<List<ConversationMessageBag>>( "GetMessages", parameters );

            if ( response.IsSuccess && response.Data != null )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    var visibleItems = PlatformUtils.Current.GetListViewVisibleItems( _messagesListView );
                    var previousFirstItem = visibleItems.HasValue
                        ? _viewModel.Messages[visibleItems.Value.Start]
                        : null;

                    var newMessages = response.Data
                        .Where( m => !_viewModel.Messages.Any( vm => vm.MessageKey == m.MessageKey ) )
                        .OrderBy( m => m.MessageDateTime )
                        .ToList();

                    if ( newMessages.Count == 0 )
                    {
                        _canLoadMore = false;
                        return;
                    }

                    /*
                     * Rows are hidden at this time, iOS uses new hidden rows to animate
                     * onto the screen. Disable that so there is no animation when we
                     * insert the rows.
                     */
                    Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.ListView.SetRowAnimationsEnabled( _messagesListView.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), false );

                    _viewModel.Messages.InsertRange( 0, newMessages );

                    Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.ListView.SetRowAnimationsEnabled( _messagesListView.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), true );

                    if ( previousFirstItem != null )
                    {
                        _messagesListView.ScrollTo( previousFirstItem, ScrollToPosition.Start, false );
                    }
                } );
            }
        }

        private void AppendNewMessage( ConversationMessageBag message, bool alwaysScrollToBottom )
        {
            MainThread.BeginInvokeOnMainThread( () =>
            {
                if ( _viewModel.Messages.Any( m => m.MessageKey == message.MessageKey ) )
                {
                    return;
                }

                var shouldScroll = alwaysScrollToBottom;

                if ( !shouldScroll )
                {
                    var indexes = PlatformUtils.Current.GetListViewVisibleItems( _messagesListView );

                    shouldScroll = indexes?.End == ( _viewModel.Messages.Count - 1 );
                }

                _viewModel.Messages.Add( message );

                if ( shouldScroll )
                {
                    _messagesListView.ScrollTo( message, ScrollToPosition.End, true );
                }
            } );
        }

        private void OnNewSmsMessage( ConversationMessageBag message )
        {
            if ( message.ConversationKey == _viewModel.Detail?.ConversationKey )
            {
                AppendNewMessage( message, false );

                if ( AppState.Current.GetCurrentPage() == this.GetXamPage() )
                {
                    _ = Task.Run( MarkConversationAsRead );
                }
            }
        }

        private void ConversationMarkedAsRead( string conversationKey )
        {
            if ( _viewModel.Detail.ConversationKey == conversationKey )
            {
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    foreach ( var message in _viewModel.Messages )
                    {
                        message.IsRead = true;
                    }
                } );
            }
        }

        private void CallPerson()
        {
            if ( _viewModel.Detail.PhoneNumber.IsNullOrWhiteSpace() )
            {
                return;
            }

            Microsoft.Maui.ApplicationModel.Communication.PhoneDialer.Open( _viewModel.Detail.PhoneNumber );
        }

        private async Task SelectSnippetAsync( ListItemViewModel snippetBag )
        {
            var parameters = new Dictionary<string, object>
            {
                ["SnippetGuid"] = snippetBag.Value,
                ["PersonGuid"] = _viewModel.Detail.PersonGuid
            };

            var response = await InvokeBlockActionAsync<string>( "ResolveSnippetText", parameters );

            if ( !response.IsSuccess || response.Data.IsNullOrWhiteSpace() )
            {
                await ShowToastAsync( response.ErrorMessage ?? "Unable to use snippet.", ToastHelper.ToastDuration.Short );
                return;
            }

            _viewModel.OutboundMessageText = response.Data;

            HideSnippetPanel();
        }

        private async Task SendTextMessageAsync()
        {
            if ( _viewModel.OutboundMessageText.IsNullOrWhiteSpace() || _viewModel.IsReconnecting )
            {
                return;
            }

            var parameters = new Dictionary<string, object>
            {
                ["ConversationKey"] = _viewModel.Detail.ConversationKey,
                ["Message"] = _viewModel.OutboundMessageText,
                ["Attachments"] = null
            };

            var response = await InvokeBlockActionAsync<ConversationMessageBag>( "SendMessage", parameters );

            if ( !response.IsSuccess || response.Data == null )
            {
                await ShowToastAsync( response.ErrorMessage ?? "Unable to send message.", ToastHelper.ToastDuration.Short );
                return;
            }

            _viewModel.OutboundMessageText = string.Empty;
            AppendNewMessage( response.Data, true );
        }

        private async Task SendFileMessageAsync( Guid binaryFileGuid )
        {
            var parameters = new Dictionary<string, object>
            {
                ["ConversationKey"] = _viewModel.Detail.ConversationKey,
                ["Message"] = string.Empty,
                ["Attachments"] = new List<Guid> { binaryFileGuid }
            };

            var response = await InvokeBlockActionAsync<ConversationMessageBag>( "SendMessage", parameters );

            if ( !response.IsSuccess || response.Data == null )
            {
                await ShowToastAsync( response.ErrorMessage ?? "Unable to send message.", ToastHelper.ToastDuration.Short );
                return;
            }

            _viewModel.OutboundMessageText = string.Empty;
            AppendNewMessage( response.Data, true );
        }

        private async Task MarkConversationAsRead()
        {
            var parameters = new Dictionary<string, object>
            {
                ["ConversationKey"] = _viewModel.Detail.ConversationKey
            };

            _ = await InvokeBlockActionAsync<ConversationMessageBag>( "MarkConversationAsRead", parameters );
        }

        /// <summary>
        /// Shows the snippet panel.
        /// </summary>
        private void ShowSnippetPanel( double animationDuration = 0.25 )
        {
            async Task ShowSnippetPanelAfterDelay()
            {
                await Task.Delay( 50 );

                MainThread.BeginInvokeOnMainThread( () => ShowSnippetPanel( animationDuration ) );
            }

            if ( _viewModel.IsReconnecting )
            {
                return;
            }

            _viewModel.DismissKeyboardCommand?.Execute( null );

            /*
             * On Android, give the keyboard a moment to go away before
             * showing the panel.
             */
            if ( _isKeyboardVisible && DeviceInfo.Platform == DevicePlatform.Android )
            {
                _ = Task.Run( ShowSnippetPanelAfterDelay );

                return;
            }

            if ( animationDuration <= 0 )
            {
                _snippetRowDefinition.Height = 275;
            }
            else if ( _snippetRowDefinition.Height.Value != 275 )
            {
                this.AbortAnimation( "SnippetHeightAnimation" );

                var heightAnimation = new Animation( ( double v ) => _snippetRowDefinition.Height = v,
                    _snippetRowDefinition.Height.Value,
                    275, Easing.CubicOut );

                heightAnimation.Commit( this, "SnippetHeightAnimation",
                    length: ( uint ) ( animationDuration * 1000 ),
                    easing: null,
                    rate: 16 );
            }
        }

        /// <summary>
        /// Hides the snippet panel.
        /// </summary>
        private void HideSnippetPanel( double animationDuration = 0.25 )
        {
            if ( animationDuration <= 0 && _snippetRowDefinition.Height != 0 )
            {
                _snippetRowDefinition.Height = 0;
            }
            else if ( _snippetRowDefinition.Height.Value != 0 )
            {
                this.AbortAnimation( "SnippetHeightAnimation" );

                var heightAnimation = new Animation( ( double v ) => _snippetRowDefinition.Height = v,
                    _snippetRowDefinition.Height.Value,
                    0, Easing.CubicOut );

                heightAnimation.Commit( this, "SnippetHeightAnimation",
                    length: ( uint ) ( animationDuration * 1000 ),
                    easing: null,
                    rate: 16 );
            }
        }

        /// <summary>
        /// Shows the results view with a nice clean scrolling transition.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ShowMessageResults()
        {
            if ( _messagesListView == null || _messagesListView.Opacity != 0 || _viewModel.Messages == null )
            {
                return;
            }

            if ( _viewModel.Messages.Count > 0 )
            {
                /*
                 * Android Bug Fix
                 * ScrollTo doesn't work without a delay and seems to also need
                 * Opacity = 0 while it's doing it, so do it twice! Obviously some
                 * minor layout being done on a yet to be visible control.
                 * iOS may work fine without Opacity = 0, but we're just going
                 * to assume it looks cooler without it anyway :)
                 */
                await Task.Delay( 25 );
                _messagesListView.ScrollTo( _viewModel.Messages[_viewModel.Messages.Count - 1], ScrollToPosition.End, false );
                await Task.Delay( 25 );
            }

            _messagesListView.Opacity = 1;
        }

        private async Task ShowAttachmentPickerAsync()
        {
            if ( _viewModel.IsReconnecting )
            {
                return;
            }

            var uploadTypeResponse = await this.GetXamPage().DisplayActionSheet( "Upload Photo", "Cancel", null, "Document Library", "Photo Library", "Camera" );

            FileResult file;

            switch ( uploadTypeResponse )
            {
                case "Camera":
                    file = await GetAttachmentFromCameraAsync();
                    break;

                case "Photo Library":
                    file = await GetAttachmentFromPhotoLibraryAsync();
                    break;

                case "Document Library":
                    file = await GetAttachmentFromDocumentLibraryAsync();
                    break;

                default:
                    return;
            }

            if ( file == null )
            {
                return;
            }

            /*
             * Upload and send the message
             */
            try
            {
                var binaryFileGuid = await UploadAttachmentAsync( file );

                await SendFileMessageAsync( binaryFileGuid );
            }
            catch ( Exception ex )
            {
                await ShowToastAsync( ex.Message, ToastHelper.ToastDuration.Short );
            }
        }

        private async Task<FileResult> GetAttachmentFromCameraAsync()
        {
            if ( !MediaPicker.IsCaptureSupported )
            {
                await ShowToastAsync( "Capturing a photo is unsupported on this device.", ToastHelper.ToastDuration.Short );
                return null;
            }

            try
            {
                return await PlatformUtils.Current.CapturePhotoAsync();
            }
            catch ( PermissionException )
            {
                await ShowToastAsync( "You have not given this application permission to capture a photo.", ToastHelper.ToastDuration.Short );
                return null;
            }
        }

        private async Task<FileResult> GetAttachmentFromPhotoLibraryAsync()
        {
            try
            {
                return await MediaPicker.PickPhotoAsync( null );
            }
            catch ( PermissionException )
            {
                await new ShowToastCommand().ExecuteAsync( new Cms.ShowToastParameters
                {
                    Text = "You have not given this application permission to access your library."
                } );
                return null;
            }
            catch ( FeatureNotSupportedException )
            {
                await new ShowToastCommand().ExecuteAsync( new Cms.ShowToastParameters
                {
                    Text = "Photo library is unsupported on this device."
                } );
                return null;
            }
        }

        private async Task<FileResult> GetAttachmentFromDocumentLibraryAsync()
        {
            try
            {
                return await FilePicker.PickAsync( null );
            }
            catch ( PermissionException )
            {
                await new ShowToastCommand().ExecuteAsync( new Cms.ShowToastParameters
                {
                    Text = "You have not given this application permission to access your library."
                } );
                return null;
            }
            catch ( FeatureNotSupportedException )
            {
                await new ShowToastCommand().ExecuteAsync( new Cms.ShowToastParameters
                {
                    Text = "Document library is unsupported on this device."
                } );
                return null;
            }
        }

        private async Task<Guid> UploadAttachmentAsync( FileResult attachment )
        {
            byte[] fileData;

            using ( var stream = await attachment.OpenReadAsync() )
            {
                fileData = stream.ReadBytesToEnd();
            }

            var fileExtension = Path.GetExtension( attachment.FileName ).ToLower();
            var url = fileExtension == ".jpg" || fileExtension == ".png" || fileExtension == ".jpeg"
                ? "ImageUploader.ashx"
                : "FileUploader.ashx";

            /*
             * Build the request object.
             */
            var request = new RestRequest( url, Method.POST );

            request.AddParameter( new Parameter( "isBinaryFile", true, ParameterType.QueryString ) );
            request.AddParameter( new Parameter( "isTemporary", true, ParameterType.QueryString ) );
            request.AddParameter( new Parameter( "fileTypeGuid", "10FD7FE8-7187-45CC-A1E7-D9F71BD90E6C", ParameterType.QueryString ) );

            request.AddFile( "file", fileData, attachment.FileName, attachment.ContentType );

            /*
             * Execute the request.
             */
            var response = await ApplicationApi.GetRockClient().ExecuteAsync( request );

            if ( !response.IsSuccessful )
            {
                if ( response.StatusCode == HttpStatusCode.Forbidden )
                {
                    throw new Exception( "You are not authorized to upload this file type." );
                }
                else
                {
                    throw new Exception( "Unable to upload attachment to the server." );
                }
            }

            return ( Guid ) JObject.Parse( response.Content ).GetValue( "Guid" );
        }

        #endregion

        #region IPushNotificationBlock

        /// <inheritdoc/>
        bool IPushNotificationBlock.ShouldHidePushNotification( IDictionary<string, object> data )
        {
            if ( !data.TryGetValue( "Rock-SmsConversationKey", out var conversationKeyObj ) )
            {
                return false;
            }

            var conversationKey = conversationKeyObj.ToString();

            /*
             * We are showing a conversation, check if it's this one.
             */
            if ( _viewModel.Detail.ConversationKey != conversationKey )
            {
                return false;
            }

            /*
             * Check if this block is actually visible to the user at this time.
             */
            return AppState.Current.GetCurrentPage() == this.GetXamPage();
        }

        /// <inheritdoc/>
        bool IPushNotificationBlock.DidHandlePushNotificationOpened( IDictionary<string, object> data )
        {
            if ( !data.TryGetValue( "Rock-SmsConversationKey", out var conversationKeyObj ) )
            {
                return false;
            }

            var conversationKey = conversationKeyObj.ToString();

            /*
             * Check if this is the conversation we are showing.
             */
            if ( _viewModel.Detail.ConversationKey != conversationKey )
            {
                return false;
            }

            /*
             * Pop this page to the front of the navigation stack.
             */
            _ = AppState.Current.BringPageToFrontAsync( this.GetXamPage() );

            return true;
        }

        #endregion

        #region Event Handlers

        /// <inheritdoc/>
        public void OnAttachedToWindow()
        {
            _isAttached = true;
            var parentPage = this.GetXamPage();

            if ( parentPage != null )
            {
                parentPage.Appearing += Page_Appearing;
            }

            // Scroll to the bottom of the list
            _ = MainThread.InvokeOnMainThreadAsync( ShowMessageResults );
        }

        /// <inheritdoc/>
        public void OnDetachedFromWindow()
        {
            _isAttached = false;

            _isFinished.Cancel();

            /*
             * BUG FIX - If we don't explicitly disconnect, SignalR may take a while to realize
             * we are gone. So before we leave let's explicitly disconnect the signalR.
             */
            if ( _topic != null )
            {
                _ = Task.Run( async () =>
                {
                    try
                    {
                        await _topic.Server.InvokeAsync( "leaveSmsNumber",
                            new object[]
                            {
                                RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.PhoneNumberGuid ).AsGuid()
                            } );
                    }
                    catch ( Exception )
                    {
                        // Ignore any exceptions, we are leaving anyway.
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
        /// Handle the software keyboard appearing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyboardEffect_KeyboardWillShow( object sender, OnKeyboardListenerEffect.KeyboardEventArgs e )
        {
            _isKeyboardVisible = true;

            /*
             * If there are no keyboard gestures, then don't do any animations.
             * This also keeps us compatible with the Android bottom required inset
             * since we equal 0. Without this we would animate off the bottom anchor.
             */
            if ( e.EndHeight == 0 )
            {
                HideSnippetPanel( e.AnimationDuration );
                return;
            }

            Dispatcher.Dispatch( () =>
            {
                var parent = ( Element ) this.Content;
                var tabPage = ( Page ) null;
                var presentingPage = ( Page ) null;

                /*
                 * This gets a little ugly here, but we are digging out of our visual hierarchy to find
                 * the tabpage that is the container for everything and the page that contains this
                 * block. This is required because we only want the header to obscure the available
                 * height but we need to factor in the tab bar.
                 */
                while ( parent != null )
                {
                    if ( parent is Page page
                        && parent.Parent is IRockShell )
                    {
                        presentingPage = page;
                        tabPage = ( Page ) parent.Parent;

                        break;
                    }

                    parent = parent.Parent;
                }

                var missingHeight = tabPage != null && presentingPage != null
                    ? tabPage.Height - presentingPage.Height
                    : 0;

                var height = e.EndHeight - missingHeight - Padding.Bottom;

                /*
                 * Make sure the snippet panel is closed.
                 */
                HideSnippetPanel();

                this.AbortAnimation( "KeyboardMarginAnimation" );

                var heightAnimation = new Animation( ( double v ) => Content.Margin = new Thickness( 0, 0, 0, v ),
                    Content.Margin.Bottom,
                    height, Easing.CubicOut );

                heightAnimation.Commit( this, "KeyboardMarginAnimation",
                    length: ( uint ) ( e.AnimationDuration * 1000 ),
                    easing: null,
                    rate: 16 );
            } );
        }

        /// <summary>
        /// Handle the software keyboard disappearing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyboardEffect_KeyboardWillHide( object sender, OnKeyboardListenerEffect.KeyboardEventArgs e )
        {
            _isKeyboardVisible = false;

            /*
             * If there wasn't any previous height, then don't bother animating
             * the change. This also keeps us compatible with the Android bottom
             * required inset since we equal 0. Without this we would animate off
             * the bottom anchor.
             */
            if ( e.StartHeight == 0 )
            {
                return;
            }

            this.AbortAnimation( "KeyboardMarginAnimation" );

            var heightAnimation = new Animation( ( double v ) => Content.Margin = new Thickness( 0, 0, 0, v ),
                Content.Margin.Bottom,
                0, Easing.CubicOut );

            heightAnimation.Commit( this, "KeyboardMarginAnimation",
                length: ( uint ) ( e.AnimationDuration * 1000 ),
                easing: null,
                rate: 16 );
        }

        private void ResultsView_ItemAppearing( object sender, ItemVisibilityEventArgs e )
        {
            /*
             * Only load older messages once the list is visible and one of
             * the first items comes into view.
             */
            if ( !_canLoadMore || e.ItemIndex > 10 || _messagesListView.Opacity != 1 )
            {
                return;
            }

            var firstMessage = _viewModel.Messages[0];

            if ( _loadMoreCommand.CanExecute( firstMessage.MessageDateTime ) )
            {
                _ = _loadMoreCommand.ExecuteAsync( firstMessage.MessageDateTime );
            }
        }

        /// <summary>
        /// Event handler for our parent page Appearing event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Page_Appearing( object sender, EventArgs e )
        {
            if ( _viewModel.Messages != null && _viewModel.Messages.Any( m => !m.IsRead ) )
            {
                _ = Task.Run( MarkConversationAsRead );
            }
        }

        #endregion

        /// <summary>
        /// Internal ViewModel of our entire block.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the detail.
            /// </summary>
            /// <value>
            /// The conversation detail.
            /// </value>
            public ConversationDetailBag Detail { get => GetValue<ConversationDetailBag>(); set => SetValue( value ); }

            /// <summary>
            /// Gets or sets the messages.
            /// </summary>
            /// <value>
            /// The messages.
            /// </value>
            public ObservableRangeCollection<ConversationMessageBag> Messages { get => GetValue<ObservableRangeCollection<ConversationMessageBag>>(); set => SetValue( value ); }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is loading results.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is loading; otherwise, <c>false</c>.
            /// </value>
            public bool IsLoading { get => GetValue<bool>(); set { OnPropertyChanging( nameof( IsResultsVisible ) ); OnPropertyChanging( nameof( IsNoResultsVisible ) ); SetValue( value ); OnPropertyChanged( nameof( IsResultsVisible ) ); OnPropertyChanged( nameof( IsNoResultsVisible ) ); } }

            /// <summary>
            /// Gets a value indicating whether [results visible].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [results visible]; otherwise, <c>false</c>.
            /// </value>
            public bool IsResultsVisible => !IsLoading && Messages?.Count > 0;

            /// <summary>
            /// Gets a value indicating whether [no results visible].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [no results visible]; otherwise, <c>false</c>.
            /// </value>
            public bool IsNoResultsVisible => !IsLoading && ( Messages?.Count ?? 0 ) == 0;

            /// <summary>
            /// Gets a value indicating whether [snippets visible].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [snippets visible]; otherwise, <c>false</c>.
            /// </value>
            public bool IsSnippetsVisible => Detail?.Snippets?.Count > 0;

            /// <summary>
            /// Gets or sets the outbound message text.
            /// </summary>
            /// <value>
            /// The outbound message text.
            /// </value>
            public string OutboundMessageText { get => GetValue<string>(); set => SetValue( value ); }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is reconnecting.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is reconnecting; otherwise, <c>false</c>.
            /// </value>
            public bool IsReconnecting { get => GetValue<bool>(); set => SetValue( value ); }

            /// <summary>
            /// Gets or sets the dismiss keyboard command.
            /// </summary>
            /// <value>
            /// The dismiss keyboard command.
            /// </value>
            public System.Windows.Input.ICommand DismissKeyboardCommand { get => GetValue<System.Windows.Input.ICommand>(); set => SetValue( value ); }
        }

        /// <summary>
        /// The page parameter keys used by this block.
        /// </summary>
        internal static class PageParameterKey
        {
            public const string PhoneNumberGuid = "PhoneNumberGuid";
            public const string PersonGuid = "PersonGuid";
        }
    }
}
