using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Dispatching;
using org.velvovik.Bible.Common.Rest;

using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI.Effects;
using IxroVo.Utilities;
using IxroVo.ViewModels;

namespace IxroVo.Cms
{
    /// <summary>
    /// Controls the UI interface for interacting with a bible reference to play the audio.
    /// </summary>
    public class BibleAudio : ContentView, IAttachedListener, Blocks.ICoverSheetAware
    {
        #region Bindable Properties

        /// <summary>
        /// The bindable property for the <see cref="Reference"/> property.
        /// </summary>
        public static readonly BindableProperty ReferenceProperty = BindableProperty.Create( nameof( Reference ), typeof( string ), typeof( BibleAudio ), null, propertyChanged: ReferencePropertyChanged );

        /// <summary>
        /// The bindable property for the <see cref="Reading"/> property.
        /// </summary>
        [Obsolete( "This property is no longer used and will be removed in the future. Obsoleted in 1.3.0." )]
        public static readonly BindableProperty ReadingProperty = BindableProperty.Create( nameof( Reading ), typeof( Reading ), typeof( BibleAudio ) );

        /// <summary>
        /// The bindable property for the <see cref="WriteInteraction"/> property.
        /// </summary>
        public static readonly BindableProperty WriteInteractionProperty = BindableProperty.Create( nameof( WriteInteraction ), typeof( bool ), typeof( BibleAudio ), false );

        /// <summary>
        /// The bindable property for the <see cref="WriteInteractionParameters"/> property.
        /// </summary>
        public static readonly BindableProperty WriteInteractionParametersProperty = BindableProperty.Create( nameof( WriteInteractionParameters ), typeof( InteractionParameters ), typeof( BibleAudio ) );

        /// <summary>
        /// When the value of the <see cref="ReferenceProperty"/> changes.
        /// </summary>
        /// <param name="bindable">The bindable object to be changed.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private static void ReferencePropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // The cast yields null for any other bindable type, so the handler does nothing in
            // that case.
            var view = bindable as BibleAudio;

            // Before the control has a parent, OnParentSet performs the same refresh, so changes
            // made earlier are not lost.
            if ( view != null && view.Parent != null )
            {
                // The property may be set from a non-UI thread; recreating the player and touching
                // Content must happen on the main thread.
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    view.UpdateContent();
                } );

