using IxroVo;

namespace IxroVo.Cms
{
    /// <summary>
    /// A progress bar for media controls that allows the user to seek to a
    /// specific position in the media.
    /// </summary>
    public class MediaProgressBar : View
    {
        /// <summary>
        /// Defaults to 0. No clamping to Duration happens in this class, so any limiting is left to
        /// whatever reads the value.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create( nameof( Position ), typeof( double ), typeof( MediaProgressBar ), 0.0 );

        /// <summary>
        /// Gets or sets the position of the thumb on the progress bar. This
        /// is the current playback position of the media. Will be clamped
        /// between 0 and Duration.
        /// </summary>
        /// <value>
        /// The position of the thumb on the progress bar.
        /// </value>
        public double Position
        {
            get => ( double ) GetValue( PositionProperty );
            set => SetValue( PositionProperty, value );
        }

        /// <summary>
        /// Defaults to 0, so nothing in this class prevents a zero or negative duration.
        /// </summary>
        public static readonly BindableProperty DurationProperty = BindableProperty.Create( nameof( Duration ), typeof( double ), typeof( MediaProgressBar ), 0.0, BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the duration of the media control. This is the total of
        /// the media. This is a two-way binding since hold on to the value so
        /// the thumb size can be calculated.
        /// </summary>
        /// <value>
        /// The duration of the mediacontrol.
        /// </value>
        public double Duration
        {
            get => ( double ) GetValue( DurationProperty );
            set => SetValue( DurationProperty, value );
        }

        /// <summary>
        /// A new thumb size can change the control's desired size, so a size change forces a fresh
        /// measure pass rather than waiting for the next layout.
        /// </summary>
        public static readonly BindableProperty ThumbSizeProperty = BindableProperty.Create( nameof( ThumbSize ), typeof( double ), typeof( MediaProgressBar ), 12.0, BindingMode.TwoWay, propertyChanged: ( b, o, n ) =>
        {
            ( ( MediaProgressBar ) b ).InvalidateMeasure();
        } );

        /// <summary>
        /// Gets or sets the size of the thumb. This is the position the user
        /// can drag to seek to a specific position in the media.
        /// </summary>
        /// <value>
        /// The size of the thumb.
        /// </value>
        public double ThumbSize
        {
            get => ( double ) GetValue( ThumbSizeProperty );
            set => SetValue( ThumbSizeProperty, value );
        }

        public static readonly BindableProperty TrackBackgroundColorProperty = BindableProperty.Create( nameof( TrackBackgroundColor ), typeof( Color ), typeof( MediaProgressBar ), new Color( 0.5f, 0.5f, 0.5f, 0.65f ), BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the color of the track background.
        /// </summary>
        /// <value>
        /// The color of the track background.
        /// </value>
        public Color TrackBackgroundColor
        {
            get => ( Color ) GetValue( TrackBackgroundColorProperty );
            set => SetValue( TrackBackgroundColorProperty, value );
        }

        /// <summary>
        /// The factory runs once for each new instance. It reads the app palette's primary color at
        /// that moment, and later palette changes do not update bars that already exist.
        /// </summary>
        public static readonly BindableProperty TrackProgressColorProperty = BindableProperty.Create( nameof( TrackProgressColor ), typeof( Color ), typeof( MediaProgressBar ), null, BindingMode.TwoWay, defaultValueCreator: _ => AppState.Current.ColorPalette.GetValueOrDefault( "app-primary", "#0078D4" ).AsColorOrDefault( "" ) );

        /// <summary>
        /// Gets or sets the color of the track progress.
        /// </summary>
        /// <value>
        /// The color of the track progress.
        /// </value>
        public Color TrackProgressColor
        {
            get => ( Color ) GetValue( TrackProgressColorProperty );
            set => SetValue( TrackProgressColorProperty, value );
        }

        /// <summary>
        /// White by default, so the thumb stands out against the translucent grey track.
        /// </summary>
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create( nameof( ThumbColor ), typeof( Color ), typeof( MediaProgressBar ), Colors.White, BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the color of the thumb.
        /// </summary>
        /// <value>
        /// The color of the thumb.
        /// </value>
        public Color ThumbColor
        {
            get => ( Color ) GetValue( ThumbColorProperty );
            set => SetValue( ThumbColorProperty, value );
        }
    }
}
