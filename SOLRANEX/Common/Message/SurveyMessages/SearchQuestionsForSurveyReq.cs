/*
 * Search request for survey questions that adds nothing to SearchRequestBase.
 */
using System.Runtime.Serialization;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SearchQuestionsForSurveyReq : SearchRequestBase
    {
    }
}
