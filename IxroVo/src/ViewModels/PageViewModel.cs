using System;
using System.Windows.Input;
using RestSharp;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.Lava;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;

namespace IxroVo.ViewModels;

/// <summary>
/// Defines a Page ViewModel that provides all the required details for a <see cref="Page"/> that has a <see cref="PageView"/>.
/// </summary>
public class PageViewModel : BaseViewModel
{
    #region Fields

    private RockPageView _rockPageView;

    #endregion

    #region Properties

    /// <summary>
    /// The <see cref="IxroVo.Cms.RockPageView"/> represented by this ViewModel.
    /// </summary>
    public RockPageView RockPageView
    {
        get => _rockPageView;
        set
        {
            // Raising the changing notification before the field is replaced lets listeners still
            // see the old page view.
            OnPropertyChanging();
            _rockPageView = value;
            OnPropertyChanged( nameof( RockPageView ) );
        }
    }

    /// <summary>
    /// Gets the number of API requests that have been made on pages by this ViewModel.
    /// </summary>
    public int ApiRequests { get; private set; }

    /// <summary>
    /// Gets the number of bytes sent in the API requests that have been made on pages by this ViewModel.
    /// </summary>
    public int BytesSent { get; private set; }

    /// <summary>
    /// Gets the number of bytes received in the API requests that have been made on pages by this ViewModel.
    /// </summary>
    public int BytesReceived { get; private set; }

    /// <summary>
    /// Gets a dictionary of arbitrary values that can be shared with Lava code using
    /// the <c>setpagevalue</c> and <c>pagevalue</c> tags.
    /// </summary>
    public virtual DictionaryModel PageValues { get; } = new DictionaryModel();

    /// <summary>
    /// Gets the command that will be executed when a Rock Lava playvideo
    /// function is called by the page's Lava content.
    /// </summary>
    public virtual ICommand PlayVideo { get; protected set; }

    /// <summary>
    /// Gets the command that will be executed when a Rock Lava playaudio
    /// function is called by the page's Lava content.
    /// </summary>
    public virtual ICommand PlayAudio { get; protected set; }

    /// <summary>
    /// Gets the command that will be executed when a Rock Lava event
    /// function is called by the page's Lava content.
    /// </summary>
    public virtual ICommand PageEvent { get; protected set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="PageViewModel"/>.
    /// </summary>
    public PageViewModel()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="PageViewModel"/>.
    /// </summary>
    /// <param name="rockPageView">The <see cref="RockPageView"/> that will be represented by this ViewModel.</param>
    public PageViewModel( RockPageView rockPageView )
    {
        // Assigning through the property, not the field, is what runs OnPropertyChanged and builds
        // the navigation and media commands for this page.
        RockPageView = rockPageView;
    }

    #endregion

    #region Methods

    /// <inheritdoc/>
    protected override void OnPropertyChanged( string propertyName = null )
    {
        // The base notification goes out first, so bindings see the new page view before the
        // commands below are rebuilt.
        base.OnPropertyChanged( propertyName );

        if ( propertyName == nameof( RockPageView ) )
        {
            // A null page view yields a null page here, and the null branch further down clears
            // the media commands.
            var xamPage = RockPageView?.GetXamPage();

            // Create the Navigation commands.
            PushPage = new NavigateToPageCommand( xamPage, NavigateMode.Push );
            ReplacePage = new NavigateToPageCommand( xamPage, NavigateMode.Replace );
            ShowPage = new NavigateToPageCommand( xamPage, NavigateMode.Show );
            ShowPopup = new ShowPopupCommand( xamPage );
            ShowCoverSheet = new ShowCoverSheetCommand( xamPage );
            // Closing a cover sheet pops the top modal page from this page's navigation stack,
            // whichever modal that is.
            CloseCoverSheet = new AsyncCommand( async () =>
            {
                await xamPage.Navigation.PopModalAsync();
            } );
            PopPage = new PopPageCommand( xamPage );
            ReloadPage = new ReloadPageCommand( xamPage );

            // Setup the additional special commands.
            UpdatePersonProfilePhoto = new UpdatePersonProfilePhotoCommand( xamPage );
            AddEventToCalendar = new AddEventToCalendarCommand( xamPage );
            Logout = new LogoutCommand( xamPage );
            EnablePushNotifications = new EnablePushNotificationsCommand( xamPage );

            // Media, event and action panel commands are tied to a live page view; without one
            // they are set to null so bound controls have nothing to run.
            if ( RockPageView != null )
            {
                PlayVideo = new PlayVideoCommand();
                PlayAudio = new PlayAudioCommand();
                PageEvent = new PageEventCommand( RockPageView );
                ShowActionPanel = new ShowActionPanelCommand( xamPage );
            }
            else
            {
                PlayVideo = null;
                PlayAudio = null;
                PageEvent = null;
                ShowActionPanel = null;
            }
        }
    }

    /// <inheritdoc/>
    public override RockFluidParserFactory GetLavaParserFactory()
    {
        var factory = base.GetLavaParserFactory();
        // Registers the setpagevalue tag against this page's own PageValues, so values written by
        // Lava are kept per page view model.
        factory.RegisterTag( "setpagevalue", new SetDictionaryModelValue( PageValues ) );
        return factory;
    }

    /// <inheritdoc/>
    public override IRestClient GetRestClient()
    {
        // Every client handed out is wrapped so that its finished requests feed the counters on
        // this view model.
        var client = new MonitoredRestClient( base.GetRestClient() );
        // The handler is never removed, so a client that outlives the page keeps this view model
        // reachable and keeps adding to its counters.
        client.RequestFinished += Client_RequestCounter;

        return client;
    }

    /// <inheritdoc/>
    public override IRestClient GetRestClient( string baseUrl )
    {
        var client = new MonitoredRestClient( base.GetRestClient( baseUrl ) );
        client.RequestFinished += Client_RequestCounter;

        return client;
    }

    /// <summary>
    /// Updates counters any time the client finished processing a request.
    /// </summary>
    /// <param name="sender">The object that triggered this event.</param>
    /// <param name="args">The <see cref="RequestFinishedEventArgs"/> that contains the event data.</param>
    void Client_RequestCounter( object sender, RequestFinishedEventArgs args )
    {
        // The counters are plain ints with no locking; requests that finish at the same moment on
        // different threads can lose an increment, and large byte totals can overflow.
        ApiRequests++;
        BytesSent += args.BytesSent;
        BytesReceived += args.BytesReceived;
    }

    #endregion
}
