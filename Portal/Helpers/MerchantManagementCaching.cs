using System.Collections.Generic;

namespace Portal.Helpers
{
    /// <summary>
    /// Values the merchant screens keep between requests: the terms and conditions of merchants (key: MerchantRefId,
    /// value: the text, Base64 of its UTF-16 bytes), filled as merchants are read.
    /// </summary>
    public static class MerchantManagementCaching
    {
        public static readonly List<KeyValuePair<int, string>> _DefaultTermsAndConditionsDictionary = new List<KeyValuePair<int, string>>();

        /// <summary>A copy of the cached terms and conditions, safe to enumerate while others add.</summary>
        public static List<KeyValuePair<int, string>> DefaultTermsAndConditionsDictionary
        {
            get
            {
                lock (_DefaultTermsAndConditionsDictionary)
                {
                    return new List<KeyValuePair<int, string>>(_DefaultTermsAndConditionsDictionary);
                }
            }
        }
    }
}
