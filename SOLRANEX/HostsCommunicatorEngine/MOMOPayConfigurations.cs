using Common.Constants;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// A call to the MTN MoMo API: which call, the reference the call is made under (X-Reference-Id)
    /// and, when given, the API user to authenticate with instead of the host's.
    /// </summary>
    public class MOMOPayConfigurations : AdditionalConfigurations
    {
        public MOMOPayConstants.MOMOPayTransactionType TransactionType { get; set; }

        /// <summary>
        /// Blank means a new GUID for each call. A status call needs the reference of the POST it
        /// asks about.
        /// </summary>
        public string RequestReferenceId { get; set; }

        public string MomoPayApiUser { get; set; }

        /// <summary>
        /// Sent as the API key; when blank, the host's key is used.
        /// </summary>
        public string MomoPayApiPassword { get; set; }

        /// <summary>
        /// The Cube's own address, given to MoMo as X-Callback-Url of a request it answers later.
        /// </summary>
        public string BaseURL { get; set; }
    }
}
