/*
 * Returns two MerchantCategoryCode lists, MerchantCategoryCodes and BankGroupCategoryCodes; either
 * one is null unless the sender assigns it.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;

namespace Common.Message.GroupCategoryCodeMessages
{
    public class FetchGroupCodesRes : TransformResponseBase
    {
        public List<MerchantCategoryCode> MerchantCategoryCodes { get; set; }
        public List<MerchantCategoryCode> BankGroupCategoryCodes { get; set; }
    }
}
