/*
 * Request that sends a whole Survey entity to be saved; FetchSurveyRes returns the same type.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SaveSurveyReq : TransformRequestBase
    {
        [DataMember]
        public Survey Survey { get; set; }
    }
}
