namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Descriptions of the codes of the card payment networks.
    /// </summary>
    public static class PaymentCodesHelper
    {
        /// <summary>What a 3-D Secure authentication status (PARes/transaction status) means.</summary>
        public static string GetVerStatusDescription(string status)
        {
            // Null and blank text both reach the empty case. Lower-case codes match after
            // ToUpperInvariant.
            switch ((status ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "Y":
                    return "The card holder was successfully authenticated.";
                case "A":
                    return "Authentication could not be completed but a proof of the attempt was generated.";
                case "N":
                    return "The card holder failed to authenticate.";
                case "U":
                    return "Authentication could not be performed (technical or other problem).";
                case "R":
                    return "Authentication was rejected by the card issuer.";
                case "C":
                    return "A challenge is required to authenticate the card holder.";
                case "E":
                    return "An error occurred while authenticating the card holder.";
                case "":
                    return "No authentication status was returned.";
                default:
                    // The message shows the status as received, untrimmed and in its original
                    // case.
                    return "Unknown authentication status: " + status;
            }
        }
    }
}
