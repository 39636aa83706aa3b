using IxroVo.UI.Views.CheckIn.Screens;

namespace IxroVo.UI.Views.CheckIn
{
    /// <summary>
    /// A screen of the check-in process.
    /// </summary>
    internal interface ICheckInScreen
    {
        /// <summary>
        /// Occurs when the screen has made the session move on to another screen.
        /// </summary>
        event EventHandler<SessionNeedsUpdateEventArgs> NextScreen;

        /// <summary>
        /// Builds the view the person sees for this screen.
        /// </summary>
        /// <returns>The view.</returns>
        IView GetScreenView();
    }
}
