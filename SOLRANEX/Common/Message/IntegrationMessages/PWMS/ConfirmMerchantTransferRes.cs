/*
 * Adds the transaction id and its date, kept as text, to the PWMS success flag and message.
 */
namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// The transfer done.
    /// </summary>
    public class ConfirmMerchantTransferRes : PWMSIntegrationResponseBase
    {
        public long TxnId { get; set; }

        public string TxnDate { get; set; }
    }
}
