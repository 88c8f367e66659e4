/*
 * SMS reply that adds nothing to the shared pay-link response.
 */
using INVCHost.Communicator.Bases;
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class SendSmsResponse : PayLinkBaseResponse
    {

    }
}
