/*
 * Carries the filters, option lists, page count and totals for a transaction search grid, with two
 * result lists: Transaction records in TransactionResultList and SearchTransactionGrid rows in
 * TransactionQueryResult. Most filters are nullable or strings, so a filter not supplied stays
 * null. TransactionTypeId, TipFeesAdded, ProcessingCode, BankId and TerminalTypeId default to 0.
 * Selection controls come either as ComboBoxModel or as List<SelectListItem>.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Portal.Areas.ViewModels;
using Common.DbPropertyLayer;
using Common.Constants;
using Portal.Models;
using System.ComponentModel.DataAnnotations;

namespace Portal.ViewModels
{
    public class TransactionGridModel : SearchViewModelBase
    {
        public List<Transaction> TransactionResultList { get; set; }

        public List<SearchTransactionGrid> TransactionQueryResult { get; set; }

        public string CardNumber { get; set; }

        public int? BatchNumber { get; set; }

        public int? MerchantRefID { get; set; }

        /// <summary>
        /// Model binding matches by property name, so a posted field must be named UserIdCanReund
        /// exactly as written.
        /// </summary>
        public int? UserIdCanReund { get; set; }

        public Int64? MerchantBranchId { get; set; }

        public ComboBoxModel MerchantBranchModel { get; set; }

        public int? HostRefID { get; set; }

        public decimal? TerminalID { get; set; }

        public decimal? SettlmentID { get; set; }

        /// <summary>
        /// minAmount and maxAmount are separate nullable values, so one can be set while the other
        /// stays null.
        /// </summary>
        public decimal? minAmount { get; set; }

        public decimal? maxAmount { get; set; }

        /// <summary>
        /// startDate and endDate are likewise independent nullable dates.
        /// </summary>
        public DateTime? startDate { get; set; }

        public DateTime? endDate { get; set; }

        public string MerchantName { get; set; }

        public string STAN { get; set; }

        public string URN { get; set; }

        public ComboBoxModel TerminalList { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public ComboBoxModel UsersCanRefundList { get; set; }

        public List<SelectListItem> HostList { get; set; }

        public List<SelectListItem> TransactionsResponseCodes { get; set; }
        public int PagesCount { get; set; }

        public int TransactionTypeId { get; set; }

        public List<SelectListItem> TransactionTypeList { get; set; }

        public int TipFeesAdded { get; set; }

        public List<SelectListItem> TipFeesAddedList { get; set; }
        public int? ResponseCode { get; set; }
        public long ProcessingCode { get; set; }

        /// <summary>
        /// TotalCount, TotalAmount and PagesCount stay 0 until assigned.
        /// </summary>
        public int TotalCount { get; set; }

        public decimal TotalAmount { get; set; }        

        /// <summary>
        /// Holds TransactionTypes objects, separate from the TransactionTypeList options and the
        /// TransactionTypeId value.
        /// </summary>
        public List<TransactionTypes> TransactionTypes { get; set; }

        /// <summary>
        /// get or set IsParentMerchant
        /// </summary>        
        public bool IsParentMerchant { get; set; }
        public int? SubMerchantRefId { get; set; }
        public ComboBoxModel SubMerchants { get; set; }

        public List<SelectListItem> BankList { get; set; }

        public long BankId { get; set; }
        public string OrderId { get; set; }
        
        public string InvoiceNumber { get; set; }

        public string InvoiceReference { get; set; }

        public List<SelectListItem> BankOnusBinList { get; set; }

        /// <summary>
        /// BankOnusBin and ReferenceNumber are nullable ints, so a blank value binds as null.
        /// </summary>
        public int? BankOnusBin { get; set; }

        public int? ReferenceNumber { get; set; }

        public string NetworkReferenceNumber { get; set; }

        public long TerminalTypeId { get; set; }

        public List<SelectListItem> TerminalTypeList { get; set; }

        public string Mobile { get; set; }
        public bool HideCapturedAuthorize { get; set; }

        public string BillNumber { get; set; }

        public Int64? BulkBatchID { get; set; }
        public string MerchantAcquirerId { get; set; }

        /// <summary>
        /// get or set Decimal Fraction
        /// </summary>
        public int DecimalFraction { get; set; }
    }
}
