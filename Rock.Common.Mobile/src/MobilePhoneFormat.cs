namespace Rock.Common.Mobile
{
    /// <summary>
    /// A rule for formatting phone numbers of a country: numbers matching the expression are reformatted.
    /// </summary>
    public class MobilePhoneFormat
    {
        /// <summary>
        /// The country calling code the rule is for, e.g. "1".
        /// </summary>
        public string CountryCode { get; set; }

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
