/*
 * Carries one Fees record to an edit form, with its fee type name, bank id and decimal fraction.
 */
using Common.DbPropertyLayer;
using System.Web.Mvc;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class EditFeesDataModel
    {
        public Fees FeesData { get; set; }
        public string FeesTypeName { get; set; }
        public long BankId { get; set; }
        public int DecimalFraction { get; set; }
    }
}
