namespace SOLRANEX.Utilities
{
    /// <summary>
    /// String helpers of fixed-width message fields.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>The value padded on the right with paddingChar, or cut, to exactly totalWidth characters (null counts as empty).</summary>
        public static string PadRightExact(this string value, int totalWidth, char paddingChar)
        {
            value = value ?? string.Empty;
            // Example: "AB" with width 4 and '0' gives "AB00", and "ABCDE" gives "ABCD". A
            // negative width makes Substring throw ArgumentOutOfRangeException.
            return value.Length > totalWidth ? value.Substring(0, totalWidth) : value.PadRight(totalWidth, paddingChar);
        }

        /// <summary>The text without its HTML tags, entities decoded (null stays null), e.g. an audited field value shown as plain text.</summary>
        public static string RemoveHtmlTags(this string value)
        {
            if (value == null)
                return null;
            // Tags are removed before decoding, so an encoded "&lt;b&gt;" survives as the visible
            // text "<b>".
            var text = System.Text.RegularExpressions.Regex.Replace(value, "<[^>]*>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(text);
        }
    }
}
