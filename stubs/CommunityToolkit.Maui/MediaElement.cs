// Stand-in for CommunityToolkit.Maui.MediaElement (not served here). There is no media engine on
// this machine: this is a plain stand-in that keeps the source, the play state and the position
// (which runs on with the clock while playing) and raises StateChanged on each change, so the
// app's player code runs. Nothing is decoded or shown, and the duration stays unknown (zero).

using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Core.Primitives
{
    /// <summary>
    /// The states of a media element.
    /// </summary>
    public enum MediaElementState
    {
        /// <summary>No media is loaded.</summary>
        None,

        /// <summary>The media is being opened.</summary>
        Opening,

        /// <summary>The media is buffering.</summary>
        Buffering,

        /// <summary>The media is playing.</summary>
        Playing,

        /// <summary>Playback is paused.</summary>
        Paused,

        /// <summary>Playback is stopped.</summary>
        Stopped,

        /// <summary>The media could not be played.</summary>
        Failed
    }

    /// <summary>
    /// Describes a change of <see cref="MediaElementState"/>.
    /// </summary>
    public class MediaStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        /// <param name="previousState">The state before the change.</param>
        /// <param name="newState">The state after the change.</param>
        public MediaStateChangedEventArgs( MediaElementState previousState, MediaElementState newState )
        {
            PreviousState = previousState;
            NewState = newState;
        }

        /// <summary>Gets the state before the change.</summary>
        public MediaElementState PreviousState { get; }

        /// <summary>Gets the state after the change.</summary>
        public MediaElementState NewState { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// The media a <see cref="MediaElement"/> plays. A string converts to a <see cref="UriMediaSource"/>.
    /// </summary>
    [TypeConverter( typeof( MediaSourceConverter ) )]
    public abstract class MediaSource
    {
        /// <summary>
        /// Makes a media source from a URI string.
        /// </summary>
        /// <param name="source">The URI.</param>
        public static implicit operator MediaSource( string source )
        {
            return string.IsNullOrWhiteSpace( source ) ? null : new UriMediaSource { Uri = new Uri( source, UriKind.RelativeOrAbsolute ) };
        }
    }

    /// <summary>
    /// Media found at a URI.
    /// </summary>
    public class UriMediaSource : MediaSource
    {
        /// <summary>Gets or sets the URI of the media.</summary>
        public Uri Uri { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Uri?.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// Converts strings (from XAML or a binding) to <see cref="MediaSource"/>.
    /// </summary>
    public class MediaSourceConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            return sourceType == typeof( string );
        }

        /// <inheritdoc/>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            return ( MediaSource ) ( value as string );
        }
    }

    /// <summary>
    /// A media player view (see the note at the top of this file).
    /// </summary>
    public class MediaElement : View, IDisposable
    {
        /// <summary>Bindable property for <see cref="Source"/>.</summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create( nameof( Source ), typeof( MediaSource ), typeof( MediaElement ),
            propertyChanged: ( b, o, n ) => ( ( MediaElement ) b ).OnSourceChanged() );

        /// <summary>Bindable property for <see cref="ShouldAutoPlay"/>.</summary>
        public static readonly BindableProperty ShouldAutoPlayProperty = BindableProperty.Create( nameof( ShouldAutoPlay ), typeof( bool ), typeof( MediaElement ), false );

        private readonly Stopwatch _clock = new Stopwatch();

        private TimeSpan _position;

        /// <summary>
        /// Raised when <see cref="CurrentState"/> changes.
        /// </summary>
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        /// <summary>Gets or sets the media to play.</summary>
        public MediaSource Source
        {
            get => ( MediaSource ) GetValue( SourceProperty );
            set => SetValue( SourceProperty, value );
        }

        /// <summary>Gets or sets whether playback starts as soon as a source is set.</summary>
        public bool ShouldAutoPlay
        {
            get => ( bool ) GetValue( ShouldAutoPlayProperty );
            set => SetValue( ShouldAutoPlayProperty, value );
        }

        /// <summary>Gets the play state.</summary>
        public MediaElementState CurrentState { get; private set; }

        /// <summary>Gets the playback position.</summary>
        public TimeSpan Position => _position + _clock.Elapsed;

        /// <summary>Gets the length of the media; unknown (zero) here.</summary>
        public TimeSpan Duration => TimeSpan.Zero;

        /// <summary>Starts or resumes playback.</summary>
        public void Play()
        {
            if ( Source != null && CurrentState != MediaElementState.Playing )
            {
                _clock.Restart();
                SetState( MediaElementState.Playing );
            }
        }

        /// <summary>Pauses playback.</summary>
        public void Pause()
        {
            if ( CurrentState == MediaElementState.Playing )
            {
                Hold( Position );
                SetState( MediaElementState.Paused );
            }
        }

        /// <summary>Stops playback and goes back to the start.</summary>
        public void Stop()
        {
            if ( Source != null )
            {
                Hold( TimeSpan.Zero );
                SetState( MediaElementState.Stopped );
            }
        }

        /// <summary>Moves the playback position.</summary>
        /// <param name="position">The new position.</param>
        /// <param name="token">Cancels the seek.</param>
        public Task SeekTo( TimeSpan position, CancellationToken token = default )
        {
            var playing = CurrentState == MediaElementState.Playing;
            Hold( position );

            if ( playing )
            {
                _clock.Start();
            }

            OnPropertyChanged( nameof( Position ) );

            return Task.CompletedTask;
        }

        /// <summary>Releases the player.</summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>Releases the player: playback ends and no media stays loaded.</summary>
        /// <param name="disposing"><c>true</c> when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose( bool disposing )
        {
            Hold( TimeSpan.Zero );
            SetState( MediaElementState.None );
        }

        /// <summary>
        /// Opens a new source: from the start, then playing or stopped.
        /// </summary>
        private void OnSourceChanged()
        {
            Hold( TimeSpan.Zero );

            if ( Source == null )
            {
                SetState( MediaElementState.None );

                return;
            }

            SetState( MediaElementState.Opening );
            SetState( MediaElementState.Stopped );

            if ( ShouldAutoPlay )
            {
                Play();
            }
        }

        /// <summary>
        /// Freezes the position at a value.
        /// </summary>
        private void Hold( TimeSpan position )
        {
            _clock.Reset();
            _position = position;
        }

        /// <summary>
        /// Changes the state and raises <see cref="StateChanged"/>.
        /// </summary>
        private void SetState( MediaElementState state )
        {
            var previous = CurrentState;

            if ( previous == state )
            {
                return;
            }

            CurrentState = state;
            OnPropertyChanged( nameof( CurrentState ) );
            StateChanged?.Invoke( this, new MediaStateChangedEventArgs( previous, state ) );
        }
    }
}
