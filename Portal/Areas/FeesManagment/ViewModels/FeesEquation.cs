/*
 * Adds a fee type and a transaction type to the shared equation values.
 */
using Common.Constants;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class FeesEquation : EquationValues
    {
        public FeesType Type { get; set; }

        public TransactionTypes TransType { get; set; }
    }
}
