/*
 * Result of starting a merchant transfer: success and message, the transaction id, QR token and
 * ISO QR string, plus MName and ReceiverCountryId.
 */
namespace INVCHost.Communicator
{
    public class StartMerchantTransferRes
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int TxnId { get; set; }
        public string QRToken { get; set; }
        public string MName { get; set; }
        public long ReceiverCountryId { get; set; }
        public string ISOQR { get; set; }
    }
}
