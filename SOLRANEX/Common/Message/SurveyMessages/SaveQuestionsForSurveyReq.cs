/*
 * Request that saves one question together with its answers as a list of QuestionsAnswerForSurvey
 * entities; the fetch response returns those answers as one string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SaveQuestionsForSurveyReq : TransformRequestBase
    {
        [DataMember]
        public QuestionForSurvey QuestionForSurvey { get; set; }

        [DataMember]
        public List<QuestionsAnswerForSurvey> QuestionsAnswerForSurvey { get; set; }
    }
}
