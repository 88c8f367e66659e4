/*
 * Response to a survey save, with no fields of its own.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SaveSurveyRes : TransformResponseBase
    {
    }
}
