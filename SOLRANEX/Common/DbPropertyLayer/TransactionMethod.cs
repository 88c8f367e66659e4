namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Id with its text. Describtion is the property name as it stands and must be referenced by
    /// that spelling.
    /// </summary>
    public class TransactionMethod
    {

        public virtual int Id { get; set; }
    
        public virtual string Describtion { get; set; }
    
    }
}
