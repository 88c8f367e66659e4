namespace PayInterface.Enums
{
    /// <summary>
    /// Payment channel of a PayInterface order; the Cube answers -1 when no channel of the order is allowed.
    /// </summary>
    public enum PaymentMethod
    {
        NoChannelAllowed = -1,
        None = 0,
        Card = 1,
        Wallet = 2,
        /// <summary>
        /// Both is Card and Wallet together: 1 + 2.
        /// </summary>
        Both = 3,
        Benefit = 4
    }
}
