/*
 * Request to start a merchant transfer, deriving from PwmsRequestBase; because it has no contract
 * attributes, a contract-aware serializer writes every public property.
 */
using INVCHost.Communicator.Messages;

namespace INVCHost.Communicator
{
    public class StartMerchantTransferReq : PwmsRequestBase
    {

        public string MID { get; set; }
        public string TID { get; set; }
        public string OrderId { get; set; }
        public decimal Amount { get; set; }
        public bool IsQR { get; set; }
        public string SecureHash { get; set; }
        public int ChannelId { get; set; }
        public long TxnId { get; set; }
        public string VerificationCode { get; set; }
        public string MName { get; set; }
        /// <summary>
        /// MName and ReceiverCountryId also appear on StartMerchantTransferRes.
        /// </summary>
        public long ReceiverCountryId { get; set; }
    }
}
