/*
 * Response carrying one Survey entity, the same type that SaveSurveyReq sends to be saved.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class FetchSurveyRes : TransformResponseBase
    {
        [DataMember]
        public Survey Survey { get; set; }
    }
}
