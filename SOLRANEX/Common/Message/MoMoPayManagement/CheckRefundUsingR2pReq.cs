/*
 * Identifies a refund by R2p: transaction and master ids, amount, merchant, terminal, host, mobile
 * number and reference.
 */
using Common.Message.CubeMessages.PayLink;
using Framework.Definitions.Transform;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class CheckRefundUsingR2pReq : TransformRequestBase
    {
        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long TransactionAmount { get; set; }

        [DataMember]
        public long MasterTransactionId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public long TerminalNodeId { get; set; }

        /// <summary>
        /// HostId is an int here but a long in CheckRefundCustomerByTransferReq, so values copied
        /// between them must fit in an int.
        /// </summary>
        [DataMember]
        public int HostId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public Guid ReferenceId { get; set; }
    }
}
