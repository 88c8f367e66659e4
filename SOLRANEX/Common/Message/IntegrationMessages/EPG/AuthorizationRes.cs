namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a Authorization request.
    /// </summary>
    public class AuthorizationRes
    {
        /// <summary>
        /// EPG wraps its answer in a Transaction object, so this name must stay Transaction.
        /// </summary>
        public EPGTransaction Transaction { get; set; }
    }
}
