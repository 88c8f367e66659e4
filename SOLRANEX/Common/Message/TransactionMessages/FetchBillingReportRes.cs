/*
 * Billing report result: a generated file path, a total fee amount, a VAT percentage, subscription
 * fee rows, transaction total rows and a DecimalFraction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages.TransactionModels;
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

        /// <summary>
        /// SubscriptionFees comes from Common.DbPropertyLayer, while the next list's
        /// TransactionTotalAmountModel comes from the TransactionModels namespace.
        /// </summary>
        [DataMember]
        public List<SubscriptionFees> TotalSubscriptionFeesAmountList { get; set; }

        [DataMember]
        public List<TransactionTotalAmountModel> TotalTransactionAmountList { get; set; }

        [DataMember]
        public decimal VATPercentage { get; set; }
    }
}
