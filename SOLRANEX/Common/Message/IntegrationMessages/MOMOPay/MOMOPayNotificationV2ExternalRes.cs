/*
 * Result of the second notification request. It holds a status, a transaction id, and the nested
 * data, links and summary objects declared below.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MOMOPayNotificationV2ExternalRes : SharedRes
    {
        public string statusCode { get; set; }
        public string statusMessage { get; set; }
        public string transactionId { get; set; }
        public Data data { get; set; }
        public Links[] links { get; set; }
        public Summary summary { get; set; }
    }

    /// <summary>
    /// Holds requestId and clientCorrelator; the latter matches the field of the same name in the
    /// V2 request.
    /// </summary>
    public class Data
    {
        public string requestId { get; set; }
        public string clientCorrelator { get; set; }
    }

    public class Links
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    /// <summary>
    /// Country codes split into one array of valid codes and one of invalid codes.
    /// </summary>
    public class Summary
    {
        public string[] Validcountrycodes { get; set; }
        public string[] Invalidcountrycodes { get; set; }
    }
}
