/*
 * Describes one payment-link order: its key, payer and contact details, dates, terminal and
 * merchant, payment counts, download file, amount, status, link, notification and redirect
 * settings, and a message.
 */
using System;

namespace Portal.ViewModels
{
    public class PayLinkOrderDetailsViewModel
    {
        public int Id { get; set; }
        public string OrderKey { get; set; }
        public string PayerAddress { get; set; }
        public string MobileNumber { get; set; }
        public DateTime PreferredDate { get; set; }
        /// <summary>
        /// ExpiryDateTime and Amount are text, unlike the DateTime and numeric fields beside them,
        /// so their format is whatever the setter supplies.
        /// </summary>
        public string ExpiryDateTime { get; set; }
        public long TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        public int MaxNumberOfPayment { get; set; }
        /// <summary>
        /// FirstlyOpened and LastSeen may be null, while PreferredDate and InsertionDate default to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? FirstlyOpened { get; set; }
        public DateTime InsertionDate { get; set; }
        public int NumberOfPayment { get; set; }
        public string DownloadFilePath { get; set; }
        public string DownloadFileName { get; set; }
        public string FileDescription { get; set; }
        public string Amount { get; set; }
        public int OrderStatus { get; set; }
        public string OrderUrl { get; set; }
        public string PayerName { get; set; }
        public string ReferenceNumber { get; set; }
        public string Currency { get; set; }
        public int NotificationId { get; set; }
        public string NotificationValue { get; set; }
        public string RedirectUrl { get; set; }
        public DateTime? LastSeen { get; set; }
        public string Message { get; set; }
    }
}
