using System.Runtime.Serialization;

namespace PayInterface.Models
{
    /// <summary>
    /// One sub merchant of a MoMo Pay master order: its amount and the delivery, logistic, commission and discount parts.
    /// </summary>
    [DataContract]
    public class MomoPaySubMerchantData
    {
        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string TerminalId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public decimal DeliveryAmount { get; set; }

        [DataMember]
        public decimal LogisticFeesAmount { get; set; }

        [DataMember]
        public decimal CommissionAmount { get; set; }

        [DataMember]
        public decimal DiscountAmount { get; set; }
    }
}
