/*
 * An optional terminal type and id with an integer status and a primary flag. The class has no Id
 * property.
 */
namespace Common.DbPropertyLayer
{
    public class TerminalR2P
    {
        public virtual int? TerminalTypeId { get; set; }
        public virtual int Status { get; set; }
        public virtual bool IsPrimary { get; set; }

        public virtual long? TerminalID { get; set; }
    
    }
}
