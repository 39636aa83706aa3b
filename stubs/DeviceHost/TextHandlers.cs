// Stands in for MAUI's platform handlers (the renderer on the phone): handlers without a platform
// view, so the app's elements get a Handler and a MauiContext, and navigation completes, as on the phone;
// and the note editor's handler, standing in for the phone's (Handlers/NoteEditorHandler.cs).

using System.Reflection;
using Microsoft.Maui.Handlers;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The handler of a page or a view.
    /// </summary>
    public sealed class TextViewHandler : ViewHandler<IView, object>
    {
        private static readonly CommandMapper<IView, TextViewHandler> Commands = new CommandMapper<IView, TextViewHandler>
        {
            // A navigation page's stack change is shown on the UI thread's next turn, as the phone's
            // fragment transaction finishes after the request (so a page may navigate while it appears).
            [nameof( IStackNavigation.RequestNavigation )] = ( handler, view, request ) =>
                IxroVo.Stubs.Device.DeviceDispatcher.Current.Dispatch( () => ( ( IStackNavigation ) view ).NavigationFinished( ( ( NavigationRequest ) request ).NavigationStack ) )
        };

        /// <summary>
        /// Creates the handler.
        /// </summary>
        public TextViewHandler()
            : base( new PropertyMapper<IView, TextViewHandler>(), Commands )
        {
        }

        /// <inheritdoc/>
        protected override object CreatePlatformView() => new object();
    }

    /// <summary>
    /// The handler of the application and of its window.
    /// </summary>
    public sealed class TextElementHandler : ElementHandler<IElement, object>
    {
        /// <summary>
        /// Creates the handler.
        /// </summary>
        public TextElementHandler()
            : base( new PropertyMapper<IElement, TextElementHandler>() )
        {
        }

        /// <inheritdoc/>
        protected override object CreatePlatformElement() => new object();
    }

    /// <summary>
    /// The handler of a note editor. It stands in for the phone's NoteEditorHandler (Handlers/NoteEditorHandler.cs,
    /// Android only): it keeps the note's plain text and its mentions as the phone's text box does, finds an "@name"
    /// being typed (the caret is at the end of the typed text here), asks the editor for the matching people, gives
    /// the editor's list of them (its input accessory view) to the screen, and puts the one chosen into the note as
    /// a mention, the editor's text being the note's HTML.
    /// </summary>
    public sealed class TextNoteEditorHandler : ViewHandler<NoteEditor, object>
    {
        private static readonly PropertyInfo AccessoryProperty = typeof( NoteEditor ).GetProperty( "InputAccessoryView", BindingFlags.Instance | BindingFlags.NonPublic );

        private static readonly MethodInfo AddSelectMention = typeof( NoteEditor ).GetEvent( "SelectMention", BindingFlags.Instance | BindingFlags.NonPublic ).GetAddMethod( true );

        private static readonly PropertyMapper<NoteEditor, TextNoteEditorHandler> Mapper = new PropertyMapper<NoteEditor, TextNoteEditorHandler>
        {
            [nameof( Editor.Text )] = ( handler, view ) => handler.MapText()
        };

        private string _text = string.Empty;
        private List<MentionReference> _mentions = new List<MentionReference>();
        private int _mentionStart = -1;

        /// <summary>
        /// Creates the handler.
        /// </summary>
        public TextNoteEditorHandler()
            : base( Mapper )
        {
        }

        /// <summary>
        /// Gets the list of people to mention shown below the editor, when the editor takes mentions.
        /// </summary>
        public View AccessoryView => VirtualView?.IsMentionEnabled == true ? ( View ) AccessoryProperty.GetValue( VirtualView ) : null;

        /// <inheritdoc/>
        protected override object CreatePlatformView() => new object();

        /// <inheritdoc/>
        protected override void ConnectHandler( object platformView )
        {
            base.ConnectHandler( platformView );
            AddSelectMention.Invoke( VirtualView, new object[] { new EventHandler<MentionSource>( SelectMention ) } );
        }

        /// <summary>
        /// The editor's text changed: unless it is the note this handler made, it is read as the phone's text box
        /// reads it, and an "@" at the start or after a space, followed by letters and spaces only, at most 15
        /// characters before the caret and not part of a mention, starts a search for the people to mention.
        /// </summary>
        private void MapText()
        {
            if ( VirtualView.Text == new NoteHelper().GetMentionHtml( _text, _mentions ) )
            {
                return;
            }

            (_text, _mentions) = new NoteHelper().ParseNoteHtml( VirtualView.Text ?? string.Empty );
            var at = _text.LastIndexOf( '@' );
            var typing = at >= 0 && ( at == 0 || char.IsWhiteSpace( _text[at - 1] ) ) && _text.Length - at <= 15
                && _text.Skip( at + 1 ).All( c => char.IsLetter( c ) || char.IsWhiteSpace( c ) ) && !_mentions.Any( m => m.Location <= at && at < m.Location + m.Length );
            _mentionStart = typing ? at : -1;

            if ( typing )
            {
                VirtualView.ShowMentions( _text.Substring( at + 1 ) );
            }
            else
            {
                VirtualView.ClearMentions();
            }
        }

        /// <summary>
        /// Replaces the "@" and the name typed so far with "@Name " and marks "@Name" as the mention.
        /// </summary>
        private void SelectMention( object sender, MentionSource mention )
        {
            if ( _mentionStart < 0 )
            {
                return;
            }

            _text = _text.Substring( 0, _mentionStart ) + "@" + mention.Name + " ";
            _mentions.Add( new MentionReference { Location = _mentionStart, Length = mention.Name.Length + 1, Identifier = mention.Identifier, Name = mention.Name } );
            _mentionStart = -1;

            VirtualView.SetValueFromRenderer( Editor.TextProperty, new NoteHelper().GetMentionHtml( _text, _mentions ) );
            VirtualView.ClearMentions();
        }
    }
}
