using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace INVCHost
{
    /// <summary>
    /// Text of a key in the request's culture: Resources.NotificationMessages, then Resources.ErrorMessages, then the
    /// appSettings of that name; a key found nowhere comes back as itself (callers test for that).
    /// </summary>
    public static class InvoiceNotificationMessages
    {
        public static string Get(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return key;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string text = global::Resources.NotificationMessages.ResourceManager.GetString(key, culture)
                          ?? global::Resources.ErrorMessages.ResourceManager.GetString(key, culture)
                          ?? ConfigurationManager.AppSettings[key];
            return text ?? key;
        }

        /// <summary>The message of an error key, else the key's name in words ("BillerNotSelected": "Biller not selected").</summary>
        public static string GetErrorMessage(ErrorMessagesEnum error)
        {
            string key = error.ToString();
            string text = Get(key);
            if (text != key)
                return text;
            string words = Regex.Replace(key.Replace("_", " "), "(?<=[a-z0-9])(?=[A-Z])", " ").Trim().ToLowerInvariant();
            return words.Length == 0 ? key : char.ToUpperInvariant(words[0]) + words.Substring(1);
        }
    }
}
