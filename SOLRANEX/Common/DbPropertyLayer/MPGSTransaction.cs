/*
 * Links a CubeOriginalTxnId to the MPGS transaction id, order id, transaction type and auth code.
 */
namespace Common.DbPropertyLayer
{
    public class MPGSTransaction
    {
        public virtual long Id { get; set; }

        public virtual long CubeOriginalTxnId { get; set; }

        public virtual string MPGSTxnId { get; set; }

        public virtual string OrderId { get; set; }

        public virtual int TxnType { get; set; }

        public virtual string AuthCode { get; set; }
    }
}
