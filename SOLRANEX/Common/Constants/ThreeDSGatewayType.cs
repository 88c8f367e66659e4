namespace Common.Constants
{
    /// <summary>
    /// Wallet through which a 3-D Secure card payment came (vpc_Wallet3DS carries its name).
    /// </summary>
    public enum ThreeDSGatewayType
    {
        /// <summary>
        /// None (0) is the default when no wallet was named.
        /// </summary>
        None = 0,
        APPLEPAY = 1,
        MASTERPASS = 2
    }
}
