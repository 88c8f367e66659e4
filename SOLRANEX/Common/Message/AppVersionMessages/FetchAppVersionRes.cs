/*
 * Response with one application version entity and its terminal type name, sent as a separate
 * string beside the entity.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class FetchAppVersionRes : TransformResponseBase
    {
        [DataMember]
        public ApplicationVersion AppVersion { get; set; }

        [DataMember]
        public string TerminalTypeName { get; set; }
    }
}
