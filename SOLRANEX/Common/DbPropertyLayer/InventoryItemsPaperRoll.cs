/*
 * A paper roll stock entry: a location, an int quantity, an optional bank and a deleted flag.
 */
namespace Common.DbPropertyLayer
{
    public class InventoryItemsPaperRoll
    {
        public virtual long Id { get; set; }

        public virtual string Location { get; set; }

        public virtual int Qty { get; set; }

        public virtual long? BankId { get; set; }

        public virtual bool IsDeleted { get; set; }
    }
}
