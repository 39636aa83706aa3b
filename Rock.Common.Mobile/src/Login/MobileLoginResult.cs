namespace Rock.Common.Mobile.Blocks.Login
{
    /// <summary>
    /// Contains the login result between the back-end and the JavaScript UWP layer.
    /// </summary>
    public class MobileLoginResult
    {
        /// <summary>
        /// Gets or sets the person.
        /// </summary>
        /// <value>
        /// The person.
        /// </value>
        public MobilePerson Person { get; set; }
    }
}
