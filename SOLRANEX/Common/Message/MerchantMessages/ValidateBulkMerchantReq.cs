/*
 * Request carrying an uploaded bulk merchant file: its bank, name and path, the merchants as one
 * string and a separate count.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class ValidateBulkMerchantReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// The count travels apart from the Merchants string it describes.
        /// </summary>
        [DataMember]
        public int MerchantCount { get; set; }

        [DataMember]
        public string Merchants { get; set; }
    }
}
