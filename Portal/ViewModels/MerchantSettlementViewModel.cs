/*
 * Holds three optional date ranges, a merchant, a bank and a settlement type as filters for
 * settlement queries, together with their option lists.
 */
using Common.Message.TransactionMessages;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class MerchantSettlementViewModel
    {
        /// <summary>
        /// Only DTFDateFrom carries DataType.Date, so only it gets the date editor template.
        /// DTFDateTo and the other dates use the default DateTime editor.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime? DTFDateFrom { get; set; }
        public DateTime? DTFDateTo { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public int? merchantRefID { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public DateTime? SVADateFrom { get; set; }
        public DateTime? SVADateTo { get; set; }
        public string SVAType { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public long BankId { get; set; }
        public List<SelectListItem> SettlementTypeList { get; set; }
        public int? SettlementType { get; set; }
    }
}
