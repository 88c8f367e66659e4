/*
 * Card-present data for payment, capture and credit requests. Nullable numbers and objects left
 * null are dropped from the JSON, so a card-not-present call simply leaves them unset.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Card-present data: entry mode, track, EMV, PIN.
    /// </summary>
    public class PointOfSaleInformation
    {
        public string entryMode { get; set; }
        public int? terminalCapability { get; set; }
        public string trackData { get; set; }
        public string serviceCode { get; set; }
        /// <summary>
        /// cardPresent and isDedicatedHardwareTerminal are strings rather than bools, so their text
        /// goes into the JSON unchanged.
        /// </summary>
        public string cardPresent { get; set; }
        public string isDedicatedHardwareTerminal { get; set; }
        public int? catLevel { get; set; }
        public string pinBlockEncodingFormat { get; set; }
        public string encryptedPin { get; set; }
        public string encryptedKeySerialNumber { get; set; }
        public Emv emv { get; set; }
    }
}
