/*
 * Holds 3-D Secure ACS results: ECI, enrollment, PARes and summary statuses, XID and an
 * authentication token, all strings, plus the redirect details as an object.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class _3DSecureProcessACS
    {
        public string acsEci { get; set; }
        public AuthenticationRedirectACS authenticationRedirect { get; set; }
        public string authenticationToken { get; set; }
        public string paResStatus { get; set; }
        public string summaryStatus { get; set; }
        public string veResEnrolled { get; set; }
        public string xid { get; set; }
    }
}
