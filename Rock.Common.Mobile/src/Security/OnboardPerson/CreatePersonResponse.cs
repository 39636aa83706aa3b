namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The result of creating the person.
    /// </summary>
    public class CreatePersonResponse
    {
        /// <summary>
        /// Whether the person was saved.
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Why saving failed.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The person, now logged in.
        /// </summary>
        public MobilePerson Person { get; set; }
    }
}
