using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchBillingReportRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public string GenerateFilePath { get; set; }

        [DataMember]
        public decimal TotalFeeAmount { get; set; }

        [DataMember]
        public decimal? TotalSubscriptionFeesAmountList { get; set; }

        [DataMember]
        public string TotalTransactionAmountList { get; set; }

        [DataMember]
        public decimal VATPercentage { get; set; }
    }
}
