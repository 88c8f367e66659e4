/*
 * Response listing the banks returned, as full Bank records.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchAllBankRes : TransformResponseBase
    {
        [DataMember]
        public List<Bank> Banks { get; set; }
    }
}
