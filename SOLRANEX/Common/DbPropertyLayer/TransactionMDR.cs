/*
 * Maps one fee rule as applied to one transaction: optional BIN, date, amount, merchant and
 * category bounds, the rate with its minimum, maximum and flat parts, the calculation method, the
 * computed value and the acquirer fees. Nothing is computed here; the class only carries values.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class TransactionMDR
    {
        public virtual long TransactionId { get; set; }
        /// <summary>
        /// Each From or To bound is nullable on its own, so a range can be open at either end.
        /// </summary>
        public virtual int? BinFrom { get; set; }
        public virtual int? BinTo { get; set; }
        public virtual DateTime? DateFrom { get; set; }
        public virtual DateTime? DateTo { get; set; }
        public virtual decimal? AmountFrom { get; set; }
        public virtual decimal? AmountTo { get; set; }
        public virtual decimal? MerchantId { get; set; }
        public virtual int? MerchantCatCodeId { get; set; }
        public virtual decimal MDRValue { get; set; }
        public virtual decimal MaxMDRLimits { get; set; }
        public virtual decimal MinMDRLimits { get; set; }
        public virtual decimal MDRFlat { get; set; }
        public virtual string TahweelScheme { get; set; }
        public virtual int MDRCalculationMethod { get; set; }
        /// <summary>
        /// CalculatedValue is stored as read. This class does not derive it from MDRValue, the
        /// limits or MDRFlat.
        /// </summary>
        public virtual decimal CalculatedValue { get; set; }
        public virtual decimal? AcqFees { get; set; }
    }
}
