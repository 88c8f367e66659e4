/*
 * Returns search results as a list of SearchInstallmentBin rows, a separate type from the
 * InstallmentBin entity that is fetched by id.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.InstallmentBinMessages
{
    [DataContract]
    public class SearchInstallmentBinRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchInstallmentBin> InstallmentBin { get; set; }
    }
}
