/*
 * A group's id and name paired with one category code id.
 */
namespace Common.DbPropertyLayer
{
    public class GroupsWithCategoryCodes
    {
        public virtual long GroupId { get; set; }

        public virtual string GroupName { get; set; }

        public virtual int CategoryCodeId { get; set; }
    }
}
