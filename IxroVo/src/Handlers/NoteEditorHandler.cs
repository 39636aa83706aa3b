using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Content.Res;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.AppCompat.Widget;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

using IxroVo.Utilities;

using ASpanned = Android.Text.ISpanned;
using Color = Microsoft.Maui.Graphics.Color;
using View = Android.Views.View;
using NoteEditor = IxroVo.UI.Views.NoteEditor;
using IxroVo.Droid;
using IxroVo.Droid.Extensions;
using IxroVo.Droid.Widgets;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.TransitionNavigation.Cards;

namespace IxroVo.Handlers
{
    public class NoteEditorHandler : ViewHandler<IxroVo.UI.Views.NoteEditor, AppCompatEditText>
    {
        /// <summary>
        /// Marks one mention's character range and carries its identifier and name, so
        /// GetControlHtml can rebuild the HTML from the spans alone. The color is read from the
        /// factory on every draw rather than stored in the span.
        /// </summary>
        private class MentionSpan : Android.Text.Style.CharacterStyle
        {
            private readonly Func<Color> _factory;

            public bool IsDeletePending { get; set; }

            public string Identifier { get; set; }

            public string Name { get; set; }

            public MentionSpan( Func<Color> factory )
            {
                _factory = factory;
            }

            public override void UpdateDrawState( TextPaint tp )
            {
                var color = _factory.Invoke();

                // A default (unset) color leaves the paint's own text color in place.
                if ( color.IsNotDefault() )
                {
                    tp.Color = color.ToPlatform();
                }
            }
        }

        /// <summary>
        /// Extends the base ViewMapper. FontFamily and FontSize share MapFont, and the Text and
        /// Placeholder mappers also reapply character spacing after their own change.
        /// </summary>
        public static PropertyMapper<IxroVo.UI.Views.NoteEditor, NoteEditorHandler> Mapper = new PropertyMapper<IxroVo.UI.Views.NoteEditor, NoteEditorHandler>( ViewMapper )
        {
            [nameof( Editor.Text )] = MapText,
            [nameof( Editor.CharacterSpacing )] = MapCharacterSpacing,
            [nameof( Editor.TextColor )] = MapTextColor,
            [nameof( Editor.Placeholder )] = MapPlaceholder,
            [nameof( Editor.PlaceholderColor )] = MapPlaceholderColor,
            [nameof( NoteEditor.MentionTextColor )] = MapMentionTextColor,
            [nameof( NoteEditor.InputAccessoryView )] = MapInputAccessoryView,
            [nameof( Editor.FontFamily )] = MapFont,
            [nameof( Editor.FontSize )] = MapFont,
        };

        /// <summary>
        /// True while the user is typing a mention query after "@"; cleared whenever mention mode
        /// ends, and each such exit also calls ClearMentions on the element.
        /// </summary>
        private bool _isMentioning = false;
        /// <summary>
        /// Index of the "@" that started the current mention; VirtualView_SelectMention replaces
        /// the text from here up to the caret.
        /// </summary>
        private int _mentionStart = 0;
        /// <summary>
        /// Created in GetPlatformView and attached to a frame layout when the editor reaches a
        /// window; removed again in DisconnectHandler.
        /// </summary>
        private AccessoryView _accessoryView = null;
        /// <summary>
        /// Created lazily on the first color mapping, so it captures the editor's TextColors as
        /// they are at that moment as the default to restore.
        /// </summary>
        private TextColorSwitcher _textColorSwitcher;
        private TextColorSwitcher _hintColorSwitcher;
        /// <summary>
        /// While true, UpdateElementTextValue does nothing, so text changes made by the handler
        /// itself are not written back to the element.
        /// </summary>
        private bool _isUpdatingControlText;
        /// <summary>
        /// A full-window frame added to the activity's decor view; it hosts the accessory view when
        /// the editor sits in a cover sheet.
        /// </summary>
        private FrameLayout _coverSheetFrameLayout;


        public NoteEditorHandler() : base( Mapper )
        {
        }


        protected override AppCompatEditText CreatePlatformView()
        {
            return GetPlatformView();
        }

        private static void MapFont( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapFont();
        }

        private static void MapInputAccessoryView( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapInputAccessoryView( view.InputAccessoryView );
        }

        private static void MapMentionTextColor( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapMentionTextColor( view.MentionTextColor );
        }

