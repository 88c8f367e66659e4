namespace Common.Constants
{
    /// <summary>
    /// Constants of the communication with the PWMS (tahweel wallet) system.
    /// </summary>
    public static class PWMSCommunicatorConstants
    {
        public const string InvalidServiceCode = "Invalid Service Code";
    }
}
