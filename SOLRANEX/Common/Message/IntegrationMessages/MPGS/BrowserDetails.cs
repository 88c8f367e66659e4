/*
 * Describes the payer's browser. The screen sizes, color depth and time zone are strings, while
 * javaEnabled is a bool, and each property name is its JSON field name.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class BrowserDetails
    {
        public string acceptHeaders { get; set; }
        public string colorDepth { get; set; }
        public bool javaEnabled { get; set; }
        public string language { get; set; }
        public string screenHeight { get; set; }
        public string screenWidth { get; set; }
        public string timeZone { get; set; }
    }
}
