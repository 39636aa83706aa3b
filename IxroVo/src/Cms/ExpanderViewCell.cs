namespace IxroVo.Cms
{
    /// <summary>
    /// A list cell with a header that, when tapped, shows or hides an expanded view below it.
    /// </summary>
    public class ExpanderViewCell : ViewCell
    {
        /// <summary>
        /// The attached property that makes a tap on an element of the header toggle the cell.
        /// </summary>
        public static readonly BindableProperty UpdateExpandedOnTappedProperty = BindableProperty.CreateAttached( "UpdateExpandedOnTapped", typeof( bool ), typeof( ExpanderViewCell ), false, propertyChanged: OnUpdateExpandedOnTappedChanged );

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };

        private View _headerView;

        private View _expandedView;

        private View _dividerView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpanderViewCell"/> class.
        /// </summary>
        public ExpanderViewCell()
        {
            View = _layout;
        }

        /// <summary>
        /// Gets or sets the view that is always shown.
        /// </summary>
        public View HeaderView
        {
            get => _headerView;
            set => SetPart( ref _headerView, value, 0 );
        }

        /// <summary>
        /// Gets or sets the view shown when the cell is expanded.
        /// </summary>
        public View ExpandedView
        {
            get => _expandedView;
            set
            {
                SetPart( ref _expandedView, value, _headerView == null ? 0 : 1 );
                _expandedView.IsVisible = IsExpanded;
            }
        }

        /// <summary>
        /// Gets or sets the view shown below the cell.
        /// </summary>
        public View DividerView
        {
            get => _dividerView;
            set => SetPart( ref _dividerView, value, _layout.Children.Count );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the expanded view is shown.
        /// </summary>
        public bool IsExpanded
        {
            get => _expandedView?.IsVisible == true;
            set
            {
                if ( _expandedView != null )
                {
                    _expandedView.IsVisible = value;
                    ForceUpdateSize();
                }
            }
        }

        private void SetPart( ref View part, View value, int index )
        {
            if ( part != null )
            {
                _layout.Children.Remove( part );
            }

            part = value;

            if ( value != null )
            {
                _layout.Children.Insert( Math.Min( index, _layout.Children.Count ), value );
            }
        }

        private static void OnUpdateExpandedOnTappedChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( ( bool ) newValue && bindable is View view )
            {
                view.GestureRecognizers.Add( new TapGestureRecognizer
                {
                    Command = new Command( () =>
                    {
                        var cell = view.Parent;

                        while ( cell != null && cell is not ExpanderViewCell )
                        {
                            cell = cell.Parent;
                        }

                        if ( cell is ExpanderViewCell expander )
                        {
                            expander.IsExpanded = !expander.IsExpanded;
                        }
                    } )
                } );
            }
        }
    }
}
