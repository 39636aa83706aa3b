namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The result of sending a verification code.
    /// </summary>
    public class SendCodeResponse
    {
        /// <summary>
        /// The state to send with the next request.
        /// </summary>
        public string State { get; set; }
    }
}
