namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// Asks the server to send a verification code.
    /// </summary>
    public class SendCodeRequest
    {
        /// <summary>
        /// Whether to send the code by text message.
        /// </summary>
        public bool SendSms { get; set; }

        /// <summary>
        /// Whether to send the code by email.
        /// </summary>
        public bool SendEmail { get; set; }

        /// <summary>
        /// The phone number to send the code to.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The email address to send the code to.
        /// </summary>
        public string Email { get; set; }
    }
}
