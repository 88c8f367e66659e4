/*
 * Request that fetches a single QuestionForSurvey, identified by Id, as its response shows.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class FetchQuestionsForSurveyReq : TransformRequestBase
    {
        [DataMember]
        public long Id { get; set; }
    }
}
