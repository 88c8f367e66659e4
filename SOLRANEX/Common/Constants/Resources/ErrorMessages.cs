/*
 * Serves terminal error texts through a ResourceTable: each property looks up its key, giving the
 * Arabic text when the current UI culture's language is "ar" and the English text otherwise.
 */
using System.Collections.Generic;
using System.Resources;

namespace Common.Constants.Resources
{
    /// <summary>
    /// Error messages the Cube answers terminals and PayInterface with, by key (ErrorMessagesEnum names); English and Arabic.
    /// </summary>
    public static class ErrorMessages
    {
        /// <summary>
        /// Every key must be in the neutral dictionary, because other languages and keys missing
        /// from the Arabic table fall back to it.
        /// </summary>
        private static readonly ResourceTable table = new ResourceTable(
            new Dictionary<string, string>
            {
                { "AuthenticationFailed", "Card holder authentication failed" }
            },
            new Dictionary<string, Dictionary<string, string>>
            {
                {
                    "ar", new Dictionary<string, string>
                    {
                        { "AuthenticationFailed", "فشل التحقق من هوية حامل البطاقة" }
                    }
                }
            });

        public static ResourceManager ResourceManager
        {
            get { return table; }
        }

        public static string AuthenticationFailed
        {
            // Looked up on each read against CultureInfo.CurrentUICulture, so the result follows
            // the calling thread's culture.
            get { return table.GetString("AuthenticationFailed"); }
        }
    }
}
