/*
 * Response returning a list of QuestionForSurvey entities; the list member has the same name as
 * its element type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class FetchAllQuestionsForSurveyRes : TransformResponseBase
    {
        [DataMember]
        public List<QuestionForSurvey> QuestionForSurvey { get; set; }
    }
}
