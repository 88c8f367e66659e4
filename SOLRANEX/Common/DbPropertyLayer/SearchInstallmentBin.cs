/*
 * Extends InstallmentBin with the bank's code and name and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchInstallmentBin : InstallmentBin
    {
        public virtual string BankCode { get; set; }
        public virtual string BankName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
