/*
 * Extends InventorySimCard with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchInventorySimCard : InventorySimCard
    {
        public virtual int TotalCount { get; set; }
    }
}
