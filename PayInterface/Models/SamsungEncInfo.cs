/*
 * The encInfo of SamsungDataReq: mod, exp and keyId as strings.
 */
namespace PayInterface.Models
{
    public class SamsungEncInfo
    {
        public string mod { get; set; }
        public string exp { get; set; }
        public string keyId { get; set; }
    }
}
