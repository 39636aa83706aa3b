/*
 * Forwards a handful of player and cast notifications to delegate properties, so other code can
 * react without implementing the listener interfaces itself. Most player callbacks have empty
 * bodies. Four callbacks invoke a handler with this listener as sender: cast session available,
 * cast session unavailable, playback state changed and player error. The handlers are plain
 * delegate properties, not events. A subscriber that assigns with = replaces any earlier handler.
 * Each invoke uses ?., so a missing handler is skipped.
 */
using System;

using Android.Runtime;
using Android.Util;

using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Audio;
using Com.Google.Android.Exoplayer2.Ext.Cast;
using Com.Google.Android.Exoplayer2.Metadata;
using Com.Google.Android.Exoplayer2.Text;
using Com.Google.Android.Exoplayer2.Trackselection;
using Com.Google.Android.Exoplayer2.Video;

using Java.Lang;

namespace IxroVo.Platforms.Android.Media.ExoPlayer
{
    /// <summary>
    /// Implements an ExoPlayer Event Listener that just handles the basic playback events
    /// and passes them to the target via Events.
    /// </summary>
    public class RockPlayerListener : Java.Lang.Object, IPlayer.IListener, IJavaObject, ISessionAvailabilityListener
    {
        #region Events

        /// <summary>
        /// Event for Playback Exceptions.
        /// </summary>
        public EventHandler<PlaybackException> OnPlaybackException { get; set; }

        /// <summary>
        /// Event for when a Cast Session becomes available.
        /// </summary>
        public EventHandler CastSessionAvailable { get; set; }

        /// <summary>
        /// Event for when a Cast Session becomes unavailable.
        /// </summary>
        public EventHandler CastSessionUnavailable { get; set; }

        /// <summary>
        /// Event for when the Player's Playback State changes.
        /// </summary>
        public EventHandler<int> PlaybackStateChanged { get; set; }

        #endregion Events

        # region ActionListener Media Navigation

        #region Color Only

        /// <summary>
        /// Every callback in this region has an empty body, so these player notifications arrive
        /// and are dropped; forwarding one means adding a handler property and an invoke like those
        /// below.
        /// </summary>
        public void OnAudioAttributesChanged( AudioAttributes audioAttributes ) { }

        public void OnAudioSessionIdChanged( int audioSessionId ) { }

        public void OnAvailableCommandsChanged( IPlayer.Commands availableCommands ) { }

        public void OnCues( CueGroup cueGroup ) { }

        public void OnDeviceInfoChanged( Com.Google.Android.Exoplayer2.DeviceInfo deviceInfo ) { }

        public void OnDeviceVolumeChanged( int volume, bool muted ) { }

        public void OnEvents( IPlayer player, IPlayer.Events events ) { }

        public void OnIsLoadingChanged( bool isLoading ) { }

        /// <summary>
        /// Playing or paused is not forwarded; subscribers only see the raw playback state.
        /// </summary>
        public void OnIsPlayingChanged( bool isPlaying ) { }

        public void OnLoadingChanged( bool isLoading ) { }

        public void OnMaxSeekToPreviousPositionChanged( long maxSeekToPreviousPositionMs ) { }

        public void OnMediaItemTransition( Com.Google.Android.Exoplayer2.MediaItem mediaItem, int reason ) { }

        public void OnMediaMetadataChanged( MediaMetadata mediaMetadata ) { }

        public void OnMetadata( Metadata metadata ) { }

        public void OnPlaybackParametersChanged( PlaybackParameters playbackParameters ) { }

        public void OnPlaybackSuppressionReasonChanged( int playbackSuppressionReason ) { }

        /// <summary>
        /// Error changes are ignored here; errors reach subscribers only through OnPlayerError
        /// below.
        /// </summary>
        public void OnPlayerErrorChanged( PlaybackException error ) { }

        /// <summary>
        /// This combined callback is ignored; state changes are forwarded only through
        /// OnPlaybackStateChanged, so a subscriber gets one notification per state change, not two.
        /// </summary>
        public void OnPlayerStateChanged( bool playWhenReady, int playbackState ) { }

        public void OnPlaylistMetadataChanged( MediaMetadata mediaMetadata ) { }

        public void OnPlayWhenReadyChanged( bool playWhenReady, int reason ) { }

        public void OnPositionDiscontinuity( int reason ) { }

        public void OnRenderedFirstFrame( ) { }

        public void OnRepeatModeChanged( int repeatMode ) { }

        public void OnSeekBackIncrementChanged( long seekBackIncrementMs ) { }

        public void OnSeekForwardIncrementChanged( long seekForwardIncrementMs ) { }

        public void OnSeekProcessed( ) { }

        public void OnShuffleModeEnabledChanged( bool shuffleModeEnabled ) { }

        public void OnSkipSilenceEnabledChanged( bool skipSilenceEnabled ) { }

        public void OnSurfaceSizeChanged( int width, int height ) { }

        public void OnTimelineChanged( Timeline timeline, int reason ) { }

        public void OnTracksChanged( Tracks tracks ) { }

        public void OnTrackSelectionParametersChanged( TrackSelectionParameters parameters ) { }

        public void OnVideoSizeChanged( VideoSize videoSize ) { }

        public void OnVolumeChanged( float volume ) { }

        #endregion Color Only

        /// <summary>
        /// Listen for cast sessions.
        /// </summary>
        public void OnCastSessionAvailable( )
        {
            // The event args are null, so handlers must not dereference their second parameter.
            CastSessionAvailable?.Invoke( this, null );
        }

        /// <summary>
        /// Listen for cast sesssions ending.
        /// </summary>
        public void OnCastSessionUnavailable( )
        {
            // As with availability, null is passed as the event args.
            CastSessionUnavailable?.Invoke( this, null );
        }

        /// <summary>
        /// The player's int state constant is passed through unchanged; subscribers compare it
        /// against the player's own state constants.
        /// </summary>
        public void OnPlaybackStateChanged( int playbackState )
        {
            PlaybackStateChanged?.Invoke( this, playbackState );
        }

        public void OnPlayerError( PlaybackException error )
        {
            // Handlers receive the player's exception object as the event argument.
            OnPlaybackException?.Invoke( this, error );
        }

        #endregion ActionListener Media Navigation

    }
}
