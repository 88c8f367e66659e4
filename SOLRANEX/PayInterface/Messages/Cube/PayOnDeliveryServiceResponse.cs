/*
 * Adds nothing to PayLinkResponseBase; callers get only Message and Success.
 */
namespace PayInterface.Messages.Cube
{
    public class PayOnDeliveryServiceResponse : PayLinkResponseBase
    {
    }
}
