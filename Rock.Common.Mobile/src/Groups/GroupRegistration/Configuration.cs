using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Groups.GroupRegistration
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets the email address visibility.
        /// </summary>
        /// <value>The email address visibility.</value>
        public VisibilityTriState EmailAddressVisibility { get; set; }

        /// <summary>
        /// Gets or sets the mobile phone number visibility.
        /// </summary>
        /// <value>The mobile phone number visibility.</value>
        public VisibilityTriState MobilePhoneVisibility { get; set; }

        /// <summary>
        /// Gets or sets the text to be shown on the register button.
        /// </summary>
        /// <value>The register button text.</value>
        public string RegisterButtonText { get; set; }

        /// <summary>
        /// Per GetRegistrationOptionsResult, Spouse stays null unless ShowSpouse is set, and
        /// FamilyMembers stays null unless ShowChildren is set.
        /// </summary>
        public FamilyOption FamilyOptions { get; set; }
    }

}
