namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// How a person wants to receive email.
    /// </summary>
    public enum EmailPreference
    {
        /// <summary>
        /// Any email may be sent.
        /// </summary>
        EmailAllowed = 0,

        /// <summary>
        /// Only personal email may be sent, no bulk email.
        /// </summary>
        NoMassEmails = 1,

        /// <summary>
        /// No email may be sent.
        /// </summary>
        DoNotEmail = 2
    }
}
