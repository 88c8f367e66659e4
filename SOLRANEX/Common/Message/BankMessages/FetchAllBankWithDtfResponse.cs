/*
 * Response listing banks as BankWithDtf records, answering a FetchAllBankWithDtfRequest.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchAllBankWithDtfResponse : TransformResponseBase
    {
        [DataMember]
        public List<BankWithDtf> Banks { get; set; }
    }
}
