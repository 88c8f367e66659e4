/*
 * Carries only a transaction source string, the same shape as MPGSPayTransaction.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class mAuthTransaction
    {
        public string source { get; set; }
    }
}
