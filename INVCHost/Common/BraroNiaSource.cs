namespace INVCHost
{
    /// <summary>The channel that paid a payment order (InvoiceOrder.BraroNiaTxnSource, by name).</summary>
    public enum BraroNiaSource
    {
        VisaMasterCard = 1,
        JazzCashWallet = 2,
        QPAY = 3,
        OTP = 4,
        IbftIMD = 5
    }
}
