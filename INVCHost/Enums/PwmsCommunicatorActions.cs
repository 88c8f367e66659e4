/*
 * Two communicator actions with explicit values 0 and 1.
 */
namespace INVCHost.Enums
{
    public enum PwmsCommunicatorActions
    {
        StartMerchantTransfer = 0,
        GetTransactionStatus = 1
    }
}
