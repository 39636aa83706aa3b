// Stand-in for CommunityToolkit.Maui's Expander view (not served here): a header over a content
// that is shown while IsExpanded is set; a tap on the header toggles it.

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// Shows <see cref="Header"/> and, while <see cref="IsExpanded"/> is set, <see cref="Content"/>
    /// below it.
    /// </summary>
    public class Expander : ContentView
    {
        /// <summary>Bindable property for <see cref="Header"/>.</summary>
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create( nameof( Header ), typeof( View ), typeof( Expander ),
            propertyChanged: ( b, o, n ) => ( ( Expander ) b ).Place( o as View, n as View, 0 ) );

        /// <summary>Bindable property for <see cref="Content"/>.</summary>
        public static new readonly BindableProperty ContentProperty = BindableProperty.Create( nameof( Content ), typeof( View ), typeof( Expander ),
            propertyChanged: ( b, o, n ) => ( ( Expander ) b ).Place( o as View, n as View, 1 ) );

        /// <summary>Bindable property for <see cref="IsExpanded"/>.</summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create( nameof( IsExpanded ), typeof( bool ), typeof( Expander ), false, BindingMode.TwoWay,
            propertyChanged: ( b, o, n ) => ( ( Expander ) b ).UpdateContentVisibility() );

        private readonly Grid _layout = new Grid { RowDefinitions = { new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ) } };

        private readonly TapGestureRecognizer _headerTap;

        /// <summary>
        /// Creates an expander, collapsed.
        /// </summary>
        public Expander()
        {
            _headerTap = new TapGestureRecognizer { Command = new Command( () => IsExpanded = !IsExpanded ) };
            base.Content = _layout;
        }

        /// <summary>
        /// Gets or sets the view that is always shown; a tap on it toggles <see cref="IsExpanded"/>.
        /// </summary>
        public View Header
        {
            get => ( View ) GetValue( HeaderProperty );
            set => SetValue( HeaderProperty, value );
        }

        /// <summary>
        /// Gets or sets the view shown while <see cref="IsExpanded"/> is set.
        /// </summary>
        public new View Content
        {
            get => ( View ) GetValue( ContentProperty );
            set => SetValue( ContentProperty, value );
        }

        /// <summary>
        /// Gets or sets whether <see cref="Content"/> is shown.
        /// </summary>
        public bool IsExpanded
        {
            get => ( bool ) GetValue( IsExpandedProperty );
            set => SetValue( IsExpandedProperty, value );
        }

        /// <summary>
        /// Swaps a view into the header (row 0) or content (row 1) place.
        /// </summary>
        private void Place( View oldView, View newView, int row )
        {
            if ( oldView != null )
            {
                oldView.GestureRecognizers.Remove( _headerTap );
                _layout.Remove( oldView );
            }

            if ( newView != null )
            {
                _layout.Add( newView, 0, row );

                if ( row == 0 )
                {
                    newView.GestureRecognizers.Add( _headerTap );
                }
            }

            UpdateContentVisibility();
        }

        /// <summary>
        /// Shows the content only while expanded.
        /// </summary>
        private void UpdateContentVisibility()
        {
            if ( Content is View content )
            {
                content.IsVisible = IsExpanded;
            }
        }
    }
}
