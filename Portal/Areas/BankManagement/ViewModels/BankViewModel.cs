/*
 * Edit model for one bank that bundles its record, transfer file, scheme and configuration with
 * POS and e-commerce gateway host lists, on-us bin rows and dropdown lists.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class BankViewModel
    {
        public Bank Bank { get; set; }
        public bool IsMDRExceptionl { get; set; }
        public DataTransferFile DataTransferFile { get; set; }
        public TahweelScheme BankTahweelScheme { get; set; }
        public BankConfiguration BankConfiguration { get; set; }
        /// <summary>
        /// The AllGetWay lists and the OrderHostsList lists below all use OrderHost, whose
        /// IsSelected is nullable and so can be null as well as true or false.
        /// </summary>
        public List<OrderHost> AllGetWayPOS { get; set; }
        public List<OrderHost> AllGetWayEcom { get; set; }
        public List<OrderHost> EcommerceOrderHostsList { get; set; }
        public List<OrderHost> POSOrderHostsList { get; set; }
        public List<SelectListItem> SettlementTypeList { get; set; }
        /// <summary>
        /// A single on-us bin row, alongside BankOnusBinList, which holds a list of rows of the
        /// same type.
        /// </summary>
        public BankBinOnusViewModel BankOnusBins { get; set; }
        public List<BankBinOnusViewModel> BankOnusBinList { get; set; }
        public string MerchantAppName { get; set; }
        public List<SelectListItem> Currencies { get; set; }
        public List<SelectListItem> HostsForPoints { get; set; }
        public string CurrencyCode { get; set; }
        public string LinkedAppName { get; set; }

        /// <summary>
        /// Both are strings, so a posted host id and enabled flag arrive as text and must be parsed
        /// before use as numbers or booleans.
        /// </summary>
        public string HostEnabledHostRefId { get; set; }
        public string HostEnabledIsEnabled { get; set; }
        public List<BankHostVM> BankHostsList { get; set; }
        public List<BankHostVM> BankHostAllList { get; set; }

    }

    /// <summary>
    /// Every field except IsDeleted is nullable, so a new row can bind with no Id, BankId, Bin or
    /// InsertionDate set.
    /// </summary>
    public class BankBinOnusViewModel
    {
        public long? Id { get; set; }
        public long? BankId { get; set; }
        public int? Bin { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? InsertionDate { get; set; }
    }
}
