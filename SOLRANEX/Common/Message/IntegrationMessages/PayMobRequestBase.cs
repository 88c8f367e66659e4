namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the requests sent to the PayMob service.
    /// </summary>
    public class PayMobRequestBase
    {
    }
}
