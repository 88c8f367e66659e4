/*
 * Backs the terminal edit form: the terminal and its VPOS settings, display names for bank, type,
 * serial and template, combo and multi-select lists for apps, merchants, hosts, branches,
 * languages and tabs, and the posted choices. Its validation patterns match those of the details
 * and deploy models.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Portal.Models;
using VposTerminalConfig = Common.DbPropertyLayer.VposTerminalConfig;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class EditTerminalViewModel
    {
        /// <summary>
        /// Allows letters, digits, space, dot, ampersand, colon, apostrophe, hyphen and at sign;
        /// "Acme &amp; Co." passes and "Acme/Co" fails. A null or empty value passes.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string BankName { get; set; }
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TerminalTypeName { get; set; }
        /// <summary>
        /// The serial pattern also allows underscore and backslash.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TerminalSerial { get; set; }
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TerminalTemplateName { get; set; }
        public bool DisableEditForDigiQr { get; set; }
        public string OldDefaultLang { get; set; }
        public string OldDefaultTab { get; set; }
        public Terminal Terminal { get; set; }
        public VposTerminalConfig VposTerminalConfig { get; set; }
        public ComboBoxModel Applist { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public ComboBoxModel HostList { get; set; }
        public ComboBoxModel DigitalQrTerminals { get; set; }

        public MultiSelectListModel MerchantsListModel { get; set; }
        public MultiSelectListModel BranchesListModel { get; set; }
        public MultiSelectListModel LanguageOptionListModel { get; set; }
        public MultiSelectListModel AvailableTabsListModel { get; set; }

        /// <summary>
        /// Posted multi-selects bind as string arrays with one element per picked option, while
        /// AllowedMerchants binds as a single string.
        /// </summary>
        public string[] AllowedLangaugeOption { get; set; }
        public string[] AvailableTabsOption { get; set; }

        public string AllowedMerchants { get; set; }
        public string[] Branches { get; set; }
        public string MerchantsBranchesJson { get; set; }

        /// <summary>
        /// Defaults to 0 when it is not posted.
        /// </summary>
        public int PrimaryMerchantRefId { get; set; }
        public List<TerminalMerchantDetails> TerminalMerchants { get; set; }
        public List<SelectListItem> TerminalStatuses { get; set; }
        public mVisaAccount TerminalmVisaAccount { get; set; }
        /// <summary>
        /// The pattern rejects any character outside letters, digits, underscore, dot, hyphen and
        /// at sign, such as a plus sign, even in an otherwise valid address.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9_.\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        [EmailAddress]
        public string TerminalEmail { get; set; }
        /// <summary>
        /// Allows letters and digits only, so "T1234" passes and "T 1234" fails.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string AcquirerTerminalId { get; set; }

        /// <summary>
        /// Stays false unless it is set.
        /// </summary>
        public bool CanBeDeleted { get; set; }
        public string MeezaId { get; set; }
        public List<SelectListItem> TerminalGroups { get; set; }
    }
}
