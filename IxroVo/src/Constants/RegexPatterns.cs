namespace IxroVo.Constants
{
    /// <summary>
    /// string patterns
    /// </summary>
    public static class RegexPatterns
    {
        /// <summary>
        /// Checks for special characters that you wouldn't typically expect in a string.
        /// </summary>
        public static readonly string SpecialCharacterPattern = "^[^\\(\\{\\[\\)\\}\\]\"]*$";

        /// <summary>
        /// Checks for emoji and special font type character sets.
        /// </summary>
        public static readonly string EmojiAndSpecialFontPattern = @"^[^\u00a9\u00ae\u2000-\u3300\uD83C\uD000-\uDFFF\uD83D\uD000-\uDFFF\uD83E\uD000-\uDFFF\uD835\uDC00-\uDFFF]*$";
    }
}
