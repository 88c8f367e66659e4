/*
 * Request for the available withdrawal balances of a bank's merchants, given by one bank id.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class MerchantsAvailableWithdrawalBalanceReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }
    }
}
