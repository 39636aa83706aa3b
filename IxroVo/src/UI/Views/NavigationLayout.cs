using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using IxroVo.Cms;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Similar to NavigationPage except it doesn't actually use the Navigation stack.
    /// </summary>
    class NavigationLayout : Microsoft.Maui.Controls.Layout
    {
        /// <summary>
        /// Indicates if the navigation layout should have a navigation bar.
        /// </summary>
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached( "HasNavigationBar", typeof( bool ), typeof( NavigationLayout ), true, propertyChanged: HasNavigationBarPropertyChanged );

        /// <summary>
        /// Handles changes to the <see cref="HasNavigationBarProperty"/> property.
        /// </summary>
        private static void HasNavigationBarPropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // The property is attached and can be set on any view, but only a NavigationLayout's
            // own bar reacts here. Headers already built for pushed views read the value once in
            // GetHeaderView and do not follow later changes.
            if ( !( bindable is NavigationLayout navigationLayout ) )
            {
                return;
            }

            // Only the shared bar created in the constructor is toggled; each pushed grid carries
            // its own header instance.
            navigationLayout.NavigationBarView.IsVisible = ( bool ) newValue;
        }


        /// <summary>
        /// The title of the current view.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.CreateAttached( "Title", typeof( string ), typeof( NavigationLayout ), string.Empty );


        /// <summary>
        /// Any views to the right of the header bar.
        /// </summary>
        public static readonly BindableProperty RightBarViewProperty = BindableProperty.CreateAttached( "RightBarView", typeof( View ), typeof( NavigationLayout ), null );


        /// <summary>
        /// Occurs after the PushAsync method is called.
        /// </summary>
        public event EventHandler<EventArgs> Pushed;

        /// <summary>
        /// Occurs after the PopAsync method is called.
        /// </summary>
        public event EventHandler<EventArgs> Popped;

        /// <summary>
        /// Occurs after the PopToRootAsync method is called.
        /// </summary>
        public event EventHandler<EventArgs> PoppedToRoot;


        /// <summary>
        /// The children we are tracking.
        /// </summary>
        private readonly List<View> _children = new List<View>();

        /// <summary>
        /// The current view we are displaying to the user.
        /// </summary>
        private View _currentView;

        /// <summary>
        /// The current view we are displaying to the user.
        /// </summary>
        public View CurrentView => _currentView;

        /// <summary>
        /// The root view of the navigation stack.
        /// </summary>
        public View RootView { get; }

        /// <summary>
        /// The shared header view displayed for all views in the stack.
        /// </summary>
        public View NavigationBarView { get; }


        /// <summary>
        /// Creates a new navigation layout with the initial root view.
        /// </summary>
        /// <param name="rootView"></param>
        public NavigationLayout( View rootView )
        {
            // Two-row grid: the header row sizes to its content and the view takes the remaining
            // height, matching the grids built in PushViewAsync.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // The root header never has a back button, as there is nothing below the root to
            // return to.
            NavigationBarView = GetHeaderView( rootView, false );
            grid.Add( NavigationBarView );

            grid.Add( rootView, 0, 1 );

            Add( grid );

            // _children holds the user views, while Children holds the wrapper grids; both must
            // grow and shrink together or CurrentView drifts from what is shown.
            _children.Add( rootView );

            RootView = rootView;
            _currentView = rootView;
        }

        /// <summary>
        /// Pushes a new view onto the navigation stack.
        /// </summary>
        /// <param name="view">The view to be pushed onto the top of the navigation stack.</param>
        /// <param name="animate">true to animate the pushing of the view; false to disable the animation and display the new view immediately.</param>
        /// <param name="forcePopAnimation">true to force the pop animation style to be used. This is usually ignored on the last push and first pop.</param>
        public async Task PushViewAsync( View view, bool animate = true, bool forcePopAnimation = false )
        {
            var newContentView = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                IsVisible = false
            };

            // The back arrow is shown only when something is already below this view; the
            // constructor's grid counts, so every pushed view gets one.
            newContentView.Add( GetHeaderView( view, Children.Count >= 1 ) );
            newContentView.Add( view, 0, 1 );

            // Children counts wrapper grids, not pushed views. The constructor already adds one,
            // so this is false on every push unless Children has been emptied some other way.
            if ( Children.Count == 0 )
            {
                OnPropertyChanging( nameof( RootView ) );
            }
            OnPropertyChanging( nameof( CurrentView ) );
            Add( newContentView );
            _children.Add( view );
            _currentView = view;
            // After Add this is only true if the new grid is the sole child, which is also the
            // case where there is no earlier page to animate from.
            if ( Children.Count == 1 )
            {
                OnPropertyChanged( nameof( RootView ) );
            }
            OnPropertyChanged( nameof( CurrentView ) );

            OnPushed( view );

            // With a single child there is nothing to transition from; the grid stays hidden
            // because IsVisible was set to false when it was created.
            if ( Children.Count == 1 )
            {
                return;
            }

            // Each pushed view sits in its own grid added to Children, so the grid just below the
            // new top is the outgoing page.
            var oldContentView = Children[Children.Count - 2];

            //
            // This should be done after all the events are complete so the NavigationPage
            // has a chance to switch the background color and other chrome colors.
            //
            if ( animate )
            {
                if ( forcePopAnimation )
                {
                    // The same 250 ms is used for every push and pop so the two directions feel
                    // symmetric.
                    await AnimatePopTransitionAsync( ( View ) oldContentView, newContentView, 250 );
                }
                else
                {
                    await AnimatePushTransitionAsync( ( View ) oldContentView, newContentView, 250 );
                }
            }
            else
            {
                ((View)oldContentView).IsVisible = false;
                // The new grid was created hidden, so without this the unanimated push would show
                // nothing.
                newContentView.IsVisible = true;
            }
        }

        /// <summary>
        /// Pops the top view from the navigation stack.
        /// </summary>
        /// <param name="animate">true to animate the transition; otherwise, false.</param>
        public async Task PopViewAsync( bool animate = true )
        {
            if ( Children.Count <= 1 )
            {
                throw new InvalidOperationException( "Cannot pop the final view of a NavigationLayout." );
            }

            // The casts assume every child is a grid built with the header at index 0 and the view
            // at index 1, which holds for grids added by this class.
            var oldContentView = ( Grid ) Children[Children.Count - 1];
            var newContentView = ( Grid ) Children[Children.Count - 2];

            // PropertyChanging fires before the animation but PropertyChanged only after it, so
            // listeners see the old CurrentView throughout the transition.
            OnPropertyChanging( nameof( CurrentView ) );

            if ( animate )
            {
                await AnimatePopTransitionAsync( oldContentView, newContentView, 250 );
            }
            else
            {
                // The outgoing grid is not hidden here; it is removed just below, which takes it
                // off screen anyway.
                newContentView.IsVisible = true;
            }

            // The grid is removed only after the animation finishes, so the slide can complete on
            // a view still attached to the layout.
            Children.Remove( oldContentView );
            _children.Remove( ( View ) oldContentView.Children[1] );
            _currentView = ( View ) newContentView.Children[1];
            OnPropertyChanged( nameof( CurrentView ) );

            // The popped view is passed on, but the base OnPopped does not forward it; Popped
            // always carries EventArgs.Empty.
            OnPopped( ( View ) oldContentView.Children[1] );
        }

        /// <summary>
        /// Pops all views from the top of the navigation stack down until reaching
        /// the base view.
        /// </summary>
        /// <param name="animate">true to animate the transition; otherwise, false.</param>
        public async Task PopToRootAsync( bool animate = true )
        {
            // Unlike PopViewAsync, being already at the root is a silent no-op and raises no
            // events.
            if ( Children.Count <= 1 )
            {
                return;
            }

            var oldContentView = ( Grid ) Children[Children.Count - 1];
            var newContentView = ( Grid ) Children[0];

            OnPropertyChanging( nameof( CurrentView ) );

            if ( animate )
            {
                // Only the top grid and the root take part in the animation; the grids in between
                // stay hidden and are removed afterwards.
                await AnimatePopTransitionAsync( oldContentView, newContentView, 250 );
            }
            else
            {
                newContentView.IsVisible = true;
            }

            // The loop walks downward so removing an entry does not shift the indexes still to be
            // visited; index 0, the root grid, is kept.
            for ( var index = Children.Count - 1; index >= 1; index-- )
            {
                var contentView = Children[index] as Grid;

                Children.Remove( contentView );
                _children.Remove( ( View ) contentView.Children[1] );
            }

            _currentView = ( View ) newContentView.Children[1];
            OnPropertyChanged( nameof( CurrentView ) );

            OnPoppedToRoot();
        }

        /// <summary>
        /// Gets the header view for the given view with or without a back button.
        /// </summary>
        /// <param name="view">The view whose title will be used for the header and to signal if the nav bar is visible.</param>
        /// <param name="hasBackButton">If ture then a back button will be displayed.</param>
        /// <returns>A view that represents the header (or navigation bar) for this view.</returns>
        public View GetHeaderView( View view, bool hasBackButton )
        {
            var backArrow = new Icon
            {
                IconClass = "chevron-left",
                IsVisible = hasBackButton,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "icon back-icon" );

            // Tapping the arrow pops the top view, not necessarily the view this header was built
            // for, though in practice it is the top one.
            backArrow.Tapped += OnBackButtonPressed;

            var titleLabel = new Label
            {
                Text = GetTitle( view ),
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "title body bold text-interface-strongest" );

            // Title, right content and visibility are read once when the header is built; changing
            // the attached values later does not refresh an existing header.
            return new CenteredHeaderLayout
            {
                LeftContent = backArrow,
                CenterContent = titleLabel,
                RightContent = GetRightBarView( view ),
                IsVisible = GetHasNavigationBar( view )
            }.AddCssClass( "navigation-layout-header h-64 bg-interface-softest px-16" );
        }

        /// <summary>
        /// Raises the <see cref="Pushed"/> event.
        /// </summary>
        /// <param name="view">The view that has been pushed onto the navigation stack.</param>
        protected virtual void OnPushed( View view )
        {
            Pushed?.Invoke( this, EventArgs.Empty );
        }

        /// <summary>
        /// Raises the <see cref="Popped"/> event.
        /// </summary>
        /// <param name="view">The view that has been popped off the navigation stack.</param>
        protected virtual void OnPopped( View view )
        {
            Popped?.Invoke( this, EventArgs.Empty );
        }

        /// <summary>
        /// Raises the <see cref="PoppedToRoot"/> event.
        /// </summary>
        protected virtual void OnPoppedToRoot()
        {
            PoppedToRoot?.Invoke( this, EventArgs.Empty );
        }


        /// <summary>
        /// Animates the transition between an old content view and a new content view using a slide to left
        /// animation.
        /// </summary>
        /// <param name="oldView">The view that will be visible at the start of the transition.</param>
        /// <param name="newView">The view that will be visible at the end of the transition.</param>
        /// <param name="duration">The number of milliseconds it should take to complete the transition.</param>
        /// <returns>A <see cref="Task"/> that indicates when the transition is complete.</returns>
        private async Task AnimatePushTransitionAsync( View oldView, View newView, uint duration )
        {
            oldView.TranslationX = 0;
            oldView.IsVisible = true;
            // The new grid starts one full layout width to the right and slides in while the old
            // one slides out to the left. With Width 400, for example, the new grid moves from 400
            // to 0 and the old one from 0 to -400.
            newView.TranslationX = Width;

            //
            // The yield allows the windowing system to catch up and properly hide
            // the other content view. Without this, for a brief instance, the IsVisible
            // property is false but the native control is still visible.
            //
            await Task.Yield();

            newView.IsVisible = true;

            var newTask = newView.TranslateTo( 0, 0, duration, Easing.CubicIn );
            var oldTask = oldView.TranslateTo( -Width, 0, duration, Easing.CubicIn );

            await Task.WhenAll( newTask, oldTask );

            // The old grid is reset to 0 after being hidden so that a later transition starting
            // from it begins at its normal position.
            oldView.IsVisible = false;
            oldView.TranslationX = 0;
        }

        /// <summary>
        /// Animates the transition between an old content view and a new content view using a slide to right
        /// animation.
        /// </summary>
        /// <param name="oldView">The view that will be visible at the start of the transition.</param>
        /// <param name="newView">The view that will be visible at the end of the transition.</param>
        /// <param name="duration">The number of milliseconds it should take to complete the transition.</param>
        /// <returns>A <see cref="Task"/> that indicates when the transition is complete.</returns>
        private async Task AnimatePopTransitionAsync( View oldView, View newView, uint duration )
        {
            oldView.TranslationX = 0;
            oldView.IsVisible = true;
            // This mirrors the push animation: the incoming grid starts one width to the left and
            // the outgoing grid leaves to the right.
            newView.TranslationX = -Width;

            //
            // The yield allows the windowing system to catch up and properly hide
            // the other content view. Without this, for a brief instance, the IsVisible
            // property is false but the native control is still visible.
            //
            await Task.Yield();

            newView.IsVisible = true;

            var newTask = newView.TranslateTo( 0, 0, duration, Easing.CubicIn );
            var oldTask = oldView.TranslateTo( Width, 0, duration, Easing.CubicIn );

            await Task.WhenAll( newTask, oldTask );

            oldView.IsVisible = false;
            oldView.TranslationX = 0;
        }

        #region Property Value Helpers

        /// <summary>
        /// Sets a value that indicates if the header area should be visible for the associated view.
        /// </summary>
        /// <param name="bindable">The bindable object whose value should be set.</param>
        /// <param name="hasNavigationBar">
        /// <c>true</c> if the header area should be visible for the associated view.
        /// </param>
        public static void SetHasNavigationBar( BindableObject bindable, bool hasNavigationBar )
        {
            bindable.SetValue( HasNavigationBarProperty, hasNavigationBar );
        }

        /// <summary>
        /// Gets the value that indicates if the header area should be visible for the associated view.
        /// </summary>
        /// <param name="bindable">The bindable object whose value should be fetched.</param>
        /// <returns>
        /// <c>true</c> if the header area should be visible for the associated view.
        /// </returns>
        public static bool GetHasNavigationBar( BindableObject bindable )
        {
            return ( bool ) bindable.GetValue( HasNavigationBarProperty );
        }

        /// <summary>
        /// Sets the title of the associated view.
        /// </summary>
        /// <param name="bindable">The bindable object whose value should be set.</param>
        /// <param name="title">The title to be displayed.</param>
        public static void SetTitle( BindableObject bindable, string title )
        {
            bindable.SetValue( TitleProperty, title );
        }

        /// <summary>
        /// Gets the title of the associated view.
        /// </summary>
        /// <param name="bindable">The bindable object whose value should be fetched.</param>
        /// <returns>The title of the associated view.</returns>
        public static string GetTitle( BindableObject bindable )
        {
            return ( string ) bindable.GetValue( TitleProperty );
        }

        /// <summary>
        /// Sets the right bar view of the associated view.
        /// </summary>
        /// <param name="bindable">The bindable object whose value should be set.</param>
        /// <param name="view">The view to be displayed to the right of the header.</param>
        public static void SetRightBarView( BindableObject bindable, View view )
        {
            bindable.SetValue( RightBarViewProperty, view );
        }

        /// <summary>
        /// Gets the right bar view of the header.
        /// </summary>
        /// <param name="bindable">The bindable object whose value should be fetched.</param>
        /// <returns>The right bar view of the header.</returns>
        public static View GetRightBarView( BindableObject bindable )
        {
            return ( View ) bindable.GetValue( RightBarViewProperty );
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when the back button is pressed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Any event arguments.</param>
        private void OnBackButtonPressed( object sender, EventArgs e )
        {
            // The guard keeps a tap at the root from reaching PopViewAsync, which throws there.
            // The returned task is not awaited, so a fast second tap can start a pop while the
            // first is still animating.
            if ( Children.Count >= 2 )
            {
                PopViewAsync();
            }
        }

        #endregion

        #region ILayout requirements

        protected override ILayoutManager CreateLayoutManager()
        {
            return new NavigationLayoutManager( this );
        }

        #endregion

        /// <summary>
        /// This is required because of the legacy ControlContentView to Layout switchover.
        /// </summary>
        class NavigationLayoutManager : ILayoutManager
        {
            protected NavigationLayout NavigationLayout { get; }

            public NavigationLayoutManager( NavigationLayout navigationLayout )
            {
                NavigationLayout = navigationLayout;
            }

            public Size ArrangeChildren( Rect bounds )
            {
                // Every grid is given the full bounds and they are stacked on top of each other;
                // only IsVisible and TranslationX decide which one is seen.
                foreach ( var child in NavigationLayout.Children )
                {
                    child.Arrange( bounds );
                }

                // The layout always claims exactly the space it is offered, whatever its children
                // measured.
                return new SizeRequest( new Size( bounds.Width, bounds.Height ) );
            }

            /// <summary>
            /// The requested size is the largest child in each dimension. For example, grids
            /// measuring 300×500 and 320×480 give 320×500. The minimum size is computed the same
            /// way, so it equals the requested size.
            /// </summary>
            public Size Measure( double widthConstraint, double heightConstraint )
            {
                double maxWidth = 0;
                double maxHeight = 0;
                double maxMinWidth = 0;
                double maxMinHeight = 0;

                foreach ( var child in NavigationLayout.Children )
                {
                    var sr = child.Measure( widthConstraint, heightConstraint );

                    maxWidth = Math.Max( maxWidth, sr.Width );
                    maxHeight = Math.Max( maxHeight, sr.Height );
                    maxMinWidth = Math.Max( maxMinWidth, sr.Width );
                    maxMinHeight = Math.Max( maxMinHeight, sr.Height );
                }

                return new SizeRequest( new Size( maxWidth, maxHeight ), new Size( maxMinWidth, maxMinHeight ) );
            }
        }
    }
}
