using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Slider;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Cast Session Listener
    /// </summary>
    public interface ICastSource
    {
        /// <summary>
        /// Cast started
        /// </summary>
        void CastSessionStarted();

        /// <summary>
        /// Cast ended
        /// </summary>
        void CastSessionEnded();

        /// <summary>
        /// Cast Aborted
        /// </summary>
        void CastSessionAborted();

        /// <summary>
        /// Cast progress
        /// </summary>
        /// <param name="progress">The progress.</param>
        /// <param name="duration">The duration.</param>
        void CastSessionProgress( int progress, int duration );

        /// <summary>
        /// Cast media finished
        /// </summary>
        void CastSessionPlaybackFinished();
    }
}
