using System;
using System.Collections.Generic;

using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Crm.PersonProfile
{
    /// <summary>
    /// Person bag
    /// </summary>
    public class ResponseBag
    {
        /// <summary>
        /// Gets or sets the header template.
        /// </summary>
        /// <value>
        /// The header template.
        /// </value>
        public string HeaderTemplate { get; set; }
        /// <summary>
        /// Gets or sets the badge bar template.
        /// </summary>
        /// <value>
        /// The badge bar template.
        /// </value>
        public string BadgeBarTemplate { get; set; }
        /// <summary>
        /// Gets or sets the custom actions template.
        /// </summary>
        /// <value>
        /// The custom actions template.
        /// </value>
        public string CustomActionsTemplate { get; set; }
        /// <summary>
        /// Gets or sets the contact information.
        /// </summary>
        /// <value>
        /// The contact information.
        /// </value>
        public ContactInformationBag ContactInformation { get; set; }
        /// <summary>
        /// Gets or sets the demographic information.
        /// </summary>
        /// <value>
        /// The demographic information.
        /// </value>
        public DemographicInfoBag DemographicInformation { get; set; }
        /// <summary>
        /// Gets or sets the person information.
        /// </summary>
        /// <value>
        /// The person information.
        /// </value>
        public PersonBag PersonInformation { get; set; }
    }

    /// <summary>
    /// Follow response bag.
    /// </summary>
    public class FollowResponseBag
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FollowResponseBag" /> is followed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if followed; otherwise, <c>false</c>.
        /// </value>
        public bool IsFollowed { get; set; }
    }

    /// <summary>
    /// Contact Information
    /// </summary>
    public class ContactInformationBag
    {
        /// <summary>
        /// Gets or sets the phone numbers.
        /// </summary>
        /// <value>
        /// The phone numbers.
        /// </value>
        public List<PhoneNumberBag> PhoneNumbers { get; set; }
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        public EmailInfoBag Email { get; set; }
        /// <summary>
        /// Gets or sets the communication preference.
        /// </summary>
        /// <value>
        /// The communication preference.
        /// </value>
        public CommunicationType CommunicationPreference { get; set; }
    }

    /// <summary>
    /// Demographic Information
    /// </summary>
    public class DemographicInfoBag
    {
        #region Properties
        /// <summary>
        /// Gets or sets the date of the birth.
        /// </summary>
        /// <value>
        /// The date of the birth.
        /// </value>
        public DateTimeOffset? BirthDate { get; set; }
        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public Gender Gender { get; set; }

        /// <summary>
        /// Gets or sets the marital status.
        /// </summary>
        /// <value>
        /// The marital status.
        /// </value>
        public string MaritalStatus { get; set; }
        /// <summary>
        /// Gets or sets the anniversary date.
        /// </summary>
        /// <value>
        /// The anniversary date.
        /// </value>
        public DateTimeOffset? AnniversaryDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has graduated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has graduated; otherwise, <c>false</c>.
        /// </value>
        public bool? HasGraduated { get; set; }
        /// <summary>
        /// Gets or sets the graduation year.
        /// </summary>
        /// <value>
        /// The graduation year.
        /// </value>
        public int? GraduationYear { get; set; }

        /// <summary>
        /// Gets or sets the formatted age.
        /// </summary>
        /// <value>
        /// The formatted age.
        /// </value>
        public string FormattedAge { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deceased.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is deceased; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeceased { get; set; }
        #endregion
    }

    /// <summary>
    /// Person data bag
    /// </summary>
    public class PersonBag
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the primary alias unique identifier.
        /// </summary>
        /// <value>
        /// The primary alias unique identifier.
        /// </value>
        public Guid PrimaryAliasGuid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can edit.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can edit; otherwise, <c>false</c>.
        /// </value>
        public bool CanEdit { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is followed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is followed; otherwise, <c>false</c>.
        /// </value>
        public bool IsFollowed { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName { get; set; }
        /// <summary>
        /// Gets or sets the nickname.
        /// </summary>
        /// <value>
        /// The nickname.
        /// </value>
        public string NickName { get; set; }
        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the connection status.
        /// </summary>
        /// <value>
        /// The connection status.
        /// </value>
        public Guid? ConnectionStatus { get; set; }
        /// <summary>
        /// Gets or sets the record status.
        /// </summary>
        /// <value>
        /// The record status.
        /// </value>
        public Guid? RecordStatus { get; set; }
        /// <summary>
        /// Gets or sets the inactive reason.
        /// </summary>
        /// <value>
        /// The inactive reason.
        /// </value>
        public Guid? InactiveReason { get; set; }
        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        /// <value>
        /// The suffix.
        /// </value>
        public Guid? Suffix { get; set; }
        /// <summary>
        /// Gets or sets the deceased date.
        /// </summary>
        /// <value>
        /// The deceased date.
        /// </value>
        public DateTimeOffset? DeceasedDate { get; set; }
        /// <summary>
        /// Gets or sets the inactive note.
        /// </summary>
        /// <value>
        /// The inactive note.
        /// </value>
        public string InactiveNote { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public Gender Gender { get; set; }
        /// <summary>
        /// Gets or sets the grade.
        /// </summary>
        /// <value>
        /// The grade.
        /// </value>
        public Guid? Grade { get; set; }

        /// <summary>
        /// Gets or sets the marital status.
        /// </summary>
        /// <value>
        /// The marital status.
        /// </value>
        public Guid? MaritalStatus { get; set; }
        /// <summary>
        /// Gets or sets the anniversary.
        /// </summary>
        /// <value>
        /// The anniversary.
        /// </value>
        public DateTimeOffset? AnniversaryDate { get; set; }
        /// <summary>
        /// Gets or sets the date of the birth.
        /// </summary>
        /// <value>
        /// The date of the birth.
        /// </value>
        public DateTimeOffset? BirthDate { get; set; }

        /// <summary>
        /// Gets or sets the photo URL.
        /// </summary>
        /// <value>
        /// The photo URL.
        /// </value>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// Gets or sets the communication preference.
        /// </summary>
        /// <value>
        /// The communication preference.
        /// </value>
        public CommunicationType CommunicationPreference { get; set; }
    }

    /// <summary>
    /// PhoneNumber Bag
    /// </summary>
    public class PhoneNumberBag
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid? Guid { get; set; }
        /// <summary>
        /// Gets or sets the type value.
        /// </summary>
        /// <value>
        /// The type value.
        /// </value>
        public string TypeValue { get; set; }
        /// <summary>
        /// Gets or sets the type unique identifier.
        /// </summary>
        /// <value>
        /// The type unique identifier.
        /// </value>
        public Guid TypeGuid { get; set; }
        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMS enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is SMS enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSmsEnabled { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is unlisted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is unlisted; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnlisted { get; set; }

        /// <summary>
        /// Gets or sets the Country code.
        /// </summary>
        public string CountryCode { get; set; }
    }

    /// <summary>
    /// Email Information
    /// </summary>
    public class EmailInfoBag
    {
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        public string Email { get; set; }
        /// <summary>
        /// Gets or sets the email preference.
        /// </summary>
        /// <value>
        /// The email preference.
        /// </value>
        public EmailPreference EmailPreference { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; set; }
    }
}
