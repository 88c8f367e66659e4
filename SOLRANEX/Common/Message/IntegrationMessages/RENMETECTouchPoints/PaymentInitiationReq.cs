namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// TouchPoints: start a payment with points (the card holder receives an OTP).
    /// </summary>
    public class PaymentInitiationReq : SharedReq
    {
        /// <summary>
        /// The amount is sent to TouchPoints as a string, not as a number.
        /// </summary>
        public string transactionAmount { get; set; }
    }
}
