namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The result of checking a verification code.
    /// </summary>
    public class VerifyCodeResponse
    {
        /// <summary>
        /// The state to send with the next request.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Whether the person needs to create a login.
        /// </summary>
        public bool CreateLogin { get; set; }

        /// <summary>
        /// What the server already knows about the person.
        /// </summary>
        public OnboardDetails InitialValues { get; set; }
    }
}
