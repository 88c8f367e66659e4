/*
 * Request with no members of its own; it sends only what TransformRequestBase holds.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchMDRTemplateReq : TransformRequestBase
    {
    }
}
