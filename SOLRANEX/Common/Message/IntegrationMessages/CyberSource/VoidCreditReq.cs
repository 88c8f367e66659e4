namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: void a credit.
    /// </summary>
    public class VoidCreditReq : CyberSourceRequestBase
    {
        /// <summary>
        /// This is the merchant's reference, not the transaction id of the credit being voided.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
    }
}
