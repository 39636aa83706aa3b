/*
 * Renders one ConversationMessageBag as a chat bubble: its text, a list of attachments, and a
 * footer with the sender and sent time. The bubble and footer align to the end for outbound
 * messages and to the start for inbound ones. The child views take their colors from a private
 * view model rather than a BindingContext. The change callbacks of Message and of the four color
 * properties pick the inbound or outbound pair and push it into that model. Measuring caps the
 * bubble at 75% of the offered width and caches results per constraint, and arranging pins
 * outbound bubbles to the right edge.
 */
using CommunityToolkit.Maui.Markup;
using Humanizer;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile.ViewModel;
using IxroVo.UI.Effects;
using IxroVo.Utilities;

namespace IxroVo.UI.Views.SmsConversation
{
    internal class MessageBubble : ContentView
    {
        /// <summary>
        /// Maps a width/height constraint to the measured size. Each measured size is also stored
        /// as a key to itself. It is emptied whenever this view or a child invalidates its layout.
        /// </summary>
        private readonly Dictionary<Size, Size> _layoutCache = new Dictionary<Size, Size>();

        /// <summary>
        /// The source for every color binding in the content. It is needed because the control sets
        /// no BindingContext of its own.
        /// </summary>
        private readonly InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// Replacing the message recomputes both the background and the text color, since the
        /// message can switch between inbound and outbound.
        /// </summary>
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create( nameof( Message ), typeof( ConversationMessageBag ), typeof( MessageBubble ), null, BindingMode.OneWay, null, MessagePropertyChanged );

        /// <summary>
        /// The default comes from a creator delegate. Both background properties share one
        /// callback, so changing either one recomputes the active background.
        /// </summary>
        public static readonly BindableProperty InboundBackgroundColorProperty =
            BindableProperty.Create( nameof( InboundBackgroundColor ), typeof( Color ), typeof( MessageBubble ), null, BindingMode.OneWay, null, BackgroundColorPropertyChanged,
                null, null, _ => Color.FromArgb( "#f9f4f8" ) );

        public static readonly BindableProperty InboundTextColorProperty =
            BindableProperty.Create( nameof( InboundTextColor ), typeof( Color ), typeof( MessageBubble ), null, BindingMode.OneWay, null, TextColorPropertyChanged,
                null, null, _ => Color.FromArgb( "#656565" ) );

        public static readonly BindableProperty OutboundBackgroundColorProperty =
            BindableProperty.Create( nameof( OutboundBackgroundColor ), typeof( Color ), typeof( MessageBubble ), null, BindingMode.OneWay, null, BackgroundColorPropertyChanged,
                null, null, _ => Color.FromArgb( "#009ce3" ) );

        public static readonly BindableProperty OutboundTextColorProperty =
            BindableProperty.Create( nameof( OutboundTextColor ), typeof( Color ), typeof( MessageBubble ), null, BindingMode.OneWay, null, TextColorPropertyChanged,
                null, null, _ => Color.FromArgb( "#ffffff" ) );

        public ConversationMessageBag Message
        {
            get => ( ConversationMessageBag ) GetValue( MessageProperty );
            set => SetValue( MessageProperty, value );
        }

        public Color InboundBackgroundColor
        {
            get => ( Color ) GetValue( InboundBackgroundColorProperty );
            set => SetValue( InboundBackgroundColorProperty, value );
        }

        public Color InboundTextColor
        {
            get => ( Color ) GetValue( InboundTextColorProperty );
            set => SetValue( InboundTextColorProperty, value );
        }

        public Color OutboundBackgroundColor
        {
            get => ( Color ) GetValue( OutboundBackgroundColorProperty );
            set => SetValue( OutboundBackgroundColorProperty, value );
        }

        public Color OutboundTextColor
        {
            get => ( Color ) GetValue( OutboundTextColorProperty );
            set => SetValue( OutboundTextColorProperty, value );
        }

        /// <summary>
        /// These converters are static and stateless, so every bubble shares one instance of each.
        /// </summary>
        private static readonly IValueConverter _stringIsNotNullOrWhiteSpaceConverter =
            new StringIsNotNullOrWhiteSpaceConverter();

        /// <summary>
        /// Turns IsOutbound into an alignment: true gives End, false gives Start. The same
        /// converter drives both the footer label and the bubble container.
        /// </summary>
        private static readonly IValueConverter _isOutboundToLayoutOptionsConverter =
            new CustomValueConverter<bool, LayoutOptions>( isOutbound => isOutbound ? LayoutOptions.End : LayoutOptions.Start );

        private static readonly IValueConverter _messageDateConverter =
            new CustomValueConverter<ConversationMessageBag, string>( GetMessageDate );

        /// <summary>
        /// Seeds the inbound colors by hand. Message starts as null, which counts as inbound, and
        /// default values raise no property-changed callback.
        /// </summary>
        public MessageBubble()
        {
            _viewModel.BackgroundColor = InboundBackgroundColor;
            _viewModel.TextColor = InboundTextColor;

            ConfigureContent();
        }

