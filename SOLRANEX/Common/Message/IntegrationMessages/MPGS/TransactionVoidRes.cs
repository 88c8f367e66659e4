/*
 * Void transaction data. targetTransactionId refers to another transaction by id, and unlike the
 * other transaction types it has no authorizationCode.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class TransactionVoidRes
    {
        public decimal amount { get; set; }
        public string currency { get; set; }
        public string id { get; set; }
        public string receipt { get; set; }
        public string source { get; set; }
        public string targetTransactionId { get; set; }
        public string terminal { get; set; }
        public string type { get; set; }
    }
}
