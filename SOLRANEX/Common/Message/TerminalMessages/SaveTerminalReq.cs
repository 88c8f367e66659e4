/*
 * Request contract for saving a terminal with its related records: allowed merchants and merchant
 * branches as string arrays, a primary merchant reference id, an mVisaAccount and a
 * VposTerminalConfig.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveTerminalReq : TransformRequestBase
    {
        [DataMember]
        public string[] AllowedMerchants { get; set; }

        [DataMember]
        public string[] MerchantsBranch { get; set; }

        [DataMember]
        public int PrimaryMerchantRefId { get; set; }

        [DataMember]
        public Terminal Terminal { get; set; }

        [DataMember]
        public mVisaAccount TerminalmVisaAccount { get; set; }

        /// <summary>
        /// With a plain DataMember attribute the serialized name equals the property name,
        /// including its lowercase first letter, so renaming it changes the wire contract.
        /// </summary>
        [DataMember]
        public VposTerminalConfig vposTerminalConfig { get; set; }
    }
}
