/*
 * Maps a BIN, held as a string, to a host reference for one bank.
 */
namespace Common.DbPropertyLayer
{
    public class TransactionRoute
    {
        public virtual long Id { get; set; }
        public virtual long BankId { get; set; }
        public virtual int HostRefId { get; set; }
        public virtual string Bin { get; set; }
    }
}
