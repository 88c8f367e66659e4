namespace PWMS.QRParser
{
    /// <summary>One data object of an EMV QR payload: two-digit id, two-digit length, value.</summary>
    public class TlvEntry
    {
        public string Id { get; set; }

        public string Value { get; set; }
    }
}
