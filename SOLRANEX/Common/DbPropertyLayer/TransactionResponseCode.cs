namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Keyed by Code rather than Id, with Description as its text.
    /// </summary>
    public class TransactionResponseCode
    { 
        public virtual int Code { get; set; }
       
        public virtual string Description { get; set; }
    
    }
}