        private static void MapPlaceholderColor( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapPlaceholderColor( view.PlaceholderColor );
        }

        private static void MapPlaceholder( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapPlaceholder( view.Placeholder );
            handler?.PlatformMapCharacterSpacing( view.CharacterSpacing );
        }

        private static void MapText( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapText( view.Text );
            handler?.PlatformMapCharacterSpacing( view.CharacterSpacing );
        }

        private static void MapCharacterSpacing( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapCharacterSpacing( view.CharacterSpacing );
        }

        private static void MapTextColor( NoteEditorHandler handler, NoteEditor view )
        {
            handler?.PlatformMapTextColor( view.TextColor );
        }

        /// <summary>
        /// Builds the NoteEditText with no padding, no background, top-start gravity and multi-line
        /// input. It also subscribes to focus changes, window attachment and the element's
        /// SelectMention event, which DisconnectHandler unsubscribes.
        /// </summary>
        AppCompatEditText GetPlatformView()
        {
            var nativePadding = new Thickness( 0 );
            var editor = new NoteEditText( Context, this, MauiContext );

            editor.SetPadding( ( int ) nativePadding.Left, (int)nativePadding.Top, (int)nativePadding.Right, (int)nativePadding.Bottom );
            editor.Background = null;
            editor.Gravity = GravityFlags.Start | GravityFlags.Top;
            editor.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagImeMultiLine;

            editor.FocusChange += Control_FocusChange;

            // Starts hidden; Control_FocusChange makes it visible when the editor gains focus.
            _accessoryView = new AccessoryView( Context, MauiContext ) { Visibility = ViewStates.Invisible };

            ((View)editor).ViewAttachedToWindow += PlatformView_ViewAttachedToWindow;
            VirtualView.SelectMention += VirtualView_SelectMention;

            return editor;
        }

        public override void PlatformArrange( Microsoft.Maui.Graphics.Rect frame )
        {
            this.PrepareForTextViewArrange( frame );

            base.PlatformArrange( frame );
        }

        /// <summary>
        /// Expects the current activity to be MainActivity with a RootContentLayout. It subscribes
        /// to keyboard changes and adds a match-parent frame to the window's decor view before base
        /// wiring runs.
        /// </summary>
        protected override void ConnectHandler( AppCompatEditText platformView )
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity;
            var rootContentLayout = activity.RootLayout as RootContentLayout;

            rootContentLayout.OnKeyboardChange += RootContentLayout_OnKeyboardChange;

            var coverSheetFrameLayout = new FrameLayout( Context );
            coverSheetFrameLayout.LayoutParameters = new FrameLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent );
            ( activity.Window.DecorView as ViewGroup ).AddView( coverSheetFrameLayout );

            _coverSheetFrameLayout = coverSheetFrameLayout;

