/*
 * Extends BankMDRTemplate with the bank's name and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchBankMDRTemplate : BankMDRTemplate
    {
        public virtual string BankName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
