// Stand-in for Plugin.Maui.SegmentedControl (not served here): a row of buttons, one per segment,
// of which one is selected; selecting a segment raises ValueChanged with its index.

namespace Plugin.Maui.SegmentedControl
{
    /// <summary>
    /// One segment of a <see cref="SegmentedControl"/>.
    /// </summary>
    public class SegmentedControlOption
    {
        /// <summary>Gets or sets the text shown on the segment.</summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// Describes a change of the selected segment.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>Gets or sets the index of the newly selected segment.</summary>
        public int NewValue { get; set; }
    }

    /// <summary>
    /// A row of segments of which one is selected. The selected segment is filled with
    /// <see cref="TintColor"/> and its text is <see cref="SelectedTextColor"/>; the others show
    /// their text in <see cref="TintColor"/> (<see cref="DisabledColor"/> while disabled).
    /// </summary>
    public class SegmentedControl : ContentView
    {
        /// <summary>Bindable property for <see cref="TintColor"/>.</summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create( nameof( TintColor ), typeof( Color ), typeof( SegmentedControl ), Colors.DodgerBlue,
            propertyChanged: ( b, o, n ) => ( ( SegmentedControl ) b ).UpdateColors() );

        /// <summary>Bindable property for <see cref="SelectedTextColor"/>.</summary>
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create( nameof( SelectedTextColor ), typeof( Color ), typeof( SegmentedControl ), Colors.White,
            propertyChanged: ( b, o, n ) => ( ( SegmentedControl ) b ).UpdateColors() );

        /// <summary>Bindable property for <see cref="DisabledColor"/>.</summary>
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.Create( nameof( DisabledColor ), typeof( Color ), typeof( SegmentedControl ), Colors.Gray,
            propertyChanged: ( b, o, n ) => ( ( SegmentedControl ) b ).UpdateColors() );

        /// <summary>Bindable property for <see cref="SelectedSegment"/>.</summary>
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create( nameof( SelectedSegment ), typeof( int ), typeof( SegmentedControl ), 0,
            propertyChanged: ( b, o, n ) => ( ( SegmentedControl ) b ).OnSelectedSegmentChanged( ( int ) n ) );

        private readonly HorizontalStackLayout _row = new HorizontalStackLayout();

        private IList<SegmentedControlOption> _children = new List<SegmentedControlOption>();

        /// <summary>
        /// Creates an empty control.
        /// </summary>
        public SegmentedControl()
        {
            Content = _row;
            PropertyChanged += ( s, e ) =>
            {
                if ( e.PropertyName == nameof( IsEnabled ) )
                {
                    UpdateColors();
                }
            };
        }

        /// <summary>
        /// Raised when the selected segment changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>Gets or sets the color of the selected segment and of the other segments' text.</summary>
        public Color TintColor
        {
            get => ( Color ) GetValue( TintColorProperty );
            set => SetValue( TintColorProperty, value );
        }

        /// <summary>Gets or sets the text color of the selected segment.</summary>
        public Color SelectedTextColor
        {
            get => ( Color ) GetValue( SelectedTextColorProperty );
            set => SetValue( SelectedTextColorProperty, value );
        }

        /// <summary>Gets or sets the tint used while the control is disabled.</summary>
        public Color DisabledColor
        {
            get => ( Color ) GetValue( DisabledColorProperty );
            set => SetValue( DisabledColorProperty, value );
        }

        /// <summary>Gets or sets the index of the selected segment.</summary>
        public int SelectedSegment
        {
            get => ( int ) GetValue( SelectedSegmentProperty );
            set => SetValue( SelectedSegmentProperty, value );
        }

        /// <summary>Gets or sets the segments; setting them makes one button each.</summary>
        public IList<SegmentedControlOption> Children
        {
            get => _children;
            set
            {
                _children = value ?? new List<SegmentedControlOption>();
                _row.Clear();

                for ( var i = 0; i < _children.Count; i++ )
                {
                    var index = i;
                    _row.Add( new Button { Text = _children[i].Text, CornerRadius = 0, Command = new Command( () => SelectedSegment = index ) } );
                }

                UpdateColors();
            }
        }

        /// <summary>
        /// Shows the new selection and reports it.
        /// </summary>
        private void OnSelectedSegmentChanged( int index )
        {
            UpdateColors();
            ValueChanged?.Invoke( this, new ValueChangedEventArgs { NewValue = index } );
        }

        /// <summary>
        /// Colors each button for whether it is selected and whether the control is enabled.
        /// </summary>
        private void UpdateColors()
        {
            var tint = IsEnabled ? TintColor : DisabledColor;

            for ( var i = 0; i < _row.Count; i++ )
            {
                var button = ( Button ) _row[i];
                var selected = i == SelectedSegment;
                button.BackgroundColor = selected ? tint : Colors.Transparent;
                button.TextColor = selected ? SelectedTextColor : tint;
                button.BorderColor = tint;
                button.BorderWidth = 1;
            }
        }
    }
}
