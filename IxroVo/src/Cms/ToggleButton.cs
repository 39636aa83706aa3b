/*
 * Renders a tappable bordered row with a circle icon, an optional avatar, a title and append text,
 * whose colors and icon follow a bindable checked state. The visual tree is built lazily the first
 * time the control gets a parent, and the private view properties stay null until then. Each tap
 * flips IsChecked, which through OnPropertyChanged reruns the styling update, and then runs the
 * bound command. Text and AppendText flow through bindings, while PhotoUrl is read only once at
 * build time.
 */
using System.Windows.Input;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// A toggle button that has the ability to show/hide an icon based on a bool value.
    /// </summary>
    public class ToggleButton : ContentView
    {
        #region Properties

        /// <summary>
        /// Gets/sets whether the toggle button's state is checked or not.
        /// </summary>
        public bool IsChecked
        {
            get { return ( bool ) GetValue( IsCheckedProperty ); }
            set { SetValue( IsCheckedProperty, value ); }
        }

        /// <summary>
        /// Gets/sets the button's text.
        /// </summary>
        public string Text
        {
            get { return ( string ) GetValue( TextProperty ); }
            set { SetValue( TextProperty, value ); }
        }

        /// <summary>
        /// Gets/sets the command to execute when the button is tapped/clicked.
        /// </summary>
        public ICommand Command
        {
            get { return ( ICommand ) GetValue( CommandProperty ); }
            set { SetValue( CommandProperty, value ); }
        }

        /// <summary>
        /// Gets/sets the command parameter to execute when the button is tapped/clicked.
        /// </summary>
        public object CommandParameter
        {
            get { return ( object ) GetValue( CommandParameterProperty ); }
            set { SetValue( CommandParameterProperty, value ); }
        }

        /// <summary>
        /// Gets/sets the button's append text.
        /// </summary>
        public string AppendText
        {
            get { return ( string ) GetValue( AppendTextProperty ); }
            set { SetValue( AppendTextProperty, value ); }
        }

        /// <summary>
        /// Gets/sets the photo URL to display next to the button's text.
        /// </summary>
        public string PhotoUrl
        {
            get { return ( string ) GetValue( PhotoUrlProperty ); }
            set { SetValue( PhotoUrlProperty, value ); }
        }

        #endregion Properties

        #region Bindable Properties

        /// <summary>
        /// Two-way by default, so a tap that flips IsChecked pushes the new value back to a bound
        /// source; the default is false.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create( nameof( IsChecked ), typeof( bool ), typeof( ToggleButton ), false, BindingMode.TwoWay );
        public static readonly BindableProperty TextProperty = BindableProperty.Create( nameof( Text ), typeof( string ), typeof( ToggleButton ), null, BindingMode.OneWay );
        public static readonly BindableProperty CommandProperty = BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( ToggleButton ), null, BindingMode.OneWay );
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( ToggleButton ), null, BindingMode.OneWay );
        public static readonly BindableProperty AppendTextProperty = BindableProperty.Create( nameof( AppendText ), typeof( string ), typeof( ToggleButton ), null, BindingMode.OneWay );
        public static readonly BindableProperty PhotoUrlProperty = BindableProperty.Create( nameof( PhotoUrl ), typeof( string ), typeof( ToggleButton ), null, BindingMode.OneWay );

        #endregion Bindable Properties

        #region Properties

        /// <summary>
        /// Frame, icon and title stack are assigned only in CreateChildren and are null before the
        /// control first gets a parent.
        /// </summary>
        private StyledBorderView FrameView { get; set; }

        private Icon IconView { get; set; }

        private StackLayout TitleView { get; set; }

        #endregion Properties

        #region Methods

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The Content check keeps the tree from being rebuilt if the control is re-parented,
            // and a null Parent means it was detached, so nothing is built.
            if ( Parent != null && Content == null )
            {
                CreateChildren();
            }
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Any IsChecked change, whether from a tap or a binding, restyles the built views;
            // other property names are not handled here.
            if ( propertyName == nameof( IsChecked ) )
            {
                UpdateCheckedStyling();
            }
        }

        /// <summary>
        /// Updates the styles based on whether the toggle button's state is checked or not.
        /// </summary>
        private void UpdateCheckedStyling()
        {
            // Content is set only by CreateChildren, so a null Content means FrameView, IconView
            // and TitleView are still null and must not be touched.
            if ( Content == null )
            {
                return;
            }

            // Removing first and adding back only when checked means the frame ends up with the
            // checked class just when IsChecked is true.
            FrameView.RemoveCssClass( "checked" );
            if ( IsChecked )
            {
                FrameView.AddCssClass( "checked" );
            }

            IconView.IconClass = IsChecked ? "check-circle" : "circle";

            // Checked swaps to the strong primary fill with soft text; each branch removes the
            // opposite state's color classes before adding its own.
            if ( IsChecked )
            {
                IconView.RemoveCssClass( "text-primary-strong" );
                FrameView.RemoveCssClass( "bg-interface-softest" );
                IconView.AddCssClass( "text-interface-softest" );
                FrameView.AddCssClass( "bg-primary-strong" );
                // TitleView's children are the optional avatar and both labels, and each of them
                // gets the text color swap.
                foreach ( var child in TitleView.Cast<View>() )
                {
                    child.RemoveCssClass( "text-primary-strong" );
                    child.AddCssClass( "text-interface-softest" );
                }
            }
            else
            {
                IconView.RemoveCssClass( "text-interface-softest" );
                FrameView.RemoveCssClass( "bg-primary-strong" );
                IconView.AddCssClass( "text-primary-strong" );
                FrameView.AddCssClass( "bg-interface-softest border border-primary-strong" );
                foreach ( var child in TitleView.Cast<View>() )
                {
                    child.AddCssClass( "text-primary-strong" );
                    child.RemoveCssClass( "text-interface-softest" );
                }
            }
        }

        /// <summary>
        /// Creates the XAML and binds it to the view.
        /// </summary>
        private void CreateChildren()
        {
            // The initial classes reflect IsChecked at build time; the UpdateCheckedStyling call
            // at the end adds the color classes for either state.
            FrameView = new StyledBorderView
            {
            }.AddCssClass( $"toggle-button{( IsChecked ? " checked border border-primary-strong" : "" )}" );

            // Legacy style mode fixes the frame at 48 units high instead of using padding classes.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                FrameView.HeightRequest = 48d;
            }
            else
            {
                FrameView.AddCssClass( "px-16 py-8" );
            }

            Content = FrameView;

            // The icon takes an auto-width first column and the title stack fills the remaining
            // width in the second.
            var Grid = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.Center,
            }.AddCssClass( "gap-column-16 px-16" );
            // Legacy mode sets the column spacing directly to 20 on top of the gap class.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                Grid.ColumnSpacing = 20;
            }

            FrameView.Content = Grid;

            IconView = new Icon
            {
                IconClass = IsChecked ? "check-circle" : "circle",
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "icon text-primary-strong title1" );

            Grid.Add( IconView, column: 0, row: 0 );

            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( "title title3 bold" );
            // Bound to this control rather than copied, so later Text and AppendText changes
            // update the labels without a rebuild.
            titleLabel.SetBinding( Label.TextProperty, new Binding { Source = this, Path = nameof( Text ) } );

            var appendTextLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( "append-text body" );
            appendTextLabel.SetBinding( Label.TextProperty, new Binding { Source = this, Path = nameof( AppendText ) } );

            TitleView = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 8
            }.AddCssClass( "title-layout" );

            // PhotoUrl is checked only here, so setting it after the tree is built adds no avatar;
            // a null or blank URL also means no avatar.
            if ( PhotoUrl.IsNotNullOrWhiteSpace() )
            {
                var avatar = new Avatar
                {
                    Source = PhotoUrl,
                    HeightRequest = 32,
                    WidthRequest = 32
                };
                TitleView.Add( avatar );
            }

            TitleView.Add( titleLabel );
            TitleView.Add( appendTextLabel );

            Grid.Add( TitleView, column: 1, row: 0 );

            // The tap recognizer sits on the frame, so a tap anywhere inside the bordered area
            // toggles the state.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapGesture_Tapped;
            FrameView.GestureRecognizers.Add( tapGesture );

            // Applies the full per-state color classes once the views exist; any earlier calls
            // were skipped by the Content guard.
            UpdateCheckedStyling();
        }

        /// <summary>
        /// Handles the Tapped event of the TapGesture control.  Toggles the IsChecked property and executes the Command if it is available.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TapGesture_Tapped( object sender, EventArgs e )
        {
            // Setting IsChecked raises OnPropertyChanged, which restyles the views before the
            // command runs.
            IsChecked = !IsChecked;

            // The command sees the already flipped state; with no command bound, a tap only
            // toggles.
            Command?.Execute( CommandParameter );
        }

        #endregion Methods
    }
}
