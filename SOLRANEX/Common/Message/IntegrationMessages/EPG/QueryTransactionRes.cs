namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a QueryTransaction request.
    /// </summary>
    public class QueryTransactionRes
    {
        /// <summary>
        /// The status queried comes back under the Transaction key.
        /// </summary>
        public EPGTransaction Transaction { get; set; }
    }
}
