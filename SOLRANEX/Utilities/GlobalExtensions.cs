namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Helpers of the CSV exports.
    /// </summary>
    public static class GlobalExtensions
    {
        private static readonly char[] CsvSpecialCharacters = { ',', '"', '\r', '\n' };
        private static readonly char[] FormulaStartCharacters = { '=', '+', '-', '@', '\t' };

        /// <summary>
        /// The value as one CSV cell: a value a spreadsheet would run as a formula is prefixed with a quote (CSV injection),
        /// and a value holding commas, quotes or line breaks is quoted with its quotes doubled. Null gives an empty cell.
        /// </summary>
        public static string UnicodeSpecialCharacters(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            // Only the first character is checked. "=SUM(A1)" becomes "'=SUM(A1)", while "a=b" is
            // left alone.
            if (value.IndexOfAny(FormulaStartCharacters) == 0)
            {
                value = "'" + value;
            }
            // This runs after the prefix so that a quoted cell keeps the added quote inside it.
            // Example: a"b becomes "a""b".
            if (value.IndexOfAny(CsvSpecialCharacters) >= 0)
            {
                value = "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
