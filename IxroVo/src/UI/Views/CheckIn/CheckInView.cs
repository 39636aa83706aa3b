using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using IxroVo.Cms;
using IxroVo.UI.Views.CheckIn.Screens;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.Utility;
using Command = Microsoft.Maui.Controls.Command;
using Enum = System.Enum;
using IDispatcher = Microsoft.Maui.Dispatching.IDispatcher;

namespace IxroVo.UI.Views.CheckIn;

/// <summary>
/// Hosts one navigation layout that stacks a view per session, with a loading overlay drawn in the
/// same grid cell above it.
/// </summary>
internal class CheckInView : ContentView
{
    /// <summary>
    /// Identifies the CurrentSession bindable property.
    /// </summary>
    public static readonly BindableProperty CurrentSessionProperty
        = BindableProperty.Create( nameof( CurrentSession ), typeof( CheckInSession ), typeof( CheckInView ), defaultValue: null, BindingMode.TwoWay, propertyChanged: OnCurrentSessionChanged );

    /// <summary>
    /// The current session that is driving the check-in.
    /// </summary>
    public CheckInSession CurrentSession
    {
        get => ( CheckInSession ) GetValue( CurrentSessionProperty );
        private set => SetValue( CurrentSessionProperty, value );
    }

    /// <summary>
    /// Keeps track of all of our previous states. This can drive the previous
    /// command for the navigation.
    /// </summary>
    public Stack<CheckInSession> SessionHistory { get; private set; }

    /// <summary>
    /// The navigation layout that contains our nested navigation support.
    /// </summary>
    private NavigationLayout NavigationLayout { get; set; }

    /// <summary>
    /// The command to execute when we want to go to the previous screen.
    /// </summary>
    private readonly ICommand _previousScreenCommand;

    /// <summary>
    /// The view that will be presented when the session status is
    /// <c>Loading</c> and the session has <c>ShowLoadingScreen</c> enabled.
    /// </summary>
    public View LoadingView { get; init; }

    /// <summary>
    /// Available values for the suffixes.
    /// </summary>
    public List<ListItemBag> SuffixValues { get; init; }

    /// <summary>
    /// Available values for grades.
    /// </summary>
    public List<ListItemBag> GradeValues { get; init; }

    /// <summary>
    /// Tracks whether we should animate the push.
    /// </summary>
    private bool _animatePush;

    /// <summary>
    /// Tracks whether we should animate the pop.
    /// </summary>
    private bool _animatePop;

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckInView"/> class.
    /// </summary>
    /// <param name="session">The starting check-in session.</param>
    /// <param name="loadingView">The view to present to the user when the session has loading enabled.</param>
    public CheckInView( CheckInSession session, View loadingView )
    {
        _previousScreenCommand = new Command( ProcessPreviousCommand );

        LoadingView = loadingView;

        // LoadingView must already be set at this point, because ConfigureContent reads it.
        ConfigureContent();

        SessionHistory = new Stack<CheckInSession>();

        // With no previous value, the change handler skips the history, so the starting session is
        // never pushed.
        CurrentSession = session;

        // Only the starting session is subscribed, so loading changes on later sessions do not
        // show the overlay through this handler.
        session.LoadingStatusChanged += ( sender, args ) =>
        {
            if ( ( sender as CheckInSession ).ShowLoadingScreen )
            {
                ShowLoading();
            }
        };
    }

