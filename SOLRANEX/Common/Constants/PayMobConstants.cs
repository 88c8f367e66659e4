namespace Common.Constants
{
    /// <summary>
    /// Constants of the PayMob services offered to terminals.
    /// </summary>
    public static class PayMobConstants
    {
        /// <summary>
        /// Same text as PWMSCommunicatorConstants.InvalidServiceCode.
        /// </summary>
        public const string InvalidServiceCode = "Invalid Service Code";
    }
}
