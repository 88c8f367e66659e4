/*
 * Carries the card payment form between the pay page and its POST. It holds the order and merchant
 * data the form is built from, the fields the payer fills in, and the state of 3-D Secure,
 * wallets, points, saved cards, invoices and MoMo payments. The same model is nested in the order,
 * invoice, points and 3-D Secure page models. It holds no logic, so nothing in it keeps related
 * fields in step.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace PayInterface.Models
{
    /// <summary>The card payment form of the pay page and what it posts (Home/DorreNoCard).</summary>
    public class CardPaymentModel
    {
        public string OrderID { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string MerchantName { get; set; }
        public string MerchantReference { get; set; }
        public string TerminalPublicKey { get; set; }
        public string CallBackURL { get; set; }
        /// <summary>
        /// Amount is the number, while AmountStr and FormatedTotalAmountWithFees are separate
        /// display texts that don't follow it when it changes.
        /// </summary>
        public decimal Amount { get; set; }
        public string AmountStr { get; set; }
        public int Currency { get; set; }
        /// <summary>
        /// Nullable, so an absent fee stays distinct from a fee of zero.
        /// </summary>
        public decimal? FeeAmount { get; set; }
        public string FormatedTotalAmountWithFees { get; set; }
        public string ExpiryDateTime { get; set; }
        public bool IsExpiredCard { get; set; }

        public string CardNumber { get; set; }
        public string NameOnCard { get; set; }
        public string CVV { get; set; }
        public string TokenCVV { get; set; }
        /// <summary>
        /// The expiry exists both as one Expiration string and as separate ExMonth and ExYear
        /// strings.
        /// </summary>
        public string Expiration { get; set; }
        public string ExMonth { get; set; }
        public string ExYear { get; set; }
        /// <summary>
        /// SelectListItem lists that feed the month and year drop-downs.
        /// </summary>
        public List<SelectListItem> ExMonthes { get; set; }
        public List<SelectListItem> ExYears { get; set; }
        public string email { get; set; }
        public bool EmailFromJS { get; set; }
        public string MobileNumber { get; set; }
        public bool ShowEmail { get; set; }
        public bool ShowMobile { get; set; }
        public bool ForceSendEmailToConsumer { get; set; }

        public string VPCData { get; set; }
        public string Setup3DSToken { get; set; }
        public string ThreeDSTxnId { get; set; }
        public string CyberSourceFingerPrintReference { get; set; }
        public string DeviceFingerPrint { get; set; }
        public string ApplePayPaymentToken { get; set; }
        /// <summary>
        /// An int, so it reads 0 when not posted.
        /// </summary>
        public int PaymentMethodId { get; set; }

        /// <summary>
        /// One flag per gateway; the model does not keep them exclusive, so more than one can be
        /// true.
        /// </summary>
        public bool IsNPS { get; set; }
        public bool IsDRAVOLIN { get; set; }
        public bool IsMiGS { get; set; }
        public bool IsMPGS { get; set; }
        public bool IsCyberSource { get; set; }
        public bool IsEPG { get; set; }
        public bool ShowMizaLogo { get; set; }
        public bool ShowDRAVOLINLogo { get; set; }
        public bool ShowInstallment { get; set; }
        public string InstallmentBinList { get; set; }

        public bool IsAllowDorreNoPoint { get; set; }
        public bool IsDorreNoPoint { get; set; }
        public bool WithoutCheckPoint { get; set; }
        public string OtpPoint { get; set; }
        public string OtpPointRN { get; set; }
        public string OTPRId { get; set; }

        /// <summary>
        /// Saved-card state; SelectedCard is a long and reads 0 when none is posted.
        /// </summary>
        public bool IsTokenized { get; set; }
        public string TokenizedCardsStr { get; set; }
        public long SelectedCard { get; set; }
        public bool IsSaveCard { get; set; }
        public string CardAliasName { get; set; }
        /// <summary>The merchant's extra customer data (AdditionalCustomerData as JSON).</summary>
        public string AdditionalCustomerData { get; set; }

        public string InvoiceId { get; set; }
        /// <summary>
        /// BillerId reads 0 when absent.
        /// </summary>
        public long BillerId { get; set; }
        public string InvoiceNo { get; set; }
        public string InvoiceServicesStr { get; set; }

        public bool IsMomoPay { get; set; }
        public string MoMoPayR2PRef { get; set; }
        public string MomoPaySubMerchantsDataStr { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when not set.
        /// </summary>
        public decimal MomoPayCommissionAmount { get; set; }
        public string AggregatorId { get; set; }
        public string SKU { get; set; }
        public string ProductName { get; set; }
        public string ProductType { get; set; }
        public string CustomRegister { get; set; }

        /// <summary>
        /// Whether terms are enabled is a separate flag from the terms text.
        /// </summary>
        public bool TermsAndConditionsEnabled { get; set; }
        public string TermsAndConditions { get; set; }
    }
}
