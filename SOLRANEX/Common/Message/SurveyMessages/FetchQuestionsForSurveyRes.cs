/*
 * Returns one question and its answers; the answers come back as one string, although the save
 * request sends them as a list.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class FetchQuestionsForSurveyRes : TransformResponseBase
    {
        [DataMember]
        public QuestionForSurvey QuestionForSurvey { get; set; }

        [DataMember]
        public string QuestionsAnswerForSurvey { get; set; }
    }
}
