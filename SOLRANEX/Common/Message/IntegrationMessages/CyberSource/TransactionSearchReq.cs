/*
 * Search request to CyberSource: a query, a sort order, a name, a time zone and an optional page
 * window.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource transaction search.
    /// </summary>
    public class TransactionSearchReq : CyberSourceRequestBase
    {
        public string query { get; set; }
        public string sort { get; set; }
        public string name { get; set; }
        public string timezone { get; set; }
        /// <summary>
        /// offset and limit are nullable, so either can be left unset.
        /// </summary>
        public int? offset { get; set; }
        public int? limit { get; set; }
    }
}
