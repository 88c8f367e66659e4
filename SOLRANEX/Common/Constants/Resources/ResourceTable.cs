using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Common.Constants.Resources
{
    /// <summary>
    /// Resource manager over the localized texts written in code: looks a key up in the table of the culture's
    /// language, then in the neutral table; answers null for a key neither holds.
    /// </summary>
    public class ResourceTable : ResourceManager
    {
        private readonly Dictionary<string, string> neutral;
        private readonly Dictionary<string, Dictionary<string, string>> byLanguage;

        public ResourceTable(Dictionary<string, string> neutral, Dictionary<string, Dictionary<string, string>> byLanguage = null)
        {
            // Null tables become empty, so lookups never need a null check.
            this.neutral = neutral ?? new Dictionary<string, string>();
            this.byLanguage = byLanguage ?? new Dictionary<string, Dictionary<string, string>>();
        }

        public override string GetString(string name)
        {
            // Uses the current thread's UI culture at the time of the call.
            return GetString(name, CultureInfo.CurrentUICulture);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            string value;
            Dictionary<string, string> table;
            if (name == null)
            {
                return null;
            }
            // Only the two-letter language is used, so ar-EG and ar-SA both read the "ar" table; a
            // null culture goes straight to the neutral table.
            if (culture != null && byLanguage.TryGetValue(culture.TwoLetterISOLanguageName, out table) && table.TryGetValue(name, out value))
            {
                return value;
            }
            // A missing key gives null, not an exception or the key itself.
            return neutral.TryGetValue(name, out value) ? value : null;
        }

        public override object GetObject(string name)
        {
            return GetString(name);
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            return GetString(name, culture);
        }
    }
}
