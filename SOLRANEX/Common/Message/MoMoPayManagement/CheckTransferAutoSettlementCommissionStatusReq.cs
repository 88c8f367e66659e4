/*
 * Identifies an auto-settlement commission transfer to check: merchant, terminal, transaction,
 * host, amount and reference.
 */
using Common.Message.CubeMessages.PayLink;
using Framework.Definitions.Transform;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class CheckTransferAutoSettlementCommissionStatusReq : TransformRequestBase
    {
        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public long TerminalNodeId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long HostId { get; set; }

        /// <summary>
        /// Lower-case name; DataContractSerializer uses the property name as the member name by
        /// default, so the serialized name is lower-case too.
        /// </summary>
        [DataMember]
        public long transactionAmount { get; set; }

        [DataMember]
        public Guid ReferenceId { get; set; }
    }
}