        private void ConfigureContent()
        {
            // Binds to Message.Message on this control and is hidden when that text is null or
            // whitespace. An attachment-only message therefore shows no empty text line.
            var messageTextLabel = new Label()
                .AddCssClass( "body" )
                .Bind( Label.TextProperty, nameof( Message ) + "." + nameof( Message.Message ), source: this )
                .Bind( Label.TextColorProperty, nameof( InternalViewModel.TextColor ), source: _viewModel );

            messageTextLabel.Bind( IsVisibleProperty, nameof( Message ) + "." + nameof( Message.Message ),
                converter: _stringIsNotNullOrWhiteSpaceConverter, source: this );

            var messageAttachments = new StackLayout
                {
                    Spacing = 12
                }
                .Bind( BindableLayout.ItemsSourceProperty, nameof( Message ) + "." + nameof( Message.Attachments ), source: this );

            // Builds one AttachmentView for each item in Message.Attachments.
            BindableLayout.SetItemTemplate( messageAttachments, new DataTemplate( () => GetAttachmentTemplate() ) );

            // The binding path is the whole Message, so the footer text is rebuilt only when the
            // Message property itself is replaced.
            var sentTimeLabel = new Label
                {
                    FontSize = 12,
                    Margin = new Thickness( 0, 4, 0, 0 )
                }
                .AddCssClass( "footnote" )
                .Bind( Label.TextProperty, nameof( Message ), converter: _messageDateConverter, source: this )
                .Bind( Label.TextColorProperty, nameof( InternalViewModel.SubTextColor ), source: _viewModel );

            sentTimeLabel.Bind( View.HorizontalOptionsProperty,
                nameof( Message ) + "." + nameof( Message.IsOutbound ),
                converter: _isOutboundToLayoutOptionsConverter, source: this );

            var senderContainer = new StackLayout
            {
                Padding = new Thickness( 12 ),
                Spacing = 0,
                Children =
                {
                    messageTextLabel,
                    messageAttachments,
                    sentTimeLabel
                }
            };
            // The rounded corners and the background color sit on this padded container. The
            // control's own area outside the container stays uncolored.
            SimpleRoundedCornerEffect.SetCornerRadius( senderContainer, 12 );
            senderContainer.Bind( VisualElement.BackgroundColorProperty, nameof( InternalViewModel.BackgroundColor ), source: _viewModel );
            senderContainer.Bind( View.HorizontalOptionsProperty,
                nameof( Message ) + "." + nameof( Message.IsOutbound ),
                converter: _isOutboundToLayoutOptionsConverter, source: this );

            Content = senderContainer;
        }

        private View GetAttachmentTemplate()
        {
            var view = new AttachmentView();

            // "." binds the whole attachment item, not a member of it. The document text and
            // border colors both follow the current TextColor.
            view.SetBinding( AttachmentView.AttachmentProperty, "." );
            view.SetBinding( AttachmentView.DocumentTextColorProperty, new Binding( nameof( InternalViewModel.TextColor ), source: _viewModel ) );
            view.SetBinding( AttachmentView.DocumentBorderColorProperty, new Binding( nameof( InternalViewModel.TextColor ), source: _viewModel ) );

            return view;
        }

