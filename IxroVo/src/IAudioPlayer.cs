using System.ComponentModel;

namespace IxroVo
{
    /// <summary>
    /// Plays audio from an address.
    /// </summary>
    public interface IAudioPlayer : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether audio is playing.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// Gets the length of the loaded audio in seconds.
        /// </summary>
        double Duration { get; }

        /// <summary>
        /// Gets the position of playing in seconds.
        /// </summary>
        double CurrentPosition { get; }

        /// <summary>
        /// Gets a value indicating whether the audio has played to its end.
        /// </summary>
        bool IsFinished { get; }

        /// <summary>
        /// Loads the audio at an address.
        /// </summary>
        /// <param name="audioUri">The address.</param>
        /// <returns><c>true</c> if it was loaded.</returns>
        Task<bool> LoadAsync( Uri audioUri );

        /// <summary>
        /// Starts playing.
        /// </summary>
        Task PlayAsync();

        /// <summary>
        /// Pauses playing.
        /// </summary>
        void Pause();
    }
}
