namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the messages sent to an outside host (bank, wallet, gateway).
    /// </summary>
    public class ExternalRequestBase
    {
    }
}
