using Common.Constants;

namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the messages an outside host answers with.
    /// </summary>
    public class ExternalResponseBase
    {
        /// <summary>Whether the host was reached (Failure: the Cube may route the transaction to the next host).</summary>
        public RoutingResult RoutingResult { get; set; }
    }
}
