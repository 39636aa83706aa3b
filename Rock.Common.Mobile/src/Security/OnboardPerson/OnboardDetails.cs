using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The details of the person gathered by onboarding, or known to the server at the start.
    /// </summary>
    public class OnboardDetails
    {
        /// <summary>
        /// The first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The gender.
        /// </summary>
        public Gender? Gender { get; set; }

        /// <summary>
        /// The birth date.
        /// </summary>
        public DateTimeOffset? BirthDate { get; set; }

        /// <summary>
        /// The mobile phone number.
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// The email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The campus.
        /// </summary>
        public Guid? CampusGuid { get; set; }

        /// <summary>
        /// The keys of the topics the person is interested in.
        /// </summary>
        public List<string> Interests { get; set; }

        /// <summary>
        /// The push notification token of the device.
        /// </summary>
        public string PushToken { get; set; }

        /// <summary>
        /// The user name of the login to create.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The password of the login to create.
        /// </summary>
        public string Password { get; set; }
    }
}
