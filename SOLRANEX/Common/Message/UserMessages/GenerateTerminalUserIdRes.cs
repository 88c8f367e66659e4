/*
 * Returns the generated id as a string in GenratedId and carries nothing more.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class GenerateTerminalUserIdRes : TransformResponseBase
    {
        [DataMember]
        public string GenratedId { get; set; }
    }
}
