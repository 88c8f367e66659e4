/*
 * Response holding a list of RequestAndResponce entries for the transaction named in
 * RequestAndResponceReq; a list that is never set stays null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.DbPropertyLayer.FinancialTransactions;
using Common.DbPropertyLayer.FinancialTransactions.Merchant;
using Common.DbPropertyLayer.FinancialTransactions.Operation;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.FinancialTransactions
{
    [DataContract]
    public class RequestAndResponceRes : PayLinkResponseBase
    {
        [DataMember]
        public List<RequestAndResponce> RequestsAndResponces { get; set; }
    }
}
