/*
 * Carries the input for creating a payment-link order, from payer, amount and reference to
 * notification, expiry, payment limit and redirect. It also holds SelectListItem option lists for
 * currency, payment method, notification, terminal, payment type and protocol.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Portal.ViewModels
{
    public class PayLinkOrderInitiationViewModel
    {
        public decimal MerchantId { get; set; }
        public int? NodeId { get; set; }
        public string PayerName { get; set; }
        public int CurrencyCode { get; set; }
        public System.Collections.Generic.List<System.Web.Mvc.SelectListItem> Currencies { get; set; }
        public decimal? Amount { get; set; }
        public string ReferenceNumber { get; set; }
        public int PaymentMethod { get; set; }
        public System.Collections.Generic.List<System.Web.Mvc.SelectListItem> PaymentMethods { get; set; }
        public string Token { get; set; }
        public int NotificationId { get; set; }
        public System.Collections.Generic.List<System.Web.Mvc.SelectListItem> NotificationMethods { get; set; }
        public System.Collections.Generic.List<System.Web.Mvc.SelectListItem> PayLinkTerminalsModelList { get; set; }
        public System.Collections.Generic.List<System.Web.Mvc.SelectListItem> PaymentTypeList { get; set; }
        /// <summary>
        /// EmailAddressAttribute accepts a null value, so Email is checked only when given.
        /// </summary>
        [EmailAddress(ErrorMessage = "Email address not valid")]
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string AgentId { get; set; }
        public string FileDescription { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The whole value must match. That means an optional leading //, two or more dot-separated
        /// labels of word characters or hyphens, an optional port and an optional path, as in
        /// shop.example.com:8080/pay. A null value passes.
        /// </summary>
        [RegularExpression(@"(^|\s)((?:\/\/)?[\w-]+(\.[\w-]+)+\.?(:\d+)?(\/\S*)?)", ErrorMessage = "Please enter valid URL.")]
        public string RedirectUrl { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public int MaxNumberOfPayment { get; set; }
        public int PaymentType { get; set; }
        public string Protocol { get; set; }
        public System.Collections.Generic.List<System.Web.Mvc.SelectListItem> ProtocolList { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
