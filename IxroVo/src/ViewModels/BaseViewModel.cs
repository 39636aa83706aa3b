using System;
using System.Collections.Generic;
using System.Windows.Input;
using Mopups.Services;
using RestSharp;

using Fluid;

using IxroVo.RestServices;
using IxroVo.Commands;
using IxroVo.Lava;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using IxroVo.Enums;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// The base class for all view models.
    /// </summary>
    public class BaseViewModel : Microsoft.Maui.Controls.BindableObject
    {
        #region Properties

        /// <summary>
        /// Gets the AddEventToCalendar command.
        /// </summary>
        /// <value>
        /// The AddEventToCalendar command.
        /// </value>
        public virtual ICommand AddEventToCalendar { get; protected set; }

        /// <summary>
        /// Gets the AggregateCommand command.
        /// </summary>
        /// <value>
        /// The AggregateCommand command.
        /// </value>
        public virtual ICommand AggregateCommand { get; protected set; }

        /// <summary>
        /// Gets the OpenBrowser command.
        /// </summary>
        /// <value>
        /// The OpenBrowser command.
        /// </value>
        public virtual ICommand OpenBrowser { get; protected set; }

        /// <summary>
        /// Gets the OpenExternalBrowser command.
        /// </summary>
        /// <value>
        /// The OpenExternalBrowser command.
        /// </value>
        public virtual ICommand OpenExternalBrowser { get; protected set; }

        /// <summary>
        /// Gets the PushPage command.
        /// </summary>
        /// <value>
        /// The PushPage command.
        /// </value>
        public virtual ICommand PushPage { get; protected set; }

        /// <summary>
        /// Gets the ReplacePage command.
        /// </summary>
        /// <value>
        /// The ReplacePage command.
        /// </value>
        public virtual ICommand ReplacePage { get; protected set; }

        /// <summary>
        /// Gets the ShowPage command.
        /// </summary>
        /// <value>
        /// The ShowPage command.
        /// </value>
        public virtual ICommand ShowPage { get; protected set; }

        /// <summary>
        /// Gets the ShowPopup command.
        /// </summary>
        /// <value>
        /// The ShowPopup command.
        /// </value>
        public virtual ICommand ShowPopup { get; protected set; }

        /// <summary>
        /// Gets the ClosePopup command.
        /// </summary>
        /// <value>
        /// The ClosePopup command.
        /// </value>
        public virtual ICommand ClosePopup { get; protected set; }

        /// <summary>
        /// Gets the PopPage command.
        /// </summary>
        /// <value>The PopPage command.</value>
        public virtual ICommand PopPage { get; protected set; }

        /// <summary>
        /// Gets the Logout command.
        /// </summary>
        /// <value>
        /// The Logout command.
        /// </value>
        public virtual ICommand Logout { get; protected set; }

        /// <summary>
        /// Gets the ReloadApplication command.
        /// </summary>
        /// <value>
        /// The ReloadApplication command.
        /// </value>
        public virtual ICommand ReloadApplication { get; protected set; }

        /// <summary>
        /// Gets the scroll to visible command.
        /// </summary>
        /// <value>
        /// The scroll to visible command.
        /// </value>
        public virtual ICommand ScrollToVisible { get; protected set; }

        /// <summary>
        /// Gets the show action panel command.
        /// </summary>
        /// <value>
        /// The show action panel command.
        /// </value>
        public virtual ICommand ShowActionPanel { get; protected set; }

        /// <summary>
        /// Gets the send SMS command.
        /// </summary>
        /// <value>
        /// The send SMS command.
        /// </value>
        public virtual ICommand SendSms { get; protected set; }

        /// <summary>
        /// Gets the send email command.
        /// </summary>
        /// <value>
        /// The send email command.
        /// </value>
        public virtual ICommand SendEmail { get; protected set; }

        /// <summary>
        /// Gets the call phone number command
        /// </summary>
        /// <value>
        /// The call phone number command.
        /// </value>
        public virtual ICommand CallPhoneNumber { get; protected set; }

        /// <summary>
        /// Gets the create entity set command.
        /// </summary>
        /// <value>
        /// The create entity set command.
        /// </value>
        public virtual ICommand CreateEntitySetAndNavigate { get; set; }

        /// <summary>
        /// Gets the share content command.
        /// </summary>
        /// <value>
        /// The share content command.
        /// </value>
        public virtual ICommand ShareContent { get; protected set; }

        /// <summary>
        /// Gets the set context command.
        /// </summary>
        /// <value>
        /// The set context command.
        /// </value>
        public virtual ICommand SetContext { get; protected set; }

        /// <summary>
        /// Gets the set dictionary value command which will set a value in the AppState.Current.AppValues.
        /// </summary>
        /// <value>
        /// The set dictionary value command.
        /// </value>
        public virtual ICommand SetAppValue { get; protected set; }

        /// <summary>
        /// Gets the write interaction command.
        /// </summary>
        /// <value>
        /// The write interaction command.
        /// </value>
        public virtual ICommand WriteInteraction { get; protected set; }

        /// <summary>
        /// Gets the enable push notifications command.
        /// </summary>
        /// <value>
        /// The enable push notifications command.
        /// </value>
        public virtual ICommand EnablePushNotifications { get; protected set; }

        /// <summary>
        /// Gets the pray for request command.
        /// </summary>
        /// <value>
        /// The pray for request command.
        /// </value>
        public virtual ICommand PrayForRequest { get; protected set; }

        /// <summary>
        /// Gets the set view property command.
        /// </summary>
        /// <value>
        /// The set view property command.
        /// </value>
        public virtual ICommand SetViewProperty { get; protected set; }

        /// <summary>
        /// Gets the open app settings command.
        /// </summary>
        /// <value>
        /// The open app settings command.
        /// </value>
        public virtual ICommand OpenAppSettings { get; protected set; }

        /// <summary>
        /// Gets the perform haptic feedback command.
        /// </summary>
        /// <value>
        /// The perform haptic feedback command.
        /// </value>
        public virtual ICommand PerformHapticFeedback { get; protected set; }

        /// <summary>
        /// Gets the map address command.
        /// </summary>
        /// <value>
        /// The map address command.
        /// </value>
        public virtual ICommand MapAddress { get; protected set; }

        /// <summary>
        /// Gets the show toast command.
        /// </summary>
        /// <value>
        /// The show toast command.
        /// </value>
        public virtual ICommand ShowToast { get; protected set; }

        /// <summary>
        /// Gets the follow command.
        /// </summary>
        /// <value>
        /// The follow command.
        /// </value>
        public virtual ICommand Follow { get; protected set; }

        /// <summary>
        /// Gets the show cover sheet command.
        /// </summary>
        /// <value>
        /// The show cover sheet command.
        /// </value>
        public virtual ICommand ShowCoverSheet { get; protected set; }

        /// <summary>
        /// Gets the close cover sheet command.
        /// </summary>
        /// <value>
        /// The close cover sheet command.
        /// </value>
        public virtual ICommand CloseCoverSheet { get; protected set; }

        /// <summary>
        /// Gets the reload page command.
        /// </summary>
        /// <value>
        /// The reload page command.
        /// </value>
        public virtual ICommand ReloadPage { get; protected set; }

        /// <summary>
        /// Gets the set user preference command.
        /// </summary>
        /// <value>
        /// The set user preference command.
        /// </value>
        public virtual ICommand SetUserPreference { get; protected set; }

        /// <summary>
        /// Gets the clear user preferences command.
        /// </summary>
        /// <value>
        /// The clear user preferences command.
        /// </value>
        public virtual ICommand ClearUserPreferences { get; protected set; }

        /// <summary>
        /// Gets the update person profile photo command.
        /// </summary>
        /// <value>
        /// The update person profile photo command.
        /// </value>
        public virtual ICommand UpdatePersonProfilePhoto { get; protected set; }

        /// <summary>
        /// Gets the show app switcher dialog.
        /// </summary>
        /// <value>
        /// The show app swtiicher dialog.
        /// </value>
        public virtual ICommand ShowAppSwitcher { get; protected set; }

        /// <summary>
        /// Gets the download pass command.
        /// </summary>
        /// <value>
        /// The download pass command.
        /// </value>
        public virtual ICommand DownloadPass { get; protected set; }

        /// <summary>
        /// Gets the application values.
        /// </summary>
        /// <value>
        /// The application values.
        /// </value>
        public DictionaryModel AppValues { get; } = AppState.Current.AppValues;

        /// <summary>
        /// Gets the application details.
        /// </summary>
        /// <value>
        /// The application.
        /// </value>
        public ApplicationDetails Application { get; } = AppState.Current.ApplicationDetails;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseViewModel"/> class.
        /// </summary>
        public BaseViewModel()
        {
            // Each command is created per view model, so every screen gets its own instances.
            AddEventToCalendar = new AddEventToCalendarCommand();
            AggregateCommand = new AggregateCommand();
            OpenBrowser = new OpenBrowserCommand();
            OpenExternalBrowser = new OpenExternalBrowserCommand();
            
            CreateEntitySetAndNavigate = new CreateEntitySetAndNavigateCommand();

            // This one is not new; it is the app-wide reload command, shared by every view model.
            ReloadApplication = AppState.Current.ReloadApplicationCommand;
            ScrollToVisible = new ScrollToVisibleCommand();

            SendSms = new SendSmsCommand();
            SendEmail = new SendEmailCommand();
            CallPhoneNumber = new CallPhoneNumberCommand();

            ShareContent = new ShareContentCommand();

            SetContext = new SetContextCommand();

            ShowCoverSheet = new ShowCoverSheetCommand();
            ShowPopup = new ShowPopupCommand();

            PerformHapticFeedback = new PerformHapticFeedbackCommand();
            MapAddress = new MapAddressCommand();

            Follow = new FollowCommand();

            // Closing a cover sheet does nothing here; a derived view model can replace it through
            // the protected setter.
            CloseCoverSheet = new AsyncCommand( () => { } );
            // Closes only the topmost pop-up, with animation.
            ClosePopup = new AsyncCommand( async () => await MopupService.Instance.PopAsync( true ) );

            // Writes go into the same app-wide dictionary that AppValues exposes, so a change
            // shows on every screen bound to it.
            SetAppValue = new SetDictionaryValueCommand( AppState.Current.AppValues );

            WriteInteraction = new WriteInteractionCommand();

            Logout = new LogoutCommand();
            EnablePushNotifications = new EnablePushNotificationsCommand();
            // The client is passed as a method rather than an instance, so the command gets a
            // client each time it asks and a derived view model that overrides GetRestClient
            // supplies its own.
            PrayForRequest = new PrayForRequestCommand( GetRestClient );
            SetViewProperty = new SetViewPropertyCommand();
            OpenAppSettings = new OpenAppSettingsCommand();

            UpdatePersonProfilePhoto = new UpdatePersonProfilePhotoCommand();

            // The three page commands share one type and differ only by navigate mode.
            PushPage = new NavigateToPageCommand( null, NavigateMode.Push );
            ReplacePage = new NavigateToPageCommand( null, NavigateMode.Replace );
            ShowPage = new NavigateToPageCommand( null, NavigateMode.Show );
            PopPage = new PopPageCommand();

            ShowToast = new ShowToastCommand();

            ReloadPage = new ReloadPageCommand();

            SetUserPreference = new SetUserPreferenceCommand();
            ClearUserPreferences = new ClearUserPreferencesCommand();

            // Demo mode is set before the server change runs so that the change sees the new mode;
            // if no change-server command is set, only the flag changes.
            ShowAppSwitcher = new AsyncCommand( () =>
            {
                // Immediately switch to demo mode.
                AppState.Current.IsDemoMode = true;
                AppState.Current.ChangeServerCommand?.Execute( null );
            } );
            DownloadPass = new DownloadPassCommand();
        }

        #region Base Methods

        /// <summary>
        /// Uses the Lava engine to resolve merge fields.
        /// </summary>
        /// <param name="source">The source text.</param>
        /// <param name="mergeFields">The merge fields to use when resolving.</param>
        /// <returns></returns>
        public virtual string ResolveMergeFields( string source, IDictionary<string, object > mergeFields = null )
        {
            // Throws when source is null, because the extension is called on it.
            return source.ResolveMergeFields( mergeFields, GetLavaParserFactory() );
        }

        /// <summary>
        /// Gets the lava parser factory.
        /// </summary>
        /// <returns>FluidParserFactory.</returns>
        public virtual RockFluidParserFactory GetLavaParserFactory()
        {
            return RockFluidParserFactory.GetFactory();
        }

        /// <summary>
        /// Gets the rest client.
        /// </summary>
        /// <returns>RestClient.</returns>
        public virtual IRestClient GetRestClient()
        {
            // Virtual so a derived view model can point the prayer command and other callers at
            // another client.
            return ApplicationApi.GetClient();
        }

        /// <summary>
        /// Gets the rest client.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        /// <returns>RestClient.</returns>
        public virtual IRestClient GetRestClient( string baseUrl )
        {
            // Builds a client for any base URL rather than the application's own API.
            return ApplicationApi.GetGenericClient( baseUrl );
        }

        #endregion
    }
}
