/*
 * Identifies a commission-amount transfer to check by reference, transaction, merchant and host,
 * with the commission amount as a non-null long.
 */
using Common.Message.CubeMessages.PayLink;
using Framework.Definitions.Transform;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class MomoPayCheckTransferCommissionAmountStatusReq : TransformRequestBase
    {
        [DataMember]
        public Guid ReferenceId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public int HostId { get; set; }

        /// <summary>
        /// Non-null here, unlike the nullable commission fields of the refund requests.
        /// </summary>
        [DataMember]
        public long TransactionCommissionAmount { get; set; }
    }
}
