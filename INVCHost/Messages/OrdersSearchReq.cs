/*
 * Paged search for a merchant's payment orders. It can be narrowed to a terminal, an insertion
 * date range, a payment status and a merchant reference. TerminalId and PaymentStatus are
 * nullable, so those two filters can be left unset. The reply gives one page of
 * PaymentOrderSearchModel rows, with an overall count and the paid and due counts and amounts.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
namespace INVCHost.Messages
{
    public partial class OrdersSearchReq : InvoiceSearchBase
    {
        public long? TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        /// <summary>
        /// Insertion dates are strings here, while each result row carries a real DateTime.
        /// </summary>
        public string InsertionDateFrom { get; set; }
        public string InsertionDateTo { get; set; }
        public OrderPaymentStatus? PaymentStatus { get; set; }
        public string MerchantReference { get; set; }
    }

    public class OrdersSearchRes : ServiceBaseResponse
    {
        public List<PaymentOrderSearchModel> OrdersList { get; set; }
        public int TotalCount { get; set; }
        public int TotalPaidCount { get; set; }
        public decimal TotalPaidAmount { get; set; }
        public int TotalDueCount { get; set; }
        public decimal TotalDueAmount { get; set; }


    }

    public partial class PaymentOrderSearchModel
    {
        public int Id { get; set; }
        public DateTime InsertionDateTime { get; set; }
        public string OrderKey { get; set; }
        public decimal Amount { get; set; }
        public string BillerRefNumber { get; set; }
        public string PayerName { get; set; }
        public string OrderStatus { get; set; }
        public int OrderStatusId { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Nullable, so a row can lack this time.
        /// </summary>
        public DateTime? DateTimeFirstlyOpened { get; set; }
        public long? TerminalId { get; set; }
        /// <summary>
        /// Kept beside MaxNumberOfPayment, which InitiateOrderReq sends when the order is created.
        /// </summary>
        public int NumberOfPayment { get; set; }
        public int MaxNumberOfPayment { get; set; }
        public string FormatedAmount { get; set; }
        public string Notes { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
    }
}
