/*
 * Returns the generated key in APIKey alongside the MOMOPayExternalRes status fields.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class GenerateAPIKeyRes : MOMOPayExternalRes
    {
        public string APIKey { get; set; }
    }
}
