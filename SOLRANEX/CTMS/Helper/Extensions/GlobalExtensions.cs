namespace CTMS.Helper.Extensions
{
    using SOLRANEX.Security;
    public static class GlobalExtensions
    {
        ///<summary>Returns boolean value for string input, Handles Nulls, Blanks and Whitespaces without throwing errors.
        ///String input values of: "0" or "False" evaluates to false. Everything else evaluates to true.</summary>
        public static bool ToBoolean(this string str)
        {
            string trimmed = (str ?? "").Trim();
            if (string.Equals(trimmed, "False", System.StringComparison.OrdinalIgnoreCase))
                return false;

            // Only a trimmed "0" or a case-insensitive "False" yields false. Null, blank, "no" and
            // "1" all yield true.
            return (string.Equals(trimmed, "True", System.StringComparison.OrdinalIgnoreCase) || (trimmed != "0"));
        }
        
        public static string DecryptDataByRC4(this string val)
        {
            // Null, empty or whitespace input returns an empty string without calling the
            // decryptor.
            return string.IsNullOrWhiteSpace(val) ? string.Empty : RC4DataEncryption.DecryptData(val);
        }
    }
}
