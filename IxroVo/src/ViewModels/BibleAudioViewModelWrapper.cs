using System.Windows.Input;

using IxroVo.Utilities.Dynamic;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// Wrapper for <see cref="BibleAudioViewModelInternal">BibleAudioViewModelInternal</see>.
    /// </summary>
    public class BibleAudioViewModelWrapper : BindableObjectWrapper
    {
        /// <summary>
        /// Gets or sets the bible audio.
        /// </summary>
        /// <value>The bible audio.</value>
        public BibleAudioViewModelInternal BibleAudio { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BibleAudioViewModelWrapper"/> class.
        /// and also allows the base object to use this if it's born this way.
        /// </summary>
        /// <param name="baseObject">The base object or null.</param>
        public BibleAudioViewModelWrapper( object baseObject ) : base( baseObject )
        {
            // Each wrapper makes its own audio model, so play state is not shared between
            // wrappers.
            BibleAudio = new BibleAudioViewModelInternal();
        }

        /// <summary>
        /// Model object that can be accessed by refrencing AppValues.AudioVerse.
        /// </summary>
        public class BibleAudioViewModelInternal : Microsoft.Maui.Controls.BindableObject
        {
            /// <summary>
            /// The is playing
            /// </summary>
            private bool _isPlaying;

            /// <summary>
            /// Gets or sets a value indicating whether this instance is playing.
            /// </summary>
            /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
            public bool IsPlaying
            {
                get
                {
                    return _isPlaying;
                }
                set
                {
                    // Changing is raised before the field is set and Changed after, so listeners
                    // see the old value and then the new one; both fire even when the value does
                    // not change.
                    OnPropertyChanging( "IsPlaying" );
                    _isPlaying = value;
                    OnPropertyChanged( "IsPlaying" );
                }
            }

            /// <summary>
            /// The play audio
            /// </summary>
            private ICommand _playAudio;

            /// <summary>
            /// Gets or sets the play audio.
            /// </summary>
            /// <value>The play audio.</value>
            public ICommand PlayAudio
            {
                get
                {
                    return _playAudio;
                }
                set
                {
                    // The play command is settable so the audio player can attach its own action
                    // after the model is built.
                    OnPropertyChanging( "PlayAudio" );
                    _playAudio = value;
                    OnPropertyChanged( "PlayAudio" );
                }
            }

            /// <summary>
            /// The pause audio
            /// </summary>
            private ICommand _pauseAudio;
            
            /// <summary>
            /// Gets or sets the pause audio.
            /// </summary>
            /// <value>The pause audio.</value>
            public ICommand PauseAudio
            {
                get
                {
                    return _pauseAudio;
                }
                set
                {
                    OnPropertyChanging( "PauseAudio" );
                    _pauseAudio = value;
                    OnPropertyChanged( "PauseAudio" );
                }
            }

            /// <summary>
            /// The play or pause audio.
            /// </summary>
            public ICommand PlayOrPauseAudio { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="BibleAudioViewModelInternal" /> class.
            /// </summary>
            public BibleAudioViewModelInternal() : base()
            {
                // Sends one tap either to pause or to play based on IsPlaying; the state itself is
                // not changed here, so whoever runs the commands must update IsPlaying.
                PlayOrPauseAudio = new Microsoft.Maui.Controls.Command( () =>
                {
                    if ( IsPlaying )
                    {
                        // A missing or disabled command is skipped silently rather than throwing.
                        if ( PauseAudio?.CanExecute( null ) == true )
                        {
                            PauseAudio.Execute( null );
                        }
                    }
                    else
                    {
                        if ( PlayAudio?.CanExecute( null ) == true )
                        {
                            PlayAudio.Execute( null );
                        }
                    }
                } );
            }
        }
    }
}
