using System.Collections.Generic;

namespace SOLRANEX.Security
{
    /// <summary>
    /// Composes the data a secure hash is made over for the outside services (PWMS, merchants' notifications).
    /// </summary>
    public static class SecureHashGenerator
    {
        /// <summary>The pairs with a value, sorted by name, as "name=value&amp;name=value".</summary>
        public static string ComposeData(Dictionary<string, string> parameters)
        {
            return SecureHash.ComposeData(parameters);
        }
    }
}
