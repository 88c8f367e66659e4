/*
 * The provider's answer comes back as a raw string in result.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class CheckIfUserRegisteredAndActiveRes: SharedRes
    {
        public string result { get; set; }
    }
}
