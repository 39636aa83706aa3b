using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.RestServices;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using IxroVo.ViewModels.Onboarding;

namespace IxroVo.Blocks.Security
{
    /// <summary>
    /// Displays a form that allows a user to create a new profile on the website.
    /// This is typically used only for authenticated kiosk experiences or apps
    /// which allow creation of unauthenticated profiles.
    /// </summary>
    [BlockTypeGuid( "9544EE9E-07C2-4F14-9C93-3B16EBF0CC47" )]
    public class OnboardPerson : BlockBase<Configuration, BlockViewModel<Configuration>>
    {
        #region Helper Methods

        /// <summary>
        /// Updates the view model with the given screen's configuration settings.
        /// </summary>
        /// <param name="screen">The screen the view model belongs to.</param>
        /// <param name="viewModel">The view model to be updated.</param>
        private void ConfigureStandardViewModelSettingsForScreen( OnboardScreen screen, OnboardingViewModelBase viewModel )
        {
            // When there are no screen settings, or none for this screen, the view model's title
            // and subtitle are left unchanged.
            var screenSettings = ViewModel.ConfigurationValues.ScreenSettings?.FirstOrDefault( a => a.Screen == screen );

            if ( screenSettings != null )
            {
                viewModel.Title = screenSettings.Title;
                viewModel.Subtitle = screenSettings.Subtitle;
            }

            // Every screen gets its own header view instance, because one view cannot be the child
            // of two parents.
            if ( ViewModel.ConfigurationValues.HeaderXaml.IsNotNullOrWhiteSpace() )
            {
                viewModel.HeaderView = GetCustomHeaderView( ViewModel.ConfigurationValues.HeaderXaml );
            }
        }

        /// <summary>
        /// Gets a view representing the custom XAML header content to use on the screens.
        /// </summary>
        /// <param name="xaml">The custom XAML header content.</param>
        /// <returns>An instance of <see cref="View"/> to display to the user; will not be <c>null</c>.</returns>
        private View GetCustomHeaderView( string xaml )
        {
            // The XAML is wrapped in a ContentView root so LoadFromXaml can apply it to the new
            // ContentView.
            xaml = xaml.WrapOuterXamlContent( nameof( ContentView ) );

            try
            {
                var contentView = new ContentView();

                contentView.LoadFromXaml( xaml );

                return contentView;
            }
            catch ( Exception ex )
            {
                // Invalid XAML is shown as a notification box instead of failing the whole screen.
                // Because of this, the method never returns null.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The minimum version required on the server in order to create or update
        /// a person through the app.
        /// </summary>
        private static readonly Version ServerUpdatePersonRequiredVersion = new Version( "1.13.0.24" );

        /// <summary>
        /// The navigation layout that will be used to display all the onboarding screens.
        /// </summary>
        private NavigationLayout _navigationLayout;

        /// <summary>
        /// The view model that always represents the current state of all the information
        /// that is being collected.
        /// </summary>
        private OnboardingViewModel _viewModel;

        /// <summary>
        /// The list of all screens in the order they should be displayed to the user.
        /// </summary>
        private List<ScreenReference> _screenReferences;

        /// <summary>
        /// The last state returned from the server to check on the expected state of the onboard session.
        /// </summary>
        private string _lastServerState;

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // The screen list is built first, because BuildViewModel computes the Next/Finish
            // labels from it.
            PrepareScreenReferences();
            BuildViewModel();

            if ( AppState.Current.CurrentPerson != null && AppState.Current.RockServerVersion >= ServerUpdatePersonRequiredVersion )
            {
                // A signed-in person on a server that supports updates only edits interests,
                // notifications and campus. Identity screens are dropped so the flow starts at the
                // first remaining screen. The order matters: this must run after
                // PrepareScreenReferences and before the first view is created from the list.
                _screenReferences.RemoveAll( s => s.Screen == OnboardScreen.Hello
                    || s.Screen == OnboardScreen.CodeSent
                    || s.Screen == OnboardScreen.Welcome
                    || s.Screen == OnboardScreen.GetToKnow
                    || s.Screen == OnboardScreen.ConnectionOpportunity
                );

                // The signed-in person's campus preselects the picker, and a missing campus is
                // stored as Guid.Empty.
                _viewModel.Campus.SelectedCampus = AppState.Current.CurrentPerson.CampusGuid.ToStringSafe();
                _viewModel.Campus.CampusGuid = AppState.Current.CurrentPerson.CampusGuid ?? Guid.Empty;

                // Passing true always removes the create login screen here, because the person is
                // already signed in. The call also re-evaluates the hide-if-known rules and
                // refreshes every Next/Finish label after the removals.
                UpdateScreenReferences( true );

                // The first screen left in the list has nothing under it on the navigation stack,
                // so its back button is hidden. Any later screen keeps it. When the list is empty,
                // the check on Any() avoids calling First() on an empty list.
                _viewModel.Interests.IsBackButtonVisible = _screenReferences.Any() && !( _screenReferences.First().Screen == OnboardScreen.Interests );
                _viewModel.Notifications.IsBackButtonVisible = _screenReferences.Any() && !( _screenReferences.First().Screen == OnboardScreen.Notifications );
                _viewModel.Campus.IsBackButtonVisible = _screenReferences.Any() && !( _screenReferences.First().Screen == OnboardScreen.Campus );
            }
            else
            {
                _viewModel.Interests.IsBackButtonVisible = true;
                _viewModel.Notifications.IsBackButtonVisible = true;
                _viewModel.Campus.IsBackButtonVisible = true;
            }

            // Every screen can be removed for a signed-in person, for example when campus is
            // hidden-if-known and no interests or notifications are configured. In that case the
            // user goes straight to the completed page, and no navigation layout is ever built.
            if ( _screenReferences.Count == 0 )
            {
                // The completed page is shown, not pushed, so the user cannot go back into
                // onboarding.
                await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.CompletedPageGuid, NavigateMode.Show );
                return;
            }

            var view = ( View ) _screenReferences.First().DataTemplate.CreateContent();

            NavigationLayout.SetHasNavigationBar( view, false );

            _navigationLayout = new NavigationLayout( view );

            // The content and binding context are assigned on the dispatcher because OnLoadAsync
            // may resume on a non-UI thread after the awaits above.
            await Dispatcher.DispatchAsync( () =>
            {
                // The wrapper exposes both the block's own binding context and the onboarding view
                // model to the screen templates.
                _navigationLayout.BindingContext = new OnboardingViewModelWrapper( this.BindingContext, _viewModel );
                this.Content = _navigationLayout;
            } );
        }

