/*
 * Standalone error body, not derived from any base, holding message and code as strings.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class ErrorResponseRes
    {
        public string message { get; set; } 
        public string code { get; set; }
    }
}
