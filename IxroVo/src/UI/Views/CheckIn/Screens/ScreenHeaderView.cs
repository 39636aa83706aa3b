using CommunityToolkit.Maui.Markup;

using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    /// <summary>
    /// Generic view that renders some information at the top of the screen.
    /// This is mostly used by the Success/Goodbye screen since it has a
    /// dynamic body but a standard header for every page.
    /// </summary>
    /// <remarks>
    /// This isn't a good solution for standardizing the header in every
    /// screen but it was quick and dirty.  The correct approach would be
    /// to create our own layout control that has a built-in header that
    /// we could easily customize. That will have to wait for another day.
    /// </remarks>
    public class ScreenHeaderView : ContentView
    {
        #region Fields

        /// <summary>
        /// The optional attendee bag to be displayed at the top.
        /// </summary>
        private readonly AttendeeBag _attendee;

        /// <summary>
        /// The header title text.
        /// </summary>
        private readonly string _title;

        /// <summary>
        /// The header subtitle text.
        /// </summary>
        private readonly string _subtitle;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenHeaderView"/> class.
        /// </summary>
        /// <param name="attendee">The optional attendee bag to display in the header.</param>
        /// <param name="title">The title.</param>
        /// <param name="subtitle">The subtitle.</param>
        public ScreenHeaderView( AttendeeBag attendee, string title, string subtitle )
        {
            _attendee = attendee;
            _title = title;
            _subtitle = subtitle;
        }

        #endregion

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Content is built only once the view is attached, and is rebuilt each time it gets a
            // new parent. No content is built while it is detached.
            if ( Parent != null )
            {
                ConfigureContent();
            }
        }

        /// <summary>
        /// Configures the content once it has a parent set so we know which
        /// styling class to use.
        /// </summary>
        private void ConfigureContent()
        {
            var root = new StackLayout()
                .AddCssClass( "spacing-24" );

            // The avatar card is optional. Without an attendee, only the title block is shown.
            if ( _attendee != null )
            {
                var avatarContainer = new StyledBorder()
                    .StyleDefaultCard();

                // ApiUrl must be an absolute URI, or the Uri constructor throws.
                var apiUri = new Uri( AppState.Current.ApiUrl );

                // Only the scheme, host and port of the API URL are kept. For an API URL ending in
                // /api/ and a PhotoUrl of /photo.jpg, the result is the same host followed by
                // /photo.jpg. PhotoUrl therefore needs its own leading slash.
                var avatar = new Avatar
                {
                    Source = apiUri.GetLeftPart( UriPartial.Authority ) + _attendee.Person.PhotoUrl
                }
                    .AddCssClass( "h-64 w-64" );

                var avatarName = new Label
                {
                    Text = _attendee.Person.FullName
                }
                    .AddCssClass( "text-interface-strongest title1 bold" );

                var avatarView = new StackLayout
                {
                    avatar,
                    avatarName
                }
                    .AddCssClass( "spacing-4" )
                    .CenterHorizontal();

                avatarContainer.Content = avatarView;

                root.Add( avatarContainer );
            }

            var title = new Label
            {
                Text = _title
            }
                .AddCssClass( "text-interface-strongest title2 bold" );

            var body = new Label
            {
                Text = _subtitle
            }
                .AddCssClass( "text-interface-strong footnote" );

            var titleView = new StackLayout
            {
                title,
                body
            }
                .AddCssClass( "spacing-4" );

            // The title block is added after the avatar so it sits below it.
            root.Add( titleView );

            Content = root;
        }
    }
}
