/*
 * Response to a deployment. It returns the terminal's NodeId, serial number and user name, the
 * host name and configuration content, and the primary merchant's id and name.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class DeployTerminalRes : TransformResponseBase
    {
        [DataMember]
        public string ConfigurationContent { get; set; }

        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// MVisaAccountId, MVisaMerchantAccountId and MerchantIdTahweel are strings that stay null
        /// unless set.
        /// </summary>
        [DataMember]
        public string MVisaAccountId { get; set; }

        [DataMember]
        public string MVisaMerchantAccountId { get; set; }

        [DataMember]
        public string MerchantIdTahweel { get; set; }

        [DataMember]
        public int NodeId { get; set; }

        /// <summary>
        /// PrimaryMerchantId is nullable, so an absent primary merchant is sent as null rather than
        /// 0.
        /// </summary>
        [DataMember]
        public long? PrimaryMerchantId { get; set; }

        [DataMember]
        public string PrimaryMerchantName { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string TerminalUserName { get; set; }
    }
}
