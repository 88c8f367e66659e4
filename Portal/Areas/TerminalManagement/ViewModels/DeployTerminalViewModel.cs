/*
 * Carries the deploy-terminal form: the terminal and its VPOS settings, option lists for banks,
 * types, templates, apps, merchants, hosts and stock, the multi-select lists, and the posted
 * choices. Validation attributes limit the name and email text to fixed character sets.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Models;
using VposTerminalConfig = Common.DbPropertyLayer.VposTerminalConfig;
using Merchant = Common.DbPropertyLayer.Merchant;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class DeployTerminalViewModel
    {
        public Terminal Terminal { get; set; }
        public VposTerminalConfig VposTerminalConfig { get; set; }
        public List<SelectListItem> BanksList { get; set; }
        public List<SelectListItem> TerminalTypeList { get; set; }
        public ComboBoxModel TemplateList { get; set; }
        public ComboBoxModel Applist { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public ComboBoxModel HostList { get; set; }
        public ComboBoxModel DigitalQrTerminals { get; set; }

        public ComboBoxModel InventoryItems { get; set; }
        public MultiSelectListModel MerchantsListModel { get; set; }
        public MultiSelectListModel BranchesListModel { get; set; }
        public MultiSelectListModel LanguageOptionListModel { get; set; }
        public MultiSelectListModel AvailableTabsListModel { get; set; }

        /// <summary>
        /// Multi-select fields arrive as string arrays with one element per picked option, while
        /// AllowedMerchants arrives as a single string.
        /// </summary>
        public string[] AllowedLangaugeOption { get; set; }

        public string[] AvailableTabsOption { get; set; }

        public string AllowedMerchants { get; set; }

        public string[] Branches { get; set; }
        public string MerchantsBranchesJson { get; set; }

        /// <summary>
        /// These ints are not nullable, so they default to 0 when the form omits them.
        /// </summary>
        public int PrimaryMerchantRefId { get; set; }
        public int InventoryId { get; set; }
        /// <summary>
        /// Allows letters, digits, space, dot, ampersand, colon, apostrophe, hyphen, at sign,
        /// underscore and backslash; "A&amp;B Ltd." passes and "Shop#1" fails. A null or empty
        /// value passes the pattern check.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string FullName { get; set; }
        [RegularExpression("^([a-zA-Z0-9_.\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        [EmailAddress]
        public string Email { get; set; }
        public string Phone { get; set; }
        public List<SelectListItem> TerminalUserNameType { get; set; }
        public string TerminalUserNameSelectedType { get; set; }
        public int NotificationId { get; set; }
        public List<SelectListItem> NotificationMethod { get; set; }
        public mVisaAccount TerminalmVisaAccount { get; set; }
        /// <summary>
        /// Uses the same two checks as Email.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9_.\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        [EmailAddress]
        public string TerminalEmail { get; set; }
        public List<SelectListItem> TerminalGroups { get; set; }
    }
}
