using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The merchant's balance, credit limit left and credit due, and the text the POS shows.
    /// </summary>
    [DataContract]
    public class GetMerchantInvoiceBalanceRes : CubeResponseBase
    {
        [DataMember]
        public string DisplayData { get; set; }

        /// <summary>
        /// These balances are decimals, not text, and read 0 when absent.
        /// </summary>
        [DataMember]
        public decimal AvailableBalance { get; set; }

        /// <summary>
        /// AvaliableCreditLimit is the wire name as it stands.
        /// </summary>
        [DataMember]
        public decimal AvaliableCreditLimit { get; set; }

        [DataMember]
        public decimal CreditDue { get; set; }
    }
}
