/*
 * A biller's integration settings: integration and adapter types as plain integers, the InquiryApi
 * and NotifyApi strings, and a secret key.
 */
namespace DAL
{
    public class BillerConfiguration
    {
        public int Id { get; set; }
        public int BillerId { get; set; }
        public int IntegrationType { get; set; }
        public int AdapterType { get; set; }
        public string InquiryApi { get; set; }
        public string NotifyApi { get; set; }
        public string SecretKey { get; set; }

        public virtual Biller Biller { get; set; }
    }
}
