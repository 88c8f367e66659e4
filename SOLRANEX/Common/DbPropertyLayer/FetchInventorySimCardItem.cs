namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A SIM card inventory item as fetched for display/edit.
    /// </summary>
    public class FetchInventorySimCardItem : InventorySimCard
    {
    }
}
