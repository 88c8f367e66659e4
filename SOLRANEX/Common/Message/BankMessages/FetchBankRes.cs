/*
 * Response returning one bank with its configuration, host lists, on-us BIN list, Tahweel scheme,
 * data transfer file, SMS template, and application and currency names. BankInfo is marked
 * IgnoreDataMember and only reads BankConfiguration, so it adds no member on the wire and always
 * equals BankConfiguration.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchBankRes : TransformResponseBase
    {
        [DataMember]
        public Bank Bank { get; set; }

        [DataMember]
        public ConfParameter SMSTemplate { get; set; }

        [DataMember]
        public List<BankHostVM> BankHostList { get; set; }

        [DataMember]
        public List<BankHostVM> BankHostAllList { get; set; }

        [DataMember]
        public string MerchantAppName { get; set; }

        [DataMember]
        public string DefaultCurrencyCode { get; set; }

        [DataMember]
        public string LinkedAppName { get; set; }

        /// <summary>
        /// A string here, although SaveBankReq sends IsMDRExceptional as a bool, so a value moving
        /// between the two must be converted.
        /// </summary>
        [DataMember]
        public string IsMDRExceptional { get; set; }

        [DataMember]
        public TahweelScheme BankTahweelScheme { get; set; }

        [DataMember]
        public BankConfiguration BankConfiguration { get; set; }

        /// <summary>The bank's settings (its BankConfiguration) under the name some terminal screens use.</summary>
        [IgnoreDataMember]
        public BankConfiguration BankInfo => BankConfiguration;

        [DataMember]
        public DataTransferFile DataTransferFile { get; set; }

        [DataMember]
        public List<BankOnusBin> BankOnusBinList { get; set; }
    }
}
