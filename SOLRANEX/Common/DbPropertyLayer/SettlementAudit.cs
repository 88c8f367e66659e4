/*
 * Records one settlement file event for a bank and a merchant, with a file type and an optional
 * settlement date.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class SettlementAudit
    {
        /// <summary>
        /// MerchantRefId is a long here, while most classes hold it as an int.
        /// </summary>
        public virtual long MerchantRefId { get; set; }
        public virtual DateTime? SettlementDate { get; set; }
        public virtual DateTime CreateDateTime { get; set; }
        public virtual long BankId { get; set; }
        public virtual int SettlementFileType { get; set; }
    }
}
