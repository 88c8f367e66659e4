namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the responses a CYDAREL host answers with.
    /// </summary>
    public class ExternalCYDARELResponseBase
    {
    }
}
