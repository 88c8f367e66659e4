/*
 * Terminal deployment request. It carries a Terminal entity, the inventory item used, the
 * merchants, the user's id and contact details, and mVisaAccount and VposTerminalConfig entities.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class DeployTerminalReq : TransformRequestBase
    {
        /// <summary>
        /// AllowedMerchants and MerchantsBranch hold their entries as string arrays, while
        /// PrimaryMerchantRefId is a single int.
        /// </summary>
        [DataMember]
        public string[] AllowedMerchants { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public long InventoryId { get; set; }

        [DataMember]
        public string[] MerchantsBranch { get; set; }

        /// <summary>
        /// NotificationMethod and RegisterUserByMobile are plain values, so they are 0 and false
        /// unless set.
        /// </summary>
        [DataMember]
        public int NotificationMethod { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public int PrimaryMerchantRefId { get; set; }

        [DataMember]
        public bool RegisterUserByMobile { get; set; }

        [DataMember]
        public Terminal Terminal { get; set; }

        [DataMember]
        public mVisaAccount TerminalmVisaAccount { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public VposTerminalConfig vposTerminalConfig { get; set; }
    }
}
