namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: void a refund.
    /// </summary>
    public class VoidRefundReq : CyberSourceRequestBase
    {
        /// <summary>
        /// This is the merchant's reference, not the transaction id of the refund being voided.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
    }
}
