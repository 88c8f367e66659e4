/*
 * Request naming one transaction by numeric id, answered by SettleNowRes.
 */
using System.Runtime.Serialization;
using Common.Constants;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.FinancialTransactions
{
    public class SettleNowReq : PayLinkRequestBase
    {
        [DataMember]
        public long TransactionId { get; set; }
    }
}
