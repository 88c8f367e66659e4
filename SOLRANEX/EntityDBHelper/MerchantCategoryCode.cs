/*
 * Entity for a merchant category code and its group relations.
 */
using System.Collections.Generic;

namespace SOLRANEX.EntityDBHelper
{
    public class MerchantCategoryCode
    {
        public MerchantCategoryCode()
        {
            // Starting from an empty set keeps the collection from being null on a new instance.
            this.GroupCategoryCodeRelations = new HashSet<GroupCategoryCodeRelation>();
        }

        public int Id { get; set; }
        public string CatName { get; set; }

        public virtual ICollection<GroupCategoryCodeRelation> GroupCategoryCodeRelations { get; set; }
    }
}
