/*
 * Response returning SearchQuestionsForSurvey rows in a list named Surveys, the same name
 * SearchSurveyRes uses for survey rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SearchQuestionsForSurveyRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchQuestionsForSurvey> Surveys { get; set; }
    }
}