                // Passing true clears Reading when the new reference is empty or Reading is not
                // bound.
                view.StartLoadingVersesLegacy( true );
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The Bible verse reference to be displayed. This supports a comma-delimited
        /// list of references or special "pseudo-references" such as Toss.Random1.
        /// </summary>
        public string Reference
        {
            get
            {
                return ( string ) GetValue( ReferenceProperty );
            }
            set
            {
                SetValue( ReferenceProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the reading.
        /// </summary>
        /// <value>
        /// The reading.
        /// </value>
        [Obsolete( "This property is no longer used and will be removed in the future. Obsoleted in 1.3.0." )]
        public Reading Reading
        {
            get
            {
                return ( Reading ) GetValue( ReadingProperty );
            }
            set
            {
                SetValue( ReadingProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to write a "Listened" interaction.
        /// </summary>
        /// <value><c>true</c> if we should write an interaction; otherwise, <c>false</c>.</value>
        public bool WriteInteraction
        {
            get
            {
                return ( bool ) GetValue( WriteInteractionProperty );
            }
            set
            {
                SetValue( WriteInteractionProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the write interaction interface.
        /// </summary>
        /// <value>The write interaction interface.</value>
        public InteractionParameters WriteInteractionParameters
        {
            get
            {
                return ( InteractionParameters ) GetValue( WriteInteractionParametersProperty );
            }
            set
            {
                SetValue( WriteInteractionParametersProperty, value );
            }
        }

        private CancellationTokenSource _monitorCts;

        /// <summary>
        /// The cancellation token source that represents the loading of verses.
        /// </summary>
        private CancellationTokenSource _loadingCts;

        private IAudioPlayer _audioPlayer;

        private BibleAudioViewModelWrapper _viewModel;

        /// <summary>
        /// Both lookups go through a non-public BindableObject member by name; if either is absent
        /// the value is null and IsBound returns false.
        /// </summary>
        private static readonly MethodInfo getContextMethod = typeof( BindableObject ).GetRuntimeMethods()?.FirstOrDefault( m => m.Name == "GetContext" );
        private static readonly FieldInfo bindingField = getContextMethod?.ReturnType.GetRuntimeField( "Binding" );

        #endregion

        #region Constructors

        /// <summary>
        /// The effect supplies the window attach/detach callbacks, and detaching is what stops
        /// monitoring and releases the player.
        /// </summary>
        public BibleAudio()
        {
            Effects.Add( new OnAttachedListenerEffect() );

            CreateViewModel();

            Content = GetDefaultContent();
            // The view model wrapper becomes the content's binding context, so the icon bindings
            // below resolve against it and not the page's context.
            Content.BindingContext = _viewModel;
        }
        #endregion

        #region Base Method Overrides

        /// <summary>
        /// When overridden by a derived class, performs the necessary binding context change
        /// actions when the parent has been set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // When Parent becomes null nothing is torn down here; cleanup depends on detachment or
            // a cover sheet dismissal.
            if ( Parent != null )
            {
                if ( Reference != null )
                {
                    UpdateContent();
                    StartLoadingVersesLegacy( true );
                }
                else
                {
                    // Without a reference there is nothing to play, so the button is hidden until
                    // Reference is set.
                    Content.IsVisible = false;
                    StartLoadingVersesLegacy( false );
                }
            }
        }

        /// <summary>
        /// Invoked when the binding context has changed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The wrapper captures BindingContext at construction, so a new context needs a new
            // wrapper, rebound to Content.
            CreateViewModel();

            if ( Content != null )
            {
                Content.BindingContext = _viewModel;
            }
        }

        private void UpdateContent()
        {
            // The old monitor loop is stopped first so it cannot act on the player that is about
            // to be replaced.
            _monitorCts?.Cancel();

            if ( _audioPlayer != null )
            {
                _audioPlayer.PropertyChanged -= AudioPlayer_PropertyChanged;
                _audioPlayer.Dispose();
                _audioPlayer = null;
            }

            // Each reference gets a fresh player with Duration at zero, so the next play loads
            // audio for the new reference.
            _audioPlayer = PlatformUtils.Current.NewAudioPlayer();
            _audioPlayer.PropertyChanged += AudioPlayer_PropertyChanged;
            // The icon state is synced to the new player, which normally starts stopped.
            _viewModel.BibleAudio.IsPlaying = _audioPlayer.IsPlaying;
            Content.IsVisible = true;
        }

        private View GetDefaultContent()
        {
            var icon = new Icon
            {
                IconFamily = IconFamily.MaterialDesignIcons
            }.AddCssClass( "bible-audio-icon" );

            // The icon shows "pause" while playing and "play" otherwise.
            icon.SetBinding( Icon.IconClassProperty, new Binding( "BibleAudio.IsPlaying", converter: new Utilities.CustomValueConverter<bool, string>( v => v ? "pause" : "play" ) ) );
            icon.SetBinding( Icon.CommandProperty, "BibleAudio.PlayOrPauseAudio" );

            return icon;
        }

        /// <summary>
        /// Starts the loading of verses.
        /// </summary>
        /// <param name="clearReadingOnEmpty">if set to <c>true</c> the reading will be cleared to null if
        /// there are no references to load.</param>
        [Obsolete( "This method should no longer used and will be removed in the future. Obsoleted in 1.3.0." )]
        private void StartLoadingVersesLegacy( bool clearReadingOnEmpty )
        {
            // Verses are fetched only when something is bound to Reading; otherwise the request
            // would have no consumer.
            if ( Reference.IsNullOrWhiteSpace() || !IsBound( ReadingProperty ) )
            {
                if ( clearReadingOnEmpty )
                {
                    Reading = null;
                }

                return;
            }

            // Cancelling the earlier load makes its result be discarded when it finishes.
            if ( _loadingCts != null )
            {
                _loadingCts.Cancel();
            }

            _loadingCts = new CancellationTokenSource();

#pragma warning disable CS0618 // Type or member is obsolete
            Task.Run( async () => await LoadVersesLegacyAsync( Reference, _loadingCts.Token ) );
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Loads the verses.
        /// </summary>
        /// <param name="references">The references</param>
        [Obsolete( "This method should no longer used and will be removed in the future. Obsoleted in 1.3.0." )]
        private async Task LoadVersesLegacyAsync( string references, CancellationToken cancellationToken )
        {
            var bibleApi = new BibleApi( BindingContext as BaseViewModel );
            var newReading = await bibleApi.GetBibleReading( references, cancellationToken );

            // The cancellation check runs on the main thread right before assignment, so a load
            // that was replaced never overwrites a newer reading.
            MainThread.BeginInvokeOnMainThread( () =>
            {
                if ( !cancellationToken.IsCancellationRequested )
                {
                    Reading = newReading;
                }
            } );

        }

        /// <summary>
        /// Called when the play audio button is tapped.
        /// </summary>
        private async Task PlayAudioAsync()
        {
            // The player may have been released by a detach or a cover sheet dismissal; a fresh
            // one is created so playback can start again.
            if ( _audioPlayer == null )
            {
                UpdateContent();
            }

            // A duration of zero or less means nothing has been loaded yet, so the audio URL must
            // be fetched before playing; otherwise playback resumes from the pause point.
            if ( _audioPlayer.Duration <= 0 )
            {
                var bibleApi = new BibleApi( BindingContext as BaseViewModel );
                var url = bibleApi.GetUriForAudio( Reference );

                // The icon flips to pause immediately so the user sees feedback while the audio
                // loads.
                _viewModel.BibleAudio.IsPlaying = true;
                try
                {
                    await Task.Run( async () =>
                    {
                        await _audioPlayer.LoadAsync( url );

                        // The monitor starts only after loading succeeds, and it reads this source
                        // on every loop to know when to stop.
                        _monitorCts = new CancellationTokenSource();
                        Task.Run( AudioPlayerMonitorAsync );

                        await _audioPlayer.PlayAsync();
                    } );
                }
                catch
                {
                    // Any load or play failure resets the icon to play and is not reported
                    // further.
                    _viewModel.BibleAudio.IsPlaying = false;
                }
            }
            else
            {
                _viewModel.BibleAudio.IsPlaying = true;
                await _audioPlayer.PlayAsync();
            }
        }

        private Task PauseAudioAsync()
        {
            if ( _audioPlayer != null )
            {
                _viewModel.BibleAudio.IsPlaying = false;
                _audioPlayer.Pause();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Polls every 100 ms until the player reports it finished or monitoring is cancelled.
        /// </summary>
        private async Task AudioPlayerMonitorAsync()
        {
            var finished = false;

            while ( !finished && !_monitorCts.IsCancellationRequested )
            {
                var player = _audioPlayer;
                var position = player.CurrentPosition;

                // Since the CurrentPosition always returns -1 on Android, we have to
                // use a custom IsFinished property to abstract the logic on each platform.
                if ( player.IsFinished )
                {
                    // The finished player is swapped out at once so the next tap starts a new load
                    // instead of resuming at the end.
                    _audioPlayer.PropertyChanged -= AudioPlayer_PropertyChanged;
                    _audioPlayer = null;
                    _audioPlayer = PlatformUtils.Current.NewAudioPlayer();
                    _audioPlayer.PropertyChanged += AudioPlayer_PropertyChanged;

                    // Pausing, disposing and updating the view model run on the UI thread; the
                    // loop waits for that work, so finished is set before the next check.
                    await Dispatcher.DispatchAsync( () =>
                    {
                        player.Pause();
                        player.Dispose();
                        _viewModel.BibleAudio.IsPlaying = false;
                        finished = true;

                        // If we are supposed to log an interaction, let's do it now
                        // that we've finished listening to the audio.
                        if ( WriteInteraction )
                        {
                            // The interaction is written only when playback reaches the end, not
                            // on pause or detach.
                            BibleReader.BeginSaveInteraction( Reference, "Listened", WriteInteractionParameters, 0 );
                        }
                    } );
                }

                await Task.Delay( 100 );
            }
        }

        private void CreateViewModel()
        {
            var newViewModel = new BibleAudioViewModelWrapper( BindingContext );
            // A rebuilt wrapper keeps the current play state so the icon does not reset during a
            // context change.
            newViewModel.BibleAudio.IsPlaying = _audioPlayer?.IsPlaying ?? false;
            newViewModel.BibleAudio.PlayAudio = new AsyncCommand( async () => await PlayAudioAsync() );
            newViewModel.BibleAudio.PauseAudio = new AsyncCommand( async () => await PauseAudioAsync() );

            _viewModel = newViewModel;
        }

        public void OnAttachedToWindow()
        {
        }

        public void OnDetachedFromWindow()
        {
            // Cancelling stops the monitor loop, so no "Listened" interaction is recorded after
            // the view has left the window.
            _monitorCts?.Cancel();

            if ( _audioPlayer != null )
            {
                _audioPlayer.PropertyChanged -= AudioPlayer_PropertyChanged;
                _audioPlayer.Dispose();
                _audioPlayer = null;
                _viewModel.BibleAudio.IsPlaying = false;
            }
        }

        /// <summary>
        /// Returns true only when a Binding object is attached to the property; a value set
        /// directly does not count.
        /// </summary>
        protected bool IsBound( BindableProperty property )
        {
            var context = getContextMethod?.Invoke( this, new object[] { property } );

            if ( context != null )
            {
                if ( bindingField?.GetValue( context ) is BindingBase binding )
                {
                    return binding != null;
                }
            }

            return false;
        }

        #endregion

        #region ICoverSheetAware

        public Button GetPrimaryActionButton()
        {
            return null;
        }

        public Button GetSecondaryActionButton()
        {
            return null;
        }

        /// <summary>
        /// Called when the cover sheet has been dismissed. This is our cue to
        /// stop any background processing we want to stop when a cover sheet
        /// is displayed.
        /// </summary>
        public void OnCoverSheetDismissed()
        {
            // The monitor is not cancelled here; the loop can still read the player field after it
            // is cleared.
            if ( _audioPlayer != null )
            {
                _audioPlayer.PropertyChanged -= AudioPlayer_PropertyChanged;
                _audioPlayer.Dispose();
                _audioPlayer = null;
                _viewModel.BibleAudio.IsPlaying = false;
            }
        }

        #endregion

        private void AudioPlayer_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( IAudioPlayer.IsPlaying ) )
            {
                // The null fallback covers events that arrive after the player field was cleared.
                _viewModel.BibleAudio.IsPlaying = _audioPlayer?.IsPlaying ?? false;
            }
        }
    }
}
