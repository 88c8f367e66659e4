/*
 * Carries one bank MDR exception being edited, the merchant and merchant-category choices for it,
 * and the existing exceptions split into bin, amount and installment lists.
 */
using Common.Message.BankMessages;
using Portal.Models;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class BankMDRExceptionalModel
    {
        public BankMDRExceptionalVM BankMDRExceptional { get; set; }

        public MultiSelectListModel MerchantListModel { get; set; }
        public List<SelectListItem> AllMerchantList { get; set; }
        /// <summary>
        /// A string array, which is the shape model binding fills from a multi-select post;
        /// AllMerchantList holds the option items.
        /// </summary>
        public string[] MerchantList { get; set; }

        public MultiSelectListModel MerchantCategoryListModel { get; set; }
        public List<SelectListItem> AllMerchantsCategoryList { get; set; }
        public string[] MerchantCategoryList { get; set; }

        public List<BankMDRExceptionalVM> BinMDRExceptionalList { get; set; }
        public List<BankMDRExceptionalVM> AmountMDRExceptionalList { get; set; }
        public List<BankMDRExceptionalVM> InstallmentMDRExceptionalList { get; set; }
    }
}
