/*
 * Status, error, error text, result and an Exception message, all as strings, for a Benefit
 * payment call.
 */
namespace Common.Message.IntegrationMessages.Benefit
{
    public class BenefitPayRes : ExternalResponseBase
    {
        public string status { get; set; }
        public string error { get; set; }
        public string errorText { get; set; }
        public string result { get;set;}
        /// <summary>
        /// Exception is a string property, not an exception object, so it holds only text.
        /// </summary>
        public string Exception { get;set; }
    }
}
