/*
 * Two notification kinds. ConfirmPaymentOrder is 0 and so is the default.
 */
namespace INVCHost.Enums
{
    public enum NotificationType
    {
        ConfirmPaymentOrder,
        InitiateOrder
    }
}
