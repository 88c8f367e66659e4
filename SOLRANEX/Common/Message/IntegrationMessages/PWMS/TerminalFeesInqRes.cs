/*
 * Holds the result of a wallet fee inquiry at a terminal: decimal amounts and fees, an
 * exchange-rate flag with its equation, and display strings.
 */
namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Fees of a wallet payment.
    /// </summary>
    public class TerminalFeesInqRes : PWMSIntegrationResponseBase
    {
        public bool HasExchangeRate { get; set; }

        public decimal Amount { get; set; }

        public decimal ConvertedAmount { get; set; }

        public decimal ExchangeFeesAmount { get; set; }

        public string ExRateEquation { get; set; }

        public decimal FeesAmount { get; set; }

        public string FormatedAmount { get; set; }

        public string FormatedConvertedAmount { get; set; }

        /// <summary>
        /// TotalAmount and TotalFeesAmount are strings, not decimals like Amount and FeesAmount.
        /// </summary>
        public string TotalAmount { get; set; }

        public string TotalFeesAmount { get; set; }
    }
}
