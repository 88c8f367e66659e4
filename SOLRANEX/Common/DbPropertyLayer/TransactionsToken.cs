/*
 * Links an original transaction's id to a token string and the token's creation time.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class TransactionsToken
    {
        public virtual long OriginalTrxnId { get; set; }
        public virtual string Token { get; set; }
        public virtual DateTime CreateDate { get; set; }
    }
}
