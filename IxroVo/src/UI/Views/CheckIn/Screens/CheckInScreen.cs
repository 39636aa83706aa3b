using System.Windows.Input;
using IxroVo.Utilities;
using IxroVo.Utilities.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens;

/// <summary>
/// Base class for all Check-In screens.
/// </summary>
/// <typeparam name="TViewModel">The view model to use for this screen.</typeparam>
internal abstract class CheckInScreen<TViewModel> : ICheckInScreen
    where TViewModel : CheckInScreenViewModel
{
    /// <summary>
    /// The next screen the session should use when needed.
    /// </summary>
    public event EventHandler<SessionNeedsUpdateEventArgs> NextScreen;

    /// <summary>
    /// The current check-in session.
    /// </summary>
    public readonly CheckInSession Session;

    /// <summary>
    /// The view model.
    /// </summary>
    public TViewModel ViewModel { get; }

    /// <inheritdoc cref="ICheckInScreen.GetScreenView"/>
    public abstract IView GetScreenView();

    /// <summary>
    /// Creates a new instance of <see cref="CheckInScreen{TViewModel}"/>.
    /// </summary>
    /// <param name="viewModel">The view model to use when configuring views.</param>
    /// <param name="session">The check-in session.</param>
    protected CheckInScreen(TViewModel viewModel, CheckInSession session)
    {
        ViewModel = viewModel;
        // The session is fixed for this screen's lifetime, so every selection starts from the
        // session as it was when the screen was built.
        Session = session;
    }

    /// <summary>
    /// Processes the next screen.
    /// </summary>
    /// <param name="newSession">The new session containing the new screen.</param>
    protected void ProcessNextScreen( CheckInSession newSession, bool animated = true )
    {
        // With no subscriber the new session is dropped without error; the host subscribes when it
        // builds the screen.
        NextScreen?.Invoke(this, new SessionNeedsUpdateEventArgs(newSession, animated));
    }
}

/// <summary>
/// Event arguments for when a screen needs an updated session.
/// </summary>
internal class SessionNeedsUpdateEventArgs : EventArgs
{
    /// <summary>
    /// Gets the new session that should be next.
    /// </summary>
    public CheckInSession NewSession { get; }

    /// <summary>
    /// Gets a value indicating whether this should be an animated transition.
    /// </summary>
    public bool Animated { get; }

    /// <summary>
    /// Creates a new instance of <see cref="SessionNeedsUpdateEventArgs"/>
    /// </summary>
    /// <param name="newSession">The new session.</param>
    /// <param name="animated"><c>true</c> if this should be animated, <c>false</c> otherwise.</param>
    public SessionNeedsUpdateEventArgs(CheckInSession newSession, bool animated)
    {
        NewSession = newSession;
        Animated = animated;
    }
}

/// <summary>
/// Base class for all view models used by Check-In screens.
/// </summary>
internal class CheckInScreenViewModel : ViewModelBindableObject
{
    /// <summary>
    /// The command to execute when we want to go to the previous screen.
    /// </summary>
    public ICommand PreviousCommand { get; init; }
}
