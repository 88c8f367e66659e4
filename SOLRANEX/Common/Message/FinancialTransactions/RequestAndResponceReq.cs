/*
 * Request naming one transaction by its numeric id, answered by RequestAndResponceRes.
 */
using System.Runtime.Serialization;
using Common.Constants;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.FinancialTransactions
{
    public class RequestAndResponceReq : PayLinkRequestBase
    {
        [DataMember]
        public long TransactionId { get; set; }
    }

}
