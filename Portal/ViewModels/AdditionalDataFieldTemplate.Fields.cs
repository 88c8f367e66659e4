namespace Portal.ViewModels
{
    /// <summary>The sub-fields of an EMV QR Additional Data Field Template (ID 62).</summary>
    public partial class AdditionalDataFieldTemplate
    {
        /// <summary>
        /// The properties follow the template's sub-field IDs 01 to 09 in order.
        /// </summary>
        public string BillNumber { get; set; }
        public string MobileNumber { get; set; }
        public string StoreLabel { get; set; }
        public string LoyaltyNumber { get; set; }
        public string ReferenceLabel { get; set; }
        public string CustomerLabel { get; set; }
        public string TerminalLabel { get; set; }
        public string PurposeOfTransaction { get; set; }
        public string AdditionalConsumerDataRequest { get; set; }
    }
}
