/*
 * Response holding the found bulk R2P masters as a list of BulkR2PMasterModel.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkR2PMasterRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkR2PMasterModel> BulkR2PMasters { get; set; }
    }
}
