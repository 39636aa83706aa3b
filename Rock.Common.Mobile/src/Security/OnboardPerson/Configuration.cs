using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The settings of the onboard person block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// XAML shown at the top of every screen.
        /// </summary>
        public string HeaderXaml { get; set; }

        /// <summary>
        /// The titles of the screens that are set on the server.
        /// </summary>
        public List<OnboardScreenSettings> ScreenSettings { get; set; }

        /// <summary>
        /// Whether the person may skip onboarding.
        /// </summary>
        public bool AllowSkipOfOnboarding { get; set; }

        /// <summary>
        /// Whether a code can be sent by text message.
        /// </summary>
        public bool CanAuthenticateBySms { get; set; }

        /// <summary>
        /// Whether a code can be sent by email.
        /// </summary>
        public bool CanAuthenticateByEmail { get; set; }

        /// <summary>
        /// The login page offered to people who already have a login.
        /// </summary>
        public Guid? LoginPageGuid { get; set; }

        /// <summary>
        /// The page shown when onboarding is done.
        /// </summary>
        public Guid CompletedPageGuid { get; set; }

        /// <summary>
        /// Whether gender is asked for.
        /// </summary>
        public VisibilityTriState GenderVisibility { get; set; }

        /// <summary>
        /// Whether the birth date is asked for.
        /// </summary>
        public VisibilityTriState BirthDateVisibility { get; set; }

        /// <summary>
        /// Whether the mobile phone is asked for.
        /// </summary>
        public VisibilityTriState MobilePhoneVisibility { get; set; }

        /// <summary>
        /// Whether the email address is asked for.
        /// </summary>
        public VisibilityTriState EmailAddressVisibility { get; set; }

        /// <summary>
        /// Whether a login is created; Required means it cannot be skipped.
        /// </summary>
        public VisibilityTriState CreateLoginVisibility { get; set; }

        /// <summary>
        /// Whether gender is skipped when already known.
        /// </summary>
        public bool HideGenderIfKnown { get; set; }

        /// <summary>
        /// Whether the birth date is skipped when already known.
        /// </summary>
        public bool HideBirthDateIfKnown { get; set; }

        /// <summary>
        /// Whether the mobile phone is skipped when already known.
        /// </summary>
        public bool HideMobilePhoneIfKnown { get; set; }

        /// <summary>
        /// Whether the email address is skipped when already known.
        /// </summary>
        public bool HideEmailAddressIfKnown { get; set; }

        /// <summary>
        /// Whether the campus is skipped when already known.
        /// </summary>
        public bool HideCampusIfKnown { get; set; }

        /// <summary>
        /// The topics the person may pick from.
        /// </summary>
        public List<InterestTopic> Interests { get; set; }

        /// <summary>
        /// Whether the notifications screen is shown.
        /// </summary>
        public bool RequestNotificationPermission { get; set; }

        /// <summary>
        /// The campuses the person may pick from.
        /// </summary>
        public List<MobileCampus> Campuses { get; set; }

        /// <summary>
        /// The campus picked when the person attends online.
        /// </summary>
        public Guid? OnlineCampusGuid { get; set; }

        /// <summary>
        /// The campus picked when the person does not attend.
        /// </summary>
        public Guid? DoNotAttendCampusGuid { get; set; }
    }
}
