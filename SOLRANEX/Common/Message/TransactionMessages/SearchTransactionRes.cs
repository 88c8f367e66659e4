/*
 * Returns the transaction grid rows with their total amount and DecimalFraction, and also a list
 * of TransactionTypes values from Common.Constants.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Constants;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchTransactionRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public decimal TotalAmount { get; set; }

        [DataMember]
        public List<TransactionTypes> TransactionTypes { get; set; }

        [DataMember]
        public List<Common.DbPropertyLayer.SearchTransactionGrid> TransactionlList { get; set; }
    }
}
