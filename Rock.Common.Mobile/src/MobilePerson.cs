using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A person as the server sends them to the app, usually the person logged in.
    /// </summary>
    public class MobilePerson
    {
        /// <summary>
        /// The unique identifier of the person.
        /// </summary>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// The identifier of the person.
        /// </summary>
        public int PersonId { get; set; }

        /// <summary>
        /// The hashed identifier key of the person.
        /// </summary>
        public string IdKey { get; set; }

        /// <summary>
        /// The alternate identifier of the person.
        /// </summary>
        public string AlternateId { get; set; }

        /// <summary>
        /// The identifier of the person's primary alias.
        /// </summary>
        public int PersonAliasId { get; set; }

        /// <summary>
        /// The unique identifier of the person's primary alias.
        /// </summary>
        public Guid PersonAliasGuid { get; set; }

        /// <summary>
        /// The first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The nick name.
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// The last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The gender.
        /// </summary>
        public Gender Gender { get; set; }

        /// <summary>
        /// The email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The birth date.
        /// </summary>
        public DateTimeOffset? BirthDate { get; set; }

        /// <summary>
        /// The home address.
        /// </summary>
        public MobileAddress HomeAddress { get; set; }

        /// <summary>
        /// The home phone number.
        /// </summary>
        public string HomePhone { get; set; }

        /// <summary>
        /// The mobile phone number.
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// The unique identifier of the person's campus.
        /// </summary>
        public Guid? CampusGuid { get; set; }

        /// <summary>
        /// The URL of the person's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// The token the app sends to authenticate as this person.
        /// </summary>
        public string AuthToken { get; set; }

        /// <summary>
        /// The security groups the person belongs to.
        /// </summary>
        public List<Guid> SecurityGroupGuids { get; set; } = new List<Guid>();

        /// <summary>
        /// The personalization segments the person belongs to.
        /// </summary>
        public List<Guid> PersonalizationSegmentGuids { get; set; } = new List<Guid>();

        /// <summary>
        /// The attribute values, by attribute key.
        /// </summary>
        public Dictionary<string, MobileAttributeValue> AttributeValues { get; set; }
    }
}
