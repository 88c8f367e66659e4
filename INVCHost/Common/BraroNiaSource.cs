namespace INVCHost
{
    /// <summary>
    /// The channel that paid a payment order (InvoiceOrder.BraroNiaTxnSource, by name); DigitalWallets, the name the
    /// Cube's NotifyOrderPayment sends for a wallet payment, is the wallet (QR) channel.
    /// </summary>
    public enum BraroNiaSource
    {
        VisaMasterCard = 1,
        JazzCashWallet = 2,
        QPAY = 3,
        OTP = 4,
        IbftIMD = 5,
        DigitalWallets = QPAY
    }
}
