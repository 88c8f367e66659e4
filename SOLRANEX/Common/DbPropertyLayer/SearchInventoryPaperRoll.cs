/*
 * Extends InventoryItemsPaperRoll with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchInventoryPaperRoll : InventoryItemsPaperRoll
    {
        public virtual int TotalCount { get; set; }
    }
}
