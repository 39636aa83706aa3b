using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.Utilities.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    /// <summary>
    /// Screen used to display a success message when the check-in process is complete.
    /// It displays the name tag (if any) and a success message.
    /// </summary>
    internal class SuccessScreen : CheckInScreen<SuccessViewModel>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SuccessScreen"/> class.
        /// </summary>
        /// <param name="viewModel">The view model that holds the page state.</param>
        /// <param name="session">The current check-in session state.</param>
        public SuccessScreen( SuccessViewModel viewModel, CheckInSession session ) : base( viewModel, session )
        {
        }

        #endregion

        #region CheckInScreen Implementation

        /// <inheritdoc/>
        public override IView GetScreenView()
        {
            var screenContent = Session.ScreenTemplate;

            // A null, empty or whitespace template gives an empty view instead of being parsed as
            // XAML.
            if ( screenContent.IsNullOrWhiteSpace() )
            {
                return new ContentView();
            }

            var content = new ContentView();

            // The template is loaded as XAML into a wrapping ContentView. Its contents are defined
            // entirely by the session's screen template.
            return content.WrapAndLoadFromXaml( screenContent );
        }

        #endregion
    }

    /// <summary>
    /// This is the view model used to display the success screen.
    /// </summary>
    internal class SuccessViewModel : CheckInScreenViewModel
    {
    }
}