        /// <summary>
        /// Populates the <see cref="_viewModel"/> field and configures
        /// all of its screen view models.
        /// </summary>
        private void BuildViewModel()
        {
            _viewModel = new OnboardingViewModel
            {
                Hello = new OnboardingHelloViewModel( ViewModel.ConfigurationValues.CanAuthenticateBySms, ViewModel.ConfigurationValues.CanAuthenticateByEmail, ViewModel.ConfigurationValues.LoginPageGuid != null ),
                CodeSent = new OnboardingCodeSentViewModel(),
                Name = new OnboardingNameViewModel(),
                PersonalInformation = new OnboardingPersonalInformationViewModel(),
                ContactInformation = new OnboardingContactInformationViewModel(),
                Interests = new OnboardingInterestsViewModel(),
                Notifications = new OnboardingNotificationsViewModel(),
                Campus = new OnboardingCampusViewModel( ViewModel.ConfigurationValues.OnlineCampusGuid != null, ViewModel.ConfigurationValues.DoNotAttendCampusGuid != null ),
                CreateLogin = new OnboardingCreateLoginViewModel()
            };

            //
            // Configure all the view models.
            //
            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.Hello, _viewModel.Hello );
            // Hello uses fixed text, because its Next action sends a code instead of advancing.
            _viewModel.Hello.NextButtonText = "Send Code";
            _viewModel.Hello.IsSkipButtonVisible = ViewModel.ConfigurationValues.AllowSkipOfOnboarding;
            _viewModel.Hello.NextScreen += Hello_SendCodeAsync;
            _viewModel.Hello.ShowLogin += Hello_ShowLoginAsync;
            _viewModel.Hello.SkipScreen += Hello_SkipScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.CodeSent, _viewModel.CodeSent );
            _viewModel.CodeSent.NextScreen += CodeSent_ConfirmCodeAsync;
            _viewModel.CodeSent.BackScreen += PopScreenAsync;

