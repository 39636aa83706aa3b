using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using org.velvovik.Bible.Common;
using org.velvovik.Bible.Common.Rest;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities.Html;
using IxroVo.ViewModels;

namespace IxroVo.Cms
{
    /// <summary>
    /// Manaages the rendering of a single biblical reading, including one or more references
    /// </summary>
    public class BibleReader : ContentView
    {
        /// <summary>
        /// Each of the three sources is cancelled and replaced when a newer request starts, so only
        /// the latest load, render or read record survives.
        /// </summary>
        private CancellationTokenSource? _loadingCts = null;
        private CancellationTokenSource? _updateContentCts = null;
        private CancellationTokenSource? _interactionCts = null;

        public static readonly BindableProperty ReferenceProperty =
            BindableProperty.Create( nameof( Reference ), typeof( string ), typeof( BibleReader ), null, BindingMode.OneWay,
                null, ReferencePropertyChanged, null, null );

        public static readonly BindableProperty ReadingProperty =
            BindableProperty.Create( nameof( Reading ), typeof( Reading ), typeof( BibleReader ), null, BindingMode.OneWay,
                null, UpdateInstanceContent, null, null );

        public static readonly BindableProperty ShowReferenceProperty =
            BindableProperty.Create( nameof( ShowReference ), typeof( bool ), typeof( BibleReader ), true, BindingMode.OneWay,
                null, UpdateInstanceContent, null, null );

        public static readonly BindableProperty ShowHeadingsProperty =
            BindableProperty.Create( nameof( ShowHeadings ), typeof( bool ), typeof( BibleReader ), true, BindingMode.OneWay,
                null, UpdateInstanceContent, null, null );

        public static readonly BindableProperty ShowVerseNumbersProperty =
            BindableProperty.Create( nameof( ShowVerseNumbers ), typeof( bool ), typeof( BibleReader ), true, BindingMode.OneWay,
                null, UpdateInstanceContent, null, null );

        public static readonly BindableProperty ShowCopyrightProperty =
            BindableProperty.Create( nameof( ShowCopyright ), typeof( bool ), typeof( BibleReader ), true, BindingMode.OneWay,
                null, UpdateInstanceContent, null, null );

        public static readonly BindableProperty WriteInteractionProperty =
            BindableProperty.Create( nameof( WriteInteraction ), typeof( bool ), typeof( BibleReader ), false, BindingMode.OneWay,
                null, null, null, null );

        public static readonly BindableProperty MinimumInteractionLengthProperty =
            BindableProperty.Create( nameof( MinimumInteractionLength ), typeof( uint ), typeof( BibleReader ), (uint)6, BindingMode.OneWay,
                null, null, null, null );

        public static readonly BindableProperty MaximumInteractionLengthProperty =
            BindableProperty.Create( nameof( MaximumInteractionLength ), typeof( uint ), typeof( BibleReader ), (uint)180, BindingMode.OneWay,
                null, null, null, null );

        public static readonly BindableProperty WriteInteractionParametersProperty =
            BindableProperty.Create( nameof( WriteInteractionParameters ), typeof( InteractionParameters ), typeof( BibleReader ), null, BindingMode.OneWay,
                null, null, null, null );

        public string Reference
        {
            get => (string)GetValue( ReferenceProperty );
            set => SetValue( ReferenceProperty, value );
        }

        public Reading? Reading
        {
            get => (Reading?)GetValue( ReadingProperty );
            set => SetValue( ReadingProperty, value );
        }

        public bool ShowReference
        {
            get => (bool)GetValue( ShowReferenceProperty );
            set => SetValue( ShowReferenceProperty, value );
        }

        public bool ShowHeadings
        {
            get => (bool)GetValue( ShowHeadingsProperty );
            set => SetValue( ShowHeadingsProperty, value );
        }

        public bool ShowVerseNumbers
        {
            get => (bool)GetValue( ShowVerseNumbersProperty );
            set => SetValue( ShowVerseNumbersProperty, value );
        }

        public bool ShowCopyright
        {
            get => (bool)GetValue( ShowCopyrightProperty );
            set => SetValue( ShowCopyrightProperty, value );
        }

        public bool WriteInteraction
        {
            get => (bool)GetValue( WriteInteractionProperty );
            set => SetValue( WriteInteractionProperty, value );
        }

