/*
 * Response to a manual debit or credit, returning a transaction id as a long.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class DebitCreditTransactionRes : TransformResponseBase
    {
        [DataMember]
        public long TransactionId { get; set; }
    }
}
