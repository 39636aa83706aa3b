namespace IxroVo.Cms
{
    /// <summary>
    /// Attaches a menu to a view. When <c>ShowMenuOnClick</c> is set, a tap on the view
    /// lists the visible actions of the menu and runs the one chosen.
    /// </summary>
    public static class ContextMenu
    {
        /// <summary>
        /// The attached property holding the template that builds the <see cref="Menu"/>.
        /// </summary>
        public static readonly BindableProperty MenuProperty = BindableProperty.CreateAttached( "Menu", typeof( DataTemplate ), typeof( ContextMenu ), null );

        /// <summary>
        /// The attached property that makes a tap on the view show the menu.
        /// </summary>
        public static readonly BindableProperty ShowMenuOnClickProperty = BindableProperty.CreateAttached( "ShowMenuOnClick", typeof( bool ), typeof( ContextMenu ), false, propertyChanged: OnShowMenuOnClickChanged );

        /// <summary>
        /// Sets the template that builds the menu of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="value">The template, whose content is a <see cref="Menu"/>.</param>
        public static void SetMenu( BindableObject view, DataTemplate value ) => view.SetValue( MenuProperty, value );

        /// <summary>
        /// Sets whether a tap on the view shows its menu.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="value"><c>true</c> to show the menu on a tap.</param>
        public static void SetShowMenuOnClick( BindableObject view, bool value ) => view.SetValue( ShowMenuOnClickProperty, value );

        private static void OnShowMenuOnClickChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( !( bool ) newValue )
            {
                return;
            }

            if ( bindable is Button button )
            {
                // As on the phone, the menu takes the button's tap: its own command no longer runs.
                button.Command = new Command( async () => await ShowMenuAsync( button ) );
            }
            else if ( bindable is View view )
            {
                view.GestureRecognizers.Add( new TapGestureRecognizer { Command = new Command( async () => await ShowMenuAsync( view ) ) } );
            }
        }

        /// <summary>
        /// Builds the menu of the view, lists its visible actions and runs the one chosen.
        /// </summary>
        private static async Task ShowMenuAsync( View view )
        {
            if ( ( view.GetValue( MenuProperty ) as DataTemplate )?.CreateContent() is not Menu menu )
            {
                return;
            }

            menu.BindingContext = view.BindingContext;
            var actions = GetActions( menu ).Where( a => a.IsVisible ).ToList();
            var page = view.GetXamPage();

            if ( page == null || actions.Count == 0 )
            {
                return;
            }

            var choice = await page.DisplayActionSheet( null, "Cancel", null, actions.Select( a => a.Title ).ToArray() );
            var action = actions.FirstOrDefault( a => a.Title == choice );

            if ( action?.Command?.CanExecute( action.CommandParameter ) == true )
            {
                action.Command.Execute( action.CommandParameter );
            }
        }

        private static IEnumerable<MenuAction> GetActions( MenuElement element )
        {
            if ( element is MenuAction action )
            {
                return new[] { action };
            }

            return element is MenuGroup group ? group.Children.SelectMany( GetActions ) : Enumerable.Empty<MenuAction>();
        }
    }
}