        public uint MinimumInteractionLength
        {
            get => (uint)GetValue( MinimumInteractionLengthProperty );
            set => SetValue( MinimumInteractionLengthProperty, value );
        }

        public uint MaximumInteractionLength
        {
            get => (uint)GetValue( MaximumInteractionLengthProperty );
            set => SetValue( MaximumInteractionLengthProperty, value );
        }

        public InteractionParameters? WriteInteractionParameters
        {
            get => (InteractionParameters?)GetValue( WriteInteractionParametersProperty );
            set => SetValue( WriteInteractionParametersProperty, value );
        }

        private static void UpdateInstanceContent( BindableObject bindable, object oldValue, object newValue )
        {
            // Changes made before the control has a parent are ignored; OnParentSet does the first
            // render or load.
            if ( bindable is BibleReader content && content.Parent != null )
            {
                content.UpdateContent();
            }
        }

        private static void ReferencePropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // Passing true lets a cleared Reference also clear Reading, which in turn clears the
            // view.
            if ( bindable is BibleReader content && content.Parent != null )
            {
                content.StartLoadingVerses( true );
            }
        }

        /// <summary>
        /// A Reading already set takes precedence over Reference, so no fetch happens for it.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( Parent != null )
            {
                if ( Reading != null )
                {
                    UpdateContent();
                    return;
                }

                // False here because on attach Reading is already null and needs no reset.
                StartLoadingVerses( false );
            }
        }

        private void UpdateContent()
        {
            var reading = Reading;

            // The old view is removed at once, so stale verses never show while the new ones are
            // built.
            Content = null;

            // Cancelling the previous render makes its dispatcher callback skip the Content
            // assignment.
            _updateContentCts?.Cancel();

            if ( reading == null )
            {
                return;
            }

            _updateContentCts = new CancellationTokenSource();
            var updateContentToken = _updateContentCts.Token;

            _ = Task.Run( async () => await UpdateContentAsync( reading, updateContentToken ) );
        }

        /// <summary>
        /// Builds the whole view tree off the UI thread and only hands it to Content through the
        /// dispatcher.
        /// </summary>
        private async Task UpdateContentAsync( Reading reading, CancellationToken cancellationToken )
        {
            var renderer = new VerseRenderer( ShowHeadings, ShowVerseNumbers );
            var content = new StackLayout()
            {
                Spacing = 0
            };

            foreach ( var r in reading.References )
            {
                var view = renderer.Render( r.Verses );

                if ( ShowReference )
                {
                    var reference = new Label
                    {
                        Text = r.Reference
                    }.AddCssClass( "reading-reference" );

                    content.Children.Add( reference );
                }

                content.Children.Add( view );
            }

            if ( ShowCopyright && reading.Copyright.IsNotNullOrWhiteSpace() )
            {
                var copyright = new Html()
                {
                    FollowHyperlinks = true,
                    Text = reading.Copyright
                }.AddCssClass( "copyright" );

                content.Children.Add( copyright );
            }

            // Content and the interaction fields are only touched on the UI thread, inside this
            // callback.
            await Dispatcher.DispatchAsync( () =>
            {
                // A render superseded by a later UpdateContent is dropped here rather than
                // replacing newer content.
                if ( !cancellationToken.IsCancellationRequested )
                {
                    Content = content;

                    // A pending read record for the previous reading is cancelled, so a reading
                    // replaced before its delay elapses is never recorded.
                    if ( _interactionCts != null )
                    {
                        _interactionCts.Cancel();
                        _interactionCts = null;
                    }

                    if ( WriteInteraction )
                    {
                        // Two seconds per verse, then clamped: 10 verses give 20 s, 2 verses give
                        // 4 s raised to 6 s, and 120 verses give 240 s cut to 180 s with the
                        // defaults. Min runs last, so Maximum wins if it is set below Minimum.
                        var delayInSeconds = reading.References.SelectMany( a => a.Verses ).Count() * 2;

                        delayInSeconds = Math.Max( delayInSeconds, (int)MinimumInteractionLength );
                        delayInSeconds = Math.Min( delayInSeconds, (int)MaximumInteractionLength );

                        _interactionCts = BeginSaveInteraction( reading, "Read", WriteInteractionParameters, delayInSeconds * 1000 );
                    }
                }
            } );
        }

        private void StartLoadingVerses( bool clearReadingOnEmpty )
        {
            Content = null;

            if ( Reference.IsNullOrWhiteSpace() )
            {
                if ( clearReadingOnEmpty )
                {
                    // Setting Reading fires UpdateInstanceContent, which leaves Content empty.
                    Reading = null;
                }

                return;
            }

            // The earlier token is cancelled so a fetch for a replaced Reference can stop.
            _loadingCts?.Cancel();
            _loadingCts = new CancellationTokenSource();

            // Reference is read now, on the calling thread, not inside the worker.
            _ = Task.Run( async () => await LoadVersesAsync( Reference, _loadingCts.Token ) );
        }

        private async Task LoadVersesAsync( string references, CancellationToken cancellationToken )
        {
            // A BindingContext that is not a BaseViewModel is passed as null.
            var bibleApi = new BibleApi( BindingContext as BaseViewModel );
            var reading = await bibleApi.GetBibleReading( references, cancellationToken );

            await Dispatcher.DispatchAsync( () =>
            {
                // Assigning Reading on the UI thread triggers UpdateInstanceContent, which renders
                // it.
                Reading = reading;
            } );
        }

        /// <summary>
        /// Saving an interaction takes a network request which is slow. It also doesn't have to be accurate because the read
        /// interaction is supposed to represent the approximate amount of time that the user spent _reading_ the verse(s) rendered
        /// in this control.
        /// 
        /// What we want to do instead is setup an asynchronous - but cancellable - event so that after a certain amount of time
        /// the interaction gets recorded. If the user then navigates away, wherever that interaction is created should cancel
        /// the event, and tada! no wasted time and bandwidth saving an interaction that isn't needed. But if the user really is
        /// waiting to get out of here, after being invested in reading God's word, we save the interaction.
        /// </summary>
        /// <param name="reading">The reading for which this interaction applies</param>
        /// <param name="operation">The operation to use for interactions</param>
        /// <param name="parameters">Interaction parameters that will applied to the interaction after it's saved</param>
        /// <param name="delayInMilliseconds">The amount of time after which the interaction gets saved</param>
        /// <returns>A <see cref="CancellationTokenSource"/> that can be used to cancel the event</returns>
        public static CancellationTokenSource BeginSaveInteraction( Reading reading, string operation, InteractionParameters? parameters, int delayInMilliseconds )
        {
            // All references are joined into one name, for example "John 3:16; Romans 8:28", so a
            // multi-reference reading records one interaction.
            return BeginSaveInteraction( string.Join( "; ", reading.References.Select( a => a.Reference ) ), operation, parameters, delayInMilliseconds );
        }

        /// <summary>
        /// Saving an interaction takes a network request which is slow. It also doesn't have to be accurate because the read
        /// interaction is supposed to represent the approximate amount of time that the user spent _reading_ the verse(s) rendered
        /// in this control.
        /// 
        /// What we want to do instead is setup an asynchronous - but cancellable - event so that after a certain amount of time
        /// the interaction gets recorded. If the user then navigates away, wherever that interaction is created should cancel
        /// the event, and tada! no wasted time and bandwidth saving an interaction that isn't needed. But if the user really is
        /// waiting to get out of here, after being invested in reading God's word, we save the interaction.
        /// </summary>
        /// <param name="reference">The textual reference for which this interaction applies</param>
        /// <param name="operation">The operation to use for interactions</param>
        /// <param name="parameters">Interaction parameters that will applied to the interaction after it's saved</param>
        /// <param name="delayInMilliseconds">The amount of time after which the interaction gets saved</param>
        /// <returns>A <see cref="CancellationTokenSource"/> that can be used to cancel the event</returns>
        public static CancellationTokenSource BeginSaveInteraction( string reference, string operation, InteractionParameters? parameters, int delayInMilliseconds )
        {
            // Changes below are made on the object Clone returns, or on a new one when none is
            // given.
            parameters = parameters?.Clone() ?? new InteractionParameters();
            // Ids from the caller are cleared so only the Guid and the name set here identify the
            // channel and component.
            parameters.ChannelId = null;
            parameters.ChannelGuid = Guid.Parse( "45B6C8CD-5016-4FCF-9AED-A7EECFE00C5E" );
            parameters.ComponentId = null;
            parameters.ComponentName = reference;
            parameters.Operation = operation;

            // The interaction is built now, so later changes to parameters do not affect what gets
            // saved.
            var interaction = parameters.ToLocalInteraction();

            var interactionCts = new CancellationTokenSource();
            // The caller owns the returned source; cancelling it before the delay ends means
            // nothing is saved.
            _ = Task.Run( async () => await SaveDelayedInteractionAsync( delayInMilliseconds, interaction, interactionCts.Token ) );

            return interactionCts;
        }

        private static async Task SaveDelayedInteractionAsync( int delayInMilliseconds, LocalInteraction interaction, CancellationToken cancellationToken )
        {
            // Task.Delay throws when cancelled during the wait, so the save below is never reached
            // in that case.
            await Task.Delay( delayInMilliseconds, cancellationToken );
            // Covers a cancellation that arrives just as the delay completes.
            cancellationToken.ThrowIfCancellationRequested();

            LocalInteractionService.SaveCustomInteraction( interaction );
        }

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // A null handler means the view has left the platform tree, so leaving before the
            // delay elapses records no read.
            if ( this.Handler == null )
            {
                _interactionCts?.Cancel();
                _interactionCts = null;
            }
        }

        /// <summary>
        /// Collects spans for the current line in _currentSpans and flushes them into a label in
        /// _stackLayout. _hasVerticalWhiteSpace is true when the last thing emitted was a break,
        /// which stops blocks from stacking blank spacers.
        /// </summary>
        private class VerseRenderer
        {
            // These values may not even need to be constants but instead could be configurable, that way it could
            // eventually be controlled from within Rock.
            private const int IndentSize = 2;

            /// <summary>
            /// Indexed by digit value: '7' - '0' is 7, giving '⁷', so verse 12 renders as "¹²".
            /// </summary>
            private readonly char[] _unicodeNumbers = new char[] { '⁰', '¹', '²', '³', '⁴', '⁵', '⁶', '⁷', '⁸', '⁹' };

            private readonly bool _showHeadings;
            private readonly bool _showVerseNumbers;
            private bool _hasVerticalWhiteSpace;
            private StackLayout _stackLayout;
            private List<Span> _currentSpans;
            private VerseDetail _currentVerse;
            private bool _verseNumberShown;

            private readonly InlineHtmlParser _bibleHtmlParser;

            public VerseRenderer( bool showHeadings, bool showVerseNumbers )
            {
                _showHeadings = showHeadings;
                _showVerseNumbers = showVerseNumbers;

                _bibleHtmlParser = new InlineHtmlParser();
                _bibleHtmlParser.RegisterUserHandler( new SpanTagHandler() );
            }


            public View Render( VerseDetail verse )
            {
                return Render( new VerseDetail[] { verse } );
            }

            public View Render( IEnumerable<VerseDetail> verses )
            {
                // A fresh layout per call lets one renderer serve every reference without touching
                // views it already returned.
                Reset();

                foreach ( var verse in verses )
                {
                    _currentVerse = verse;
                    // Each verse gets its number once, at its first text segment.
                    _verseNumberShown = false;

                    RenderSegments( verse.FormattedText );
                }

                // Without this the spans of the last line would be lost.
                FinalizeCurrentText();

                return _stackLayout;
            }

            private void Reset()
            {
                _currentVerse = null;
                _currentSpans = new List<Span>();
                // Starting as true means a block at the very top adds no spacer.
                _hasVerticalWhiteSpace = true;
                _stackLayout = new StackLayout() { Spacing = 0 };
            }

            private void RenderSegments( IList<VerseSegment> segments )
            {
                foreach ( var segment in segments )
                {
                    switch ( segment.Type )
                    {
                        case VerseSegmentType.Text:
                            RenderText( segment );
                            break;

                        case VerseSegmentType.Heading:
                            RenderHeading( segment );
                            break;

                        case VerseSegmentType.Subheading:
                            RenderSubheading( segment );
                            break;

                        case VerseSegmentType.Paragraph:
                            RenderParagraph( segment );
                            break;

                        case VerseSegmentType.BeginLine:
                            RenderBeginLine( segment );
                            break;

                        case VerseSegmentType.BeginBlock:
                        case VerseSegmentType.EndBlock:
                            RenderBlock( segment );
                            break;
                    }
                }
            }

            protected virtual void EnsureVerseNumber()
            {
                // The number is added lazily at the first text, so it lands after any heading or
                // paragraph indent of that verse.
                if ( _showVerseNumbers && !( _verseNumberShown ) )
                {
                    _verseNumberShown = true;

                    var prefix = string.Empty;

                    //
                    // If we're concatenating this verse number onto an existing span, we want to ensure that
                    // we don't concatenate it directly to a word.
                    //
                    if ( _currentSpans.Count > 0 )
                    {
                        var lastSpan = _currentSpans[_currentSpans.Count - 1].Text;
                        // After a word such as "world" the prefix becomes " ¹⁷ "; after a space or
                        // newline no extra space is added.
                        var lastCharacter = lastSpan[lastSpan.Length - 1];

                        if ( lastCharacter != ' ' && lastCharacter != '\n' )
                        {
                            prefix = " ";
                        }
                    }

                    //
                    // We render the verse number with a unicode superscript character. Iterate each
                    // character in the verse number and translate to its unicode equivalent.
                    //
                    var verseNumber = _currentVerse.VerseNumber.ToString();

                    for ( int i = 0; i < verseNumber.Length; i++ )
                    {
                        var c = verseNumber[i];

                        // Characters other than digits are skipped.
                        if ( c >= '0' && c <= '9' )
                        {
                            prefix += _unicodeNumbers[c - '0'];
                        }
                    }

                    // Add the trailing space after the verse number.
                    prefix += " ";

                    _currentSpans.Add( new Span
                    {
                        Text = prefix
                    } );

                    _hasVerticalWhiteSpace = false;
                }
            }

            protected virtual Span IndentText( int depth )
            {
                var span = new Span
                {
                    Text = new string( ' ', IndentSize * depth )
                };

                if ( DeviceInfo.Platform == DevicePlatform.Android )
                {
                    // For some reason on some Android devices the normal spaces are not rendered. Yet
                    // they are fine on iOS devices.
                    span.FontFamily = "monospace";
                }
                else
                {
                    span.FontFamily = "Courier New";
                }

                return span;
            }

            protected virtual FormattedString ParseInlineHtml( string text )
            {
                // Only text containing '&' or '<' goes through the HTML parser; plain text becomes
                // a single span.
                if ( text.Contains( "&" ) || text.Contains( "<" ) )
                {
                    return _bibleHtmlParser.Parse( text );
                }
                else
                {
                    return new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = text }
                        }
                    };
                }
            }

            protected virtual void RenderHeading( VerseSegment segment )
            {
                // The pending line is flushed even when headings are hidden, so a hidden heading
                // still breaks the line.
                FinalizeCurrentText();

                if ( _showHeadings )
                {
                    var heading = new SpanLabel()
                    {
                        FormattedText = ParseInlineHtml( segment.Text )
                    }.AddCssClass( "heading" );

                    // The segment's "class" meta value is added as an extra CSS class for styling.
                    if ( segment.Meta?.ContainsKey( "class" ) == true )
                    {
                        heading.AddCssClass( segment.Meta["class"] );
                    }

                    _stackLayout.Children.Add( heading );
                    // A heading counts as vertical space, so a following block adds no spacer.
                    _hasVerticalWhiteSpace = true;
                }
            }

            protected virtual void RenderSubheading( VerseSegment segment )
            {
                // The pending line is flushed even when subheadings are hidden.
                FinalizeCurrentText();

                if ( _showHeadings )
                {
                    var heading = new SpanLabel()
                    {
                        FormattedText = ParseInlineHtml( segment.Text )
                    }.AddCssClass( "subheading" );

                    if ( segment.Meta?.ContainsKey( "class" ) == true )
                    {
                        heading.AddCssClass( segment.Meta["class"] );
                    }
                    _stackLayout.Children.Add( heading );
                    _hasVerticalWhiteSpace = true;
                }
            }

            protected virtual void RenderBlock( VerseSegment segment )
            {
                //
                // A new block is starting. We need to make sure we emit the newline if we're not currently
                // starting a new paragraph..
                //
                FinalizeCurrentText();
                // Consecutive blocks produce a single spacer because the flag stays true until
                // visible text arrives.
                if ( _hasVerticalWhiteSpace == false )
                {
                    var blank = new ContentView().AddCssClass( "block" );

                    _stackLayout.Children.Add( blank );

                    _hasVerticalWhiteSpace = true;
                }
            }

            protected virtual void RenderParagraph( VerseSegment segment )
            {
                //
                // Finish setting the text of whatever was on the previous line (if anything), because
                // now we are going to a new block.
                //
                FinalizeCurrentText();

                //
                // Don't indent the paragraph if blank line or same paragraph
                //
                var prefix = segment.Meta?.GetValueOrDefault( "class", null ) ?? string.Empty;
                // A paragraph with no meta gets an empty class and is indented one level.
                if ( prefix != "same-paragraph" && prefix != "line-group" )
                {
                    _currentSpans.Add( IndentText( 1 ) );

                    _hasVerticalWhiteSpace = false;
                }
            }

            protected virtual void RenderBeginLine( VerseSegment segment )
            {
                //
                // End the current line because a new one is starting for sure. Unless we are
                // currently at the start of a line (i.e. new line already started).
                //
                if ( _currentSpans.Any() )
                {
                    // The new line stays in the same label, split by "\n", which EnsureVerseNumber
                    // treats as needing no leading space.
                    _currentSpans.Add( new Span { Text = "\n" } );
                    _hasVerticalWhiteSpace = false;
                }

                //
                // Only an indent level of 3 works...pretty sure the Bible-XML is wrong
                // there. Modified files that work.
                var prefix = segment.Meta?.GetValueOrDefault( "class", null ) ?? string.Empty;
                int indentLevel = 0;
                if ( prefix == "indent" )
                {
                    indentLevel = 1;
                }
                else if ( prefix == "indent-2" )
                {
                    indentLevel = 2;
                }
                else if ( prefix == "declares" )
                {
                    indentLevel = 3;
                }
                else if ( prefix == "psalm-doxology" )
                {
                    indentLevel = 3;
                }

                if ( indentLevel > 0 )
                {
                    _currentSpans.Add( IndentText( 1 ) );

                    _hasVerticalWhiteSpace = false;
                }
            }

            protected virtual void RenderText( VerseSegment segment )
            {
                // The verse number has to be added before the verse text.
                EnsureVerseNumber();

                foreach ( var span in ParseInlineHtml( segment.Text ).Spans )
                {
                    _currentSpans.Add( span );
                }

                _hasVerticalWhiteSpace = false;
            }

            private void FinalizeCurrentText()
            {
                // No empty label is added when nothing has accumulated since the last flush.
                if ( !_currentSpans.Any() )
                {
                    return;
                }

                var text = new FormattedString();

                foreach ( var span in _currentSpans )
                {
                    text.Spans.Add( span );
                }

                var verse = new SpanLabel()
                {
                    FormattedText = text
                }.AddCssClass( "text" );

                _stackLayout.Children.Add( verse );

                // The next line starts with a new list.
                _currentSpans = new List<Span>();
            }
        }

        private class SpanTagHandler : HtmlTagHandler
        {
            /// <summary>
            /// The span's whole inner text becomes one span, so markup nested inside it is not
            /// parsed separately.
            /// </summary>
            public override bool ShouldParseChildren => false;

            public override bool IsValidForElement( IHtmlElement element )
            {
                return element.TagName == "SPAN";
            }

            public override void BeforeChildren( IHtmlElement element, ParserContext context )
            {
                base.BeforeChildren( element, context );

                Span span;

                // This is an exact match, so a class attribute holding several names does not
                // count as red-letter text.
                if ( element.GetAttribute( "class" ) == "words-of-christ" )
                {
                    span = new RedLetterSpan
                    {
                        TextColor = Colors.Red
                    };
                }
                else
                {
                    span = new Span();
                }

                span.Text = element.GetInnerText();

                context.AppendSpan( span );
            }
        }

        /// <summary>
        /// Label formatting is copied onto the span and the red colour is then reapplied, so label
        /// styling never overrides the red.
        /// </summary>
        private class RedLetterSpan : Span, ILabelTrackingSpan
        {
            /// <summary>
            /// Replaces the Colors.Red set at creation once label formatting has been applied.
            /// </summary>
            private static readonly Color _redLetterColor = new Color( 0.8588f, 0.3019f, 0.3411f );

            public void ApplyPropertiesFromLabel( Label label, ILabelTrackingSpan.SpanValues oldValues )
            {
                SpanLabel.UpdateSpanFormatting( label, this, oldValues );

                this.TextColor = _redLetterColor;
            }
        }
    }
}
