namespace Common.Constants
{
    /// <summary>
    /// Constants of the RENMETEC TouchPoints (loyalty points) integration.
    /// </summary>
    public static class RENMETECTouchPointConstants
    {
        /// <summary>The TouchPoints call an answer belongs to.</summary>
        public enum TrasnactionType
        {
            /// <summary>
            /// No member is 0, so an unset value matches no call.
            /// </summary>
            Balance = 1,
            PaymentInitiation = 2,
            Redemption = 3,
            Reversal = 4
        }
    }
}
