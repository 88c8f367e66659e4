/*
 * Carries bank and fee-type options, a reference date, result totals, fee and VAT figures and
 * subscription fees for a billing report built on SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Common.Message.TransactionMessages.TransactionModels;
using Portal.Areas.ViewModels;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class BillingReportSearchModel : SearchViewModelBase
    {
        public List<SelectListItem> BankList { get; set; }
        public long BankId { get; set; }
        public List<SelectListItem> FeesTypeList { get; set; }
        public int FeeType { get; set; }
        /// <summary>
        /// ByDate always holds a DateTime and defaults to DateTime.MinValue, while SubscriptionDate
        /// may be null.
        /// </summary>
        public DateTime ByDate { get; set; }
        public List<TransactionTotalAmountModel> TransactionResultList { get; set; }
        public DateTime? SubscriptionDate { get; set; }
        public decimal TotalFeeAmount { get; set; }
        public decimal VATPercentage { get; set; }
        public int DecimalFraction { get; set; }
        public List<SubscriptionFees> SubscriptionFeesAmountList { get; set; }
    }
}
