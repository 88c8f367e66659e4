/*
 * Wraps CyberSource's 401 body, whose detail sits under the response property.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's 401 answer.
    /// </summary>
    public class UnauthorizedResponse
    {
        public UnauthorizedResponseDetail response { get; set; }
    }
}
