/*
 * Maps one batch row: its optional open and close dates, status, and terminal and merchant ids.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class SearchMerchantBatch
    {
        public virtual int? BatchId { get; set; }
        public virtual DateTime? CloseDate { get; set; }
        public virtual long Id { get; set; }
        /// <summary>
        /// MerchantId and TerminalId are strings here but numbers in other classes, so comparing
        /// them across classes needs a conversion.
        /// </summary>
        public virtual string MerchantId { get; set; }
        public virtual DateTime? OpenDate { get; set; }
        public virtual int? Status { get; set; }
        public virtual string TerminalId { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
