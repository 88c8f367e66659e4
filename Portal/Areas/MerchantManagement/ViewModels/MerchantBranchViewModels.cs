/*
 * Defines a form model for a merchant branch and its user, and a search model for listing
 * branches. The form model pairs the SearchMerchantBranch record with dropdowns and whitelists
 * characters in the user name, full name and email.
 */
using Common.DbPropertyLayer;
using DataAnnotationsExtensions;
using Portal.Areas.ViewModels;
using Portal.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using SelectListItem = System.Web.Mvc.SelectListItem;
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class MerchantBranchViewModel
    {
        public SearchMerchantBranch MerchantBranch { get; set; }
        /// <summary>
        /// Resolves to System.Web.Mvc.SelectListItem through the using alias, whatever other
        /// imported namespaces declare.
        /// </summary>
        public List<SelectListItem> MerchantList { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public ComboBoxModel MerchantsListModel { get; set; }
        public long? BankId { get; set; }
        public long? MerchantId { get; set; }

        /// <summary>
        /// Allows letters, digits, space and the characters . &amp; : ' - @ \ _ only. For example,
        /// 'Main Branch #2' fails on the #. Null or empty values pass, because
        /// RegularExpressionAttribute skips them.
        /// </summary>
        [RegularExpression(@"^([a-zA-Z0-9 .&:'\-@\\_\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string MerchantBranchFullName { get; set; }
        public string MerchantBranchUserPhone { get; set; }

        [RegularExpression(@"^([a-zA-Z0-9_.\-@]+)$", ErrorMessage = "Special characters are not allowed.")]
        [Email]
        public string MerchantBranchUserEmail { get; set; }
        public int? NotificationId { get; set; }
        public List<SelectListItem> NotificationMethod { get; set; }
        public bool CanRefund { get; set; }

        [RegularExpression(@"^([a-zA-Z0-9 .&:'\-@\\_\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string MerchantBranchUserName { get; set; }
        public List<SelectListItem> PortalLoginType { get; set; }
        public int? PortalLoginTypeId { get; set; }
        public long? CountryId { get; set; }
        public ComboBoxModel CountryList { get; set; }
        public ComboBoxModel CityList { get; set; }
    }

    public class MerchantBranchesViewModel : SearchViewModelBase
    {
        public List<DoSearchMerchantBranch> MerchantBranches { get; set; }
        public ComboBoxModel MerchantList { get; set; }

        public string Code { get; set; }
        public string Name { get; set; }
        public long? MerchantRefId { get; set; }
        public bool IsDeleted { get; set; }

        public List<SelectListItem> MerchantBranchStatusList { get; set; }
        /// <summary>
        /// Non-nullable, so it stays 0 when no status is posted.
        /// </summary>
        public int MerchantBranchStatus { get; set; }
    }
}
