namespace INVCHost.Adaptors
{
    /// <summary>A biller adapter's answer to a payment: the receipt references and texts.</summary>
    public class AdapterNotifyRes
    {
        public string ReferenceNumber { get; set; }
        public string InvoiceNumber { get; set; }
        public string ExtraInformation { get; set; }
        public string SMSReceipt { get; set; }
    }
}
