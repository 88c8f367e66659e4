/*
 * Links one category code to a group within a bank.
 */
namespace Common.DbPropertyLayer
{
    public class GroupCategoryCodeRelation
    {
        public virtual long Id { get; set; }

        public virtual long GroupId { get; set; }

        public virtual int CategoryCodeId { get; set; }

        public virtual long BankId { get; set; }
    }
}