            // The Welcome screen's title and subtitle are applied to the name view model. The
            // Welcome screen is where the name is entered.
            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.Welcome, _viewModel.Name );
            _viewModel.Name.NextButtonText = GetNextButtonText( OnboardScreen.Welcome );
            _viewModel.Name.NextScreen += Name_NextScreenAsync;
            _viewModel.Name.BackScreen += Name_BackScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.GetToKnow, _viewModel.PersonalInformation );
            _viewModel.PersonalInformation.IsGenderVisible = ViewModel.ConfigurationValues.GenderVisibility != VisibilityTriState.Hidden;
            _viewModel.PersonalInformation.IsGenderRequired = ViewModel.ConfigurationValues.GenderVisibility == VisibilityTriState.Required;
            _viewModel.PersonalInformation.IsBirthDateVisible = ViewModel.ConfigurationValues.BirthDateVisibility != VisibilityTriState.Hidden;
            _viewModel.PersonalInformation.IsBirthDateRequired = ViewModel.ConfigurationValues.BirthDateVisibility == VisibilityTriState.Required;
            _viewModel.PersonalInformation.NextButtonText = GetNextButtonText( OnboardScreen.GetToKnow );
            _viewModel.PersonalInformation.NextScreen += PersonalInformation_NextScreenAsync;
            _viewModel.PersonalInformation.BackScreen += PopScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.ConnectionOpportunity, _viewModel.ContactInformation );
            _viewModel.ContactInformation.IsMobilePhoneVisible = ViewModel.ConfigurationValues.MobilePhoneVisibility != VisibilityTriState.Hidden;
            _viewModel.ContactInformation.IsMobilePhoneRequired = ViewModel.ConfigurationValues.MobilePhoneVisibility == VisibilityTriState.Required;
            _viewModel.ContactInformation.IsEmailAddressVisible = ViewModel.ConfigurationValues.EmailAddressVisibility != VisibilityTriState.Hidden;
            _viewModel.ContactInformation.IsEmailAddressRequired = ViewModel.ConfigurationValues.EmailAddressVisibility == VisibilityTriState.Required;
            _viewModel.ContactInformation.NextButtonText = GetNextButtonText( OnboardScreen.ConnectionOpportunity );
            _viewModel.ContactInformation.NextScreen += ContactInformation_NextScreenAsync;
            _viewModel.ContactInformation.BackScreen += PopScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.Interests, _viewModel.Interests );
            var interests = ViewModel.ConfigurationValues.Interests;
            // Only the final topic area is flagged as last, and only when there are two or more. A
            // single topic is never flagged.
            if ( interests?.Count > 1 )
            {
                interests.Last().IsLast = true;
            }
            _viewModel.Interests.TopicAreas = interests;
            _viewModel.Interests.NextButtonText = GetNextButtonText( OnboardScreen.Interests );
            _viewModel.Interests.NextScreen += Interests_NextScreenAsync;
            _viewModel.Interests.BackScreen += PopScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.Notifications, _viewModel.Notifications );
            _viewModel.Notifications.NextButtonText = GetNextButtonText( OnboardScreen.Notifications );
            _viewModel.Notifications.EnableNotifications += Notifications_EnableNotificationsAsync;
            _viewModel.Notifications.NextScreen += Notifications_NextScreenAsync;
            _viewModel.Notifications.BackScreen += PopScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.Campus, _viewModel.Campus );
            // The first picker entry is a blank item, so no campus is preselected until the user
            // picks one.
            var campuses = new List<PickerItem>
            {
                new PickerItem()
            };
            if ( ViewModel.ConfigurationValues.Campuses != null )
            {
                foreach ( var campus in ViewModel.ConfigurationValues.Campuses )
                {
                    campuses.Add( new PickerItem
                    {
                        Text = campus.Name,
                        Value = campus.Guid.ToString()
                    } );
                }
            }
            _viewModel.Campus.Campuses = campuses;
            _viewModel.Campus.NextButtonText = GetNextButtonText( OnboardScreen.Campus );
            _viewModel.Campus.NextScreen += Campus_NextScreenAsync;
            _viewModel.Campus.AttendOnline += Campus_AttendOnlineAsync;
            _viewModel.Campus.DoNotAttend += Campus_DoNotAttendAsync;
            _viewModel.Campus.BackScreen += PopScreenAsync;

            ConfigureStandardViewModelSettingsForScreen( OnboardScreen.CreateLogin, _viewModel.CreateLogin );
            _viewModel.CreateLogin.NextButtonText = GetNextButtonText( OnboardScreen.CreateLogin );
            // The skip button is hidden only when creating a login is required.
            _viewModel.CreateLogin.IsSkipButtonVisible = ViewModel.ConfigurationValues.CreateLoginVisibility != VisibilityTriState.Required;
            _viewModel.CreateLogin.NextScreen += CreateLogin_NextScreenAsync;
            _viewModel.CreateLogin.SkipScreen += CreateLogin_SkipScreenAsync;
            _viewModel.CreateLogin.BackScreen += PopScreenAsync;
        }

        /// <summary>
        /// Prepares the screen references from the block's configuration.
        /// </summary>
        private void PrepareScreenReferences()
        {
            var screenReferences = new List<ScreenReference>();
            var templates = AppState.Current.GetService<DefaultTemplates>();

            //
            // These screens are required.
            //
            screenReferences.Add( new ScreenReference( OnboardScreen.Hello, templates.OnboardingHelloTemplate ) );
            screenReferences.Add( new ScreenReference( OnboardScreen.CodeSent, templates.OnboardingCodeSentTemplate ) );

            //
            // These screens are always visible.
            //
            screenReferences.Add( new ScreenReference( OnboardScreen.Welcome, templates.OnboardingNameTemplate ) );

            //
            // These screens can be turned off.
            //
            if ( ViewModel.ConfigurationValues.GenderVisibility != VisibilityTriState.Hidden
                || ViewModel.ConfigurationValues.BirthDateVisibility != VisibilityTriState.Hidden )
            {
                screenReferences.Add( new ScreenReference( OnboardScreen.GetToKnow, templates.OnboardingPersonalInformationTemplate ) );
            }

            if ( ViewModel.ConfigurationValues.MobilePhoneVisibility != VisibilityTriState.Hidden
                || ViewModel.ConfigurationValues.EmailAddressVisibility != VisibilityTriState.Hidden )
            {
                screenReferences.Add( new ScreenReference( OnboardScreen.ConnectionOpportunity, templates.OnboardingContactInformationTemplate ) );
            }

            // Connection Topics / Interests screen
            if ( ViewModel.ConfigurationValues.Interests != null && ViewModel.ConfigurationValues.Interests.Any() )
            {
                screenReferences.Add( new ScreenReference( OnboardScreen.Interests, templates.OnboardingInterestTemplate ) );
            }

            // Push Notification screen
            if ( ViewModel.ConfigurationValues.RequestNotificationPermission && "<firebase-app-id>".IsNotNullOrWhiteSpace() && "<firebase-sender-id>".IsNotNullOrWhiteSpace() )
            {
                screenReferences.Add( new ScreenReference( OnboardScreen.Notifications, templates.OnboardingNotificationsTemplate ) );
            }

            // Campus screen
            if ( ViewModel.ConfigurationValues.Campuses?.Count > 1 )
            {
                screenReferences.Add( new ScreenReference( OnboardScreen.Campus, templates.OnboardingCampusTemplate ) );
            }
            else if ( ViewModel.ConfigurationValues.Campuses?.Count == 1 )
            {
                //
                // If there is an online or do not attend campus that differs
                // from the single campus, add the onboard screen anyway. That
                // way the user will be able to choose between them.
                //
                var campus = ViewModel.ConfigurationValues.Campuses[0];
                var doNotAttendCampusGuid = ViewModel.ConfigurationValues.DoNotAttendCampusGuid ?? campus.Guid;
                var onlineCampusGuid = ViewModel.ConfigurationValues.OnlineCampusGuid ?? campus.Guid;

                // A single campus still gets the screen when an online or do-not-attend campus is
                // configured that differs from it. Each missing optional campus falls back to the
                // single campus's own guid, so it never counts as different. For example, with one
                // campus A, online campus B and no do-not-attend campus, the check is A != A || A
                // != B, which is true, so the screen is added.
                if ( campus.Guid != doNotAttendCampusGuid || campus.Guid != onlineCampusGuid )
                {
                    screenReferences.Add( new ScreenReference( OnboardScreen.Campus, templates.OnboardingCampusTemplate ) );
                }
            }

            // The create login screen is added unless it is hidden. Later it may still be removed
            // by UpdateScreenReferences.
            if ( ViewModel.ConfigurationValues.CreateLoginVisibility != VisibilityTriState.Hidden )
            {
                screenReferences.Add( new ScreenReference( OnboardScreen.CreateLogin, templates.OnboardingCreateLoginTemplate ) );
            }

            _screenReferences = screenReferences;
        }

        /// <summary>
        /// Updates the <see cref="_screenReferences"/> field as well as the view
        /// model with settings to prepare for the next screen to be shown.
        /// </summary>
        /// <param name="hideCreateLogin"><c>true</c> to hide the create login screen (if currently visible).</param>
        private void UpdateScreenReferences( bool hideCreateLogin )
        {
            if ( hideCreateLogin )
            {
                // SingleOrDefault assumes each screen appears at most once in the list, and
                // PrepareScreenReferences adds each screen only once.
                var createLoginScreenReference = _screenReferences.SingleOrDefault( a => a.Screen == OnboardScreen.CreateLogin );

                if ( createLoginScreenReference != null )
                {
                    _screenReferences.Remove( createLoginScreenReference );
                }
            }

            //
            // Check if any of the personal information fields are still visible,
            // if they aren't then remove the personal information screen.
            //
            var personalInformationScreenReference = _screenReferences.SingleOrDefault( a => a.Screen == OnboardScreen.GetToKnow );

            if ( personalInformationScreenReference != null )
            {
                if ( ViewModel.ConfigurationValues.HideGenderIfKnown && _viewModel.PersonalInformation.IsGenderVisible )
                {
                    // A gender counts as known only when it has a value other than Unknown. So
                    // Unknown keeps the field visible even when HideGenderIfKnown is on. A field
                    // already hidden by configuration is never re-shown, because of the
                    // IsGenderVisible check above.
                    _viewModel.PersonalInformation.IsGenderVisible = !_viewModel.PersonalInformation.Gender.HasValue || _viewModel.PersonalInformation.Gender.Value == Gender.Unknown;
                }

                if ( ViewModel.ConfigurationValues.HideBirthDateIfKnown && _viewModel.PersonalInformation.IsBirthDateVisible )
                {
                    _viewModel.PersonalInformation.IsBirthDateVisible = !_viewModel.PersonalInformation.BirthDate.HasValue;
                }

                // The screen is removed only when both of its fields end up hidden. One visible
                // field keeps the whole screen.
                if ( !_viewModel.PersonalInformation.IsGenderVisible && !_viewModel.PersonalInformation.IsBirthDateVisible )
                {
                    _screenReferences.Remove( personalInformationScreenReference );
                }
            }

            //
            // Check if any of the contact information fields are still visible,
            // if they aren't then remove the contact information screen.
            //
            var contactInformationScreenReference = _screenReferences.SingleOrDefault( a => a.Screen == OnboardScreen.ConnectionOpportunity );

            if ( contactInformationScreenReference != null )
            {
                if ( ViewModel.ConfigurationValues.HideEmailAddressIfKnown && _viewModel.ContactInformation.IsEmailAddressVisible )
                {
                    // An address or number that was prefilled from the server or from the Hello
                    // screen counts as known, so it hides the field.
                    _viewModel.ContactInformation.IsEmailAddressVisible = !_viewModel.ContactInformation.EmailAddress.IsNotNullOrWhiteSpace();
                }

                if ( ViewModel.ConfigurationValues.HideMobilePhoneIfKnown && _viewModel.ContactInformation.IsMobilePhoneVisible )
                {
                    _viewModel.ContactInformation.IsMobilePhoneVisible = !_viewModel.ContactInformation.MobilePhone.IsNotNullOrWhiteSpace();
                }

                if ( !_viewModel.ContactInformation.IsEmailAddressVisible && !_viewModel.ContactInformation.IsMobilePhoneVisible )
                {
                    _screenReferences.Remove( contactInformationScreenReference );
                }
            }

            //
            // Check if the campus selection should be removed based on the current configuration.
            // Only do this if the campus screen is actually already being shown.
            //
            var campusScreenReference = _screenReferences.SingleOrDefault( a => a.Screen == OnboardScreen.Campus );

            // The campus screen is dropped only when HideCampusIfKnown is set and a campus guid is
            // already present. Guid.Empty stands for "no campus known".
            if ( campusScreenReference != null
                && ViewModel.ConfigurationValues.HideCampusIfKnown
                && _viewModel.Campus.CampusGuid != Guid.Empty )
            {
                _screenReferences.Remove( campusScreenReference );
            }

            //
            // Update the next action buttons because screens could have been removed.
            //
            _viewModel.PersonalInformation.NextButtonText = GetNextButtonText( OnboardScreen.GetToKnow );
            _viewModel.ContactInformation.NextButtonText = GetNextButtonText( OnboardScreen.ConnectionOpportunity );
            _viewModel.Interests.NextButtonText = GetNextButtonText( OnboardScreen.Interests );
            _viewModel.Notifications.NextButtonText = GetNextButtonText( OnboardScreen.Notifications );
            _viewModel.Campus.NextButtonText = GetNextButtonText( OnboardScreen.Campus );
            _viewModel.CreateLogin.NextButtonText = GetNextButtonText( OnboardScreen.CreateLogin );
        }

        /// <summary>
        /// Determines if the screen is the last screen to be displayed.
        /// </summary>
        /// <param name="screen">The screen in question.</param>
        /// <returns><c>true</c> if the provided screen is the last screen to be displayed.</returns>
        private bool IsLastScreen( OnboardScreen screen )
        {
            // FindIndex returns -1 for a screen that is not in the list. That gives 0 == Count, so
            // a missing screen is reported as last only when the list is empty. Example: with 5
            // screens, a screen at index 4 gives 4 + 1 == 5, which is true.
            return ( _screenReferences.FindIndex( a => a.Screen == screen ) + 1 ) == _screenReferences.Count;
        }

        /// <summary>
        /// Gets the next screen view after the given screen.
        /// </summary>
        /// <param name="screen">The screen that will be displayed prior to the screen being returned.</param>
        /// <returns>An instance of <see cref="View"/> that should be displayed to the user; or <c>null</c> if there are no more screens left.</returns>
        private View GetNextScreenViewAfterScreen( OnboardScreen screen )
        {
            // SkipWhile finds the given screen, and Skip(1) moves to the screen after it. If the
            // given screen has been removed, the result is empty and null is returned, which sends
            // the user to the completed page.
            var nextScreen = _screenReferences.SkipWhile( a => a.Screen != screen )
                .Skip( 1 )
                .FirstOrDefault();

            if ( nextScreen == null )
            {
                return null;
            }

            // A template that fails to build returns null, just like "no more screens". The caller
            // then navigates to the completed page instead of throwing.
            try
            {
                var view = ( View ) nextScreen.DataTemplate.CreateContent();
                NavigationLayout.SetHasNavigationBar( view, false );

                return view;
            }
            catch ( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the text that should appear on the Next button on the given screen.
        /// </summary>
        /// <param name="screen">The screen that the button is on.</param>
        /// <returns>A string of text to be displayed on the next button.</returns>
        private string GetNextButtonText( OnboardScreen screen )
        {
            if ( screen == OnboardScreen.Hello )
            {
                return "Send Code";
            }
            else if ( screen == OnboardScreen.CodeSent )
            {
                return "Confirm";
            }
            else if ( IsLastScreen( screen ) )
            {
                // Any screen that ends the list shows "Finish", since pressing it saves the
                // person.
                return "Finish";
            }
            else
            {
                return "Next";
            }
        }

        /// <summary>
        /// Shows the next screen after the given screen.
        /// </summary>
        /// <param name="screen">The screen that should be displayed prior to the next screen.</param>
        private async Task ShowNextScreenAfterAsync( OnboardScreen screen )
        {
            var nextScreen = GetNextScreenViewAfterScreen( screen );

            if ( nextScreen != null )
            {
                await _navigationLayout.PushViewAsync( nextScreen );
            }
            else
            {
                // After the last screen, the completed page replaces the onboarding page.
                await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.CompletedPageGuid, NavigateMode.Show );
            }
        }

        /// <summary>
        /// Saves the person.
        /// </summary>
        /// <param name="viewModel">The view model that should be saved.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c> and error information will be displayed to the user.</returns>
        private async Task<bool> SaveOrUpdatePersonAsync( OnboardingViewModelBase viewModel )
        {
            // The full create path is used whenever nobody is signed in or the server is older
            // than the required version. This matches the screen pruning in OnLoadAsync, so both
            // decisions must use the same condition.
            if ( AppState.Current.CurrentPerson == null || AppState.Current.RockServerVersion < ServerUpdatePersonRequiredVersion )
            {
                return await SavePersonAsync( viewModel );
            }
            else
            {
                return await UpdateCurrentPersonAsync( viewModel );
            }
        }

        /// <summary>
        /// Saves the person to the server.
        /// </summary>
        /// <param name="viewModel">The view model that should be saved.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c> and error information will be displayed to the user.</returns>
        private async Task<bool> SavePersonAsync( OnboardingViewModelBase viewModel )
        {
            viewModel.ErrorMessage = null;

            try
            {
                //
                // Create the request.
                //
                var request = new CreatePersonRequest
                {
                    State = _lastServerState,
                    PersonalDeviceGuid = AppState.Current.PersonalDeviceGuid,
                    Details = new OnboardDetails
                    {
                        FirstName = _viewModel.Name.FirstName,
                        LastName = _viewModel.Name.LastName,
                        Gender = _viewModel.PersonalInformation.Gender,
                        BirthDate = _viewModel.PersonalInformation.BirthDate,
                        MobilePhone = _viewModel.ContactInformation.MobilePhone,
                        Email = _viewModel.ContactInformation.EmailAddress,
                        CampusGuid = _viewModel.Campus.CampusGuid,
                        Interests = _viewModel.Interests.TopicAreas?.Where( a => a.IsInterested ).Select( a => a.Key ).ToList(),
                        PushToken = _viewModel.Notifications.Token,
                        UserName = _viewModel.CreateLogin.Username,
                        Password = _viewModel.CreateLogin.Password
                    }
                };

                CreatePersonResponse response;

                //
                // Make the request.
                //
                if ( AppState.Current.RockServerVersion >= new Version( 1, 13, 0, 17 ) )
                {
                    response = await this.ExecuteBlockActionAsync<CreatePersonResponse>( "CreatePerson", new Dictionary<string, object>
                    {
                        ["Request"] = request
                    } );
                }
                else
                {
                    response = await this.ExecuteBlockActionAsync<CreatePersonResponse>( "CreatePerson", request );
                }

                // A response with IsSuccess false is reported through its message and is not
                // thrown. The finally block then shows the message as a toast.
                if ( !response.IsSuccess )
                {
                    viewModel.ErrorMessage = response.Message;
                    return false;
                }

                //
                // Update AppState and leave.
                //
                AppState.Current.UpdateCurrentPerson( response.Person );

                return true;
            }
            catch ( ApiException ex )
            {
                viewModel.ErrorMessage = ex.Message;
                return false;
            }
            catch
            {
                // Non-API failures use a generic message, so exception details are never shown to
                // the user.
                viewModel.ErrorMessage = "Unknown error occurred. Please try again in a few moments.";
                return false;
            }
            finally
            {
                // The toast runs in finally, so it covers all three outcomes. It shows only when
                // an error message was set; a successful save leaves the message null from the
                // start of the method.
                if ( viewModel.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ShowToastAsync( viewModel.ErrorMessage, ToastHelper.ToastDuration.Short );
                }
            }
        }

        /// <summary>
        /// Updates the current person.
        /// </summary>
        /// <param name="viewModel">The view model that should be saved.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c> and error information will be displayed to the user.</returns>
        private async Task<bool> UpdateCurrentPersonAsync( OnboardingViewModelBase viewModel )
        {
            viewModel.ErrorMessage = null;

            //
            // Create our request parameters.
            //
            var parameters = new Dictionary<string, object>
            {
                ["personalDeviceGuid"] = AppState.Current.PersonalDeviceGuid,
                ["details"] = new
                {
                    CampusGuid = _viewModel.Campus.CampusGuid,
                    Interests = _viewModel.Interests.TopicAreas?.Where( a => a.IsInterested ).Select( a => a.Key ).ToList(),
                    PushToken = _viewModel.Notifications.Token
                }
            };

            // Only campus, interests and push token are sent when updating an existing person.
            // Fields from the removed identity screens are not part of this update.
            var response = await this.InvokeBlockActionAsync<UpdateCurrentPersonResult>( "UpdateCurrentPerson", parameters );

            //
            // Update AppState and leave.
            //
            if ( response.IsSuccess && response.Data?.Person != null )
            {
                AppState.Current.UpdateCurrentPerson( response.Data.Person );

                return true;
            }

            // The error toast here is long, while the create path uses a short one.
            viewModel.ErrorMessage = response.ErrorMessage;

            await ShowToastAsync( viewModel.ErrorMessage, ToastHelper.ToastDuration.Long );

            return false;
        }

        /// <summary>
        /// Called internally when the campus screen is handled.
        /// </summary>
        /// <param name="campusGuid">The campus guid that was selected by the user.</param>
        private async Task Campus_FinishAsync( Guid campusGuid )
        {
            // The chosen guid is stored before saving, because the save request reads the campus
            // from the view model.
            _viewModel.Campus.CampusGuid = campusGuid;

            // The person is saved only when campus is the final screen. A failed save keeps the
            // user on this screen, with the error already shown.
            if ( IsLastScreen( OnboardScreen.Campus ) && !await SaveOrUpdatePersonAsync( _viewModel.Campus ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.Campus );
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the back arrow should be handled on any navigation view model.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task PopScreenAsync( object sender, EventArgs args )
        {
            await _navigationLayout.PopViewAsync();
        }

        /// <summary>
        /// Called when the hello screen should move to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Hello_SendCodeAsync( object sender, EventArgs args )
        {
            try
            {
                _viewModel.Hello.ErrorMessage = null;

                //
                // Create the request.
                //
                var request = new SendCodeRequest
                {
                    SendSms = _viewModel.Hello.IsMobileNumberVisible,
                    SendEmail = _viewModel.Hello.IsEmailVisible,
                    PhoneNumber = _viewModel.Hello.MobileNumber,
                    Email = _viewModel.Hello.Email
                };

                // The label changes while the request is in flight. Because it is restored in
                // finally, this holds whether the call succeeds or fails.
                _viewModel.Hello.NextButtonText = "Sending";

                SendCodeResponse response;

                //
                // Make the request.
                //
                if ( AppState.Current.RockServerVersion >= new Version( 1, 13, 0, 17 ) )
                {
                    response = await this.ExecuteBlockActionAsync<SendCodeResponse>( "SendCode", new Dictionary<string, object>
                    {
                        ["Request"] = request
                    } );
                }
                else
                {
                    response = await this.ExecuteBlockActionAsync<SendCodeResponse>( "SendCode", request );
                }

                // The server's state token is kept and sent back with VerifyCode and CreatePerson.
                // Replacing it with each response keeps the session in step with the server.
                _lastServerState = response.State;
                // Any previously typed code is cleared, so a resend does not submit an old code.
                _viewModel.CodeSent.VerificationCode = string.Empty;

                await ShowNextScreenAfterAsync( OnboardScreen.Hello );
            }
            catch ( ApiException ex )
            {
                _viewModel.Hello.ErrorMessage = ex.Message;
            }
            catch
            {
                _viewModel.Hello.ErrorMessage = "Unknown error occurred. Please try again in a few moments.";
            }
            finally
            {
                // The label is reset in finally so the button never stays on "Sending" after a
                // failure.
                if ( _viewModel.Hello.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ShowToastAsync( _viewModel.Hello.ErrorMessage, ToastHelper.ToastDuration.Short );
                }

                _viewModel.Hello.NextButtonText = "Send Code";
            }
        }

        /// <summary>
        /// Called when the user wants to log in.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Hello_ShowLoginAsync( object sender, EventArgs args )
        {
            // This handler is reached only when a login page is configured. That is the third
            // constructor argument of the Hello view model.
            await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.LoginPageGuid.Value, NavigateMode.Push );
        }

        /// <summary>
        /// Called when the user wants to skip onboarding.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Hello_SkipScreenAsync( object sender, EventArgs args )
        {
            // Skipping onboarding goes straight to the completed page without saving anything.
            await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.CompletedPageGuid, NavigateMode.Show );
        }

        /// <summary>
        /// Called when the verify code screen is ready to move on.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task CodeSent_ConfirmCodeAsync( object sender, EventArgs args )
        {
            try
            {
                _viewModel.CodeSent.ErrorMessage = null;

                //
                // Create the request.
                //
                var request = new VerifyCodeRequest
                {
                    Code = _viewModel.CodeSent.VerificationCode,
                    State = _lastServerState
                };

                VerifyCodeResponse response;

                //
                // Make the request.
                //
                if ( AppState.Current.RockServerVersion >= new Version( 1, 13, 0, 17 ) )
                {
                    response = await this.ExecuteBlockActionAsync<VerifyCodeResponse>( "VerifyCode", new Dictionary<string, object>
                    {
                        ["Request"] = request
                    } );
                }
                else
                {
                    response = await this.ExecuteBlockActionAsync<VerifyCodeResponse>( "VerifyCode", request );
                }

                // The state is replaced after verification, because CreatePerson must send the
                // newest token.
                _lastServerState = response.State;

                // The code is cleared after success so that returning to this screen does not show
                // the used code.
                _viewModel.CodeSent.VerificationCode = string.Empty;

                //
                // Copy all initial values to the various view models.
                //
                _viewModel.Name.FirstName = response.InitialValues?.FirstName;
                _viewModel.Name.LastName = response.InitialValues?.LastName;
                _viewModel.PersonalInformation.Gender = response.InitialValues?.Gender;
                // Only the DateTime part of the server birth date is kept, and the offset is
                // dropped.
                _viewModel.PersonalInformation.BirthDate = response.InitialValues?.BirthDate?.DateTime;
                _viewModel.ContactInformation.EmailAddress = response.InitialValues?.Email;
                _viewModel.ContactInformation.MobilePhone = response.InitialValues?.MobilePhone;
                _viewModel.Campus.SelectedCampus = response.InitialValues?.CampusGuid.ToStringSafe();
                // A missing initial campus is stored as Guid.Empty, so the campus screen is not
                // hidden as known.
                _viewModel.Campus.CampusGuid = response.InitialValues?.CampusGuid ?? Guid.Empty;

                // A blank server email is filled from the address the code was sent to, and that
                // field is locked against edits. Any other case leaves the field editable.
                if ( _viewModel.ContactInformation.EmailAddress.IsNullOrWhiteSpace() && _viewModel.Hello.Email.IsNotNullOrWhiteSpace() )
                {
                    _viewModel.ContactInformation.EmailAddress = _viewModel.Hello.Email;
                    _viewModel.ContactInformation.IsEmailAddressEnabled = false;
                }
                else
                {
                    _viewModel.ContactInformation.IsEmailAddressEnabled = true;
                }

                // The same rule applies to the mobile number used for the code: it fills a blank
                // value and then the field is locked.
                if ( _viewModel.ContactInformation.MobilePhone.IsNullOrWhiteSpace() && _viewModel.Hello.MobileNumber.IsNotNullOrWhiteSpace() )
                {
                    _viewModel.ContactInformation.MobilePhone = _viewModel.Hello.MobileNumber;
                    _viewModel.ContactInformation.IsMobilePhoneEnabled = false;
                }
                else
                {
                    _viewModel.ContactInformation.IsMobilePhoneEnabled = true;
                }

                // Interests are only ever switched on here. A topic already marked as interested
                // stays marked even if the server no longer lists it.
                if ( response.InitialValues?.Interests != null )
                {
                    _viewModel.Interests.TopicAreas?
                        .Where( a => response.InitialValues.Interests.Contains( a.Key ) )
                        .ToList()
                        .ForEach( a => a.IsInterested = true );
                }

                //
                // Update any screen references that should be changed.
                //
                UpdateScreenReferences( !response.CreateLogin );

                await ShowNextScreenAfterAsync( OnboardScreen.CodeSent );
            }
            catch ( ApiException ex )
            {
                _viewModel.CodeSent.ErrorMessage = ex.Message;
            }
            catch
            {
                _viewModel.CodeSent.ErrorMessage = "Unknown error occurred. Please try again in a few moments.";
            }
            finally
            {
                if ( _viewModel.CodeSent.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ShowToastAsync( _viewModel.CodeSent.ErrorMessage, ToastHelper.ToastDuration.Short );
                }
            }
        }

        /// <summary>
        /// Called when the name screen wants to advance to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Name_NextScreenAsync( object sender, EventArgs args )
        {
            // On every screen, the save happens only when that screen is the last one in the list.
            // Otherwise the data stays in the shared view model until the final screen saves it.
            if ( IsLastScreen( OnboardScreen.Welcome ) && !await SaveOrUpdatePersonAsync( _viewModel.Name ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.Welcome );
        }

        /// <summary>
        /// Called when the back button was pressed on the name screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Name_BackScreenAsync( object sender, EventArgs args )
        {
            // Back on the name screen returns to the root, the Hello screen, skipping the code
            // screen. A new code must then be sent.
            await _navigationLayout.PopToRootAsync();
        }

        /// <summary>
        /// Called when the personal information screen wants to advance to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task PersonalInformation_NextScreenAsync( object sender, EventArgs args )
        {
            if ( IsLastScreen( OnboardScreen.GetToKnow ) && !await SaveOrUpdatePersonAsync( _viewModel.PersonalInformation ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.GetToKnow );
        }

        /// <summary>
        /// Called when the contact information screen wants to advance to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task ContactInformation_NextScreenAsync( object sender, EventArgs args )
        {
            if ( IsLastScreen( OnboardScreen.ConnectionOpportunity ) && !await SaveOrUpdatePersonAsync( _viewModel.ContactInformation ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.ConnectionOpportunity );
        }

        /// <summary>
        /// Called when the interests screen wants to advance to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Interests_NextScreenAsync( object sender, EventArgs args )
        {
            if ( IsLastScreen( OnboardScreen.Interests ) && !await SaveOrUpdatePersonAsync( _viewModel.Interests ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.Interests );
        }

        /// <summary>
        /// Called when the notifications screen wants to allow notifications.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Notifications_EnableNotificationsAsync( object sender, EventArgs args )
        {
            if ( await PlatformUtils.Current.RequestPushPermissionAsync() )
            {
                var token = await PlatformUtils.Current.GetPushTokenAsync();

                _viewModel.Notifications.Token = token;
            }
            else
            {
                // Clearing the token means no push token from an earlier grant is sent after a
                // denial.
                _viewModel.Notifications.Token = null;

                await this.GetXamPage().DisplayAlert( "Push Notifications Denied", "Looks like you denied push notifications, if you would like to change that in the future please go to your Settings app.", "OK" );
                return;
            }

            // Once permission is granted, the save and advance steps follow the same rule as Next.
            // When permission is denied, the token is cleared and the user stays on this screen.
            if ( IsLastScreen( OnboardScreen.Notifications ) && !await SaveOrUpdatePersonAsync( _viewModel.Notifications ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.Notifications );
        }

        /// <summary>
        /// Called when the notifications screen wants to advance to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task Notifications_NextScreenAsync( object sender, EventArgs args )
        {
            if ( IsLastScreen( OnboardScreen.Notifications ) && !await SaveOrUpdatePersonAsync( _viewModel.Notifications ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.Notifications );
        }

        /// <summary>
        /// Called when the campus screen wants to advance to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private Task Campus_NextScreenAsync( object sender, EventArgs args )
        {
            // An empty or invalid selection, such as the blank first picker item, is passed on as
            // whatever AsGuid returns for it.
            return Campus_FinishAsync( _viewModel.Campus.SelectedCampus.AsGuid() );
        }

        /// <summary>
        /// Called when the campus screen wants to set the campus to online.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private Task Campus_AttendOnlineAsync( object sender, EventArgs args )
        {
            // This handler is only wired to a visible button when an online campus is configured,
            // because BuildViewModel passes that flag to the campus view model.
            return Campus_FinishAsync( ViewModel.ConfigurationValues.OnlineCampusGuid.Value );
        }

        /// <summary>
        /// Called when the campus screen wants to set the campus to the do not attend campus.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private Task Campus_DoNotAttendAsync( object sender, EventArgs args )
        {
            // The same configuration dependency applies to the do-not-attend campus.
            return Campus_FinishAsync( ViewModel.ConfigurationValues.DoNotAttendCampusGuid.Value );
        }

        /// <summary>
        /// Called when the create login screen wants to move to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task CreateLogin_NextScreenAsync( object sender, EventArgs args )
        {
            if ( IsLastScreen( OnboardScreen.CreateLogin ) && !await SaveOrUpdatePersonAsync( _viewModel.CreateLogin ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.CreateLogin );
        }

        /// <summary>
        /// Called when the create login screen wants to skip to the next screen.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private async Task CreateLogin_SkipScreenAsync( object sender, EventArgs args )
        {
            // Skipping still saves the person when this is the last screen. The username and
            // password are sent as they currently stand in the view model.
            if ( IsLastScreen( OnboardScreen.CreateLogin ) && !await SaveOrUpdatePersonAsync( _viewModel.CreateLogin ) )
            {
                return;
            }

            await ShowNextScreenAfterAsync( OnboardScreen.CreateLogin );
        }

        #endregion

        #region Support Classes

        /// <summary>
        /// Holds information about screens that can be displayed to the user.
        /// </summary>
        private class ScreenReference
        {
            /// <summary>
            /// Gets the screen being represented.
            /// </summary>
            /// <value>The screen being represented.</value>
            public OnboardScreen Screen { get; }

            /// <summary>
            /// Gets the data template that can be used to create the view for this screen.
            /// </summary>
            /// <value>The data template that can be used to create the view for this screen.</value>
            public DataTemplate DataTemplate { get; }

            /// <summary>
            /// Creates a new instance of the <see cref="ScreenReference"/> class.
            /// </summary>
            /// <param name="screen">The screen being represented.</param>
            /// <param name="dataTemplate">The data template that can be used to create the view for this screen.</param>
            public ScreenReference( OnboardScreen screen, DataTemplate dataTemplate )
            {
                // Both values are fixed at construction, so a reference is never changed after it
                // is added to the list.
                Screen = screen;
                DataTemplate = dataTemplate;
            }
        }

        /// <summary>
        /// Holds the result of the <c>UpdateCurrentPerson</c> block action.
        /// Necessary in order to prevent obfuscation from renaming the class
        /// and breaking the deserialization of the result value.
        /// </summary>
        private class UpdateCurrentPersonResult
        {
            /// <summary>
            /// Gets or sets the person that was returned.
            /// </summary>
            /// <value>The person that was returned.</value>
            public MobilePerson Person { get; set; }
        }

        #endregion
    }
}
