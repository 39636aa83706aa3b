using Microsoft.Maui.Controls;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// This class is used by the media player to allow the page user to control the media
    /// playback using light magic.
    /// </summary>
    public class MediaPlayerViewModel : BindableObject
    {
        #region Constructors

        /// <summary>
        /// Internal so that only the player can supply the commands. The page can invoke these
        /// commands but cannot replace them.
        /// </summary>
        internal MediaPlayerViewModel( ICommand play, ICommand pause, ICommand togglePlay, ICommand enterFullscreen, ICommand exitFullscreen, ICommand toggleFullscreen, ICommand jumpForward, ICommand jumpBackward )
        {
            Play = play;
            Pause = pause;
            TogglePlay = togglePlay;
            EnterFullscreen = enterFullscreen;
            ExitFullscreen = exitFullscreen;
            ToggleFullscreen = toggleFullscreen;
            JumpForward = jumpForward;
            JumpBackward = jumpBackward;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a boolean value indicating if the media being played contains
        /// a video stream.
        /// </summary>
        public static readonly BindableProperty HasVideoProperty = BindableProperty.Create( nameof( HasVideo ), typeof( bool? ), typeof( MediaPlayerViewModel ), null, BindingMode.OneWay, null, ( b, v1, v2 ) =>
        {
            // ShouldShowArtwork is derived from HasVideo, so notify
            // about it whenever the backing value is updated.
            ( b as MediaPlayerViewModel ).OnPropertyChanged( nameof( ShouldShowArtwork ) );
        } );

        /// <summary>
        /// Returns a boolean value indicating if the media being played contains
        /// a video stream.
        /// </summary>
        public bool? HasVideo => ( bool? ) GetValue( HasVideoProperty );

        /// <summary>
        /// Returns a bookean value to determine if the artwork source should be shown.
        /// </summary>
        public bool ShouldShowArtwork => !HasVideo ?? false;

        /// <summary>
        /// Returns a boolean value indicating if the media player is ready.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        public static readonly BindableProperty IsReadyProperty = BindableProperty.Create( nameof( IsReady ), typeof( bool ), typeof( MediaPlayerViewModel ), false, BindingMode.OneWay );

        /// <summary>
        /// Returns a boolean value indicating if the media player is ready.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        public bool IsReady => ( bool ) GetValue( IsReadyProperty );

        /// <summary>
        /// Returns a boolean value indicating if the media player is controlling fullscreen or
        /// embedded video.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <remarks>Android platform only.</remarks>
        /// <see cref="MediaPlayer.IsFullscreen"/>
        public static readonly BindableProperty IsFullscreenProperty = BindableProperty.Create( nameof( IsFullscreen ), typeof( bool ), typeof( MediaPlayerViewModel ), false, BindingMode.OneWay );

        /// <summary>
        /// Returns a boolean value indicating if the media player is controlling fullscreen or
        /// embedded video.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <remarks>Android platform only.</remarks>
        /// <see cref="MediaPlayer.IsFullscreen"/>
        public bool IsFullscreen => ( bool ) GetValue( IsFullscreenProperty );

        /// <summary>
        /// Returns a boolean value indicating if media is presently being played.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <see cref="MediaPlayer.IsPlaying"/>
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create( nameof( IsPlaying ), typeof( bool ), typeof( MediaPlayerViewModel ), false, BindingMode.OneWay );

        /// <summary>
        /// Returns a boolean value indicating if media is presently being played.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <see cref="MediaPlayer.IsPlaying"/>
        public bool IsPlaying => ( bool ) GetValue( IsPlayingProperty );

        /// <summary>
        /// Returns the duration of the media if known. Otherwise returns `0`.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <see cref="MediaPlayer.Duration"/>
        public static readonly BindableProperty DurationProperty = BindableProperty.Create( nameof( Duration ), typeof( double ), typeof( MediaPlayerViewModel ), 0d, BindingMode.OneWay );

        /// <summary>
        /// Returns the duration of the media if known. Otherwise returns `0`.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <see cref="MediaPlayer.Duration"/>
        public double Duration => ( double ) GetValue( DurationProperty );

        /// <summary>
        /// Returns the currrent position of the media playback head in seconds. Otherwise returns `0`.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <see cref="MediaPlayer.Position"/> 
        public static readonly BindableProperty PositionProperty = BindableProperty.Create( nameof( Position ), typeof( double ), typeof( MediaPlayerViewModel ), 0d, BindingMode.TwoWay );

        /// <summary>
        /// Returns the currrent position of the media playback head in seconds. Otherwise returns `0`.
        /// The framework is simply feeding information to the `MediaPlayer` from ExoPlayer.
        /// The value is not set at the player's discretion.
        /// </summary>
        /// <see cref="MediaPlayer.Position"/> 
        public double Position
        {
            get => ( double ) GetValue( PositionProperty );
            set => SetValue( PositionProperty, value );
        }

        /// <summary>
        /// Sets the artwork source, if provided, to be displayed when no video is being displayed.
        /// <see cref="MediaPlayer.ArtworkSource"/>
        /// </summary>
        public static readonly BindableProperty ArtworkSourceProperty = BindableProperty.Create( nameof( ArtworkSource ), typeof( string ), typeof( MediaPlayerViewModel ), null, BindingMode.OneWay );

        /// <summary>
        /// Sets the artwork source, if provided, to be displayed when no video is being displayed.
        /// <see cref="MediaPlayer.ArtworkSource"/>
        /// </summary>
        public string ArtworkSource
        {
            get => ( string ) GetValue( ArtworkSourceProperty );
            set => SetValue( ArtworkSourceProperty, value );
        }

        /// <summary>
        /// This is managed by the <see cref="MediaPlayer"/> and should not be set by the developer.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create( nameof( BackgroundColor ), typeof( Color ), typeof( MediaPlayerViewModel ), null, BindingMode.TwoWay );

        /// <summary>
        /// This is managed by the <see cref="MediaPlayer"/> and should not be set by the developer.
        /// </summary>
        public Color BackgroundColor
        {
            get => ( Color ) GetValue( BackgroundColorProperty );
            set => SetValue( BackgroundColorProperty, value );
        }

        /// <summary>
        /// This is managed by the <see cref="MediaPlayer"/> and should not be set by the developer.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create( nameof( Title ), typeof( string ), typeof( MediaPlayerViewModel ), null, BindingMode.OneWay );

        /// <summary>
        /// This is managed by the <see cref="MediaPlayer"/> and should not be set by the developer.
        /// </summary>
        public string Title
        {
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        /// <summary>
        /// This is managed by the <see cref="MediaPlayer"/> and should not be set by the developer.
        /// </summary>
        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create( nameof( Subtitle ), typeof( string ), typeof( MediaPlayerViewModel ), null, BindingMode.OneWay );

        /// <summary>
        /// This is managed by the <see cref="MediaPlayer"/> and should not be set by the developer.
        /// </summary>
        public string Subtitle
        {
            get => ( string ) GetValue( SubtitleProperty );
            set => SetValue( SubtitleProperty, value );
        }

        #endregion

        #region Commands

        /// <summary>
        /// Starts playing media. Will also end seek operations.
        /// Also, will close player if `PlayCompleteAction` is set to `Close` and playter is not ready to play again.
        /// </summary>
        public ICommand Play { get; }

        /// <summary>
        /// Pauses playing media. Will also start seek operations.
        /// </summary>
        public ICommand Pause { get; }

        /// <summary>
        /// Plays if the player is currently not playing media. Otherwise pauses playing media.
        /// </summary>
        public ICommand TogglePlay { get; }

        /// <summary>
        /// Enters fullscreen mode.
        /// </summary>
        public ICommand EnterFullscreen { get; }

        /// <summary>
        /// Exits fullscreen mode.
        /// </summary>
        public ICommand ExitFullscreen { get; }

        /// <summary>
        /// Toggles fullscreen mode if toolbars shown.
        /// </summary>
        public ICommand ToggleFullscreen { get; }

        /// <summary>
        /// Jumps the playback forawrd by `JumpDistance` percentage of the full media duration. Limited by zero and `Duration`
        /// </summary>
        public ICommand JumpForward { get; }

        /// <summary>
        /// Jumps the playback backward by `JumpDistance` percentage of the full media duration. Limited by zero and `Duration`
        /// </summary>
        public ICommand JumpBackward { get; }

        #endregion
    }
}
