/*
 * Response listing bank MDR exceptional rules; the list may hold several rules for one request.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchBankMDRExceptionalRes : TransformResponseBase
    {
        [DataMember]
        public List<BankMDRExceptional> BankMDRExceptional { get; set; }
    }
}
