/*
 * Maps one merchant row of a listing: its ids, bank, acquirer, category, contact, template name,
 * active and deleted flags, dates and a total count. SearchMerchantGrid adds nothing to it.
 */
using System;

namespace Common.DbPropertyLayer
{
    /// <summary>A merchant as the merchant search lists and exports it (solranex_MerchantSearch).</summary>
    public class SearchMerchant
    {
        public virtual int MerchantRefId { get; set; }

        /// <summary>
        /// MerchantId is a decimal and MerchantRefId is an int, so the two ids cannot be swapped
        /// for each other.
        /// </summary>
        public virtual decimal MerchantId { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual long? BankId { get; set; }

        public virtual string BankName { get; set; }

        public virtual string AcquirerId { get; set; }

        public virtual string CategoryCodeName { get; set; }

        public virtual string ContactPersonName { get; set; }

        public virtual string ContactPersonPhone { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual bool IsTerminalsActive { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime CreationDate { get; set; }

        /// <summary>
        /// LastUpdateDate is null when no update time is set, while CreationDate always holds a
        /// value.
        /// </summary>
        public virtual DateTime? LastUpdateDate { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
