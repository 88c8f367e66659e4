/*
 * Holds card PIN data: the payload, key serial number and encryptionState, all as plain strings.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class SourceOfFundsProvidedCardPin
    {
        public string encryptionState { get; set; }
        public string keySerialNumber { get; set; }
        public string payload { get; set; }
    }
}
