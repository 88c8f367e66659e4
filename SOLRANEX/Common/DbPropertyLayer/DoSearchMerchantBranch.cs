/*
 * A MerchantBranch with its merchant's name and a TotalCount field added.
 */
namespace Common.DbPropertyLayer
{
    public class DoSearchMerchantBranch : MerchantBranch
    {
        public virtual string MerchantName { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
