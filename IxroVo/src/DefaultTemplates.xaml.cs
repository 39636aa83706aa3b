/*
 * Registers a set of data templates under string keys when this resource dictionary is
 * constructed, and exposes typed properties that read them back by key. Each registered
 * DataTemplate wraps a factory method that builds a new view tree each time content is created.
 * The media player overlay is assembled in code with bindings. Most onboarding and group finder
 * templates are delegated to nested screen template classes. The create-login screen parses this
 * dictionary's embedded XAML into itself on first use, then instantiates a ControlTemplate found
 * there.
 */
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
        /// Each property does a fresh lookup and cast on every read, so its key string must match
        /// the key passed to Add in InitializeComponent.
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
            // Runs before any property can be read, because the properties only find keys that
            // this call has added.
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
            // The artwork stays centered with 36 units of space on every side; the style class
            // lets stylesheets target it apart from the overlay.
            var artwork = new Cms.Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness( 36 ),
                StyleClass = new List<string> { "mediaplayer-artwork" }
            };
            // The path resolves against the BindingContext that the artwork inherits from the
            // templated overlay.
            artwork.SetBinding( Cms.Image.SourceProperty, "ArtworkSource" );

            var overlay = new ContentView
            {
                StyleClass = new List<string> { "mediaplayer", "mediaplayer-overlay" }
            };
            overlay.SetBinding( VisualElement.BackgroundColorProperty, "BackgroundColor" );
            // When ShouldShowArtwork is false the whole overlay is hidden, artwork included, not
            // just the image.
            overlay.SetBinding( VisualElement.IsVisibleProperty, "ShouldShowArtwork" );
            overlay.Content = artwork;

            // A new overlay is returned on each call, so separate template instances never share
            // views.
            return overlay;
        }

        /// <summary>
        /// Each template registered above is built by its own screen template class or loader method.
        /// </summary>
        private object CreateOnboardingHelloContent() => CreateOnboardingHelloTemplate();
        /// <summary>
        /// A new screen template object is made per call, so nothing carries over between created
        /// contents.
        /// </summary>
        private object CreateOnboardingCodeSentContent() => new CodeSentScreenTemplate().LoadDataTemplate();
        private object CreateOnboardingNameContent() => new NameScreenTemplate().LoadDataTemplate();
        private object CreateOnboardingPersonalInformationContent() => LoadPersonalInformationScreen();
        private object CreateOnboardingContactInformationContent() => CreateContactInformationTemplate().CreateContent();
        /// <summary>
        /// The interests screen gets this dictionary as its root and an empty parentValues array.
        /// </summary>
        private object CreateOnboardingInterestContent() => new InterestsScreenTemplate { root = this, parentValues = new object[0] }.LoadDataTemplate();
        private object CreateOnboardingNotificationsContent() => new NotificationsScreenTemplate().LoadDataTemplate();
        private object CreateOnboardingCampusContent() => CreateOnboardingCampusView();
        private object CreateGroupFinderNamedLocationRowContent() => new LocationItemTemplate().LoadDataTemplate();

        /// <summary>
        /// The create-login screen is the ControlTemplate in DefaultTemplates.xaml, read at run time
        /// from the embedded resource IxroVo.DefaultTemplates.xaml.
        /// </summary>
        private object CreateOnboardingCreateLoginContent()
        {
            // The embedded XAML is parsed only on the first call; once it has added this key,
            // later calls skip straight to creating content.
            if ( !ContainsKey( "StoryDeckPage.CreateLoginView.Standard" ) )
            {
                // If the resource name is not found the stream is null, and the StreamReader
                // constructor throws ArgumentNullException.
                using var reader = new StreamReader( typeof( DefaultTemplates ).Assembly.GetManifestResourceStream( "IxroVo.DefaultTemplates.xaml" ) );
                // LoadFromXaml applies the markup to this existing dictionary, so its resources
                // land here and make the key checked above present.
                Microsoft.Maui.Controls.Xaml.Extensions.LoadFromXaml( this, reader.ReadToEnd() );
            }

            // CreateContent builds a fresh view tree from the ControlTemplate on each call.
            return ( ( ControlTemplate ) this["StoryDeckPage.CreateLoginView.Standard"] ).CreateContent();
        }

        private sealed partial class InterestsScreenTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Set to the owning DefaultTemplates instance when the interests screen is created.
            /// </summary>
            internal DefaultTemplates root;
            internal Microsoft.Maui.Controls.Internals.NameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9, _scope10, _scope11,
                _scope12, _scope13, _scope14, _scope15, _scope16, _scope17, _scope18, _scope19, _scope20, _scope21, _scope22;

            internal sealed partial class TopicAreaItemTemplate
            {
                /// <summary>
                /// Each topic area row is built by <see cref="InterestsScreenTemplate.InterestItemTemplate"/>.
                /// </summary>
                internal object LoadDataTemplate() => new InterestsScreenTemplate.InterestItemTemplate().LoadDataTemplate();
            }
        }
    }
}
