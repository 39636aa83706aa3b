namespace IxroVo.Cms
{
    /// <summary>
    /// Attached properties that run a command when a view is tapped. XAML written for the
    /// Xamarin toolkit's <c>TouchEffect</c> is pointed here.
    /// </summary>
    public static class TouchEffect
    {
        /// <summary>
        /// The attached property holding the command run on a tap.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached( "Command", typeof( System.Windows.Input.ICommand ), typeof( TouchEffect ), null, propertyChanged: OnCommandChanged );

        /// <summary>
        /// The attached property holding the parameter of the command.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached( "CommandParameter", typeof( object ), typeof( TouchEffect ), null );

        /// <summary>
        /// Gets the command of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>The command.</returns>
        public static System.Windows.Input.ICommand GetCommand( BindableObject view ) => ( System.Windows.Input.ICommand ) view.GetValue( CommandProperty );

        /// <summary>
        /// Sets the command of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="value">The command.</param>
        public static void SetCommand( BindableObject view, System.Windows.Input.ICommand value ) => view.SetValue( CommandProperty, value );

        /// <summary>
        /// Gets the command parameter of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>The parameter.</returns>
        public static object GetCommandParameter( BindableObject view ) => view.GetValue( CommandParameterProperty );

        /// <summary>
        /// Sets the command parameter of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="value">The parameter.</param>
        public static void SetCommandParameter( BindableObject view, object value ) => view.SetValue( CommandParameterProperty, value );

        private static void OnCommandChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( oldValue == null && bindable is View view )
            {
                var tap = new TapGestureRecognizer();
                    tap.Tapped += ( s, e ) =>
                {
                    var command = GetCommand( view );
                    var parameter = GetCommandParameter( view );

                    if ( command?.CanExecute( parameter ) == true )
                    {
                        command.Execute( parameter );
                    }
                };

                view.GestureRecognizers.Add( tap );
            }
        }
    }
}
