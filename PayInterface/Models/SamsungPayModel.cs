namespace PayInterface.Models
{
    /// <summary>The Samsung Pay page: the SDK script, the service and the card encryption key.</summary>
    public class SamsungPayModel
    {
        public string SamsungSDKJS { get; set; }
        public string ServiceId { get; set; }
        public string CallBack { get; set; }
        public string CountryCode { get; set; }
        public string Id { get; set; }
        public string href { get; set; }
        public string Mod { get; set; }
        public string Exp { get; set; }
        public string KeyId { get; set; }
    }
}
