namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Id with its Description text.
    /// </summary>
    public class TransactionType
    {
        public virtual int Id { get; set; }

        public virtual string Description { get; set; }

    }
}
