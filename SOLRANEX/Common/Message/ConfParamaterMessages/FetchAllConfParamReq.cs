/*
 * Request with no members of its own; it sends only what TransformRequestBase holds.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    [DataContract]
    public class FetchAllConfParamReq : TransformRequestBase
    {
    }
}
