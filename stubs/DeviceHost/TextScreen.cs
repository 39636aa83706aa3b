// Stands in for the phone's screen and touch input: MAUI has no renderer here, so the screen is
// text. It prints what is on top (an alert, a popup, or the shell's current page) with every
// actionable item numbered, carries out tap / type / pick / back on those items, and scrolls the
// lists shown to their top or end. Walking the page also gives each shown element a handler, as
// the renderer does on the phone.

using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Internals;
using Mopups.Pages;
using Mopups.Services;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The text screen of the device host.
    /// </summary>
    public sealed class TextScreen
    {
        private static readonly MethodInfo SendTapped = typeof( TapGestureRecognizer ).GetMethod( "SendTapped", BindingFlags.Instance | BindingFlags.NonPublic );

        private readonly IMauiContext _context;
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> _listCells = new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();
        private readonly List<Item> _items = new List<Item>();
        private readonly List<Action<bool>> _lists = new List<Action<bool>>();
        private StringBuilder _text;
        private int _attached;

        /// <summary>
        /// Creates the screen for the window's elements.
        /// </summary>
        public TextScreen( IMauiContext context )
        {
            _context = context;
        }

        /// <summary>
        /// Gets or sets the window shown.
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// Gets the notifications in the phone's notification shade, drawn above everything: tapping one takes it
        /// away and opens it.
        /// </summary>
        public List<(string Text, Action Open)> Notifications { get; } = new List<(string Text, Action Open)>();

        /// <summary>
        /// Draws the screen: returns its text and how many elements got a handler now. Call on the UI thread.
        /// </summary>
        public (string Text, int Attached) Draw()
        {
            _items.Clear();
            _lists.Clear();
            _text = new StringBuilder();
            _attached = 0;
            Notifications.ForEach( n => Action( 0, $"notification: {n.Text}", () => { Notifications.Remove( n ); n.Open(); } ) );

            if ( _dialogs.Count > 0 )
            {
                DrawDialog( _dialogs[^1] );
            }
            else if ( Window?.Page != null )
            {
                Attach( Window.Page );
                var modal = Window.Navigation.ModalStack.LastOrDefault();
                Attach( modal );

                // Mopups shows its popups over the pages and their modal pages.
                var popup = MopupService.Instance.PopupStack.LastOrDefault();
                Attach( popup );
                if ( popup != null )
                {
                    Line( 0, "=== popup ===" );
                    if ( popup.CloseWhenBackgroundIsClicked )
                    {
                        Action( 0, "(tap outside the popup)", () => _ = popup.SendBackgroundClick() );
                    }

                    Walk( popup.Content, 2 );
                }
                else
                {
                    DrawPage( modal ?? Window.Page );
                }
            }

            return (_text.ToString(), _attached);
        }

        /// <summary>
        /// Carries out a command on item N: tap, type (text), pick (choice). Call on the UI thread.
        /// </summary>
        public string Act( string verb, int number, string argument )
        {
            if ( number < 1 || number > _items.Count )
            {
                return $"there is no item {number}";
            }

            var item = _items[number - 1];
            var act = verb == "tap" ? item.Tap : item.Type;

            if ( act == null )
            {
                return $"item {number} does not take {verb}";
            }

            try
            {
                act( argument );
                return null;
            }
            catch ( Exception ex )
            {
                // On the phone an exception in a touch handler ends the app; here it is shown.
                return $"item {number}: {ex}";
            }
        }

        /// <summary>
        /// Scrolls the lists on screen to their top (or their end), as a finger does: their rows come into view one
        /// after another and the lists tell that they scrolled. Call on the UI thread.
        /// </summary>
        public string Scroll( bool up )
        {
            if ( _lists.Count == 0 )
            {
                return "there is no list to scroll";
            }

            _lists.ToList().ForEach( scroll => scroll( up ) );
            return null;
        }

        /// <summary>
        /// The phone's back button. Call on the UI thread.
        /// </summary>
        public string Back()
        {
            if ( _dialogs.Count > 0 )
            {
                _dialogs[^1].Close( null );
                return null;
            }

            if ( Window == null )
            {
                return "(the app has not started)";
            }

            if ( MopupService.Instance.PopupStack.LastOrDefault() is PopupPage popup )
            {
                if ( !popup.SendBackButtonPressed() )
                {
                    _ = MopupService.Instance.RemovePageAsync( popup );
                }

                return null;
            }

            return ( ( IWindow ) Window ).BackButtonClicked() ? null : "(at the first page: the phone would close the app)";
        }

        /// <summary>
        /// Shows an alert and waits for its answer (DisplayAlert).
        /// </summary>
        public Task<bool> Alert( Page page, AlertArguments args )
        {
            var done = new TaskCompletionSource<bool>();
            var buttons = new List<(string, object)> { (args.Accept, true), (args.Cancel, false) };
            _dialogs.Add( new Dialog( args.Title, args.Message, buttons.Where( b => b.Item1 != null ).ToList(), r => done.TrySetResult( r is true ), this ) );
            return done.Task;
        }

        /// <summary>
        /// Shows an action sheet and waits for the chosen button (DisplayActionSheet).
        /// </summary>
        public Task<string> ActionSheet( Page page, ActionSheetArguments args )
        {
            var done = new TaskCompletionSource<string>();
            var buttons = new[] { args.Destruction }.Concat( args.Buttons ?? Enumerable.Empty<string>() ).Append( args.Cancel )
                .Where( b => b != null ).Select( b => (b, ( object ) b) ).ToList();
            _dialogs.Add( new Dialog( args.Title, null, buttons, r => done.TrySetResult( ( string ) r ?? args.Cancel ), this ) );
            return done.Task;
        }

        /// <summary>
        /// Shows a prompt and waits for the typed text (DisplayPromptAsync).
        /// </summary>
        public Task<string> Prompt( Page page, PromptArguments args )
        {
            var done = new TaskCompletionSource<string>();
            // The prompt uses only its title, message, initial text, placeholder and its two
            // buttons. Its maximum length and keyboard are ignored, so any text of any length is
            // taken. The phone's prompt limits the entry to MaxLength.
            var dialog = new Dialog( args.Title, args.Message, new List<(string, object)>(), r => done.TrySetResult( ( string ) r ), this ) { Input = args.InitialValue ?? string.Empty, Placeholder = args.Placeholder };
            dialog.Buttons.Add( (args.Accept, dialog) );
            dialog.Buttons.Add( (args.Cancel, null) );
            _dialogs.Add( dialog );
            return done.Task;
        }

        private void DrawDialog( Dialog dialog )
        {
            Line( 0, $"=== {dialog.Title} ===" );
            if ( !string.IsNullOrEmpty( dialog.Message ) )
            {
                Line( 2, dialog.Message );
            }

            if ( dialog.Input != null )
            {
                Action( 2, $"entry \"{dialog.Placeholder}\": {dialog.Input}", null, text => dialog.Input = text );
            }

            foreach ( var (label, result) in dialog.Buttons )
            {
                Action( 2, $"[ {label} ]", () => dialog.Close( result is Dialog d ? d.Input : result ) );
            }
        }

        private void DrawPage( Page page )
        {
            var toolbar = new List<ToolbarItem>();
            var back = false;
            View titleView = null;

            while ( true )
            {
                Attach( page );
                toolbar.AddRange( page.ToolbarItems );

                if ( page is NavigationPage navigation )
                {
                    back |= navigation.Navigation.NavigationStack.Count > 1;
                    titleView = NavigationPage.GetTitleView( navigation.CurrentPage ) ?? titleView;
                    page = navigation.CurrentPage;
                }
                else if ( page is TabbedPage tabbed )
                {
                    var tabs = tabbed.Children.ToList();
                    Line( 0, "tabs:" );
                    foreach ( var tab in tabs )
                    {
                        Action( 2, tab == tabbed.CurrentPage ? $"*{tab.Title}*" : tab.Title, () => tabbed.CurrentPage = tab );
                    }

                    page = tabbed.CurrentPage;
                }
                else if ( page is FlyoutPage flyout )
                {
                    Action( 0, flyout.IsPresented ? "(close menu)" : "(menu)", () => flyout.IsPresented = !flyout.IsPresented );
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else
                {
                    break;
                }

                if ( page == null )
                {
                    return;
                }
            }

            Line( 0, $"=== {page.Title} ===" + ( back ? "   (back: previous page)" : string.Empty ) );

            if ( titleView != null )
            {
                Walk( titleView, 2 );
            }

            foreach ( var tool in toolbar.Where( t => t.IsEnabled ) )
            {
                Action( 0, $"toolbar: {tool.Text ?? Source( tool.IconImageSource )}", () => ( ( IMenuElement ) tool ).Clicked() );
            }

            if ( page is ContentPage content )
            {
                // The phone gives the page's content the screen's size (the text screen lays out nothing else).
                if ( content.Content is { Width: < 0 } view )
                {
                    var display = DeviceDisplay.Current.MainDisplayInfo;
                    var screen = new Rect( 0, 0, display.Width / display.Density, display.Height / display.Density );
                    ( ( IView ) view ).Measure( screen.Width, screen.Height );
                    ( ( IView ) view ).Arrange( screen );
                }

                Walk( content.Content, 2 );
            }
        }

        private void Walk( Element element, int indent )
        {
            if ( element == null || element is VisualElement { IsVisible: false } )
            {
                return;
            }

            Attach( element );

            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();

            if ( taps?.Count > 0 && element is not Button )
            {
                Group( indent, () => taps.ForEach( t => SendTapped.Invoke( t, new object[] { view, null } ) ), () => Draw( element, indent + 4 ), null, $"({element.GetType().Name})" );
            }
            else
            {
                Draw( element, indent );
            }
        }

        private void Draw( Element element, int indent )
        {
            switch ( element )
            {
                case IxroVo.Cms.Icon icon:
                    Line( indent, $"icon: {icon.IconClass}" );
                    return;

                case IxroVo.UI.Views.DotsView dots:
                    Line( indent, dots.Dots?.Count > 0 ? $"dots: {dots.Dots.Count}" : null );
                    return;

                case IxroVo.Cms.PersonPicker person:
                    Action( indent, $"person: {person.SelectedPerson?.FullName ?? person.Placeholder}", () => ( ( System.Windows.Input.ICommand ) typeof( IxroVo.Cms.PersonPicker ).GetProperty( "PersonSelectedCommand", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( person ) ).Execute( null ) );
                    return;

                case Label label:
                    Line( indent, label.FormattedText?.ToString() ?? label.Text );
                    foreach ( var span in label.FormattedText?.Spans.Where( s => s.GestureRecognizers.Count > 0 ) ?? Enumerable.Empty<Span>() )
                    {
                        Action( indent, $"link: {span.Text}", () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach( t => SendTapped.Invoke( t, new object[] { label, null } ) ) );
                    }

                    return;

                case Button button:
                    Action( indent, $"[ {button.Text ?? Source( button.ImageSource )} ]", () => Click( button ) );
                    return;

                case ImageButton imageButton:
                    Action( indent, $"[ image {Source( imageButton.Source )} ]", () => Click( imageButton ) );
                    return;

                case Entry entry:
                    Action( indent, $"entry \"{entry.Placeholder}\": {( entry.IsPassword ? new string( '*', entry.Text?.Length ?? 0 ) : entry.Text )}", null, text => Type( entry, text, () => ( ( IEntry ) entry ).Completed() ) );
                    return;

                case Editor editor:
                    Action( indent, $"editor \"{editor.Placeholder}\": {editor.Text}", null, text => Type( editor, text, () => ( ( IEditor ) editor ).Completed() ) );
                    Walk( ( editor.Handler as TextNoteEditorHandler )?.AccessoryView, indent + 2 );
                    return;

                case SearchBar search:
                    Action( indent, $"search \"{search.Placeholder}\": {search.Text}", null, text => Type( search, text, () => ( ( ISearchBar ) search ).SearchButtonPressed() ) );
                    return;

                case Switch toggle:
                    Action( indent, $"switch: {( toggle.IsToggled ? "on" : "off" )}", () => toggle.IsToggled = !toggle.IsToggled );
                    return;

                case CheckBox check:
                    Action( indent, $"checkbox: {( check.IsChecked ? "[x]" : "[ ]" )}", () => check.IsChecked = !check.IsChecked );
                    return;

                case RadioButton radio:
                    Action( indent, $"{( radio.IsChecked ? "(o)" : "( )" )} {radio.Content}", () => radio.IsChecked = true );
                    return;

                case Picker picker:
                    var choices = picker.Items.ToList();
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex] : null;
                    Action( indent, $"picker \"{picker.Title}\": {chosen}   (choices: {string.Join( " | ", choices )})", null, choice =>
                    {
                        var index = choices.FindIndex( c => string.Equals( c, choice, StringComparison.OrdinalIgnoreCase ) );
                        picker.SelectedIndex = index >= 0 ? index : int.Parse( choice ) - 1;
                    } );
                    return;

                case DatePicker date:
                    Action( indent, $"date: {date.Date:yyyy-MM-dd}", null, text => date.Date = DateTime.Parse( text ) );
                    return;

                case TimePicker time:
                    Action( indent, $"time: {time.Time:hh\\:mm}", null, text => time.Time = TimeSpan.Parse( text ) );
                    return;

                case Slider slider:
                    Action( indent, $"slider: {slider.Value} ({slider.Minimum} to {slider.Maximum})", null, text => slider.Value = double.Parse( text ) );
                    return;

                case Stepper stepper:
                    Action( indent, $"stepper: {stepper.Value}", null, text => stepper.Value = double.Parse( text ) );
                    return;

                case Image image:
                    Line( indent, image.Source == null ? null : $"image: {Source( image.Source )}" );
                    return;

                case ActivityIndicator busy:
                    Line( indent, busy.IsRunning ? "(loading...)" : null );
                    return;

                case ProgressBar progress:
                    Line( indent, $"progress: {progress.Progress:P0}" );
                    return;

                case IxroVo.Cms.MediaProgressBar bar:
                    Line( indent, $"progress: {bar.Position} of {bar.Duration}" );
                    return;

                case IxroVo.Cms.Image picture:
                    Line( indent, $"image: {( picture.Source?.StartsWith( "data:" ) == true ? "(data)" : picture.Source )}" );
                    return;

                case IxroVo.Cms.QRCode code:
                    Line( indent, $"qr code: {code.Content}" );
                    return;

                case CommunityToolkit.Maui.Views.MediaElement media:
                    Line( indent, $"media: {media.Source} ({media.CurrentState})" );
                    break;

                case WebView web:
                    Line( indent, $"web: {( web.Source as UrlWebViewSource )?.Url ?? ( web.Source as HtmlWebViewSource )?.Html}" );
                    return;

                case ListView list:
                    DrawList( list, indent );
                    return;

                case RefreshView refresh:
                    Action( indent, "(pull to refresh)", () => refresh.IsRefreshing = true );
                    Walk( refresh.Content, indent );
                    return;

                case SwipeView swipe:
                    Walk( swipe.Content, indent );
                    // On the phone, swipe items show only after the content is swiped. Here every
                    // swipe item of all four sides is listed under the content at once.
                    foreach ( var swipeItem in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.SelectMany( i => i ) )
                    {
                        if ( swipeItem is SwipeItem menu )
                        {
                            Action( indent + 2, $"swipe: {menu.Text}", () => ( ( IMenuElement ) menu ).Clicked() );
                        }
                        else if ( swipeItem is SwipeItemView { IsVisible: true } itemView )
                        {
                            Group( indent + 2, ( ( Microsoft.Maui.ISwipeItem ) itemView ).OnInvoked, () => Walk( itemView, indent + 6 ), "swipe: " );
                        }
                    }

                    return;

                case ItemsView items:
                    DrawItems( items, indent );
                    return;
            }

            var children = ( ( IVisualTreeElement ) element ).GetVisualChildren().OfType<Element>();

            if ( element is Grid )
            {
                children = children.OrderBy( c => Grid.GetRow( ( BindableObject ) c ) ).ThenBy( c => Grid.GetColumn( ( BindableObject ) c ) );
            }

            foreach ( var child in children.ToList() )
            {
                Walk( child, indent );
            }
        }

        private void DrawItems( ItemsView itemsView, int indent )
        {
            var views = _itemViews.GetOrCreateValue( itemsView );
            var items = itemsView.ItemsSource?.Cast<object>().Where( i => i != null ).ToList() ?? new List<object>();
            var selectable = itemsView as SelectableItemsView;

            foreach ( var stale in views.Keys.Except( items ).ToList() )
            {
                itemsView.RemoveLogicalChild( views[stale] );
                views.Remove( stale );
            }

            if ( itemsView is StructuredItemsView { Header: View header } )
            {
                Walk( header, indent );
            }

            if ( items.Count == 0 )
            {
                if ( itemsView.EmptyView is View empty )
                {
                    Walk( empty, indent );
                }
                else
                {
                    Line( indent, itemsView.EmptyView?.ToString() ?? "(no items)" );
                }
            }

            // A phone CollectionView creates views only for the rows in view and recycles them.
            // Here each item gets its own view, kept for that item until the item leaves the
            // source.
            foreach ( var item in items )
            {
                if ( !views.TryGetValue( item, out var itemView ) )
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate( item, itemsView ) : itemsView.ItemTemplate;
                    var content = template?.CreateContent();
                    itemView = ( content as ViewCell )?.View ?? content as View ?? new Label { Text = item.ToString() };
                    itemView.BindingContext = item;
                    itemsView.AddLogicalChild( itemView );
                    views[item] = itemView;
                }

                if ( selectable == null || selectable.SelectionMode == SelectionMode.None )
                {
                    Line( indent, "-" );
                    Walk( itemView, indent + 2 );
                }
                else
                {
                    var selected = Equals( selectable.SelectedItem, item ) || selectable.SelectedItems?.Contains( item ) == true;
                    Group( indent, () => Select( selectable, item ), () => Walk( itemView, indent + 4 ), selected ? "* " : null );
                }
            }

            if ( items.Count > 0 )
            {
                _lists.Add( up => Scroll( itemsView, items.Count, up ) );
            }

            if ( itemsView.RemainingItemsThreshold >= 0 && items.Count > 0 )
            {
                Action( indent, "(scroll to the end)", () => Scroll( itemsView, items.Count, false ) );
            }

            if ( itemsView is StructuredItemsView { Footer: View footer } )
            {
                Walk( footer, indent );
            }
        }

        private void DrawList( ListView list, int indent )
        {
            var cells = ( ( ITemplatedItemsView<Cell> ) list ).TemplatedItems;
            var shown = new List<Cell>();

            if ( list.Header is View header )
            {
                Walk( header, indent );
            }

            if ( list.IsGroupingEnabled )
            {
                for ( var g = 0; g < ( ( IReadOnlyList<Cell> ) cells ).Count; g++ )
                {
                    DrawCell( list, ( ( IReadOnlyList<Cell> ) cells )[g], indent, null );
                    var group = ( IReadOnlyList<Cell> ) cells.GetGroup( g );
                    for ( var i = 0; i < group.Count; i++ )
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        shown.Add( cell );
                        DrawCell( list, cell, indent + 2, () => list.NotifyRowTapped( groupIndex, index, cell ) );
                    }
                }
            }
            else
            {
                var all = ( IReadOnlyList<Cell> ) cells;
                var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                var kept = _listCells.GetOrCreateValue( list );
                foreach ( var stale in kept.Keys.Except( items ).ToList() )
                {
                    kept.Remove( stale );
                }

                for ( var i = 0; i < all.Count; i++ )
                {
                    // A recycling list makes a new cell at each look; an item's first cell is kept, so it is attached once.
                    var item = items.ElementAtOrDefault( i );
                    var (index, cell) = (i, item != null && kept.TryGetValue( item, out var known ) && known.BindingContext == item ? known : all[i]);
                    if ( item != null )
                    {
                        kept[item] = cell;
                    }

                    shown.Add( cell );
                    DrawCell( list, cell, indent, () => list.NotifyRowTapped( index, cell ) );
                }
            }

            if ( shown.Count > 0 )
            {
                // Scrolling only sends CellAppearing, top to bottom or in reverse. No row is ever
                // told it disappeared, unlike a phone list whose rows leave view as it scrolls.
                _lists.Add( up => ( up ? Enumerable.Reverse( shown ) : shown ).ToList().ForEach( list.SendCellAppearing ) );
            }

            if ( list.Footer is View footer )
            {
                Walk( footer, indent );
            }
        }

        private void DrawCell( ListView list, Cell cell, int indent, Action tap )
        {
            Action<int> draw = cell switch
            {
                ViewCell viewCell => at => Walk( viewCell.View, at ),
                TextCell textCell => at => Line( at, $"{textCell.Text}  {textCell.Detail}".Trim() ),
                _ => at => Line( at, cell.BindingContext?.ToString() )
            };

            if ( tap == null )
            {
                draw( indent );
            }
            else
            {
                Group( indent, tap, () => draw( indent + 4 ) );
            }
        }

        /// <summary>
        /// A numbered item that holds other content: one line when its content has no items of its own.
        /// </summary>
        private void Group( int indent, Action tap, Action drawContent, string mark = null, string empty = "(item)" )
        {
            var number = _items.Count + 1;
            _items.Add( new Item { Tap = _ => tap() } );
            var start = _text.Length;

            drawContent();

            if ( _items.Count == number )
            {
                var lines = _text.ToString( start, _text.Length - start ).Split( '\n', StringSplitOptions.RemoveEmptyEntries ).Select( l => l.Trim() );
                _text.Length = start;
                Line( indent, $"[{number}] {mark}{( lines.Any() ? string.Join( " / ", lines ) : empty )}" );
            }
            else
            {
                _text.Insert( start, $"{new string( ' ', indent )}[{number}] {mark}>\n" );
            }
        }

        private void Action( int indent, string text, Action tap, Action<string> type = null )
        {
            _items.Add( new Item { Tap = tap == null ? null : _ => tap(), Type = type } );
            Line( indent, $"[{_items.Count}] {text}" );
        }

        private void Line( int indent, string text )
        {
            if ( !string.IsNullOrWhiteSpace( text ) )
            {
                var pad = new string( ' ', indent );
                _text.Append( pad ).Append( text.Trim().Replace( "\n", "\n" + pad ) ).Append( '\n' );
            }
        }

        private void Attach( Element element )
        {
            if ( element is VisualElement { Handler: null } visual )
            {
                var handler = visual is IxroVo.UI.Views.NoteEditor ? ( IViewHandler ) new TextNoteEditorHandler() : new TextViewHandler();
                handler.SetMauiContext( _context );
                handler.SetVirtualView( visual );
                _attached++;

                if ( visual is ScrollView scrollView )
                {
                    // The phone scrolls to the asked position, then tells the scroll view it has finished.
                    scrollView.ScrollToRequested += ( s, e ) => scrollView.Dispatcher.Dispatch( () =>
                    {
                        // The position is set at once and the request's ShouldAnimate is ignored,
                        // so even an animated ScrollToAsync jumps here. Scroll finished is still
                        // reported through the dispatcher, so it comes after the request returns.
                        var point = e.Mode == ScrollToMode.Element ? scrollView.GetScrollPositionForElement( ( VisualElement ) e.Element, e.Position ) : new Point( e.ScrollX, e.ScrollY );
                        scrollView.SetScrolledPosition( point.X, point.Y );
                        scrollView.SendScrollFinished();
                    } );
                }
            }
        }

        private static void Scroll( ItemsView view, int count, bool up )
        {
            // Every item is on the text screen; scrolling down to the end also reaches the remaining-items threshold.
            view.SendScrolled( new ItemsViewScrolledEventArgs { VerticalDelta = up ? -1 : 1, FirstVisibleItemIndex = 0, CenterItemIndex = count / 2, LastVisibleItemIndex = count - 1 } );

            if ( !up && view.RemainingItemsThreshold >= 0 )
            {
                view.SendRemainingItemsThresholdReached();
            }
        }

        private static void Click( IButton button )
        {
            button.Pressed();
            button.Released();
            button.Clicked();
        }

        /// <summary>
        /// The text arrives whole, so TextChanged fires once per command rather than once per
        /// keystroke as with a phone keyboard. The completed action always follows, as if the
        /// return or search key were pressed.
        /// </summary>
        private static void Type( InputView input, string text, Action completed )
        {
            ( ( IView ) input ).IsFocused = true;
            input.Text = text;
            completed();
            ( ( IView ) input ).IsFocused = false;
        }

        private static void Select( SelectableItemsView view, object item )
        {
            if ( view.SelectionMode == SelectionMode.Multiple )
            {
                if ( !view.SelectedItems.Remove( item ) )
                {
                    view.SelectedItems.Add( item );
                }
            }
            else
            {
                view.SelectedItem = item;
            }
        }

        private static string Source( ImageSource source )
        {
            return source switch
            {
                UriImageSource uri => uri.Uri?.ToString(),
                FileImageSource file => file.File,
                FontImageSource => "icon",
                null => null,
                _ => source.GetType().Name
            };
        }

        /// <summary>
        /// An actionable item of the screen.
        /// </summary>
        private sealed class Item
        {
            public Action<string> Tap;
            public Action<string> Type;
        }

        /// <summary>
        /// An alert, action sheet or prompt on top of everything.
        /// </summary>
        private sealed class Dialog
        {
            private readonly Action<object> _done;
            private readonly TextScreen _screen;

            public Dialog( string title, string message, List<(string, object)> buttons, Action<object> done, TextScreen screen )
            {
                Title = title;
                Message = message;
                Buttons = buttons;
                _done = done;
                _screen = screen;
            }

            public string Title { get; }

            public string Message { get; }

            public List<(string, object)> Buttons { get; }

            public string Input { get; set; }

            public string Placeholder { get; set; }

            public void Close( object result )
            {
                _screen._dialogs.Remove( this );
                _done( result );
            }
        }
    }
}
