/*
 * Carries a terminal's details view: the terminal and its VPOS settings, bank, type, template and
 * version names, its merchants and branches, statuses, and flags for editing and deletion. Pick
 * lists are plain strings here, where the edit model holds combo-box models, and allowed merchants
 * come as an array.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Constants;
using Portal.Models;
using VposTerminalConfig = Common.DbPropertyLayer.VposTerminalConfig;
using Merchant = Common.DbPropertyLayer.Merchant;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class DetailsTerminalViewModel
    {
        /// <summary>
        /// The pattern is checked against the text form of the number, and its digits and minus
        /// sign are all in the allowed set.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public long? BankID { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// Allows only letters, digits, space, dot, ampersand, colon, apostrophe, hyphen and at
        /// sign; unlike TerminalSerial, it allows no underscore or backslash.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TerminalTypeName { get; set; }
        /// <summary>
        /// Adds underscore and backslash to the name character set, so "SN_01" passes.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TerminalSerial { get; set; }
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TerminalTemplateName { get; set; }
        public string ApplicationVersionName { get; set; }

        public bool DisableEditForDigiQr { get; set; }

        public Terminal Terminal { get; set; }
        public string Applist { get; set; }
        public string MerchantList { get; set; }
        public string HostList { get; set; }
        public string DigitalQrTerminals { get; set; }

        public MultiSelectListModel MerchantsListModel { get; set; }
        public MultiSelectListModel BranchesListModel { get; set; }


        public string[] AllowedMerchants { get; set; }
        public string[] Branches { get; set; }
        public string MerchantsBranchesJson { get; set; }

        public int PrimaryMerchantRefId { get; set; }
        public List<TerminalMerchantDetails> TerminalMerchants { get; set; }
        public List<SelectListItem> TerminalStatuses { get; set; }
        public mVisaAccount TerminalmVisaAccount { get; set; }
        /// <summary>
        /// The pattern and the email format must both pass, and a plus sign fails the pattern.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9_.\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        [EmailAddress]
        public string TerminalEmail { get; set; }
        /// <summary>
        /// Allows letters and digits only: "T1234" passes and "T-1234" fails, while an empty value
        /// passes.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string AcquirerTerminalId { get; set; }

        public bool CanBeDeleted { get; set; }
        public string MeezaId { get; set; }
        public string TerminalStatusName { get; set; }
        public string PrimaryMerchantName { get; set; }
        public string MerchantBranchsName { get; set; }
        public VposTerminalConfig vposTerminalConfig { get; set; }

    }
}
