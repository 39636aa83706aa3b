using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Crm.PersonProfile;

namespace IxroVo.ViewModels.Crm
{
    /// <summary>
    /// The view model of the person profile block.
    /// </summary>
    public class PersonProfileViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the profile data loaded from the server.
        /// </summary>
        public ResponseBag PersonProfileBag { get; set; }

        /// <summary>
        /// Gets or sets the command that shows the edit sheet of the person.
        /// </summary>
        public ICommand ShowEdit { get; set; }
    }
}