    /// <summary>
    /// Called when <see cref="CurrentSession"/> has been changed.
    /// </summary>
    /// <param name="bindable"></param>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    private static void OnCurrentSessionChanged( BindableObject bindable, object oldValue, object newValue )
    {
        if ( bindable is not CheckInView checkInView )
        {
            return;
        }

        if ( newValue is not CheckInSession newSession )
        {
            return;
        }

        // Show the loading screen right away so we can catch up to next screen
        // if needed.
        if ( newSession.ShowLoadingScreen )
        {
            checkInView.ShowLoading();
        }

        checkInView.Dispatcher.DispatchAsync(async () =>
        {
            // A push is animated when either a forward step or a back step asked for it; both
            // flags are cleared after the push.
            var animated = checkInView._animatePush || checkInView._animatePop;

            if ( oldValue is CheckInSession oldSession )
            {
                // If we don't have any screens yet, push the session on.
                if ( checkInView.SessionHistory.Any() )
                {
                    // If the new state doesn't match our current state, then
                    // push it on.
                    if ( !ReferenceEquals( newSession, checkInView.SessionHistory.Peek() ) )
                    {
                        checkInView.SessionHistory.Push( newSession );
                    }
                }
                else
                {
                    checkInView.SessionHistory.Push( newSession );
                }

                // If the old session had loading shown, and the new session doesn't,
                // then don't use the animated version. This is because that means they
                // have no idea what the old session state was, only the final state.
                if ( oldSession.ShowLoadingScreen && !newSession.ShowLoadingScreen )
                {
                    animated = false;
                }
            }

            // A session with no screen is not shown; the next screen is resolved and assigned,
            // which calls this handler again.
            if ( newSession.Screen == CheckInScreenType.None )
            {
                checkInView.Dispatcher.Dispatch(async () =>
                {
                    checkInView.CurrentSession = await newSession.WithNextScreenAsync();
                });

                return;
            }

            // Screen types the switch does not map produce a null screen, so this line and
            // GetScreen's subscription would throw on them.
            var screenView = checkInView.GetScreen( newSession.Screen ).GetScreenView() as View;

            NavigationLayout.SetHasNavigationBar(screenView, false);

            // The pop flag is passed as well, so the layout can run the transition in the back
            // direction when going back.
            await checkInView.NavigationLayout.PushViewAsync( screenView, animated, checkInView._animatePop );
            checkInView._animatePop = false;
            checkInView._animatePush = false;

            // A session still flagged for loading leaves the overlay visible over the screen that
            // was just pushed.
            if ( !newSession.ShowLoadingScreen )
            {
                checkInView.HideLoading();
            }
        } );
    }

