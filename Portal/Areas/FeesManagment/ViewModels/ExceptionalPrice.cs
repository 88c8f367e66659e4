/*
 * Adds a pricing type, a merchant category and an integer range from RangeFrom to RangTo to the
 * shared equation values.
 */
using Common.DbPropertyLayer;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class ExceptionalPrice : EquationValues
    {
        public PricingTypes PricingType { get; set; }

        public MerchantCategoryCode MerchantCategory { get; set; }

        public int RangeFrom { get; set; }

        public int RangTo { get; set; }
    }
}
