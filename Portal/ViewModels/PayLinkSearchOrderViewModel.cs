/*
 * Carries payment-link order search filters for merchant, optional terminal, insertion date range,
 * order status and merchant reference, along with terminal and status options and the matching
 * PaymentOrderSearchModel rows.
 */
using Portal.Areas.ViewModels;
using Common.Message.IntegrationMessages.Invoice;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class PayLinkSearchOrderViewModel : SearchViewModelBase
    {
        public decimal MerchantId { get; set; }
        public long? TerminalId { get; set; }
        public DateTime? InsertionDateFrom { get; set; }
        public DateTime? InsertionDateTo { get; set; }
        public int? SelectedPaylinkOrderStatus { get; set; }
        public List<SelectListItem> PayLinkTerminalsModelList { get; set; }
        /// <summary>
        /// A SelectList, unlike the List&lt;SelectListItem&gt; used for terminals, can carry its
        /// own selected value.
        /// </summary>
        public SelectList PayLinkOrderStatus { get; set; }
        public List<PaymentOrderSearchModel> PaymentOrders { get; set; }
        public string MerchantReference { get; set; }
        public bool IncludePayOnDelivery { get; set; }
    }
}
