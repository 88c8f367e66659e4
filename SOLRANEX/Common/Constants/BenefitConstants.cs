namespace Common.Constants
{
    /// <summary>
    /// Constants of the Benefit payment gateway.
    /// </summary>
    public static class BenefitConstants
    {
        /// <summary>Host id of the Benefit gateway in the host records.</summary>
        public const int BenefitHostId = 21;
    }
}
