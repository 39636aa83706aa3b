using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace IxroVo.Droid
{
    /// <summary>
    /// Interface to be applied to activities to trap back events.
    /// </summary>
    public interface IOnBackPressed
    {
        /// <summary>
        /// Called when back is pressed. Return <c>true</c> to skip this event.
        /// </summary>
        /// <returns></returns>
        bool OnBackPressed();
    }
}
