namespace Common.DbPropertyLayer
{
    public class SearchMerchantBranch : MerchantBranch
    {
        public virtual long BankId { get; set; }
    }
}
