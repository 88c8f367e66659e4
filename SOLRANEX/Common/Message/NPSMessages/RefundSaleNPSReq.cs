using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.NPSMessages
{
    /// <summary>
    /// A refund of Amount (major units) on an NPS (Meeza) transaction, with the card data the switch asks for again.
    /// </summary>
    public class RefundSaleNPSReq : TransformRequestBase
    {
        /// <summary>
        /// This is the NPS transaction the refund is against. The answer carries its own stored
        /// refund transaction separately.
        /// </summary>
        public Transaction Transaction { get; set; }

        public decimal Amount { get; set; }

        public string PAN { get; set; }

        public string Track2Data { get; set; }

        public string CVV { get; set; }

        public string DateExpiration { get; set; }

        public string PinBlock { get; set; }

        public string ICCardSystemRelatedData { get; set; }

        public RefundTransactionDetails RefundTransactionDetails { get; set; }

        /// <summary>
        /// A long id with no nullable form, so an unset value goes as 0.
        /// </summary>
        public long CurrentCommunicationLog { get; set; }
    }
}
