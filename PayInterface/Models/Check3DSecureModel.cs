namespace PayInterface.Models
{
    /// <summary>The gateway's answer after 3-D Secure, handed to the pay page.</summary>
    public class Check3DSecureModel
    {
        /// <summary>The query string of the answer as JSON.</summary>
        public string ThreeDsResponse { get; set; }
        public bool ErrorSamsungPay { get; set; }
    }
}
