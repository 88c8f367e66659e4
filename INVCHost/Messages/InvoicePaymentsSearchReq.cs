/*
 * Search shapes for recorded payments. InvoicePaymentsSearchReq pages through a merchant's invoice
 * payments, filtered by terminal, a date range given as strings, and account name or number. Its
 * reply holds one page of InvoicePaymentsSearchModel rows with a TotalCount.
 * OrderPaymentsSearchReq takes an id and a merchant id and returns OrderPaymentModel rows.
 * PaymentMethodData is the id and label pair that FetchBillerRes lists as accepted methods.
 */
using System;
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class InvoicePaymentsSearchReq : InvoiceSearchBase
    {
        public long MerchantId { get; set; }
        public long TerminalId { get; set; }
        /// <summary>
        /// Dates travel as strings, so this type fixes neither their format nor whether the range
        /// ends are included.
        /// </summary>
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
    }

    public class InvoicePaymentsSearchRes : ServiceBaseResponse
    {
        public List<InvoicePaymentsSearchModel> InvoicePaymentsSearchList { get; set; }
        public int TotalCount { get; set; }
    }

    public class InvoicePaymentsSearchModel
    {
        public int Id { get; set; }
        public DateTime PaidDate { get; set; }
        public decimal Amount { get; set; }
        public string SystemReferenceNumber { get; set; }
        public string NetworkReferenceNumber { get; set; }
        public int PaymentMethod { get; set; }
        public long Currency { get; set; }
        /// <summary>
        /// This is a long here, while the request messages carry invoice numbers as strings.
        /// </summary>
        public long InvoiceNumber { get; set; }
        public string ExtraInformation { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
    }

    public class OrderPaymentsSearchReq : ServiceBaseRequest
    {
        public int Id { get; set; }
        public decimal MerchantId { get; set; }
    }

    public class OrderPaymentsSearchRes : ServiceBaseResponse
    {
        public int Id { get; set; }
        public List<OrderPaymentModel> OrderPaymentsList { get; set; }
    }

    public class OrderPaymentModel
    {
        public decimal Amount { get; set; }
        /// <summary>
        /// PaymentMethod is a string in this row but an int in InvoicePaymentsSearchModel.
        /// </summary>
        public string PaidThrough { get; set; }
        public string NetworkReferenceNumber { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Nullable, so a payment row can have no currency id.
        /// </summary>
        public int? CurrencyId { get; set; }
    }

    public class PaymentMethodData
    {
        public int Id { get; set; }
        public string Method { get; set; }
    }
}
