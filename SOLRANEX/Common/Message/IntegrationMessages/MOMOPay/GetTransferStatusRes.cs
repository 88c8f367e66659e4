namespace Common.Message.IntegrationMessages.MOMOPay
{
    /// <summary>
    /// Body of the MoMo API answer to a transfer status query (GET transfer/{referenceId}).
    /// </summary>
    public class GetTransferStatusRes
    {
        /// <summary>
        /// Amount stays text; parse it before any arithmetic.
        /// </summary>
        public string amount { get; set; }

        public string currency { get; set; }

        public string financialTransactionId { get; set; }

        public string externalId { get; set; }

        /// <summary>
        /// Reuses the Payer type for the payee.
        /// </summary>
        public Payer payee { get; set; }

        public string payerMessage { get; set; }

        public string payeeNote { get; set; }

        public string status { get; set; }

        public string reason { get; set; }
    }
}
