/*
 * Groups the terminal and cardholder verification details of a POS EMV authorization. EMVRequest
 * carries it in its ExtraParameters property, and each value is sent as a string.
 */
namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Terminal and card-holder verification details of a POS EMV authorization.
    /// </summary>
    public class ExtraParameters
    {
        /// <summary>
        /// No value is checked or defaulted here.
        /// </summary>
        public string TerminalInterfaceMode { get; set; }
        public string OperationEnvironment { get; set; }
        public string CardHolderAuthenticationMethod { get; set; }
        public string DedicatedFile { get; set; }
        public string DeviceType { get; set; }
        public string TerminalOperator { get; set; }
        public string CardHolderAuthenticationEntity { get; set; }
        public string TerminalModel { get; set; }
        public string CardHolderAuthCapability { get; set; }
    }
}
