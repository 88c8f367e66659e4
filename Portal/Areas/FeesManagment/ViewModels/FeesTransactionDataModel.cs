/*
 * Splits transaction fee rows into one list per channel: MeezaChannel, POSChannel, TahweelChannel,
 * mVisaChannel, and Others for the rest. It also carries the selected bank id, the bank dropdown
 * items and a decimal fraction value.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.FeesManagment.ViewModels
{
    public class FeesTransactionDataModel
    {
        public List<FeesViewModel> MeezaChannel { get; set; }

        public List<FeesViewModel> POSChannel { get; set; }

        public List<FeesViewModel> TahweelChannel { get; set; }

        public List<FeesViewModel> mVisaChannel { get; set; }
        public List<FeesViewModel> Others { get; set; }

        public long BankId { get; set; }

        public List<SelectListItem> BankList { get; set; }

        public int DecimalFraction { get; set; }
    }
}
