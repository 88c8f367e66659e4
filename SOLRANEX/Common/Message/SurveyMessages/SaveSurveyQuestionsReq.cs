/*
 * Request that sets a survey's questions: SurveyId picks the survey and OrderQuestions carries the
 * questions as one string.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SaveSurveyQuestionsReq : TransformRequestBase
    {
        [DataMember]
        public string OrderQuestions { get; set; }

        [DataMember]
        public long SurveyId { get; set; }
    }
}
