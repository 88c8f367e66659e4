/*
 * Search result listing the matching banks as SearchBank rows; null when the server sets none.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SearchBankRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchBank> Banks { get; set; }
    }
}
