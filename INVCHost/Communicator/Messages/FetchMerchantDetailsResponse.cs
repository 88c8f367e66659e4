/*
 * Reply to a merchant-details lookup: name, category, city and country, terminal key and type, the
 * payment options offered, bank logo and pay-link URL, plus Success, Status and Message outcome
 * fields.
 */
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class FetchMerchantDetailsResponse
    {
        /// <summary>
        /// Default DataMember settings write each member even when it is null, false or zero.
        /// </summary>
        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string MerchantCategoryCode { get; set; }

        [DataMember]
        public string MerchantCity { get; set; }

        [DataMember]
        public string CountryCode { get; set; }

        [DataMember]
        public string TerminalPublicKey { get; set; }

        [DataMember]
        public bool IsTahweel { get; set; }

        [DataMember]
        public bool IsCard { get; set; }

        [DataMember]
        public string MerchantBankLogo { get; set; }

        [DataMember]
        public bool IsmVisa { get; set; }

        /// <summary>
        /// Nullable, so an absent terminal type stays null instead of becoming zero.
        /// </summary>
        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public string MerchantPayLinkUrl { get; set; }
    }
}
