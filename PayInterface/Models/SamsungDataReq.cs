namespace PayInterface.Models
{
    /// <summary>Samsung Pay's transaction as the gateway returns it (ThreeDSTrxn.Command, JSON).</summary>
    public class SamsungDataReq
    {
        public string id { get; set; }
        public string href { get; set; }
        public SamsungEncInfo encInfo { get; set; }
    }
}
