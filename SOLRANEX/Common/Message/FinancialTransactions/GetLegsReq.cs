/*
 * Request naming one transaction by its numeric id, answered by GetLegsRes.
 */
using Common.Constants;
using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.FinancialTransactions
{
    public class GetLegsReq: PayLinkRequestBase
    {
        [DataMember]
        public long TransactionId { get; set; }

    }

}
