/*
 * Merchant-side counterpart of BankMDRExceptionalModel: one exception being edited, merchant and
 * merchant-category choices, and existing bin exceptions, with no amount or installment lists.
 */
using Common.Message.MerchantMessages;
using Portal.Models;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class MerchantMDRExceptionalModel
    {
        public MerchantMDRExceptionalVM MerchantMDRExceptional { get; set; }

        public MultiSelectListModel MerchantListModel { get; set; }
        public List<SelectListItem> AllMerchantList { get; set; }
        /// <summary>
        /// Binds the chosen values as strings from a multi-select post.
        /// </summary>
        public string[] MerchantList { get; set; }

        public MultiSelectListModel MerchantCategoryListModel { get; set; }
        public List<SelectListItem> AllMerchantsCategoryList { get; set; }
        public string[] MerchantCategoryList { get; set; }

        public List<MerchantMDRExceptionalVM> BinMDRExceptionalList { get; set; }
    }
}
