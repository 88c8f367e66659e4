using System.Collections.Generic;

namespace PayInterface.Models
{
    /// <summary>The 3-D Secure 2 set-up page: the values posted to the gateway's URL, or the URL to go on to.</summary>
    public class Setup3DSModel
    {
        public Dictionary<string, object> ObjData { get; set; }
        public string URL { get; set; }
        public string GatewayType { get; set; }
        public int? TxnStatus { get; set; }
        public string RedirectURL { get; set; }
    }
}
