using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Security.Authentication
{
    /// <summary>
    /// What an outside login provider says about the person who logged in.
    /// </summary>
    public class ExternalAuthenticationUserInfoBag
    {
        /// <summary>
        /// The provider.
        /// </summary>
        public SupportedAuthenticationProvider Provider { get; set; }

        /// <summary>
        /// The provider's identifier of the person.
        /// </summary>
        public string ForeignKey { get; set; }

        /// <summary>
        /// The first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The nick name.
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// The email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Whether the provider verified the email address.
        /// </summary>
        public bool EmailVerified { get; set; }

        /// <summary>
        /// The gender.
        /// </summary>
        public Gender Gender { get; set; }

        /// <summary>
        /// The phone number.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The URL of the person's picture.
        /// </summary>
        public string Picture { get; set; }

        /// <summary>
        /// The birth date.
        /// </summary>
        public DateTimeOffset? BirthDate { get; set; }

        /// <summary>
        /// When the provider last changed the information.
        /// </summary>
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
