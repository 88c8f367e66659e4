namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the messages an outside host answers with.
    /// </summary>
    public class ExternalResponseBase
    {
    }
}
