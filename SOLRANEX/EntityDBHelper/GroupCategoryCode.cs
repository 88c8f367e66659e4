/*
 * Entity for a named group tied to a bank id, with an AutoSettlementDays count and its relation
 * and account rows.
 */
using System.Collections.Generic;

namespace SOLRANEX.EntityDBHelper
{
    public class GroupCategoryCode
    {
        public GroupCategoryCode()
        {
            // Both collections start empty, so relations and account rows can be added to a new
            // group before it is saved.
            this.GroupCategoryCodeRelations = new HashSet<GroupCategoryCodeRelation>();
            this.GroupCategoryCodeAccounts = new HashSet<GroupCategoryCodeAccount>();
        }

        public long Id { get; set; }
        public string GroupName { get; set; }
        public long BankId { get; set; }
        public int AutoSettlementDays { get; set; }

        public virtual ICollection<GroupCategoryCodeRelation> GroupCategoryCodeRelations { get; set; }
        public virtual ICollection<GroupCategoryCodeAccount> GroupCategoryCodeAccounts { get; set; }
    }
}
