/*
 * Request saving a bank with its configuration, enabled hosts, on-us BINs, data transfer file,
 * Tahweel scheme, and application and currency names.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SaveBankReq : TransformRequestBase
    {
        [DataMember]
        public Bank Bank { get; set; }

        [DataMember]
        public BankConfiguration BankConfiguration { get; set; }

        [DataMember]
        public string MerchantAppName { get; set; }

        [DataMember]
        public string DefaultCurrencyCode { get; set; }

        [DataMember]
        public string LinkedAppName { get; set; }

        /// <summary>
        /// A bool here, while FetchBankRes returns IsMDRExceptional as a string.
        /// </summary>
        [DataMember]
        public bool IsMDRExceptional { get; set; }

        /// <summary>
        /// The host and BIN lists use different names from FetchBankRes, with the same element
        /// types: BankHostsEnabled and OnusBinList here, BankHostList and BankOnusBinList there.
        /// </summary>
        [DataMember]
        public List<BankHostVM> BankHostsEnabled { get; set; }

        [DataMember]
        public DataTransferFile DataTransferFile { get; set; }

        [DataMember]
        public List<BankOnusBin> OnusBinList { get; set; }

        [DataMember]
        public TahweelScheme SchemeInfo { get; set; }

        [DataMember]
        public bool IsDeleteScheme { get; set; }
    }
}
