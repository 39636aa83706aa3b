using System.Collections.Generic;

using Rock.Common.Mobile.Blocks.Groups.GroupRegistration;

namespace Rock.Common.Mobile.Blocks.Groups.GroupRegistration
{
    /// <summary>
    /// The pre-populated information for the person to be registered. This includes
    /// information about their family members and spouse.
    /// </summary>
    public class GetRegistrationOptionsResult
    {
        /// <summary>
        /// Gets or sets pre-populated information for the person being registered.
        /// </summary>
        /// <value>
        /// Pre-populated information for the person being registered.
        /// </value>
        public PersonDetail Person { get; set; }

        /// <summary>
        /// Gets or sets pre-populated information for the spouse to also be registered.
        /// This will always be <c>null</c> if <see cref="FamilyOptions.ShowSpouse"/> is <c>false</c>.
        /// </summary>
        /// <value>
        /// Pre-populated information for the person's spouse.
        /// </value>
        public PersonDetail Spouse { get; set; }

        /// <summary>
        /// Gets or sets the family members that can be registered.
        /// This will always be <c>null</c> if <see cref="FamilyOptions.ShowChildren"/> is <c>false</c>.
        /// </summary>
        /// <value>
        /// A collection of <see cref="FamilyMember"/> objects that represent the family members that can be registered.
        /// </value>
        public List<FamilyMember> FamilyMembers { get; set; }

        /// <summary>
        /// Gets or sets the available spots in the group.
        /// </summary>
        /// <value>
        /// The available spots in the group.
        /// </value>
        public int? AvailableSpots { get; set; }
    }

    /// <summary>
    /// Contains pertinent basic information for a <see cref="Rock.Model.Person"/>.
    /// </summary>
    public class PersonDetail
    {
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the mobile phone number.
        /// </summary>
        /// <value>
        /// The mobile phone number.
        /// </value>
        public string MobilePhone { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this person should receive messages.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is messaging enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsMessagingEnabled { get; set; }
    }
}
