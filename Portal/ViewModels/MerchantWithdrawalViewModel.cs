/*
 * Holds an optional merchant, a bank ID, an amount and the merchant's balance for a single
 * withdrawal.
 */
using Common.DbPropertyLayer;
using Portal.Models;
using System;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class MerchantWithdrawalViewModel
    {
        public Int64? merchantRefID { get; set; }
        public ComboBoxModel MerchantList { get; set; }
        public Int64 BankId { get; set; }
        public decimal TrxnAmount { get; set; }
        public decimal MerchantBalance { get; set; }

    }
}