    /// <summary>
    /// Configures the content of this view.
    /// </summary>
    private void ConfigureContent()
    {
        var gridView = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star }
            }
        };

        var rootView = new Grid();
        NavigationLayout.SetHasNavigationBar(rootView, false);

        var navigationLayout = new NavigationLayout(rootView);

        gridView.Add(navigationLayout);
        NavigationLayout = navigationLayout;

        // The overlay shares a cell with the navigation layout and is added after it, so it draws
        // on top once made visible.
        LoadingView.IsVisible = false;

        gridView.Add(LoadingView);

        var borderView = new StyledBorder
        {
            Content = gridView
        };

        Content = borderView;
    }

    /// <summary>
    /// Gets the screen representing the check-in state.
    /// </summary>
    /// <param name="screenType">Type of the screen.</param>
    /// <returns>A <see cref="ICheckInScreen"/> that represents the view a user sees during a given check-in state.</returns>
    private ICheckInScreen GetScreen( CheckInScreenType screenType )
    {
        var screen = screenType switch
        {
            CheckInScreenType.Welcome => GetWelcomeView(),
            CheckInScreenType.PersonSelect => GetPersonSelectScreen(),
            CheckInScreenType.ScheduleSelect => GetScheduleSelectScreen(),
            CheckInScreenType.AbilityLevelSelect => GetAbilityLevelSelectScreen(),
            CheckInScreenType.AreaSelect => GetAreaSelectScreen(),
            CheckInScreenType.GroupSelect => GetGroupSelectScreen(),
            CheckInScreenType.LocationSelect => GetLocationSelectScreen(),
            CheckInScreenType.Success => GetSuccessScreen(),
            CheckInScreenType.Error => GetErrorScreen(),
            _ => null
        };

        // Each screen is subscribed once and never unsubscribed, so every screen that is built
        // stays reachable from this view.
        screen.NextScreen += OnNextScreen;

        return screen;
    }

    /// <summary>
    /// Gets the view for the welcome screen.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.Welcome"/>.</returns>
    private ICheckInScreen GetWelcomeView()
    {
        return null;
    }

    /// <summary>
    /// Gets the view for the person select screen.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.PersonSelect"/>.</returns>
    private PersonSelectScreen GetPersonSelectScreen()
    {
        var viewModel = new Screens.PersonSelectViewModel
        {
            SuffixValues = SuffixValues,
            GradeValues = GradeValues,
            PreviousCommand = _previousScreenCommand
        };

        return new PersonSelectScreen(viewModel, CurrentSession);
    }

    /// <summary>
    /// Get the view for the screen that lets them select their schedule.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.ScheduleSelect"/>.</returns>
    private ScheduleSelectScreen GetScheduleSelectScreen()
    {
        var viewModel = new ScheduleSelectViewModel
        {
            PreviousCommand = _previousScreenCommand
        };

        return new ScheduleSelectScreen( viewModel, CurrentSession );
    }

    /// <summary>
    /// Gets the view for the screen that lets them select the ability level.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.AbilityLevelSelect"/>.</returns>
    private AbilityLevelSelectScreen GetAbilityLevelSelectScreen()
    {
        var viewModel = new AbilityLevelSelectViewModel
        {
            PreviousCommand = _previousScreenCommand
        };

        return new AbilityLevelSelectScreen( viewModel, CurrentSession );
    }

    /// <summary>
    /// Gets the view for the screen that lets them select the area.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.AreaSelect"/>.</returns>
    private ICheckInScreen GetAreaSelectScreen()
    {
        var viewModel = new AreaSelectViewModel()
        {
            PreviousCommand = _previousScreenCommand
        };

        return new AreaSelectScreen( viewModel, CurrentSession );
    }

    /// <summary>
    /// Gets the view for the screen that lets them select the group.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.GroupSelect"/>.</returns>
    private ICheckInScreen GetGroupSelectScreen()
    {
        var viewModel = new GroupSelectViewModel
        {
            PreviousCommand = _previousScreenCommand
        };

        return new GroupSelectScreen( viewModel, CurrentSession );
    }

    /// <summary>
    /// Gets the view for the screen that lets them select the location.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.LocationSelect"/>.</returns>
    private ICheckInScreen GetLocationSelectScreen()
    {
        var viewModel = new LocationSelectViewModel()
        {
            PreviousCommand = _previousScreenCommand
        };

        return new LocationSelectScreen( viewModel, CurrentSession );
    }

    /// <summary>
    /// Gets the view for the screen that lets them know the check-in was successful.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.Success"/>.</returns>
    private SuccessScreen GetSuccessScreen()
    {
        var viewModel = new SuccessViewModel();

        return new SuccessScreen( viewModel, CurrentSession );
    }

    /// <summary>
    /// Gets the view for the screen that lets them know there was a problem
    /// with the check-in.
    /// </summary>
    /// <returns>A <see cref="IView"/> that represents the view to show during <see cref="CheckInScreenType.Error"/>.</returns>
    private ICheckInScreen GetErrorScreen()
    {
        var viewModel = new ErrorViewModel();

        return new ErrorScreen( viewModel, CurrentSession );
    }

    private void ProcessPreviousCommand()
    {
        // The stack's top is the screen on view, so this needs two entries: with one, Peek after
        // the Pop throws on an empty stack.
        if ( SessionHistory != null && SessionHistory.Count > 1 )
        {
            _animatePop = true;
            SessionHistory.Pop();

            var session = SessionHistory.Peek();

            CurrentSession = session;
        }
    }

    /// <summary>
    /// Shows the loading view and hides the navigation layout.
    /// </summary>
    private void ShowLoading()
    {
        NavigationLayout.IsVisible = false;
        LoadingView.IsVisible = true;
    }

    /// <summary>
    /// Hides the loading view and shows the navigation layout.
    /// </summary>
    private void HideLoading()
    {
        NavigationLayout.IsVisible = true;
        LoadingView.IsVisible = false;
    }

    /// <summary>
    /// Called when the next screen state is needed.
    /// </summary>
    /// <param name="sender">The object that sent the event.</param>
    /// <param name="args">The updated event arguments.</param>
    private void OnNextScreen(object sender, SessionNeedsUpdateEventArgs args)
    {
        // Set before CurrentSession, because the property-changed handler reads this flag when it
        // runs.
        _animatePush = args.Animated;
        CurrentSession = args.NewSession;
    }
}
