/*
 * Feeds a subscription fees page with one list of fee rows, the selected bank id, the bank
 * dropdown items and a decimal fraction value.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class FeesSubscriptionDataModel
    {
        public List<FeesViewModel> SubscriptionChannel { get; set; }

        public long BankId { get; set; }

        public List<SelectListItem> BankList { get; set; }

        public int DecimalFraction { get; set; }
    }
}
