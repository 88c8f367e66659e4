/*
 * Holds a ThreeDs check's result: a Success text, a message and three references.
 */
namespace Portal.ViewModels
{
    public class CheckThreeDsViewModel
    {
        public string MerchantReference { get; set; }
        public string Message { get; set; }
        public string NetworkReference { get; set; }
        public string Success { get; set; }
        public string SystemReference { get; set; }
    }
}
