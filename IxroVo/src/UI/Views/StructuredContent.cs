/*
 * Turns a JSON-shaped document of typed blocks into a vertical stack of MAUI views and keeps a
 * dictionary of user values keyed by ids found inside the blocks. Content is rebuilt from scratch
 * by UpdateContent when Document or UserValues is set after a parent exists, or when the parent is
 * first set while Content is still empty. Paragraph, header and list text goes through an inline
 * HTML parser with an extra handler for FILLIN elements, which become tappable spans whose
 * revealed state is read from and written back to the user values. Note blocks use the same
 * dictionary to hold the text typed into their editors, so values survive any rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxroVo.UI.Views;
using IxroVo.Utilities.Html;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using static IxroVo.UI.Views.StructuredContent;
namespace IxroVo.UI.Views
{
    /// <summary>
    /// Structured content component for Rock
    /// </summary>
    public class StructuredContent : ContentView
    {
        #region Properties

        /// <summary>
        /// Backing field for Document; blocks are only turned into views by UpdateContent, never
        /// when the field alone changes.
        /// </summary>
        private StructuredDocument _document;
        public StructuredDocument Document
        {
            get => _document;
            set
            {
                _document = value;
                // Only update content if we've been initialized.
                if ( Parent != null )
                {
                    // Rebuilding here is skipped before a parent exists because OnParentSet
                    // performs the first build.
                    UpdateContent();
                }
            }
        }

        /// <summary>
        /// Shared store that fill-in spans and note editors read through GetUserValue and write
        /// through SetUserValue while the view is live.
        /// </summary>
        private Dictionary<string, string> _userValues = new Dictionary<string, string>();
        public Dictionary<string, string> UserValues
        {
            get
            {
                return _userValues;
            }
            set
            {
                // A null assignment becomes an empty dictionary so lookups never hit null; a
                // non-null dictionary is kept by reference, so later edits change the caller's
                // instance.
                _userValues = value ?? new Dictionary<string, string>();
                // Only update content if we've been initialized.
                if ( Parent != null )
                {
                    UpdateContent();
                }
            }
        }

        #endregion Properties

        #region Methods

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Only builds when nothing has been built yet, so moving an already built view to a
            // new parent keeps its existing views and editor state.
            if ( Content == null )
            {
                UpdateContent();
            }
        }

        private void UpdateContent()
        {
            // A new stack is made on every call and replaces Content whole, so every fill-in span
            // and note editor is recreated from the current user values.
            var stackLayout = new StackLayout
            {
                Spacing = 0
            };

            // A null Document or null Blocks list yields an empty stack rather than an error.
            if ( Document?.Blocks != null )
            {
                foreach ( var block in Document.Blocks )
                {
                    // Block types are compared exactly against the Types constants, so a type
                    // string with different casing falls to the default branch.
                    switch ( block.Type )
                    {
                        case StructuredBlock.Types.Paragraph:
                            stackLayout.Children.Add( BuildParagraphBlock( block ) );
                            break;

                        case StructuredBlock.Types.Header:
                            stackLayout.Children.Add( BuildHeaderBlock( block ) );
                            break;

                        case StructuredBlock.Types.List:
                            stackLayout.Children.Add( BuildListBlock( block ) );
                            break;

                        case StructuredBlock.Types.Quote:
                            stackLayout.Children.Add( BuildQuoteBlock( block ) );
                            break;

                        case StructuredBlock.Types.Code:
                            stackLayout.Children.Add( BuildCodeBlock( block ) );
                            break;

                        case StructuredBlock.Types.Note:
                            stackLayout.Children.Add( BuildNoteBlock( block ) );
                            break;

                        case StructuredBlock.Types.Image:
                            stackLayout.Children.Add( BuildImageBlock( block ) );
                            break;

                        default:
                            // Unknown block type. Silently ignore.
                            break;
                    }
                }
            }

            this.Content = stackLayout;
        }

        private void SetUserValue( string key, string value )
        {
            // Each write goes straight into the live dictionary, so the next rebuild picks it up.
            _userValues.AddOrReplace( key, value );
        }

        private string GetUserValue( string key )
        {
            // Callers treat a null result as meaning no value has been stored for that key.
            return _userValues.GetValueOrNull( key );
        }

        private FormattedString ParseSimpleHtml( string html )
        {
            // Setup the HTML parser to add fill-in support.
            var htmlParser = new IxroVo.Utilities.Html.InlineHtmlParser();

            // A fresh parser is made per call and given a handler bound to this view's getter and
            // setter, so each FILLIN span it emits is tied to this instance's user values.
            htmlParser.RegisterUserHandler( new FillInTagHandler( SetUserValue, GetUserValue ) );

            // Parse the block content and build the results.
            return htmlParser.Parse( html );
        }

        private View BuildParagraphBlock( StructuredBlock block )
        {
            // The indexer throws when the block has no "text" key, and the cast throws when the
            // value is not a string.
            var htmlFormat = ParseSimpleHtml( ( string ) block.Data["text"] );

            return new SpanLabel
            {
                FormattedText = htmlFormat
            }
            .AddCssClass( "paragraph body text-interface-strong" );
        }

        private View BuildHeaderBlock( StructuredBlock block )
        {
            var htmlFormat = ParseSimpleHtml( ( string ) block.Data["text"] );
            // Only the span texts are kept, so formatting is lost and any fill-in text appears as
            // plain visible text without its tap behavior.
            var content = string.Join( string.Empty, htmlFormat.Spans.Select( a => a.Text ) );

            // The level value is placed into the class names, so level 2 gives "h2 title2
            // text-interface-stronger bold".
            return new Label
            {
                Text = content
            }.AddCssClass( $"h{block.Data["level"]} title{block.Data["level"]} text-interface-stronger bold" );
        }

        private View BuildListBlock( StructuredBlock block )
        {
            // Any style other than "ordered", including null, renders as a bulleted list.
            var style = (string)block.Data["style"];
            var items = ( JArray ) block.Data["items"];

            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // Add column 1 (the list numbers)
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 0, GridUnitType.Auto ) } );

            // Add column 2 (the list items)
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            // The first column sizes to its widest marker and the second takes the remaining
            // width.
            grid.AddCssClass( style == "ordered" ? "ordered-list" : "unordered-list" );

            if ( items.Count > 0 )
            {
                List<ListItem> itemList = null;

                // Items may be objects with content and nested items or plain strings; if reading
                // them as objects fails for any reason, they are reread as strings and wrapped as
                // items without children.
                try
                {
                    itemList = items.ToObject<List<ListItem>>();
                }
                catch
                {
                    itemList = items.ToObject<List<string>>().Select( i => new ListItem { Content = i } ).ToList();
                }

                // Starts at depth 0 and row 0; the returned row count is not needed here because
                // nothing follows the list in this grid.
                BuildListBlockContent( grid, style, itemList, 0 );
            }

            return grid;
        }

        /// <summary>
        /// Lays out each item and its nested items depth-first into consecutive grid rows and
        /// returns how many rows it used, so the caller can continue below them.
        /// </summary>
        private int BuildListBlockContent( Grid grid, string style, List<ListItem> items, int depth, int startAtRow = 0 )
        {
            // Two spaces of indent per level, and numbering restarts at 1 on each level, so the
            // second item one level deep shows "  2. ".
            var prefix = new string( ' ', depth * 2 );
            var currentRow = startAtRow;

            for ( int i = 0; i < items.Count; i++ )
            {
                var item = items[i];

                if ( style == "ordered" )
                {
                    var numberLabel = new Label { Text = $"{prefix}{i + 1}. " }
                    .AddCssClass( "text body text-interface-strong" );
                    grid.Add( numberLabel, 0, currentRow );
                }
                else
                {
                    var bulletLabel = new Label { Text = prefix + "• " }
                        .AddCssClass( "text body text-interface-strong" );
                    grid.Add( bulletLabel, 0, currentRow );
                }

                // Each item's text is parsed as inline HTML, so list items can hold fill-ins too.
                var htmlFormat = ParseSimpleHtml( item.Content );

                var textLabel = new SpanLabel
                {
                    FormattedText = htmlFormat
                }
                .AddCssClass( "list-item pb-12" );

                // One auto-height row per item, so each item's row grows with its wrapped text.
                grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 0, GridUnitType.Auto ) } );

                grid.Add( textLabel, 1, currentRow );

                currentRow++;

                if ( item.Items != null && item.Items.Count > 0 )
                {
                    // Worked case: items A (with children a1, a2) and B; A takes row 0, the
                    // recursion starts at row 1, fills rows 1 and 2 and returns 2, so currentRow
                    // becomes 3 and B takes row 3.
                    currentRow += BuildListBlockContent( grid, style, item.Items, depth + 1, currentRow );
                }
            }

            // Counts rows relative to startAtRow, which in the example above returns 4 for the
            // outer call.
            return currentRow - startAtRow;
        }

        private View BuildQuoteBlock( StructuredBlock block )
        {
            // All three keys must be present because the dictionary indexer throws on a missing
            // key, though their values may be null.
            var quote = ( string ) block.Data["text"];
            var caption = ( string ) block.Data["caption"];
            var alignment = ( string ) block.Data["alignment"];

            var quoteStackLayout = new StackLayout
            {
                Spacing = 0
            };

            var quoteLabel = new Label
            {
                Text = $"“{quote}”"
            }
            .AddCssClass( "paragraph body text-interface-strong" );

            // Anything other than "right" or "center", including null, falls back to left
            // alignment.
            if ( alignment == "right" )
            {
                quoteLabel.AddCssClass( "text-right" );
            }
            else if ( alignment == "center" )
            {
                quoteLabel.AddCssClass( "text-center" );
            }
            else
            {
                quoteLabel.AddCssClass( "text-left" );
            }

            quoteStackLayout.Children.Add( quoteLabel );

            // The caption line is added only when it has visible text, prefixed with a dash.
            if ( caption.IsNotNullOrWhiteSpace() )
            {
                var captionLabel = new Label
                {
                    Text = $"- {caption}"
                }
                .AddCssClass( "paragraph callout text-interface-strong" );

                quoteStackLayout.Children.Add( captionLabel );
            }

            return quoteStackLayout;
        }

        private View BuildCodeBlock( StructuredBlock block )
        {
            var label = new Label
            {
                Text = ( string ) block.Data["code"]
            }
            .AddCssClass( "paragraph body" );

            // The monospace font name differs by platform, so code keeps fixed-width characters on
            // both.
            if ( DeviceInfo.Platform == DevicePlatform.Android )
            {
                label.FontFamily = "monospace";
            }
            else
            {
                label.FontFamily = "Courier New";
            }

            return label;
        }

        private View BuildNoteBlock( StructuredBlock block )
        {
            var noteId = ( string ) block.Data["id"];
            var noteText = ( string ) block.Data["note"];
            // A text the user already stored under the note id wins over the note text supplied by
            // the block.
            var userText = GetUserValue( noteId );

            if ( userText != null )
            {
                noteText = userText;
            }

            var frame = new Frame
            {
                HasShadow = false
            }
            .AddCssClass( "noteeditor" );

            var layout = new StackLayout()
            .AddCssClass( "inner-note-editor" );

            var label = new Label
            {
                Text = "My Notes:"
            }
            .AddCssClass( "noteeditor-label body text-interface-stronger" );

            layout.Children.Add( label );

            // The editor is only offered when a person is signed in; otherwise the frame shows
            // just the label.
            if ( AppState.Current.CurrentPerson != null )
            {
                var editor = new IxroVo.Cms.TextEditor
                {
                    Text = noteText,
                    Placeholder = "Enter note",
                    AutoSize = EditorAutoSizeOption.TextChanges
                };

                layout.Children.Add( editor );

                // Every keystroke is written to the user values, so a later rebuild restores the
                // typed text.
                editor.TextChanged += ( object sender, TextChangedEventArgs args ) =>
                {
                    SetUserValue( noteId, editor.Text );
                };
            }

            frame.Content = layout;

            return frame;
        }

        private View BuildImageBlock( StructuredBlock block )
        {
            // When the block has neither "file" nor "url", the image gets an empty source.
            string url = string.Empty;

            if ( block.Data.ContainsKey( "file" ) )
            {
                url = ( ( JObject ) block.Data["file"] )["url"].ToString();

                // The case-insensitive prefix check also covers https, so only relative paths are
                // changed.
                if ( !url.StartsWith( "http", StringComparison.OrdinalIgnoreCase ) )
                {
                    var uri = new Uri( AppState.Current.ApiUrl );

                    // GetLeftPart with Authority keeps the scheme, host and port of the API
                    // address and drops its path, so the relative path is attached to the server
                    // root.
                    url = uri.GetLeftPart( UriPartial.Authority ) + url;
                }
            }
            else if ( block.Data.ContainsKey( "url" ) )
            {
                url = ( string ) block.Data["url"];
            }

            return new IxroVo.Cms.Image
            {
                Source = url
            };
        }

        /// <summary>
        /// Span that hides its text by painting it transparent over a gray background until it is
        /// tapped to reveal.
        /// </summary>
        private class FillInSpan : Span, ILabelTrackingSpan
        {
            private Color _revealedTextColor = null;
            public Color RevealedTextColor
            {
                get => _revealedTextColor;
                set => _revealedTextColor = value;
            }

            /// <summary>
            /// Hidden and revealed states share the same gray and differ only in alpha, 0.2 against
            /// 0.15.
            /// </summary>
            private Color _hiddenBackgroundColor = Color.FromRgba( 0.5, 0.5, 0.5, 0.2 );
            public Color HiddenBackgroundColor
            {
                get => _hiddenBackgroundColor;
                set => _hiddenBackgroundColor = value;
            }

            private Color _revealedBackgroundColor = Color.FromRgba( 0.5, 0.5, 0.5, 0.15 );
            public Color RevealedBackgroundColor
            {
                get => _revealedBackgroundColor;
                set => _revealedBackgroundColor = value;
            }

            private bool _isRevealed = false;
            public bool IsRevealed
            {
                get => _isRevealed;
                set
                {
                    // Colors are only applied on an actual change, so setting false on a new span
                    // does nothing and the hidden colors come from ApplyPropertiesFromLabel.
                    if ( _isRevealed != value )
                    {
                        _isRevealed = value;

                        if ( _isRevealed )
                        {
                            TextColor = RevealedTextColor;
                            BackgroundColor = RevealedBackgroundColor;
                        }
                        else
                        {
                            TextColor = Colors.Transparent;
                            BackgroundColor = HiddenBackgroundColor;
                        }
                    }
                }
            }

            /// <summary>
            /// Runs with the owning label and the span's previous values, capturing the label's
            /// text color as the revealed color and then reapplying colors for the current state.
            /// </summary>
            public void ApplyPropertiesFromLabel( Microsoft.Maui.Controls.Label label, ILabelTrackingSpan.SpanValues oldValues )
            {
                // Remember the original text color of the label. Then ask it to do style
                // cascading (CSS-style).
                RevealedTextColor = label.TextColor;

                if ( _isRevealed )
                {
                    TextColor = RevealedTextColor;
                    BackgroundColor = RevealedBackgroundColor;
                }
                else
                {
                    TextColor = Colors.Transparent;
                    BackgroundColor = HiddenBackgroundColor;
                }

                // Only apply the new font family / size / etc. if it's different than
                // what we already had. If we apply the same font name as we already
                // have, it screws up the "Bold" and "Italic" of our HTML formatting.
                if ( label.FontFamily.IsNotNullOrWhiteSpace() )
                {
                    FontFamily = label.FontFamily;
                }
                else if ( label.FontFamily != oldValues.FontFamily )
                {
                    FontFamily = oldValues.FontFamily;
                }

                // A font size is taken from the label only when it was set explicitly and is not
                // -1; otherwise the previous value is restored.
                if ( label.IsSet( Microsoft.Maui.Controls.Label.FontSizeProperty ) && label.FontSize != -1 )
                {
                    FontSize = label.FontSize;
                }
                else if ( label.FontSize != oldValues.FontSize )
                {
                    FontSize = oldValues.FontSize;
                }

                // A character spacing of 0 and a line height of -1 on the label count as no value,
                // so the span keeps or restores what it had.
                if ( label.CharacterSpacing != 0 )
                {
                    CharacterSpacing = label.CharacterSpacing;
                }
                else if ( CharacterSpacing != oldValues.CharacterSpacing )
                {
                    CharacterSpacing = oldValues.CharacterSpacing;
                }

                if ( label.LineHeight != -1 )
                {
                    LineHeight = label.LineHeight;
                }
                else if ( LineHeight != oldValues.LineHeight )
                {
                    LineHeight = oldValues.LineHeight;
                }
            }
        }

        /// <summary>
        /// Turns each FILLIN element into one FillInSpan whose revealed flag is stored in the user
        /// values under the element's data-id.
        /// </summary>
        private class FillInTagHandler : HtmlTagHandler
        {
            private readonly Action<string, string> _setValue;
            private readonly Func<string, string> _getValue;

            public FillInTagHandler( Action<string, string> setValue, Func<string, string> getValue)
            {
                _setValue = setValue;
                _getValue = getValue;
            }

            /// <summary>
            /// Children are not parsed, so any markup inside a fill-in is flattened into the span's
            /// plain text.
            /// </summary>
            public override bool ShouldParseChildren => false;

            public override bool IsValidForElement( AngleSharp.Html.Dom.IHtmlElement element )
            {
                // AngleSharp reports HTML tag names in upper case, so this matches fillin elements
                // written in any case.
                return element.TagName == "FILLIN";
            }

            public override void BeforeChildren( AngleSharp.Html.Dom.IHtmlElement element, ParserContext context )
            {
                base.BeforeChildren( element, context );

                var fillInId = element.GetAttribute( "data-id" ); ;
                // Stored values are strings; a null value means the fill-in starts hidden.
                var currentValue = _getValue( fillInId );

                var span = new FillInSpan
                {
                    IsRevealed = currentValue != null && currentValue.AsBoolean(),
                    Text = element.GetInnerText()
                };

                var gestureRecognizer = new TapGestureRecognizer
                {
                    Command = new Command( () =>
                    {
                        span.IsRevealed = !span.IsRevealed;
                        // The new state is stored as the boolean's text, "True" or "False", which
                        // the getter reads back on the next build.
                        _setValue?.Invoke( fillInId, span.IsRevealed.ToString() );
                    } )
                };

                span.GestureRecognizers.Add( gestureRecognizer );

                context.AppendSpan( span );
            }
        }

        /// <summary>
        /// Newtonsoft matches JSON names such as "content" and "items" to these properties
        /// regardless of case.
        /// </summary>
        private class ListItem
        {
            public string Content { get; set; }
            public List<ListItem> Items { get; set; }
        }

        /// <summary>
        /// Top-level document shape; Blocks defaults to an empty list so a document without blocks
        /// renders nothing.
        /// </summary>
        public class StructuredDocument
        {
            [JsonProperty( "time" )]
            public long Time { get; set; }

            [JsonProperty( "version" )]
            public string Version { get; set; }

            [JsonProperty( "blocks" )]
            public List<StructuredBlock> Blocks { get; set; } = new List<StructuredBlock>();
        }

        public class StructuredBlock
        {
            /// <summary>
            /// Block type strings the switch in UpdateContent recognizes.
            /// </summary>
            public static class Types
            {
                public const string Paragraph = "paragraph";
                public const string Header = "header";
                public const string List = "list";
                public const string Quote = "quote";
                public const string Code = "code";
                public const string Image = "image";

                /// <summary>
                /// Rock-specific addition. Not part of the standard.
                /// </summary>
                public const string Note = "note";
            }

            [JsonProperty( "type" )]
            public string Type { get; set; }

            /// <summary>
            /// Newtonsoft fills values of an object dictionary with JObject and JArray for nested
            /// JSON, which the image and list builders cast to.
            /// </summary>
            [JsonProperty( "data" )]
            public Dictionary<string, object> Data { get; set; } = new Dictionary<string, object>();
        }
        #endregion Methods
    }
}
