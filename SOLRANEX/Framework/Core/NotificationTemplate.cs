using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Framework.Core
{
    /// <summary>
    /// A bank's SMS or e-mail template (a conf parameter such as TransactionSMSTemplate or UserCreationBodyEmailTemplate):
    /// each {Name} in it stands for the property Name of the values it is filled with (an SMSModel, a user...).
    /// </summary>
    public static class NotificationTemplate
    {
        /// <summary>
        /// A null or empty template, or null values, returns the template as it is.
        /// </summary>
        public static string Fill(string template, object values)
        {
            if (string.IsNullOrEmpty(template) || values == null)
            {
                return template;
            }
            // Names are case-sensitive. A {Name} with no public property Name is kept verbatim,
            // and a null property value becomes an empty string.
            return Regex.Replace(template, @"\{(\w+)\}", match =>
            {
                var property = values.GetType().GetProperty(match.Groups[1].Value);
                // The invariant culture makes numbers read the same on any server culture, so
                // 1234.5 stays "1234.5".
                return property == null ? match.Value : Convert.ToString(property.GetValue(values), CultureInfo.InvariantCulture);
            });
        }
    }
}
