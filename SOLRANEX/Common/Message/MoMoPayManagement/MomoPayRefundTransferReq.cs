/*
 * Adds an optional transaction id, a decimal amount and a RefundMerchants list to
 * PayLinkRequestBase; the list is null unless assigned.
 */
using Common.Message.CubeMessages.PayLink;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class MomoPayRefundTransferReq : PayLinkRequestBase
    {
        [DataMember]
        public long? TransactionId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public List<RefundMerchant> RefundMerchants { get; set; }
    }
}
