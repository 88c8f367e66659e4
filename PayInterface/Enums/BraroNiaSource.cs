namespace PayInterface.Enums
{
    /// <summary>
    /// The channel that paid a payment order, sent by name as ConfirmPaymentOrder's BraroNiaTxnSource (the names the
    /// invoice host parses); the pay page sends the channel's number.
    /// </summary>
    public enum BraroNiaSource
    {
        VisaMasterCard = 1,
        JazzCashWallet = 2,
        QPAY = 3,
        OTP = 4,
        IbftIMD = 5
    }
}
