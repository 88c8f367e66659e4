namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A paper roll inventory item as fetched for display/edit.
    /// </summary>
    public class FetchInventoryPaperRollItem : InventoryItemsPaperRoll
    {
    }
}
