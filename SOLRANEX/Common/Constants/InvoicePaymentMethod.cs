namespace Common.Constants
{
    /// <summary>
    /// How an invoice or a payment order is paid; the Cube and the invoice host exchange it as a number.
    /// </summary>
    public enum InvoicePaymentMethod
    {
        Cash = 1,
        Card = 2,
        /// <summary>
        /// Cards is an alias of Card (2); both names parse, but ToString of 2 may give either name.
        /// </summary>
        Cards = Card,
        Check = 3,
        CreditCard = 4,
        Tahweel = 5,
        RetailOutlet = 6,
        InternetBanking = 7,
        QPAY = 8,
        OTP = 9,
        DigitalWallets = 10,
        ChannelPartner = 11,
        LightBox = 12,
        CardTest = 13,
        BenefitPaySubscription = 14
    }
}
