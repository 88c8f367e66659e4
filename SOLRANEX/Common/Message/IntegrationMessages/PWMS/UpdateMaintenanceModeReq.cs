namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Tells the PWMS service that the Cube entered or left maintenance mode or settlement mode (a null flag is left as it is).
    /// </summary>
    public class UpdateMaintenanceModeReq : PWMSIntegrationRequestBase
    {
        /// <summary>
        /// The local request time travels as a string, and this type sets no format for it.
        /// </summary>
        public string DateTimeLocalRequest { get; set; }

        public long? BankId { get; set; }

        public bool? IsMaintenanceMode { get; set; }

        public bool? IsSettlementMode { get; set; }
    }
}
