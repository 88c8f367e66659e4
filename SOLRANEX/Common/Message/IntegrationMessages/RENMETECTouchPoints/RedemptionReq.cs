namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// TouchPoints: redeem points for an amount, fully with the OTP ("F") or partially ("P").
    /// </summary>
    public class RedemptionReq : SharedReq
    {
        public string transactionAmount { get; set; }
        public string otp { get; set; }
        public string otpReferenceNbr { get; set; }
        /// <summary>
        /// Takes "F" for full or "P" for partial as plain text; nothing here rejects other values.
        /// </summary>
        public string tpRedemptionFlag { get; set; }
    }
}
