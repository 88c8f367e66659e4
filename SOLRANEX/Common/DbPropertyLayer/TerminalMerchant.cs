/*
 * Links a merchant to an optional terminal node and branch, with a primary flag. The heartbeat
 * subclass adds the last beat time.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class TerminalMerchant
    {
        public virtual long Id { get; set; }

        public virtual int MerchantRefId { get; set; }

        public virtual int? NodeId { get; set; }

        public virtual long? MerchantBranchId { get; set; }

        public virtual bool IsPrimary { get; set; }
    }

    public class TerminalMerchantHeartBeat : TerminalMerchant
    {
        public virtual DateTime? LastBeatTime { get; set; }
    }
}
