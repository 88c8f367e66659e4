/*
 * Extends MerchantBranch with a bank id and the merchant's name. Unlike most search rows, it has
 * no total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchMerchantBranch : MerchantBranch
    {
        public virtual long BankId { get; set; }

        public virtual string MerchantName { get; set; }
    }
}
