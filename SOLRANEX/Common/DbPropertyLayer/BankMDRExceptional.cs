/*
 * An exception to an MDR template (MDRTemplateId): a rule scoped by optional BIN, date and amount
 * ranges, merchant, merchant category code, Tahweel scheme and instalment months, carrying its own
 * MDR value, flat MDR and minimum and maximum limits.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BankMDRExceptional
    {
        public virtual long Id { get; set; }

        public virtual long MDRTemplateId { get; set; }

        public virtual int? BinFrom { get; set; }

        public virtual int? BinTo { get; set; }

        public virtual DateTime? DateFrom { get; set; }

        public virtual DateTime? DateTo { get; set; }

        public virtual decimal? AmountFrom { get; set; }

        public virtual decimal? AmountTo { get; set; }

        public virtual string MerchantId { get; set; }

        public virtual string MerchantCatCodeId { get; set; }

        public virtual decimal MDRValue { get; set; }

        public virtual decimal MaxMDRLimits { get; set; }

        public virtual decimal MinMDRLimits { get; set; }

        /// <summary>
        /// IsDeleted is a nullable bool, so a row may carry no deleted state at all.
        /// </summary>
        public virtual bool? IsDeleted { get; set; }

        public virtual DateTime? CreateDate { get; set; }

        public virtual decimal MDRFlat { get; set; }

        public virtual string TahweelScheme { get; set; }

        public virtual int? InstallmentMonths { get; set; }
    }
}
