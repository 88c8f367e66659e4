/*
 * Records one NPS settlement of a bank: its date and the last transaction id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class NPSSettlement
    {
        public virtual long Id { get; set; }

        public virtual DateTime SettlementDate { get; set; }

        public virtual long LastTransactionId { get; set; }

        public virtual long BankId { get; set; }
    }
}
