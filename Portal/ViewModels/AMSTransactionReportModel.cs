/*
 * Carries the search filters, option lists, totals and result rows for a transaction report built
 * on SearchViewModelBase, with the rows held in TransactionQueryResult.
 */
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Portal.Areas.ViewModels;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class AMSTransactionReportModel : SearchViewModelBase
    {
        public List<AMSTransactionSearch> TransactionQueryResult { get; set; }
        /// <summary>
        /// MerchantRefID, startDate, endDate and TrxnId are nullable, so they stay null when no
        /// value is given. TransactionTypeId, TypeId and BankId default to 0.
        /// </summary>
        public int? MerchantRefID { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public int PagesCount { get; set; }
        public int TransactionTypeId { get; set; }
        public long? TrxnId { get; set; }
        public List<SelectListItem> TransactionTypeList { get; set; }
        public int TypeId { get; set; }
        public List<SelectListItem> TypeList { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// TotalAmount, TotalNetAmount and both balances are plain decimals, so they read 0 until
        /// assigned.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal MerchantBalance { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public long BankId { get; set; }
        public bool IsMerchantAmsTransaction { get; set; }
        public decimal MerchantAllBalance { get; set; }
        public string TxnIdsList { get; set; }
        public bool IsManualSettlement { get; set; }
        public int DecimalFraction { get; set; }
        public string URN { get; set; }
    }
}
