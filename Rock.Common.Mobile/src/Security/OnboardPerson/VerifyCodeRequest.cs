namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// Asks the server to check a verification code.
    /// </summary>
    public class VerifyCodeRequest
    {
        /// <summary>
        /// The code entered.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// The state the server returned from sending the code.
        /// </summary>
        public string State { get; set; }
    }
}
