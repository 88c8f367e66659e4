/*
 * Holds the shared figures of a fee equation (percentage, its min and max, flat fee), the
 * acquiring Bank and the equation text.
 */
using Common.DbPropertyLayer;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class EquationValues
    {
        public decimal Percentage { get; set; }

        public decimal PercentMax { get; set; }

        public decimal FlatFee { get; set; }

        public decimal PercentMin { get; set; }

        public Bank Acquirer { get; set; }

        public string Equation { get; set; }
    }
}
