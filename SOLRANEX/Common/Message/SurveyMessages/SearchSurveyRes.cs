/*
 * Response returning the matched surveys as SearchSurvey rows in a list named Surveys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SearchSurveyRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchSurvey> Surveys { get; set; }
    }
}
