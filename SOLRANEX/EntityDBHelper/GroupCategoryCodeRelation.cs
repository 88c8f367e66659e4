/*
 * Join entity tying one group to one merchant category code for a bank. All three foreign keys are
 * non-nullable, so every link is required.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class GroupCategoryCodeRelation
    {
        public long Id { get; set; }
        public long GroupId { get; set; }
        public int CategoryCodeId { get; set; }
        public long BankId { get; set; }

        public virtual Bank Bank { get; set; }
        public virtual GroupCategoryCode GroupCategoryCode { get; set; }
        public virtual MerchantCategoryCode MerchantCategoryCode { get; set; }
    }
}