            base.ConnectHandler( platformView );
        }

        private void RootContentLayout_OnKeyboardChange( object sender, KeyboardChangeEventArgs e )
        {
            // Only in a cover sheet: the overlay frame gets bottom padding equal to the keyboard's
            // target height, so its bottom-gravity child sits above the keyboard.
            if ( VirtualView.IsInCoverSheet() )
            {
                _coverSheetFrameLayout.SetPadding( 0, 0, 0, e.ToHeight );
            }
        }

        /// <summary>
        /// Undoes ConnectHandler and GetPlatformView: the keyboard subscription, the overlay frame,
        /// the accessory view and the SelectMention handler.
        /// </summary>
        protected override void DisconnectHandler( AppCompatEditText platformView )
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity;
            var rootContentLayout = activity.RootLayout as RootContentLayout;

            rootContentLayout.OnKeyboardChange -= RootContentLayout_OnKeyboardChange;

            _coverSheetFrameLayout?.RemoveFromParent();
            _accessoryView?.RemoveFromParent();

            VirtualView.SelectMention -= VirtualView_SelectMention;

            base.DisconnectHandler( platformView );
        }
        
        void PlatformMapFont()
        {
        }

        void PlatformMapInputAccessoryView( Microsoft.Maui.Controls.VisualElement visualElement )
        {
            // A null element or disabled mentions leaves whatever the accessory view already
            // hosts.
            if (visualElement == null || !VirtualView.IsMentionEnabled)
            {
                return;
            }

            _accessoryView.Element = visualElement;
        }

        void PlatformMapMentionTextColor( Color color )
        {
        }

        /// <summary>
        /// Uses its own switcher and passes SetHintTextColor, so hint and text colors each keep
        /// their own default and last value.
        /// </summary>
        void PlatformMapPlaceholderColor( Color color )
        {
            if ( _hintColorSwitcher == null )
            {
                _hintColorSwitcher = new TextColorSwitcher( PlatformView.TextColors, true );
            }

            _hintColorSwitcher.UpdateTextColor( PlatformView, color, PlatformView.SetHintTextColor );
        }

        void PlatformMapPlaceholder( string placeholder )
        {
            if ( PlatformView.Hint != placeholder )
            {
                PlatformView.Hint = placeholder;
            }
        }

        void PlatformMapText( string elementText )
        {
            // When the element's text came from UpdateElementTextValue, it already equals the
            // control's HTML. Returning here keeps the text, the spans and the caret from being
            // rebuilt on every keystroke.
            if ( elementText == GetControlHtml() )
            {
                return;
            }

            var noteHelper = new NoteHelper();
            var (noteText, noteMentions) = noteHelper.ParseNoteHtml( elementText );

            // Setting Text fires the text watcher; the guard stops that plain-text state, which
            // has no spans yet, from being pushed back to the element.
            _isUpdatingControlText = true;
            PlatformView.Text = noteText;
            _isUpdatingControlText = false;

            foreach ( var mention in noteMentions )
            {
                var span = new MentionSpan( () => VirtualView.MentionTextColor )
                {
                    Identifier = mention.Identifier,
                    Name = mention.Name
                };

                // ExclusiveExclusive keeps text typed at either edge of a mention out of the span.
                PlatformView.EditableText.SetSpan( span, mention.Location, mention.Location + mention.Length, SpanTypes.ExclusiveExclusive );
            }

            // After every load from the element, the caret moves to the end of the text.
            PlatformView.SetSelection( PlatformView.Text.Length );
        }

        /// <summary>
        /// Worked example: a CharacterSpacing of 2 gives 2 × 0.0624 = 0.1248 em.
        /// </summary>
        void PlatformMapCharacterSpacing( double characterSpacing )
        {
            // Per the Android TextView.setLetterSpacing API docs, the float param is in 'ems', where 1ems is 16sp.
            PlatformView.LetterSpacing = (float)characterSpacing * 0.0624f;
        }

        void PlatformMapTextColor( Color color )
        {
            if ( _textColorSwitcher == null )
            {
                _textColorSwitcher = new TextColorSwitcher( PlatformView.TextColors, true );
            }

            _textColorSwitcher.UpdateTextColor( PlatformView, color );
        }

        /// <summary>
        /// First ends mention mode if the selection is non-empty, if the caret is at or before the
        /// "@", or if it is more than 15 characters past it. Then it widens the selection to cover
        /// whole any mention it overlaps. Example: a mention at 10–16 with the caret at 12 becomes
        /// the selection 10–16; a caret at 16 is left alone, so it can rest just after a mention.
        /// </summary>
        internal void SelectionChanged( int start, int length )
        {
            if ( _isMentioning )
            {
                if ( length > 0 )
                {
                    _isMentioning = false;
                    VirtualView.ClearMentions();
                }
                else if ( start <= _mentionStart )
                {
                    _isMentioning = false;
                    VirtualView.ClearMentions();
                }
                else if ( start - _mentionStart > 15 )
                {
                    _isMentioning = false;
                    VirtualView.ClearMentions();
                }
            }

            int newStart = start;
            int newEnd = start + length;

            var spans = PlatformView.EditableText.GetSpans( start, start + length, Java.Lang.Class.FromType( typeof( MentionSpan ) ) );
            foreach ( MentionSpan span in spans )
            {
                var spanStart = PlatformView.EditableText.GetSpanStart( span );
                var spanEnd = PlatformView.EditableText.GetSpanEnd( span );

                // Spans that only touch the selection at an edge do not widen it.
                if ( newEnd != spanStart && newStart != spanEnd )
                {
                    newStart = Math.Min( newStart, spanStart );
                    newEnd = Math.Max( newEnd, spanEnd );
                }
            }

            if ( newStart != start || newEnd != start + length )
            {
                // Posted, so the new selection is not set from inside the OnSelectionChanged call
                // that reported the old one.
                PlatformView.Post( () => PlatformView.SetSelection( newStart, newEnd ) );
            }
        }

        /// <summary>
        /// Collects every MentionSpan's current offsets, identifier and name, and lets NoteHelper
        /// merge them with the plain text into HTML. This is the inverse of the ParseNoteHtml step
        /// in PlatformMapText.
        /// </summary>
        string GetControlHtml()
        {
            var noteHelper = new NoteHelper();
            var mentions = new List<MentionReference>();
            var spans = PlatformView.EditableText.GetSpans( 0, PlatformView.EditableText.Length(), Java.Lang.Class.FromType( typeof( MentionSpan ) ) );

            foreach ( MentionSpan span in spans.Cast<MentionSpan>() )
            {
                var spanStart = PlatformView.EditableText.GetSpanStart( span );
                var spanEnd = PlatformView.EditableText.GetSpanEnd( span );

                mentions.Add( new MentionReference
                {
                    Location = spanStart,
                    Length = spanEnd - spanStart,
                    Identifier = span.Identifier,
                    Name = span.Name
                } );
            }

            return noteHelper.GetMentionHtml( PlatformView.Text, mentions );
        }

        /// <summary>
        /// Runs after every edit, in two passes over one span array. The first pass deletes flagged
        /// mentions along with their text. The second pass makes each remaining span cover exactly
        /// "@" plus Name. Example for "Ann": a span of 5 characters is cut back to 4. A span of 3
        /// is stretched back to 4 only if the text after its start still reads "Ann"; otherwise the
        /// span is dropped and the text stays plain.
        /// </summary>
        void FixMentionSpans()
        {
            var spans = PlatformView.EditableText.GetSpans( 0, PlatformView.EditableText.Length(), Java.Lang.Class.FromType( typeof( MentionSpan ) ) );

            foreach ( MentionSpan spanToDelete in spans.Cast<MentionSpan>() )
            {
                if ( spanToDelete.IsDeletePending )
                {
                    var spanStart = PlatformView.EditableText.GetSpanStart( spanToDelete );
                    var spanEnd = PlatformView.EditableText.GetSpanEnd( spanToDelete );

                    PlatformView.EditableText.RemoveSpan( spanToDelete );
                    PlatformView.EditableText.Replace( spanStart, spanEnd, "" );
                }
            }

            foreach ( MentionSpan span in spans.Cast<MentionSpan>() )
            {
                var spanStart = PlatformView.EditableText.GetSpanStart( span );
                var spanEnd = PlatformView.EditableText.GetSpanEnd( span );

                if ( spanStart < 0 )
                {
                    // Spans removed in the first pass are no longer attached and report a start of
                    // -1.
                    continue;
                }

                if ( spanEnd - spanStart > span.Name.Length + 1 )
                {
                    PlatformView.EditableText.SetSpan( span, spanStart, spanStart + span.Name.Length + 1, SpanTypes.ExclusiveExclusive );
                }
                else if ( spanEnd - spanStart < span.Name.Length + 1 )
                {
                    // The length test keeps Substring within the text before the name is compared.
                    if ( PlatformView.Text.Length >= spanStart + span.Name.Length + 1 && PlatformView.Text.Substring( spanStart + 1, span.Name.Length ) == span.Name )
                    {
                        PlatformView.EditableText.SetSpan( span, spanStart, spanStart + span.Name.Length + 1, SpanTypes.ExclusiveExclusive );
                    }
                    else
                    {
                        PlatformView.EditableText.RemoveSpan( span );
                    }
                }
            }
        }

        void MarkMentionsInRangeForDeletion( int start, int end )
        {
            var spans = PlatformView.EditableText.GetSpans( start, end, Java.Lang.Class.FromType( typeof( MentionSpan ) ) );

            foreach ( MentionSpan span in spans.Cast<MentionSpan>() )
            {
                var spanStart = PlatformView.EditableText.GetSpanStart( span );
                var spanEnd = PlatformView.EditableText.GetSpanEnd( span );

                if ( start != end || ( start != spanStart && end != spanEnd ) )
                {
                    span.IsDeletePending = true;
                }
            }
        }

        private void VirtualView_SelectMention( object sender, MentionSource mention )
        {
            var span = new MentionSpan( () => VirtualView.MentionTextColor )
            {
                Identifier = mention.Identifier,
                Name = mention.Name
            };

            _isUpdatingControlText = true;
            PlatformView.EditableText.Replace( _mentionStart, PlatformView.SelectionStart, "@" + mention.Name + " " );
            PlatformView.EditableText.SetSpan( span, _mentionStart, _mentionStart + mention.Name.Length + 1, SpanTypes.ExclusiveExclusive );
            _isUpdatingControlText = false;

            UpdateElementTextValue();

            _isMentioning = false;
            VirtualView.ClearMentions();
        }

        /// <summary>
        /// Re-parents the accessory view each time the editor is attached to a window. It walks up
        /// to the first ancestor whose exact type is RootContentLayout and uses the FrameLayout
        /// holding that layout's ContentView. In a cover sheet it falls back to the overlay frame;
        /// with neither, the view stays unattached.
        /// </summary>
        private void PlatformView_ViewAttachedToWindow( object sender, View.ViewAttachedToWindowEventArgs e )
        {
            if ( _accessoryView != null && _accessoryView.Parent != null )
            {
                _accessoryView.RemoveFromParent();
            }

            FrameLayout parentFrameLayout = null;

            //
            // Walk up the parent tree until we find the RootContentLayout, which is
            // what we know we want. Then use the ContentView that is part of that
            // layout to find the parent frame layout.
            //
            var testView = PlatformView.Parent;
            while ( testView != null )
            {
                if ( testView.GetType() == typeof( RootContentLayout ) )
                {
                    parentFrameLayout = ( testView as RootContentLayout ).ContentView.Parent as FrameLayout;
                    break;
                }

                testView = testView.Parent;
            }

            if ( parentFrameLayout == null && VirtualView.IsInCoverSheet() )
            {
                parentFrameLayout = _coverSheetFrameLayout;
            }

            if ( parentFrameLayout != null )
            {
                parentFrameLayout.AddView( _accessoryView, new FrameLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent ) );
            }
        }

        /// <summary>
        /// Losing focus ends mention mode. Gaining focus shows the accessory view and fades it from
        /// 0 to 1 over 200 ms; losing focus makes it invisible at once.
        /// </summary>
        private void Control_FocusChange( object sender, View.FocusChangeEventArgs e )
        {
            if ( e.HasFocus == false )
            {
                if ( _isMentioning )
                {
                    _isMentioning = false;
                    VirtualView.ClearMentions();
                }
            }

            _accessoryView.Alpha = e.HasFocus ? 0 : 1;
            _accessoryView.Visibility = e.HasFocus ? ViewStates.Visible : ViewStates.Invisible;
            _accessoryView.Animate().Alpha( e.HasFocus ? 1 : 0 ).SetDuration( 200 );
        }

        public void BeforeTextChanged( Java.Lang.ICharSequence s, int start, int count, int after )
        {
            // Uses the editor's selection rather than the callback's range, so the flags match
            // what the user had selected when the edit began.
            MarkMentionsInRangeForDeletion( PlatformView.SelectionStart, PlatformView.SelectionEnd );
        }

        public void OnTextChanged( Java.Lang.ICharSequence s, int start, int before, int count )
        {
            // In mention mode, the caret must stay after the "@". The characters between them are
            // scanned right to left, and anything that is neither a letter nor whitespace ends the
            // mode; otherwise that text becomes the query. Example: "@Jo" with _mentionStart 0 and
            // the caret at 3 checks indexes 2 and 1, then calls ShowMentions("Jo").
            if ( _isMentioning )
            {
                if ( PlatformView.SelectionStart > _mentionStart )
                {
                    var fullText = PlatformView.Text;

                    for ( var i = PlatformView.SelectionStart - 1; i > _mentionStart; i-- )
                    {
                        if ( !char.IsLetter( fullText[i] ) && !char.IsWhiteSpace( fullText[i] ) )
                        {
                            _isMentioning = false;
                            VirtualView.ClearMentions();
                            break;
                        }
                    }

                    if ( _isMentioning )
                    {
                        VirtualView.ShowMentions( fullText.Substring( _mentionStart + 1, PlatformView.SelectionStart - _mentionStart - 1 ) );
                    }
                }
                else
                {
                    _isMentioning = false;
                    VirtualView.ClearMentions();
                }
            }
            else
            {
                // Outside mention mode, only insertions that are exactly "@" or end in " @" start
                // a mention, with the "@" assumed to sit just before the caret.
                var newText = s.ToString().Substring( start, count );
                if ( newText == "@" || newText.EndsWith( " @" ) )
                {
                    _isMentioning = true;
                    _mentionStart = PlatformView.SelectionStart - 1;

                    VirtualView.ShowMentions( "" );
                }
            }
        }

        public void AfterTextChanged( IEditable s )
        {
            // Spans are corrected first so the HTML built next reflects the fixed ranges.
            FixMentionSpans();
            UpdateElementTextValue();
        }

        /// <summary>
        /// Writes only when the HTML differs. The resulting Text mapping then returns early in
        /// PlatformMapText because the HTML already matches.
        /// </summary>
        void UpdateElementTextValue()
        {
            if (_isUpdatingControlText)
            {
                return;
            }
            var controlHtml = GetControlHtml();

            if ( VirtualView.Text != controlHtml )
            {
                VirtualView.SetValueFromRenderer(Microsoft.Maui.Controls.Editor.TextProperty, controlHtml);
            }
        }

        /// <summary>
        /// The EditText acts as its own text watcher and forwards selection and text callbacks to
        /// the handler. Holding the handler weakly means the view does not keep it alive; once the
        /// handler is collected, callbacks are dropped.
        /// </summary>
        class NoteEditText : AppCompatEditText, ITextWatcher
        {
            private readonly WeakReference<NoteEditorHandler> _handler;

            public NoteEditText( Context context, NoteEditorHandler handler, IMauiContext mauiContext ) : base( context )
            {
                _handler = new WeakReference<NoteEditorHandler>( handler );

                AddTextChangedListener( this );
            }

            protected override void OnSelectionChanged( int selStart, int selEnd )
            {
                base.OnSelectionChanged( selStart, selEnd );

                if ( _handler != null && _handler.TryGetTarget( out var handler ) )
                {
                    // Converts the end offset to a length for SelectionChanged.
                    handler.SelectionChanged( selStart, selEnd - selStart );
                }
            }

            public void BeforeTextChanged( Java.Lang.ICharSequence s, int start, int count, int after )
            {
                if ( _handler != null && _handler.TryGetTarget( out var handler ) )
                {
                    handler.BeforeTextChanged( s, start, count, after );
                }
            }

            public void OnTextChanged( Java.Lang.ICharSequence s, int start, int before, int count )
            {
                if ( _handler != null && _handler.TryGetTarget( out var handler ) )
                {
                    handler.OnTextChanged( s, start, before, count );
                }
            }

            public void AfterTextChanged( IEditable s )
            {
                if ( _handler != null && _handler.TryGetTarget( out var handler ) )
                {
                    handler.AfterTextChanged( s );
                }
            }
        }

        /// <summary>
        /// Hosts one MAUI element's platform view at the full offered width and at the element's
        /// desired height, laid out with bottom gravity in a FrameLayout parent.
        /// </summary>
        private class AccessoryView : ViewGroup
        {
            VisualElement _element;
            private IMauiContext _mauiContext;

            public VisualElement Element
            {
                get => _element;
                set
                {
                    // The previous element is unsubscribed and its views cleared first, so only
                    // the current element triggers relayout.
                    if ( _element != null )
                    {
                        _element.MeasureInvalidated -= ElementMeasureInvalidated;
                        RemoveAllViews();
                    }

                    _element = value;

                    if ( _element != null )
                    {
                        try
                        {
                            AddView( _element.ToPlatform( _mauiContext ) );
                        }
                        catch ( Exception )
                        {

                        }

                        _element.MeasureInvalidated += ElementMeasureInvalidated;
                    }

                    Invalidate();
                }
            }

            public AccessoryView( Context context, IMauiContext mauiContext ) : base( context )
            {
                _mauiContext = mauiContext;
            }

            private void ElementMeasureInvalidated( object sender, EventArgs e )
            {
                // A size change inside the hosted element causes this view to be remeasured.
                RequestLayout();
            }

            public override void OnDescendantInvalidated( View? child, View? target )
            {
                base.OnDescendantInvalidated( child, target );
            }

            protected override void OnMeasure( int widthMeasureSpec, int heightMeasureSpec )
            {
                // With no element, or a hidden one, the view collapses to zero height.
                if ( Element == null || Element.IsVisible == false )
                {
                    LayoutParameters = new FrameLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, 0, GravityFlags.Bottom );
                    SetMeasuredDimension( 0, 0 );
                    return;
                }

                // Pixels are converted to device-independent units for MAUI and back. Example at
                // density 2: 720 px becomes a 360-unit width constraint, and a desired height of
                // 44 becomes 88 px.
                var width = MeasureSpec.GetSize( widthMeasureSpec );
                var constraintWidth = MeasureSpec.GetMode( widthMeasureSpec ) == MeasureSpecMode.Unspecified
                  ? double.PositiveInfinity
                  : Context.FromPixels( width );

                ( ( IView ) Element ).Measure( constraintWidth, double.PositiveInfinity );

                var height = ( int ) Context.ToPixels( Element.DesiredSize.Height );

                // Assigning LayoutParameters requests another layout, so they are replaced only
                // when the height changes.
                if ( LayoutParameters.Height != height )
                {
                    LayoutParameters = new FrameLayout.LayoutParams( width, height, GravityFlags.Bottom );
                }

                SetMeasuredDimension( width, height );
            }

            protected override void OnLayout( bool changed, int left, int top, int right, int bottom )
            {
                if ( Element == null )
                {
                    return;
                }

                ( ( IView ) Element ).Arrange( new Microsoft.Maui.Graphics.Rect( 0, 0, Context.FromPixels( Width ), Context.FromPixels( Height ) ) );
            }
        }

        /// <summary>
        /// Remembers the editor's original ColorStateList and the last color applied, and skips
        /// repeated values. A default color restores the original list, and setColor lets the same
        /// logic drive the hint color.
        /// </summary>
        internal class TextColorSwitcher
        {
            private readonly ColorStateList _defaultTextColors;
            private readonly bool _useLegacyColorManagement;

            private Color _currentTextColor;

            public TextColorSwitcher( ColorStateList textColors, bool useLegacyColorManagement = true )
            {
                _defaultTextColors = textColors;
                _useLegacyColorManagement = useLegacyColorManagement;
            }

            public void UpdateTextColor( TextView control, Color color, Action<ColorStateList> setColor = null )
            {
                if ( color == _currentTextColor )
                {
                    return;
                }

                if ( setColor == null )
                {
                    setColor = control.SetTextColor;
                }

                _currentTextColor = color;

                if ( color.IsDefault() )
                {
                    setColor( _defaultTextColors );

                    return;
                }

                if ( _useLegacyColorManagement )
                {
                    // Pre-Lollipop, a TextView's textColor attribute does *not* implicitly set the ColorStateList's 
                    // default color; also, the TextView's current textColors *will* contain a state_enabled attribute.
                    // So to make our explicitly-set TextView color change sticky in the face of focus and disabled state
                    // changes, we need to ensure that the ColorStateList we're setting contains a default attr set, 
                    // inheriting the enabled state attribute from the current TextColors.
                    var enabledColors = _defaultTextColors.GetColorForState( s_colorStates[1], color.ToPlatform() );
                    // Entry 0 (enabled) gets the new color; entry 1 (not enabled) keeps the color
                    // the original list had for that state, or the new color when the original has
                    // none.
                    setColor( new ColorStateList( s_colorStates, new[] { color.ToPlatform().ToArgb(), enabledColors } ) );
                }
                else
                {
                    // On Lollipop+, the TextColor attribute is doing double duty and setting *both* datail layers of
                    // the ColorStateList, so we can simply set the new default color on top of the existing attrs.
                    var androidColor = (int)color.ToPlatform().ToArgb();
                    setColor( new ColorStateList( s_colorStates, new[] { (int)androidColor, (int)androidColor } ) );
                }
            }

            /// <summary>
            /// Row 0 matches the enabled state and row 1, through the negated attribute, matches
            /// the not-enabled state; Android uses the first row that matches.
            /// </summary>
            private static readonly int[][] s_colorStates = new[] { new[] {
                    Android.Resource.Attribute.StateEnabled
                }, new[] {
                     -Android.Resource.Attribute.StateEnabled
                } };
        }
    }
}
