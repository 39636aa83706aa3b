namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The screens of the onboarding flow, in the order they are shown.
    /// </summary>
    public enum OnboardScreen
    {
        /// <summary>
        /// The screen asking for a phone number or email address to send a code to.
        /// </summary>
        Hello = 0,

        /// <summary>
        /// The screen where the code that was sent is entered.
        /// </summary>
        CodeSent = 1,

        /// <summary>
        /// The screen asking for the person's name.
        /// </summary>
        Welcome = 2,

        /// <summary>
        /// The screen asking for personal information such as gender and birth date.
        /// </summary>
        GetToKnow = 3,

        /// <summary>
        /// The screen asking for contact information.
        /// </summary>
        ConnectionOpportunity = 4,

        /// <summary>
        /// The screen where the person picks topics of interest.
        /// </summary>
        Interests = 5,

        /// <summary>
        /// The screen asking to allow notifications.
        /// </summary>
        Notifications = 6,

        /// <summary>
        /// The screen where the person picks a campus.
        /// </summary>
        Campus = 7,

        /// <summary>
        /// The screen where the person creates a login.
        /// </summary>
        CreateLogin = 8,

        /// <summary>
        /// The name screen; the same screen as Welcome.
        /// </summary>
        Name = Welcome,

        /// <summary>
        /// The personal information screen; the same screen as GetToKnow.
        /// </summary>
        PersonalInformation = GetToKnow,

        /// <summary>
        /// The contact information screen; the same screen as ConnectionOpportunity.
        /// </summary>
        ContactInformation = ConnectionOpportunity
    }
}
