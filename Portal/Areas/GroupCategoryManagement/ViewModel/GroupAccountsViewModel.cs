/*
 * Form model for a group's payment gateway settings. Each of the three gateway accounts has a flag
 * that decides whether it is shown and saved. It also holds tokenization, pay-link, 3DS,
 * settlement currency and notify settings, and the dropdown lists.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.GroupCategoryManagement.ViewModel
{
    public  class GroupAccountsViewModel
    {
        public long Id { get; set; }

        public long GroupId { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// When this is false on post, CyberSourceAccount is left out of the save request. IsMIGS
        /// and IsMPGS work the same way for their accounts.
        /// </summary>
        public bool IsCyberSource { get; set; }

        public CyberSourceAccount CyberSourceAccount { get; set; }

        public bool IsMIGS { get; set; }

        public MiGSAccount MiGSAccount { get; set; }
        public bool IsMPGS { get; set; }

        public MPGSAccount MPGSAccount { get; set; }
        public long? BankId { get; set; }

        public bool PayLinkEnabled { get; set; }

        public bool EnForce3DS { get; set; }

        public bool IsTokenized { get; set; }

        /// <summary>
        /// Null on load is shown as WithCardHolderName. The value is ignored on save unless
        /// IsTokenized is true.
        /// </summary>
        public int? TokenizationType { get; set; }

        public bool InvoiceCloudEnable { get; set; }

        public int SettlementCurrency { get; set; }

        public bool MomopayEnable { get; set; }

        public virtual bool Is3ds2 { get; set; }

        public string NotifyURL { get; set; }
        public List<SelectListItem> Currencies { get; set; }

        /// <summary>
        /// Filled with the two card-holder options only.
        /// </summary>
        public List<SelectListItem> TokenizationTypeList { get; set; }
    }

}
