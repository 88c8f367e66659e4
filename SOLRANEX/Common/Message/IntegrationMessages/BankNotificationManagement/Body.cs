namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// Body of a bank notification request: the mobile number (source account), the amounts, the data fields the
    /// bank's template uses and a unique reference.
    /// </summary>
    public class Body
    {
        public string AccessKey { get; set; }
        public string SrcAccount { get; set; }
        /// <summary>
        /// The amounts are strings, so they reach the bank in exactly the format the caller writes.
        /// </summary>
        public string Amount1 { get; set; }
        public string Amount2 { get; set; }
        public string Amount3 { get; set; }
        /// <summary>
        /// Data1 to Data8 are positional; which slot each one fills is set by the bank's template,
        /// not here.
        /// </summary>
        public string Data1 { get; set; }
        public string Data2 { get; set; }
        public string Data3 { get; set; }
        public string Data4 { get; set; }
        public string Data5 { get; set; }
        public string Data6 { get; set; }
        public string Data7 { get; set; }
        public string Data8 { get; set; }
        public string Narration { get; set; }
        public string RefId { get; set; }
    }
}
