/*
 * Extends InventoryItemsPaperRollHistory with a full name, a location and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchInventoryPaperRollHistory : InventoryItemsPaperRollHistory
    {
        public virtual string FullName { get; set; }
        public virtual string Location { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
