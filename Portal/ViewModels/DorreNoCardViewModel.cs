/*
 * Carries a card payment form: amount and currency, card number, expiry and CVV, the payer's name
 * and contacts, a notification choice, and dropdown lists of notification methods and terminals.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class DorreNoCardViewModel
    {
        public decimal Amount { get; set; }
        public string CVV { get; set; }
        public string CardNumber { get; set; }
        public string CurrSymbol { get; set; }
        public string CurrencyCode { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Nullable, so the CVV setting can be left unset as well as true or false.
        /// </summary>
        public bool? EnableCVV { get; set; }
        public string Expiration { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public int NotificationId { get; set; }
        /// <summary>
        /// Dropdown items whose selected value fits the int NotificationId.
        /// </summary>
        public List<SelectListItem> NotificationMethods { get; set; }
        public List<SelectListItem> PayLinkTerminalsModelList { get; set; }
        public string PayerName { get; set; }
        public string PhoneNumber { get; set; }
        public bool ShowDRAVOLINLogo { get; set; }
        public string TerminalId { get; set; }
    }
}
