/*
 * Answer carrying the bank id, logo and logo format, the QR width and height, the ISOQR string,
 * and the merchant name and ids, including the Tahweel and mVisa merchant ids.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class GetBraroNiaCodeRes : TransformResponseBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string BankLogo { get; set; }

        [DataMember]
        public string BankLogoFormat { get; set; }

        /// <summary>
        /// CodeTagQRHeight and CodeTagQRWidth are ints, so they default to 0 when unset.
        /// </summary>
        [DataMember]
        public int CodeTagQRHeight { get; set; }

        [DataMember]
        public int CodeTagQRWidth { get; set; }

        [DataMember]
        public string ISOQR { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string TahweelMerchantId { get; set; }

        [DataMember]
        public string mVisaMerchantId { get; set; }
    }
}
