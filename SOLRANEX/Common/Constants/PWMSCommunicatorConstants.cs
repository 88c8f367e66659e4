namespace Common.Constants
{
    /// <summary>
    /// Constants of the communication with the PWMS (tahweel wallet) system.
    /// </summary>
    public static class PWMSCommunicatorConstants
    {
        public const string InvalidServiceCode = "Invalid Service Code";
        /// <summary>
        /// These messages name the app setting to fill in when the address is missing.
        /// </summary>
        public const string PWMSUrlNotConfigured = "The PWMS service address (PWMSServiceUrl) is not configured";
        public const string PayMobUrlNotConfigured = "The PayMob service address (PayMobServiceUrl) is not configured";
    }
}
