/*
 * Response for one terminal. It holds the Terminal entity, display strings for its app, bank,
 * merchants, template, status, serial and email, the merchant details list, and mVisaAccount and
 * VposTerminalConfig entities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchTerminalRes : TransformResponseBase
    {
        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string BankName { get; set; }

        /// <summary>
        /// CanBeDeleted is a plain flag that is false unless set.
        /// </summary>
        [DataMember]
        public bool CanBeDeleted { get; set; }

        [DataMember]
        public string DigiQRTerminalName { get; set; }

        [DataMember]
        public string MeezaId { get; set; }

        [DataMember]
        public string MerchantBranchsName { get; set; }

        [DataMember]
        public string PrimaryMerchantName { get; set; }

        [DataMember]
        public Terminal Terminal { get; set; }

        [DataMember]
        public string TerminalEmail { get; set; }

        /// <summary>
        /// Holds details for each merchant, alongside the single MerchantBranchsName string.
        /// </summary>
        [DataMember]
        public List<TerminalMerchantDetails> TerminalMerchants { get; set; }

        [DataMember]
        public string TerminalSerial { get; set; }

        [DataMember]
        public string TerminalStatusName { get; set; }

        [DataMember]
        public string TerminalTemplateName { get; set; }

        /// <summary>
        /// TerminalmVisaAccount and vposTerminalConfig use the same types and names as in
        /// DeployTerminalReq.
        /// </summary>
        [DataMember]
        public mVisaAccount TerminalmVisaAccount { get; set; }

        [DataMember]
        public VposTerminalConfig vposTerminalConfig { get; set; }
    }
}
