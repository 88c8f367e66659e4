using System.Text;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Helpers of the CSV reports the portal exports (UTF-8 text that may hold Arabic or other non-Latin names).
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>The note ending an exported report whose text may need a Unicode-aware viewer.</summary>
        public const string UnicodeDisclaimer = "\"Disclaimer: this report is UTF-8 (Unicode) encoded; open it with UTF-8 encoding to read non-Latin text correctly.\"";

        /// <summary>
        /// The report text; with addDisclaimer the Unicode disclaimer line follows it (reports read back by an upload
        /// pass false so that they stay plain data).
        /// </summary>
        public static string AddUnicodeDisclaimer(this StringBuilder csv, bool addDisclaimer = true)
        {
            // Null gives empty text, without the disclaimer.
            if (csv == null)
                return string.Empty;
            if (!addDisclaimer)
                return csv.ToString();
            var text = csv.ToString();
            // A missing final line break is added so the disclaimer starts on its own line. An
            // empty report gets only the disclaimer line.
            if (text.Length > 0 && !text.EndsWith("\n"))
                text += "\r\n";
            return text + UnicodeDisclaimer + "\r\n";
        }
    }
}
