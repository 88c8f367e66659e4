/*
 * Response returning SurveyQuestion rows, an entity type that differs from the QuestionForSurvey
 * used by the other survey question messages.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class FetchAllSurveyQuestionsRes : TransformResponseBase
    {
        [DataMember]
        public List<SurveyQuestion> SurveyQuestions { get; set; }
    }
}
