using Common.Message.CubeMessages;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// Records the sub merchants of an approved MoMo Pay master transaction, whose shares are transferred to them after delivery.
    /// </summary>
    [DataContract]
    public class AddMomoPayMasterTransactionsServiceReq : TransformRequestBase
    {
        /// <summary>
        /// The approved master transaction whose shares are recorded.
        /// </summary>
        [DataMember]
        public long MasterTransactionId { get; set; }

        /// <summary>
        /// MerchantRefId and TerminalNodeId are ints here, while BankId is a long.
        /// </summary>
        [DataMember]
        public int MerchantRefId { get; set; }

        [DataMember]
        public int TerminalNodeId { get; set; }

        [DataMember]
        public int CurrencyId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        /// <summary>
        /// Sub merchants and their shares, the parsed form of RequestToPayReq's JSON string.
        /// </summary>
        [DataMember]
        public PayInterface.Models.MomoPaySubMerchantsData MomoPaySubMerchantsData { get; set; }
    }
}
