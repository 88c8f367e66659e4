/*
 * Token fields keep their snake_case names; expires_in is a string and must be parsed before it
 * can be used as a number.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class GenerateTokenRes: MOMOPayExternalRes
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string expires_in { get; set; }
    }
}
