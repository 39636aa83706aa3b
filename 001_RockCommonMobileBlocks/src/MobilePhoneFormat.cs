namespace Rock.Common.Mobile
{
    /// <summary>
    /// A rule for formatting phone numbers: numbers matching the expression are reformatted.
    /// </summary>
    public class MobilePhoneFormat
    {
        /// <summary>
        /// The regular expression a number's digits must match.
        /// </summary>
        public string MatchExpression { get; set; }

        /// <summary>
        /// The replacement pattern that formats the number.
        /// </summary>
        public string FormatExpression { get; set; }
    }
}
