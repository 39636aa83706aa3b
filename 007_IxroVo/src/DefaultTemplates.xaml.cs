using IxroVo.Cms;

namespace IxroVo
{
    /// <summary>
    /// XAML-based DataTemplates.
    /// </summary>
    public partial class DefaultTemplates : ResourceDictionary
    {
        public DataTemplate MediaPlayerControlsContent => ( DataTemplate ) this["MediaPlayerControlsContent"];
        public DataTemplate MediaPlayerOverlayContent => (DataTemplate)this["MediaPlayerOverlayContent"];

        /// <summary>
        /// Each property reads the dictionary by the same key passed to Add, so a renamed key must
        /// be changed in both places. Otherwise the indexer finds no entry and the cast never runs.
        /// </summary>
        public DataTemplate OnboardingHelloTemplate => ( DataTemplate ) this["OnboardingHelloTemplate"];
        public DataTemplate OnboardingCodeSentTemplate => ( DataTemplate ) this["OnboardingCodeSentTemplate"];
        public DataTemplate OnboardingNameTemplate => ( DataTemplate ) this["OnboardingNameTemplate"];
        public DataTemplate OnboardingPersonalInformationTemplate => ( DataTemplate ) this["OnboardingPersonalInformationTemplate"];
        public DataTemplate OnboardingContactInformationTemplate => ( DataTemplate ) this["OnboardingContactInformationTemplate"];
        public DataTemplate OnboardingInterestTemplate => ( DataTemplate ) this["OnboardingInterestTemplate"];
        public DataTemplate OnboardingNotificationsTemplate => ( DataTemplate ) this["OnboardingNotificationsTemplate"];
        public DataTemplate OnboardingCampusTemplate => ( DataTemplate ) this["OnboardingCampusTemplate"];
        public DataTemplate OnboardingCreateLoginTemplate => ( DataTemplate ) this["OnboardingCreateLoginTemplate"];

        public DataTemplate GroupFinderNamedLocationRow => ( DataTemplate ) this["GroupFinderNamedLocationRow"];

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultTemplates"/> class.
        /// </summary>
        public DefaultTemplates()
        {
            // Templates are registered here, so they can be read as soon as the constructor
            // returns.
            InitializeComponent();
        }

        /// <summary>
        /// Registers all the templates in this dictionary.
        /// </summary>
        private void InitializeComponent()
        {
            Add( "MediaPlayerOverlayContent", new DataTemplate( CreateMediaPlayerOverlayContent ) );
            Add( "OnboardingHelloTemplate", new DataTemplate( CreateOnboardingHelloContent ) );
            Add( "OnboardingCodeSentTemplate", new DataTemplate( CreateOnboardingCodeSentContent ) );
            Add( "OnboardingNameTemplate", new DataTemplate( CreateOnboardingNameContent ) );
            Add( "OnboardingPersonalInformationTemplate", new DataTemplate( CreateOnboardingPersonalInformationContent ) );
            Add( "OnboardingContactInformationTemplate", new DataTemplate( CreateOnboardingContactInformationContent ) );
            Add( "OnboardingInterestTemplate", new DataTemplate( CreateOnboardingInterestContent ) );
            Add( "OnboardingNotificationsTemplate", new DataTemplate( CreateOnboardingNotificationsContent ) );
            Add( "OnboardingCampusTemplate", new DataTemplate( CreateOnboardingCampusContent ) );
            Add( "OnboardingCreateLoginTemplate", new DataTemplate( CreateOnboardingCreateLoginContent ) );
            Add( "GroupFinderNamedLocationRow", new DataTemplate( CreateGroupFinderNamedLocationRowContent ) );
        }

        /// <summary>
        /// Builds the overlay that shows the artwork of the media being played.
        /// </summary>
        private object CreateMediaPlayerOverlayContent()
        {
            // Each DataTemplate calls its factory for every view it creates, so this image and
            // overlay are built fresh each time and never shared.
            var artwork = new Cms.Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness( 36 ),
                StyleClass = new List<string> { "mediaplayer-artwork" }
            };
            // This path resolves against the BindingContext the page supplies. A misspelled name
            // fails silently and leaves the image empty.
            artwork.SetBinding( Cms.Image.SourceProperty, "ArtworkSource" );

            var overlay = new ContentView
            {
                StyleClass = new List<string> { "mediaplayer", "mediaplayer-overlay" }
            };
            overlay.SetBinding( VisualElement.BackgroundColorProperty, "BackgroundColor" );
            // When ShouldShowArtwork is false, the whole overlay is hidden, including its
            // background colour.
            overlay.SetBinding( VisualElement.IsVisibleProperty, "ShouldShowArtwork" );
            overlay.Content = artwork;

            return overlay;
        }
    }
}
