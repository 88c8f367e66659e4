namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the requests sent to a CYDAREL host.
    /// </summary>
    public class ExternalCYDARELRequestBase
    {
    }
}
