namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// The title and subtitle of one onboarding screen.
    /// </summary>
    public class OnboardScreenSettings
    {
        /// <summary>
        /// The screen.
        /// </summary>
        public OnboardScreen Screen { get; set; }

        /// <summary>
        /// The title of the screen.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The subtitle of the screen.
        /// </summary>
        public string Subtitle { get; set; }
    }
}
