using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class FetchAllSurveyQuestionsRes : TransformResponseBase
    {
        [DataMember]
        public string SurveyQuestions { get; set; }
    }
}
