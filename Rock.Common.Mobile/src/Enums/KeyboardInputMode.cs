namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The keyboard shown for entering text.
    /// </summary>
    public enum KeyboardInputMode
    {
        /// <summary>
        /// The default keyboard.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// A keyboard for text.
        /// </summary>
        Text = 1,

        /// <summary>
        /// A keyboard for numbers.
        /// </summary>
        Numeric = 2,

        /// <summary>
        /// A keyboard for phone numbers.
        /// </summary>
        Phone = 3,

        /// <summary>
        /// A keyboard for email addresses.
        /// </summary>
        Email = 4,

        /// <summary>
        /// A keyboard for web addresses.
        /// </summary>
        Url = 5
    }
}
