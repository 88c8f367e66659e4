/*
 * Empty base class with no members or contract attributes; StartMerchantTransferReq derives from
 * it.
 */
namespace INVCHost.Communicator.Messages
{
    public class PwmsRequestBase
    {
    }
}
