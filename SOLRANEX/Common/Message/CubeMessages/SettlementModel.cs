namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A terminal's batch settlement (reconciliation) request in ISO 8583 terms: message type, processing code, STAN,
    /// acquirer, terminal, merchant, batch number and the batch totals.
    /// </summary>
    public class SettlementModel
    {
        /// <summary>
        /// All fields are text, including BatchTotals, which carries the totals unparsed.
        /// </summary>
        public string MessageTypeID { get; set; }

        public string ProcessingCode { get; set; }

        public string STAN { get; set; }

        public string Acquirer { get; set; }

        public string TerminalID { get; set; }

        public string MerchantID { get; set; }

        /// <summary>
        /// The batch the totals belong to.
        /// </summary>
        public string BatchID { get; set; }

        public string BatchTotals { get; set; }
    }
}