        private static void MessagePropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is MessageBubble view )
            {
                // A null message counts as inbound.
                var isOutbound = view.Message?.IsOutbound == true;

                view._viewModel.BackgroundColor = isOutbound ? view.OutboundBackgroundColor : view.InboundBackgroundColor;
                view._viewModel.TextColor = isOutbound ? view.OutboundTextColor : view.InboundTextColor;
            }
        }

        private static void BackgroundColorPropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is MessageBubble view )
            {
                // A change to the background of the inactive direction still runs this, but
                // assigns the same value again.
                var isOutbound = view.Message?.IsOutbound == true;

                view._viewModel.BackgroundColor = isOutbound ? view.OutboundBackgroundColor : view.InboundBackgroundColor;
            }
        }

        private static void TextColorPropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is MessageBubble view )
            {
                var isOutbound = view.Message?.IsOutbound == true;

                view._viewModel.TextColor = isOutbound ? view.OutboundTextColor : view.InboundTextColor;
            }
        }

        /// <summary>
        /// Builds the footer text. For example, an outbound message from a sender named S, sent
        /// today at 3:59 PM, gives "S - 3:59 PM". An inbound message from another day gives only
        /// the relative date. A message with no date and no outbound sender gives an empty string.
        /// </summary>
        private static string GetMessageDate( ConversationMessageBag message )
        {
            string date = string.Empty;
            string senderName = string.Empty;

            if ( message == null )
            {
                return string.Empty;
            }

            // Without a timestamp, date stays empty and only the sender name can appear.
            if ( message.MessageDateTime.HasValue )
            {
                // The comparison with RockDateTime.Now is done in local time, so "today" means the
                // local calendar day.
                var sentDate = message.MessageDateTime.Value.LocalDateTime;
                var currentDate = RockDateTime.Now;

                if ( sentDate.Date == currentDate.Date )
                {
                    // Messages sent today are only displayed with the time (example: 3:59 PM)
                    date = sentDate.ToShortTimeString();
                }
                else
                {
                    // Messages sent other days are displayed with the relative date (example: yesterday)
                    date = sentDate.Humanize( true, currentDate );
                }
            }

            // A sender name is shown only for outbound messages that carry a non-blank name.
            if ( message.IsOutbound && message.OutboundSenderFullName.IsNotNullOrWhiteSpace() )
            {
                senderName = message.OutboundSenderFullName;
            }
            
            if ( senderName.IsNotNullOrWhiteSpace() && date.IsNotNullOrWhiteSpace() )
            {
                return $"{senderName} - {date}";
            }
            
            if ( senderName.IsNotNullOrWhiteSpace() )
            {
                return senderName;
            }
            
            if ( date.IsNotNullOrWhiteSpace() )
            {
                return date;
            }
            
            return string.Empty;
        }

        protected override void InvalidateLayout()
        {
            // Any cached size could be stale once the layout is invalidated, so the whole cache is
            // dropped.
            _layoutCache.Clear();
            base.InvalidateLayout();
        }

        protected override void OnChildMeasureInvalidated()
        {
            // A child's new measure can change this bubble's size, so the cache is dropped here
            // too.
            _layoutCache.Clear();
            base.OnChildMeasureInvalidated();
        }

        private Size GetCachedContentSize( double width, double height )
        {
            // If the width constraint is infinite, don't bother caching.
            if ( Double.IsInfinity( width ) )
            {
                // MeasureOverride handles an infinite width before calling this method, so this
                // branch is not reached from there.
                return Size.Zero;
            }

            var inputSize = new Size( width, height );

            if ( _layoutCache.TryGetValue( inputSize, out var measuredSize ) )
            {
                return measuredSize;
            }

            // Measure the content with a maximum width of 75% the input size.
            var size = this.ComputeDesiredSize( Math.Floor( width * 0.75 ), height );

            // Example: a 400-wide constraint measures the content within Math.Floor(300) = 300. A
            // 333-wide constraint gives Math.Floor(249.75) = 249.
            measuredSize = new Size( size.Width, size.Height );

            _layoutCache[inputSize] = measuredSize;
            // The measured size is also stored as a key. A later measure with the bubble's own
            // size then returns the same result instead of shrinking it by another 25%.
            _layoutCache[measuredSize] = measuredSize;

            return measuredSize;
        }

        protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            // With an unbounded width there is nothing to take 75% of. Base measuring runs
            // uncapped and uncached.
            if ( Double.IsInfinity( widthConstraint ) )
            {
                return base.MeasureOverride( widthConstraint, heightConstraint );
            }

            var size = GetCachedContentSize( widthConstraint, heightConstraint );

            // DesiredSize is set here because ArrangeOverride reads it to place outbound bubbles.
            DesiredSize = size;

            return DesiredSize;
        }

        protected override Size ArrangeOverride( Rect bounds )
        {
            // ComputeFrame gives the frame from the normal alignment rules. Outbound messages then
            // override its X and width.
            Rect size = this.ComputeFrame( bounds );

            if ( Message?.IsOutbound == true )
            {
                // Example: bounds X 0, width 400, desired width 250 and right margin 8 give X =
                // 142. The bubble's right edge then sits 8 units inside the bounds.
                size.X = bounds.X + bounds.Width - DesiredSize.Width - Margin.Right;
                size.Width = DesiredSize.Width;
            }

            Frame = size;

            // Handler is null until a platform view exists, and then nothing is arranged natively.
            Handler?.PlatformArrange( Frame );

            return Frame.Size;
        }

        /// <summary>
        /// Internal view model for this control. This is used to setup the
        /// dynamic portions of the control since we don't have an actual
        /// BindingContext to use.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            public Color BackgroundColor
            {
                // Values are stored by property name through ViewModelBindableObject, which raises
                // the change notice the bindings listen for.
                get => GetValue<Color>();
                set => SetValue( value );
            }

            public Color TextColor
            {
                get => GetValue<Color>();
                set
                {
                    SetValue( value );
                    // SubTextColor has no storage of its own, so its change must be raised by hand
                    // whenever TextColor changes.
                    OnPropertyChanged( nameof( SubTextColor ) );
                }
            }

            /// <summary>
            /// The footer uses the text color at 60% of its alpha.
            /// </summary>
            public Color SubTextColor => TextColor.MultiplyAlpha( 0.6f );
        }
    }
}
