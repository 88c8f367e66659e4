/*
 * Holds the MID and TID strings for starting an Apple Pay session.
 */
namespace PayInterface.Models
{
    public class ApplePayStartSessionModel
    {
        public string MID { get; set; }
        public string TID { get; set; }
    }
}
