/*
 * Carries only the transaction source string, the same shape as mAuthTransaction.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSPayTransaction
    {
        public string source { get; set; }
    }
}
