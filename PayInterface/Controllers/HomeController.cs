using Common.Constants;
using Newtonsoft.Json;
using PayInterface.Common;
using PayInterface.Communicators;
using PayInterface.Enums;
using PayInterface.Extentions;
using PayInterface.Messages.Cube;
using PayInterface.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace PayInterface.Controllers
{
    public class HomeController : BaseContoller
    {
        /// <summary>
        /// Renders the full payment page for an existing order identified by POID. The order is
        /// fetched first, and its state selects an error view. The terminal's payment method is
        /// then checked with the backend, and merchant details switch on the card schemes, wallets
        /// and terms shown. MID and TID from the query are used only for the first lookup; every
        /// later step uses the order's own merchant and terminal.
        /// </summary>
        public ActionResult Index(string POID, string MID, string TID, bool isLightBox = false, bool isChangeLanguage = false)
        {
            // A missing setting turns SignalR off; a present value must parse as a boolean, or
            // Convert.ToBoolean throws before the page is built.
            if (ConfigurationManager.AppSettings["IsUseSignalR"] == null || !Convert.ToBoolean(ConfigurationManager.AppSettings["IsUseSignalR"]))
                ViewBag.IsUseSignalR = false;
            else
                ViewBag.IsUseSignalR = true;

            // The language-change flag is written only when it is true, while IsLightBox is
            // written on every request, so an absent IsChangeLanguage key in TempData means no
            // change was asked for.
            if (isChangeLanguage)
                TempData["IsChangeLanguage"] = true;
            TempData["IsLightBox"] = isLightBox;
            // A blank POID ends the request before any backend call is made.
            if (string.IsNullOrWhiteSpace(POID))
                return View("OrderNotFound");

            var orderDetailsInquiryRequest = new OrderDetailsInquiryRequest { MerchantId = MID, TerminalId = TID, POID = POID, VisitorDomain = Request.UserHostAddress };
            // The POID is named as a field the request hash must include, the same way the other
            // order-detail lookups in this controller do it.
            var toBeChecked = new Dictionary<string, string> { { MwServerConstants.POID, orderDetailsInquiryRequest.POID } };
            CubeCommunicator.GenerateRequestSecureHash(orderDetailsInquiryRequest, toBeChecked);
            // Send is generic over the request and response types and takes the backend action
            // plus the current RequestLanguage as text; a null result is treated below exactly
            // like an unsuccessful one.
            OrderDetailsInqResponse orderRes = CubeCommunicator.Instance.Send<OrderDetailsInquiryRequest, OrderDetailsInqResponse>(orderDetailsInquiryRequest, CubeCommunicatorActions.FetchOrderDetails, RequestLanguage.ToString());

            // The order of checks decides which view wins: a missing or failed lookup comes before
            // paid, paid comes before any status, and statuses 2 and 3 get their own views before
            // a model is built.
            if (orderRes == null || !orderRes.Success)
                return View("OrderNotFound");
            else if (orderRes.IsPaid)
                return View("PaidOrder");
            else if (orderRes.OrderStatus == 2)
                return View("CancelledOrder");
            else if (orderRes.OrderStatus == 3)
                return View("AlreadySubmitted");

            // The biller reference is passed as the merchant reference, which GetOrderDetailsModel
            // only forwards to QR generation. No return URL is given, so the card and QR callback
            // URLs are the order's own CallBackURL or null.
            var model = GetOrderDetailsModel(orderRes, POID, null, orderRes.BillerRefNumber);

            // DorreNo is the order's payment method cast from the backend integer;
            // NoChannelAllowed and None both end the page here, before the terminal check.
            if (model.DorreNo == PayInterface.Enums.PaymentMethod.NoChannelAllowed)
                return View("NoChannelsAllowed");
            else if (model.DorreNo == PayInterface.Enums.PaymentMethod.None)
                return View("OrderNotFound");

            // A second backend check confirms the terminal for the order's method; unlike the
            // hosted checkout, this request carries no amount.
            var checkPaymentMethodReq = new CheckPaymentMethodRequest()
            {
                MerchantId = model.MerchantID,
                TerminalId = model.TerminalID,
                PaymentMethod = model.DorreNo
            };
            // Passing null means no extra fields are forced into the hash.
            CubeCommunicator.GenerateRequestSecureHash(checkPaymentMethodReq, null);
            var response = CubeCommunicator.Instance.Send<CheckPaymentMethodRequest, CheckPaymentMethodResponse>(checkPaymentMethodReq, CubeCommunicatorActions.CheckPaymentMethod, RequestLanguage.ToString());
            // InvalidPtsAmount is read only after Success passed, so a failed response always
            // shows OrderNotFound here, whereas LightboxHostedCheckout reads the flag on
            // unsuccessful responses.
            if (response == null || !response.Success)
                return View("OrderNotFound");
            else if (response != null && response.InvalidPtsAmount)
            {
                // The model carries only the flag, so the Index view must cope with an otherwise
                // empty model.
                OrderDetailsModel result = new OrderDetailsModel();
                result.InvalidPtsAmount = true;
                return View("Index", result);
            }
            else if (response.IsMerchantOrTerminalInactive)
            {
                return View("MerchantOrTerminalInactive");
            }
            else if (model.DorreNo != PayInterface.Enums.PaymentMethod.None && model.DorreNo != PayInterface.Enums.PaymentMethod.Wallet
                && model.DorreNo != PayInterface.Enums.PaymentMethod.Both)
                return View("InvalidTerminalPayFromWeb");

            // Bank branding and the mVisa, Tahweel and Benefit switches come from the
            // payment-method check, not from the order.
            model.MerchantBankLogo = response.MerchantBankLogo;
            model.MerchantBankLightBoxLogo = response.MerchantBankLightBoxLogo;
            model.IsmVisa = response.IsmVisa;
            model.IsTahweel = response.IsTahweel;
            model.IsBenefit = response.IsBenefit;

            // For a Wallet order the card model is the empty instance set by GetOrderDetailsModel,
            // so these MoMo fields still have somewhere to go. The card form shows the order's
            // formatted amount as its total and sends the biller reference as merchant reference.
            if (response.IsMoMoPay)
            {
                model.CardModel.FormatedTotalAmountWithFees = model.FormatedAmount;
                model.CardModel.MerchantReference = orderRes.BillerRefNumber;
                model.CardModel.IsMomoPay = model.IsMoMoPay = response.IsMoMoPay;
            }

            // From here the order's merchant and terminal replace whatever came in the query, so
            // the merchant lookup and the card form both use the order's owner.
            MID = orderRes.MerchantId;
            TID = orderRes.TerminalId;
            model.TerminalID = TID;
            model.MerchantID = MID;
            model.MerchantAddress = orderRes.MerchantAddress;
            model.TermsAndConditions = orderRes.TermsAndConditions;
            model.TermsAndConditionsEnabled = orderRes.TermsAndConditionsEnabled;
            // The download path is RC5-encrypted before it reaches the view, so the model holds
            // ciphertext rather than the stored path; an empty path leaves DownloadFilePath
            // untouched.
            if (!string.IsNullOrWhiteSpace(orderRes.DownloadFilePath))
            {
                model.DownloadFilePath = SOLRANEX.Security.RC5DataEncryption.EncryptData(orderRes.DownloadFilePath);
            }
            model.DownloadFileName = orderRes.DownloadFileName;
            model.DownloadFileDescription = orderRes.DownloadFileDescription;
            model.MerchantLogo = orderRes.MerchantLogo;
            model.ExpiryDateTime = orderRes.ExpiryDateTime;
            model.CreationTime = orderRes.CreationTime;

            // The lookup hash covers terminal and merchant id and is signed with the shared
            // terminal secret key, so it can be built before the merchant's own key is known.
            // Convert.ToDecimal and Convert.ToInt64 throw if the order ids are not numeric.
            string secureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(MID), Convert.ToInt64(TID));
            FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
            {
                MerchantId = Convert.ToDecimal(MID),
                TerminalId = Convert.ToInt64(TID),
                SecureHash = secureHash
            };
            var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);
            // When a fingerprint URL is configured, this puts a URL with a fresh reference in
            // TempData and the same reference on the card model, so DorreNoCard sends a value
            // matching what the page loaded.
            FillCyberSourceFingerPrintData(model.CardModel, responseFetchMerchantDetailsRes);

            // Each card scheme is switched on only when the merchant flag and the bank's
            // e-commerce switches agree. For example, IsMPGS needs IsMPGS on the merchant plus
            // IsEcommerce_ICS and Ecommerce_ICS_IsMiGS on the bank, so turning off either bank
            // switch hides the scheme.
            if (responseFetchMerchantDetailsRes != null && responseFetchMerchantDetailsRes.BankConfiguration != null)
            {
                model.CardModel.IsNPS = responseFetchMerchantDetailsRes.IsMeeza && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_NPS;
                model.CardModel.IsDRAVOLIN = responseFetchMerchantDetailsRes.IsDRAVOLIN && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_DRAVOLIN;
                model.CardModel.IsMiGS = responseFetchMerchantDetailsRes.IsMiGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                model.CardModel.IsMPGS = responseFetchMerchantDetailsRes.IsMPGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                model.CardModel.IsCyberSource = responseFetchMerchantDetailsRes.IsCyberSource && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                model.CardModel.IsEPG = responseFetchMerchantDetailsRes.IsEPG && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                model.LightBoxTopBarColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxTopBarColor;
                model.LightBoxButtonPayColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxButtonPayColor;
                // Samsung Pay is tried only when CyberSource is active for the card and the
                // merchant allows it. The helper also stores the 3-D Secure URL it gets back on
                // the model, and returns false when that initiation fails.
                model.IsAllowSamsungPay = CallSamsungPayServiceWithFillModel(model.CardModel.IsCyberSource && responseFetchMerchantDetailsRes.IsAllowSamsungPay, model);
                model.CardModel.IsAllowDorreNoPoint = responseFetchMerchantDetailsRes.IsAllowDorreNoPoint;
                // Apple Pay needs the bank switch, the merchant switch and a non-blank internal
                // merchant identifier together; if any is missing, all Apple Pay fields stay
                // unset.
                if (responseFetchMerchantDetailsRes.BankConfiguration.IsApplePay && responseFetchMerchantDetailsRes.IsApplePay &&
                     !string.IsNullOrWhiteSpace(responseFetchMerchantDetailsRes.ApplePayInternalMerchantIdentifier))
                {
                    model.IsApplePay = responseFetchMerchantDetailsRes.IsApplePay;
                    model.InternalMerchantIdentifier = responseFetchMerchantDetailsRes.ApplePayInternalMerchantIdentifier;
                    model.DomainName = responseFetchMerchantDetailsRes.BankConfiguration.DomainNames;
                    model.PartnerMerchantName = responseFetchMerchantDetailsRes.BankConfiguration.PartnerMerchantName;
                    model.EncryptTo = responseFetchMerchantDetailsRes.BankConfiguration.EncryptTo;
                    model.CountryCode = responseFetchMerchantDetailsRes.CountryCode;
                }
            }

            // Terms from merchant details, when present, replace the order's terms set above. They
            // arrive RC5-encrypted and HTML-encoded, so decryption has to come before HtmlDecode.
            if (responseFetchMerchantDetailsRes != null && responseFetchMerchantDetailsRes.TermsAndConditions != null)
            {
                model.TermsAndConditions = HttpUtility.HtmlDecode(SOLRANEX.Security.RC5DataEncryption.DecryptData(responseFetchMerchantDetailsRes.TermsAndConditions));
            }

            // The logo flags only mirror the scheme flags computed above, so a scheme that stays
            // off also keeps its logo hidden.
            if (model.CardModel.IsNPS)
                model.CardModel.ShowMizaLogo = true;
            if (model.CardModel.IsDRAVOLIN)
                model.CardModel.ShowDRAVOLINLogo = true;

            // Installment choices appear only when the order lists at least one BIN entry. The
            // count check also matters because Aggregate throws on an empty sequence.
            if (orderRes.InstallmentBinList != null && orderRes.InstallmentBinList.Count > 0)
            {
                // The drop-down offers full payment as value 0 and a six-month installment as
                // value 1.
                List<SelectListItem> paymentMethodTypeList = new List<SelectListItem>()
                { new SelectListItem() {Text = "Full Payment" ,Value = "0"} , new SelectListItem() {Text = "Installment-6M", Value = "1"} };
                ViewBag.TypeList = new SelectList(paymentMethodTypeList, "Value", "Text");
                model.CardModel.ShowInstallment = true;
                // BIN entries are joined into one comma-separated string; for example, entries
                // 123456 and 654321 give 123456,654321.
                model.CardModel.InstallmentBinList = orderRes.InstallmentBinList.Aggregate((i, j) => i + "," + j);
            }

            return View(model);
        }

        /// <summary>
        /// Opens the free-amount QR link page. q must contain an underscore, and only the part
        /// before the first underscore is used; it must parse as a decimal merchant id. For
        /// example, 1000_abc gives merchant 1000, while abc_1000 shows OrderNotFound.
        /// </summary>
        public ActionResult QRLinkOrder(string q)
        {
            if (string.IsNullOrWhiteSpace(q) || !q.Contains("_"))
            {
                return View("OrderNotFound");
            }
            else
            {
                string[] dataArray = q.Split('_');
                decimal merchantId;
                if (decimal.TryParse(dataArray[0], out merchantId))
                {
                    // Terminal 0 is hashed and sent together with IsQRLink; the terminal later
                    // used for payment is taken from the response's DefaultWebTerminalId.
                    var secureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(dataArray[0]), Convert.ToInt64(0));
                    FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
                    {
                        MerchantId = Convert.ToDecimal(dataArray[0]),
                        TerminalId = Convert.ToInt64(0),
                        SecureHash = secureHash,
                        IsQRLink = true
                    };
                    var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);

                    // Only merchant identity, terms, currency and terminal are filled; amount and
                    // email are left for the buyer and return in the POST overload.
                    var model = new OrderDetailsModel();
                    model.MerchantName = responseFetchMerchantDetailsRes.MerchantName;
                    model.MerchantAddress = responseFetchMerchantDetailsRes.Address;
                    model.MerchantID = fetchMerchantDetailsReq.MerchantId.ToString();
                    model.TermsAndConditionsEnabled = responseFetchMerchantDetailsRes.TermsAndConditionsEnabled;
                    // Terms are shown only when enabled and are passed on as the response holds
                    // them, without the RC5 decryption and HTML decoding used in Index and
                    // PayInvoice.
                    model.TermsAndConditions = responseFetchMerchantDetailsRes.TermsAndConditionsEnabled ? responseFetchMerchantDetailsRes.TermsAndConditions : string.Empty;
                    model.Currency = responseFetchMerchantDetailsRes.DefaultCurrency;
                    // A missing default web terminal becomes 0 through GetValueOrDefault, so the
                    // order is then initiated for terminal text 0.
                    model.TerminalID = responseFetchMerchantDetailsRes.DefaultWebTerminalId.GetValueOrDefault().ToString();

                    return View(model);
                }
                else
                {
                    return View("OrderNotFound");
                }

            }
        }
        /// <summary>
        /// Creates a pending order from the buyer's amount and email, marked IsFromQRLink and
        /// notified by email. On success it redirects to Index with the new order reference as
        /// POID, so the normal order page takes over from there.
        /// </summary>
        [HttpPost]
        public ActionResult QRLinkOrder(OrderDetailsModel model)
        {
            InitiateOrderRequest request = new InitiateOrderRequest()
            {
                Amount = model.Amount,
                NotificationMethod = NotificationMethod.eMail,
                NotificationValue = model.Email,
                MerchantId = model.MerchantID,
                TerminalId = model.TerminalID,
                OrderPaymentStatus = OrderPaymentStatus.Pending,
                Currency = model.Currency,
                IsFromQRLink = true
            };
            CubeCommunicator.GenerateRequestSecureHash(request, null);
            InitiateOrderResponse res = CubeCommunicator.Instance.Send<InitiateOrderRequest, InitiateOrderResponse>(request, CubeCommunicatorActions.InitiateOrder, RequestLanguage.ToString());
            if (res != null && res.Success)
            {

                return RedirectToAction("Index", "Home", new
                {
                    POID = res.OrderRefId,
                    MID = model.MerchantID,
                    TID = model.TerminalID,
                    isLightBox = 1
                });
            }
            else if (res == null || !res.Success)
            {
                // The error is added under the empty key, so it shows as a model-level message
                // above the redisplayed form rather than against a field.
                ModelState.AddModelError("", Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                return View(model);
            }

            return View(model);
        }

        /// <summary>
        /// Builds a fingerprint reference per page load and hands it both to the view, through
        /// TempData, and to the card model, so DorreNoCard can send the same reference to the
        /// backend. Nothing happens when no fingerprint URL is configured or the card model is
        /// null.
        /// </summary>
        private void FillCyberSourceFingerPrintData(CardPaymentModel model, FetchMerchantDetailsResponse responseFetchMerchantDetailsRes)
        {
            if (!string.IsNullOrWhiteSpace(responseFetchMerchantDetailsRes.CyberSourceFingerPrintUrl) && model != null)
            {
                // The reference is local time as 14 digits followed by a random number padded to
                // six digits, for example 14 time digits then 000042 for 42, which gives 20
                // characters; Next(0, 999999) never yields 999999.
                var cyberSourceFingerPrintReference = DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(0, 999999).ToString("D6");
                // The reference is appended directly to the configured URL, so that URL must
                // already end exactly where the reference belongs.
                TempData["CyberSourceFingerPrintUrl"] = responseFetchMerchantDetailsRes.CyberSourceFingerPrintUrl + cyberSourceFingerPrintReference;
                model.CyberSourceFingerPrintReference = cyberSourceFingerPrintReference;
            }
        }

        /// <summary>
        /// Maps an order lookup result into the page model. Depending on the payment method, it
        /// prepares the card form and generates a QR code, and it adds pay-on-delivery and Yalla
        /// sub-models when the order has those flags. returnUrl applies only when the order has no
        /// callback URL, and merchantReference goes only to QR generation.
        /// </summary>
        public OrderDetailsModel GetOrderDetailsModel(OrderDetailsInqResponse orderRes, string orderId, string returnUrl = null, string merchantReference = null)
        {
            // OrderID keeps the POID string, while OrderNo is the backend's numeric order Id as
            // text.
            var model = new OrderDetailsModel
            {
                MerchantID = orderRes.MerchantId,
                MerchantName = orderRes.MerchantName,
                PayerName = orderRes.PayerName,
                OrderID = orderId,
                OrderNo = orderRes.Id.ToString(),
                TerminalID = orderRes.TerminalId,
                BillerRefNumber = orderRes.BillerRefNumber,
                OrderStatus = orderRes.OrderStatus,
                CreationTime = orderRes.CreationTime,
                Description = orderRes.Description,
                ExtraInfo = Guid.NewGuid().ToString()
            };

            // The mobile number is filled only when the order's notification method is Mobile;
            // otherwise it is an empty string.
            if (orderRes.IsPayOnDelivery)
                model.PayOnDeliveryModel = new PayOnDeliveryModel
                {
                    MobileNumber = orderRes.NotificationMethod == ((int)NotificationMethod.Mobile) ? orderRes.NotificationValue : string.Empty,
                    Amount = orderRes.Amount,
                    Id = (int)orderRes.Id,
                    Address = orderRes.PayerAddress,
                    CustomerName = orderRes.PayerName,
                    PreferredDate = DateTime.ParseExact(orderRes.PreferredDate.ToString(CultureInfo.InvariantCulture), "yyyyMMddHHmm", null),
                    TerminalID = orderRes.TerminalId,
                    MerchantID = decimal.Parse(orderRes.MerchantId),
                    Currency = orderRes.Currency,
                    CallbackUrl = orderRes.CallBackURL,
                    BillerReferenceNumber = orderRes.BillerRefNumber
                };

            // IsEmailNotify starts true and is switched off only for mobile notification. Any
            // other notification method keeps it true but leaves both email and mobile empty.
            if (orderRes.YallaPay)
            {
                model.YallaPayModel = new YallaPayModel()
                {
                    Id = (int)orderRes.Id,
                    CustomerName = orderRes.PayerName,
                    TerminalID = orderRes.TerminalId,
                    MerchantID = orderRes.MerchantId,
                    IsEmailNotify = true,
                    YallaCode = orderRes.YallaCode,
                    POID = orderId
                };

                if (orderRes.NotificationMethod == (int)NotificationMethod.Mobile)
                {
                    model.YallaPayModel.MobileNumber = orderRes.NotificationValue;
                    model.YallaPayModel.IsEmailNotify = false;
                }
                else if (orderRes.NotificationMethod == (int)NotificationMethod.eMail)
                {
                    model.YallaPayModel.Email = orderRes.NotificationValue;
                    model.YallaPayModel.IsEmailNotify = true;
                }
            }

            // Decimal places come from the cached currency list and default to 2.
            var decimalPlace = GetDecimalPlace(orderRes.Currency, orderRes.MerchantId, orderRes.TerminalId);
            string currencyCode = GetCurrencyLang(orderRes.Currency);
            model.CurrencyCode = currencyCode;
            // The format string is assembled at run time, so 2 places gives {1:N2}; a currency
            // label C with amount 1234.5 renders as C 1,234.50 under a culture that groups with
            // commas.
            model.FormatedAmount = string.Format("{0} {1:N" + decimalPlace.ToString() + "}", currencyCode, orderRes.Amount);
            // PaymentMethod keeps the enum name as text for the view, while DorreNo keeps the enum
            // value that the branches below and the callers test.
            model.PaymentMethod = ((PaymentMethod)orderRes.PaymentMethod).ToString();
            model.DorreNo = (PaymentMethod)orderRes.PaymentMethod;
            model.Amount = orderRes.Amount;
            model.Currency = orderRes.Currency;
            model.BillerRefNumber = orderRes.BillerRefNumber;

            // The card form is prepared only for None or Both. Other methods get an empty
            // CardPaymentModel, so callers such as Index can set card fields without checking for
            // null.
            if (model.DorreNo == PayInterface.Enums.PaymentMethod.None || model.DorreNo == PayInterface.Enums.PaymentMethod.Both)
            {
                model.CardModel = new CardPaymentModel()
                {
                    Amount = orderRes.Amount,
                    Currency = orderRes.Currency,
                    OrderID = orderId,
                    TerminalPublicKey = orderRes.TerminalPublicKey,
                    CallBackURL = !string.IsNullOrWhiteSpace(orderRes.CallBackURL) ? orderRes.CallBackURL : returnUrl,
                    MerchantId = model.MerchantID,
                    TerminalId = model.TerminalID,
                    MerchantName = model.MerchantName,
                    ForceSendEmailToConsumer = orderRes.ForceSendEmailToConsumer,
                };

                // Month and year drop-downs are filled only when the card form can be used.
                FillCardLookups(model.CardModel);
            }
            else
            {
                model.CardModel = new CardPaymentModel();
            }

            // Only Wallet and Both go on to QR generation; for any other method QRModel stays
            // null.
            if (model.DorreNo != PayInterface.Enums.PaymentMethod.Wallet && model.DorreNo != PayInterface.Enums.PaymentMethod.Both)
                return model;
            model.QRModel = new QrPaymentModel();

            // BillNumber and OrderId both carry the POID. The mVisa and Tahweel QR switches come
            // from the order, whereas GetOrderDetailsModelWithoutOrderId sets both to true.
            var request = new GenerateQrRequest
            {
                OrderId = orderId,
                Amount = orderRes.Amount,
                MerchantId = orderRes.MerchantId,
                TerminalId = orderRes.TerminalId,
                TahweelQR = orderRes.IsTahweel,
                mVisaQR = orderRes.IsmVisa,
                BillNumber = orderId,
                MerchantReference = merchantReference,
                MaxNumberOfPayment = orderRes.MaxNumberOfPayment,
                Currency = orderRes.Currency.ToString(),
                IsFromLightBox = true

            };
            CubeCommunicator.GenerateRequestSecureHash(request, null);
            GenerateQrResponse res = CubeCommunicator.Instance.Send<GenerateQrRequest, GenerateQrResponse>(request, CubeCommunicatorActions.GenerateQR, RequestLanguage.ToString());

            // A failed QR call still returns the model with an empty QRModel, so the page can show
            // the card part alone.
            if (res == null || !res.Success)
                return model;
            if (!string.IsNullOrWhiteSpace(res.ISOQR))
            {
                // CodeDescriptor turns the ISO QR payload into an image. Render writes the image
                // bytes into the memory stream, and they become a base64 PNG data URI that the
                // view can use directly as an image source.
                var codeDescriptor = CodeDescriptor.Init(res.ISOQR);
                if (codeDescriptor != null && codeDescriptor.TryEncode())
                {
                    var stream = new MemoryStream();
                    codeDescriptor.Render(stream);

                    model.QRModel.QrImage = string.Format("data:image/png;base64,{0}", Convert.ToBase64String(stream.ToArray()));
                    stream.Flush();
                    stream.Dispose();
                }
            }
            // QrData is stored even when empty; the check below uses that emptiness together with
            // InActiveMerchantOrTerminal to decide whether to show the inactive message.
            model.QRModel.QrData = res.ISOQR;
            model.QRModel.TxnId = res.TxnId;
            model.QRModel.OrderId = orderId;
            model.QRModel.CallBackUrl = !string.IsNullOrWhiteSpace(orderRes.CallBackURL) ? orderRes.CallBackURL : returnUrl;
            if (string.IsNullOrWhiteSpace(model.QRModel.QrData) && res.InActiveMerchantOrTerminal)
            {
                model.QRModel.Message = Resources.LightBox.MerchantOrTerminalInactive.ToString();
            }
            return model;
        }

        /// <summary>
        /// Handles the card form post. It refuses an expired link, checks the invoice fee, and
        /// compares the post with the stored order. It then either accepts a signed 3-D Secure
        /// outcome passed in VPCData or submits a new card payment, which can answer with a points
        /// offer, a 3-D Secure challenge, an error or a receipt. Each refusal returns the card
        /// form, or the failure partial in the IXNETRO environment, carrying a model error.
        /// </summary>
        [HttpPost]
        public ActionResult DorreNoCard(CardPaymentModel model)
        {
            #region Check Expiry Date
            // Check Expiry Date
            if (!string.IsNullOrWhiteSpace(model.ExpiryDateTime))
            {
                DateTime expiryDateTime;
                // ExpiryDateTime is the link's deadline as yyyyMMddHHmmss and is compared with
                // server local time. An empty or unparseable value is ignored, and payment
                // continues.
                if (DateTime.TryParseExact(model.ExpiryDateTime, "yyyyMMddHHmmss", CultureInfo.CreateSpecificCulture("en-us"), DateTimeStyles.None, out expiryDateTime))
                {
                    if (expiryDateTime < DateTime.Now)
                    {
                        // In the IXNETRO environment, expiry is reported through the failure
                        // partial with IsExpiredCard set; elsewhere the _Expired partial is used.
                        // The same environment switch picks the partial for every error return
                        // further down in this method.
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            model.IsExpiredCard = true;
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_Expired", model);
                    }
                }
            }
            #endregion
            // Drop-down lists are rebuilt here so that any card-form partial returned below can
            // render them.
            FillCardLookups(model);


            List<ServiceData> invoiceServices = null;
            // The decimal places found here turn amounts into the minor units sent to the backend
            // and shown on the receipt.
            var decimalPlace = GetDecimalPlace(model.Currency, model.MerchantId, model.TerminalId);
            // Invoice payments need a fee equal to 3% of the amount rounded to two places, plus 2.
            // ConvertFromPiaster(Amount * 3, 2) divides by 100, so an amount of 100 needs a fee of
            // exactly 5. A missing, zero or negative fee also fails.
            if (!string.IsNullOrWhiteSpace(model.InvoiceNo) || !string.IsNullOrWhiteSpace(model.InvoiceServicesStr))
            {
                // Check Fee
                if (model.FeeAmount == null || model.FeeAmount.GetValueOrDefault() <= 0 || model.FeeAmount.GetValueOrDefault() != System.Math.Round(ConvertFromPiaster(model.Amount * 3, 2), 2) + 2)
                {
                    ModelState.AddModelError("", Resources.LightBox.InvalidBillsData);
                    if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                    {
                        return PartialView("_MTNpaymentFailure", model);
                    }
                    return PartialView("_CardPayment", model);
                }
                // From here invoiceServices is non-null, which later marks the request as an
                // invoice payment even when the services string was empty.
                invoiceServices = new List<ServiceData>();
                if (!string.IsNullOrWhiteSpace(model.InvoiceServicesStr))
                {
                    try
                    {
                        // The services string holds one ServiceData object, which is wrapped in a
                        // one-item list. Malformed JSON is reported as invalid bill data, and a
                        // JSON null leaves the list empty.
                        var service = JsonConvert.DeserializeObject<ServiceData>(model.InvoiceServicesStr);
                        if (service != null)
                        {
                            invoiceServices = new List<ServiceData>
                        {
                            service
                        };
                        }

                    }
                    catch (Exception)
                    {
                        ModelState.AddModelError("", Resources.LightBox.InvalidBillsData);
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }
                }
            }

            // orderId stays empty unless a stored order is found, and an empty orderId turns
            // NotifyOrderPayment off in the request.
            var orderId = string.Empty;
            var merchantReference = model.MerchantReference;
            if (!string.IsNullOrWhiteSpace(model.OrderID))
            {
                // The order is fetched again so the posted merchant, terminal, currency and amount
                // are compared with stored values instead of relying on the form fields. When the
                // lookup returns null, these comparisons are skipped.
                var orderDetailsInquiryRequest = new OrderDetailsInquiryRequest { MerchantId = model.MerchantId, TerminalId = model.TerminalId, POID = model.OrderID, VisitorDomain = Request.UserHostAddress };
                var toBeChecked = new Dictionary<string, string> { { MwServerConstants.POID, orderDetailsInquiryRequest.POID } };
                CubeCommunicator.GenerateRequestSecureHash(orderDetailsInquiryRequest, toBeChecked);
                OrderDetailsInqResponse orderRes = CubeCommunicator.Instance.Send<OrderDetailsInquiryRequest, OrderDetailsInqResponse>(orderDetailsInquiryRequest, CubeCommunicatorActions.FetchOrderDetails, RequestLanguage.ToString());

                if (orderRes != null)
                {
                    // orderId becomes the numeric order Id, not the POID string posted as OrderID.
                    orderId = orderRes.Id.ToString();
                    // A merchant reference posted with the form takes precedence over the order's
                    // biller reference.
                    merchantReference = !string.IsNullOrWhiteSpace(model.MerchantReference) ? model.MerchantReference : orderRes.BillerRefNumber;


                    // Ids are compared as exact strings, so formatting differences such as leading
                    // zeros count as a mismatch.
                    if (orderRes.MerchantId != model.MerchantId)
                    {
                        ModelState.AddModelError("", "Invalid Merchant Id");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }


                    if (orderRes.TerminalId != model.TerminalId)
                    {
                        ModelState.AddModelError("", "Invalid Terminal Id");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }

                    // Currency is compared as the numeric currency id.
                    if (orderRes.Currency != model.Currency)
                    {
                        ModelState.AddModelError("", "Invalid Currency");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }

                    // Check amount
                    if (model.Amount < orderRes.Amount || orderRes.IsPresentment && model.Amount > orderRes.Amount || !orderRes.IsPresentment && model.Amount > orderRes.Amount * 2)
                    {
                        // Reached when the amount breaks the order's bounds; since && binds
                        // tighter than ||, the test reads as three alternatives. The amount may
                        // not be below the order amount; a presentment order must match it
                        // exactly, and any other order may go up to double. An order of 100
                        // accepts 100 to 200, or only 100 with IsPresentment. Card fields are
                        // wiped before the form is shown again.
                        ClearCardModel(model);

                        ModelState.AddModelError("", "Transaction Amount not valid");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }
                    // A non-empty Expiration shorter than five characters is refused here, but
                    // only when a stored order was found; the parse further down handles other bad
                    // values.
                    if (!string.IsNullOrEmpty(model.Expiration) && model.Expiration.Length < 5)
                    {
                        ModelState.AddModelError("", "Invalid Expiry Date");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }
                }
            }
            // currentdate first seeds the random generator with its millisecond, then serves as
            // scratch space in the expiry check and is reset to now.
            DateTime currentdate = DateTime.Now;

            var random = new Random(currentdate.Millisecond);
            // With no reference from the form or the order, a random non-negative integer becomes
            // the merchant reference.
            if (string.IsNullOrWhiteSpace(merchantReference))
                merchantReference = random.Next().ToString();
            string expiry = null;
            // Apple Pay payments send no expiry, so it stays null in the request.
            if (string.IsNullOrWhiteSpace(model.ApplePayPaymentToken))
            {
                if (string.IsNullOrEmpty(model.Expiration))
                {
                    // From the drop-downs, the value is the two-digit year followed by the
                    // two-digit month (YYMM), matching the values FillCardLookups provides.
                    expiry = model.ExYear + model.ExMonth;
                }
                else
                {
                    try
                    {
                        expiry = model.Expiration;
                        // Typed expiry takes characters 0–1 as month and 5–6 as year, which fits
                        // input shaped MM / YY, and reorders them to YYMM. Shorter input makes
                        // Substring throw, and the catch reports that as an invalid expiry.
                        expiry = expiry.Substring(5, 2) + expiry.Substring(0, 2);

                        // Parsing YYMM gives the first day of the expiry month; adding a month and
                        // removing a day yields its last day, so the card counts as valid through
                        // the end of its stated month.
                        currentdate = DateTime.ParseExact(expiry, "yyMM", CultureInfo.InvariantCulture).AddMonths(1);
                        currentdate = currentdate.AddDays(-1);
                        var cardExpiry = currentdate.Date;
                        currentdate = DateTime.Now;
                        if (cardExpiry < currentdate.Date)
                        {
                            // Throwing sends a past expiry into the same catch, and the same
                            // message, as a malformed one.
                            throw new Exception();
                        }
                    }
                    catch (Exception)
                    {
                        ModelState.AddModelError("", "Invalid Expiry Date");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(model.CardNumber))
            {
                // Spaces from formatted input are removed before the PAN is range-checked, sent or
                // masked on the receipt.
                model.CardNumber = model.CardNumber.Replace(" ", "");
            }

            var response = new DorreNoCardResponse();
            string displayData = "";
            // VPCData is the outcome returned from 3-D Secure, in the same sorted key/value JSON
            // shape that Check3DSecure serializes. When it is present no new payment is sent, and
            // the outcome itself becomes the result.
            if (!string.IsNullOrWhiteSpace(model.VPCData))
            {
                var VPCData = JsonConvert.DeserializeObject<SortedList<string, string>>(model.VPCData);
                // Success is compared with the exact text False. Indexing a missing key throws, so
                // the outcome must contain Success, and also Message when it reports failure.
                if (VPCData["Success"] == bool.FalseString)
                {
                    ClearCardModel(model);

                    ModelState.AddModelError("", VPCData["Message"]);
                    if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                    {
                        return PartialView("_MTNpaymentFailure", model);
                    }
                    return PartialView("_CardPayment", model);
                }
                else if (!IsSignedOutcome(VPCData, model.MerchantId, model.TerminalId))
                {
                    // Reached when the outcome has no SecureHash matching this merchant's key; a
                    // general error is shown instead of anything taken from the outcome.
                    ClearCardModel(model);

                    ModelState.AddModelError("", Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                    if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                    {
                        return PartialView("_MTNpaymentFailure", model);
                    }
                    return PartialView("_CardPayment", model);
                }
                else
                {
                    // References are copied from the verified outcome, which must contain
                    // NetworkReference, SystemReference and MerchantReference; SystemReference
                    // must be numeric for Convert.ToInt64.
                    response.NetworkReference = VPCData["NetworkReference"];
                    response.SystemReference = Convert.ToInt64(VPCData["SystemReference"]);
                    response.MerchantReference = VPCData["MerchantReference"];
                    displayData = VPCData.ContainsKey("DisplayData") ? VPCData["DisplayData"] : string.Empty;
                    string tokenCustomerId;
                    // Token fields are optional and copied only when present.
                    if (VPCData.TryGetValue("TokenCustomerId", out tokenCustomerId))
                    {
                        response.TokenCustomerId = tokenCustomerId;
                    }

                    string tokenCard;
                    if (VPCData.TryGetValue("TokenCard", out tokenCard))
                    {
                        response.TokenCard = tokenCard;
                    }
                }
            }
            else
            {
                // An amount of zero or less falls back to AmountStr, which must parse to a
                // positive number; this is how a buyer-entered amount reaches the card flow.
                if (model.Amount <= 0)
                {
                    decimal amount;
                    if (!decimal.TryParse(model.AmountStr, out amount) || amount <= 0)
                    {
                        ClearCardModel(model);

                        ModelState.AddModelError("", "Invalid Amount");
                        if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                        {
                            return PartialView("_MTNpaymentFailure", model);
                        }
                        return PartialView("_CardPayment", model);
                    }
                    model.Amount = amount;
                }

                // The points offer is checked only when all of these hold: the buyer has not
                // chosen to skip it, the merchant allows points, the amount is at least 50 in
                // currency 784, and the card's first six digits are in RENMETECCardRanges.
                // Substring(0, 6) needs a PAN of at least six characters.
                if (!model.WithoutCheckPoint && model.IsAllowDorreNoPoint && model.Amount >= 50 && model.Currency == 784 &&
                    !string.IsNullOrWhiteSpace(model.CardNumber) && PayInterface.Common.BankCardRanges.RENMETECCardRanges.Contains(model.CardNumber.Substring(0, 6)))
                {
                    #region calculate points
                    // The points check sends the amount as minor-unit text and the same YYMM
                    // expiry that the payment would use.
                    var checkCardBalancePointReq = new CheckCardBalanceForPointReq()
                    {
                        MerchantId = model.MerchantId,
                        TerminalId = model.TerminalId,
                        PAN = model.CardNumber,
                        AmountTrxn = ConvertToPiaster(model.Amount, decimalPlace).ToString(),
                        CardHolderName = model.NameOnCard,
                        DateExpiration = expiry,
                    };

                    CubeCommunicator.GenerateRequestSecureHash(checkCardBalancePointReq, null);

                    CheckCardBalanceForPointRes checkCardBalancePointRes = CubeCommunicator.Instance.Send<CheckCardBalanceForPointReq, CheckCardBalanceForPointRes>(checkCardBalancePointReq,
                        CubeCommunicatorActions.CheckCardBalanceForPoint, RequestLanguage.ToString());

                    // A positive answer returns the points partial instead of paying. Otherwise
                    // points are switched off on the model, and the plain card payment continues
                    // below.
                    if (checkCardBalancePointRes != null && checkCardBalancePointRes.Success && checkCardBalancePointRes.IsAllowDorreNoPoint)
                    {
                        var result = new PointsModel();
                        result.CanPayTotalAmountByPoint = checkCardBalancePointRes.CanPayTotalAmountByPoint;
                        result.ConsumerEquivalentAmount = checkCardBalancePointRes.EquivalentAmountFormatted;
                        result.ConsumerTotalTouchPoints = checkCardBalancePointRes.TotalTouchPointsFormatted;
                        result.CurrencyName = GetCurrencyLang(model.Currency);
                        result.CardModel = model;
                        result.TotalAmountWithTipsFormatted = checkCardBalancePointRes.TotalAmountWithTipsFormatted;
                        return PartialView("_PointDetails", result);
                    }
                    else
                    {
                        model.IsAllowDorreNoPoint = false;
                    }
                    #endregion
                }

                // The request is built from the posted form. Amounts go in minor units, so 12.34
                // with two places becomes 1234, and the fee is converted the same way, giving 0
                // when absent.
                var req = new DorreNoCardRequest()
                {
                    PAN = model.CardNumber,
                    DateExpiration = expiry,
                    cvv2 = model.SelectedCard > 0 ? model.TokenCVV : model.CVV,
                    AmountTrxn = ConvertToPiaster(model.Amount, decimalPlace),
                    FeeAmount = ConvertToPiaster(model.FeeAmount, decimalPlace),
                    IsWebRequest = true,
                    CardHolderName = model.NameOnCard,
                    CurrencyCodeTrxn = model.Currency.ToString(),
                    email = model.email,
                    MerchantReference = merchantReference,
                    TerminalId = model.TerminalId,
                    MerchantId = model.MerchantId,
                    OrderId = orderId,
                    NotifyOrderPayment = !string.IsNullOrWhiteSpace(orderId),
                    IsNotify = true,
                    EComIp = RequestHelpers.GetClientIpAddress(Request),
                    ReturnURL = Url.Action("Check3DSecure", null, null, Request.Url.Scheme),
                    Setup3DSToken = model.Setup3DSToken,
                    ThreeDSTxnId = model.ThreeDSTxnId,
                    CyberSourceFingerPrintReference = model.CyberSourceFingerPrintReference,
                    DeviceFingerPrint = model.DeviceFingerPrint,
                    IsDorreNoPoint = model.IsDorreNoPoint,
                    OtpPoint = model.OtpPoint,
                    OtpPointReferenceNumber = model.OtpPointRN,
                    OTPRequestId = model.OTPRId,
                    PaymentMethodId = model.PaymentMethodId,
                    ApplePayPaymentToken = model.ApplePayPaymentToken,
                    IsSaveCard = model.IsSaveCard,
                    TxnSource = "32",
                    SKU = model.SKU,
                    ProductName = model.ProductName,
                    ProductType = model.ProductType,
                    CustomRegister = model.CustomRegister,
                    MomoPayCommissionAmount= model.MomoPayCommissionAmount,
                    AggregatorId = model.AggregatorId
                };

                // A local invoice, whose InvoiceId PayInvoice puts on the card form, takes
                // precedence over external invoice services; both set IsICNotify.
                if (!string.IsNullOrWhiteSpace(model.InvoiceId))
                {
                    req.InvoiceNo = model.InvoiceId;
                    req.BillerId = model.BillerId;
                    req.IsLocalInvoice = true;
                    req.IsICNotify = true;
                }
                else if (invoiceServices != null)
                {
                    req.InvoiceNo = model.InvoiceNo;
                    req.Services = invoiceServices;
                    req.IsICNotify = true;
                }

                // AdditionalCustomerData is the JSON that LightboxHostedCheckout writes onto the
                // card form. The customer block is sent only when at least one of its fields, or
                // the typed mobile number, has a value.
                if (model.AdditionalCustomerData != null)
                {
                    var additionalData = JsonConvert.DeserializeObject<AdditionalCustomerData>(model.AdditionalCustomerData);
                    if (additionalData != null)
                    {
                        if (additionalData.AdditionalFees != null || !string.IsNullOrWhiteSpace(additionalData.CurrencyTwo) ||
                            !string.IsNullOrWhiteSpace(additionalData.CurrencyTwoValue) || !string.IsNullOrWhiteSpace(model.MobileNumber) ||
                            !string.IsNullOrWhiteSpace(additionalData.MerchantCustomerId) || !string.IsNullOrWhiteSpace(additionalData.MessageCustomer))
                        {
                            req.AdditionalCustomerData = new DorreNoCardAdditionalCustomerData()
                            {
                                AdditionalFees = additionalData.AdditionalFees,
                                CurrencyTwo = additionalData.CurrencyTwo,
                                CurrencyTwoValue = additionalData.CurrencyTwoValue,
                                CustomerMobile = model.MobileNumber,
                                MerchantCustomerId = additionalData.MerchantCustomerId,
                                MessageCustomer = additionalData.MessageCustomer
                            };
                        }
                        // The literal text null is treated as no value for both token fields.
                        req.TokenCustomerId = additionalData.TokenCustomerId == "null" ? null : additionalData.TokenCustomerId;
                        req.TokenCustomerSession = additionalData.TokenCustomerSession == "null" ? null : additionalData.TokenCustomerSession;
                        // For tokenized merchants, a chosen saved card is referenced by its id.
                        // With the New Card entry (value 0), the card can be saved under an alias
                        // when IsSaveCard is set.
                        if (model.IsTokenized)
                        {
                            if (model.SelectedCard != 0)
                                req.TokenCardId = model.SelectedCard;
                            else
                            {
                                if (model.IsSaveCard)
                                    req.TokenCardAliasName = model.CardAliasName;
                            }
                        }
                    }
                }

                // The sub-merchant list arrives as the JSON string that LightboxHostedCheckout put
                // on the card form, and it is parsed only at this point.
                if (!string.IsNullOrWhiteSpace(model.MomoPaySubMerchantsDataStr))
                {
                    req.MomoPaySubMerchantsData = new MomoPaySubMerchantsData();
                    req.MomoPaySubMerchantsData.SubMerchantsData = JsonConvert.DeserializeObject<List<MomoPaySubMerchantData>>(model.MomoPaySubMerchantsDataStr);
                }

                CubeCommunicator.GenerateRequestSecureHash(req, null);
                response = CubeCommunicator.Instance.Send<DorreNoCardRequest, DorreNoCardResponse>(req, CubeCommunicatorActions.DorreNoCard, RequestLanguage.ToString());
                // The setup token is cleared after each send, so a card form shown again starts
                // without it.
                model.Setup3DSToken = null;
                // A null response and an unsuccessful one both wipe the card fields; only the
                // unsuccessful one shows the backend's own message.
                if (response == null)
                {
                    ClearCardModel(model);

                    ModelState.AddModelError("", Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                    if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                    {
                        return PartialView("_MTNpaymentFailure", model);
                    }
                    return PartialView("_CardPayment", model);
                }
                else if (!response.Success)
                {
                    ClearCardModel(model);

                    ModelState.AddModelError("", response.Message);
                    if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
                    {
                        return PartialView("_MTNpaymentFailure", model);
                    }
                    return PartialView("_CardPayment", model);
                }

                // A challenge returns the 3-D Secure partial instead of a receipt, with
                // ExternalRedirect set when the gateway type is MIGS in any casing. Clearing
                // ModelState lets the partial render the model's values rather than the posted
                // ones.
                if (response.ChallengeRequired)
                {
                    var result = new _3DSercureModel { ThreeDSURL = response.ThreeDSUrl, ExternalRedirect = "MIGS".Equals(response.GatewayType, StringComparison.InvariantCultureIgnoreCase), CardModel = model };
                    ModelState.Clear();
                    return PartialView("_3DSecure", result);
                }

                // Display data is serialized without default-valued members, then UTF-8 and base64
                // encoded for the receipt; the 3-D Secure branch above passes the outcome's
                // DisplayData text through unchanged.
                if (response.DisplayData != null && response.DisplayData.Any())
                    displayData = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response.DisplayData, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore })));
            }


            // The receipt merges the posted form with the backend response, using server local
            // time as yyMMddHHmmss for TxnDate. PayerAccount keeps the first six and last four
            // digits and fills the rest with X, so a 16-digit PAN shows six digits, six X and four
            // digits.
            var receiptModel = new ReceiptModel
            {
                IsCard = true,
                ReferenceNumber = response.NetworkReference,
                CallBackURL = model.CallBackURL,
                TxnDate = DateTime.Now.ToString("yyMMddHHmmss"),
                SystemReference = Convert.ToString(response.SystemReference),
                NetworkReference = response.NetworkReference,
                MerchantReference = response.MerchantReference,
                Amount = ConvertToPiaster(model.Amount, decimalPlace).ToString(),
                Currency = model.Currency.ToString(),
                PaidThrough = "Card",
                PayerAccount = string.IsNullOrWhiteSpace(model.CardNumber) ? string.Empty : model.CardNumber.Substring(0, 6) + string.Empty.PadLeft(model.CardNumber.Length - 10, 'X') + model.CardNumber.Substring(model.CardNumber.Length - 4),
                PayerName = model.NameOnCard,
                ProviderSchemeName = string.Empty,
                DisplayDataStr = displayData,
                TokenCustomerId = response.TokenCustomerId,
                TokenCard = response.TokenCard,
                TerminalId = model.TerminalId,
                MerchantId = model.MerchantId
            };
            // The formatted amount is set only in the IXNETRO environment.
            SetReceiptFormattedAmount(receiptModel);
            // The callback hash covers receipt fields, so it must be computed after they are
            // final; it is null when the merchant has no secure key.
            receiptModel.SecureHash = GetSecureKeyForCallBack(receiptModel, model.MerchantId, model.TerminalId);

            // Apple Pay submissions get the receipt wrapped in JSON; other card payments get the
            // receipt partial.
            if (!string.IsNullOrWhiteSpace(model.ApplePayPaymentToken))
            {
                return Json(new ApplePayTxnResponse { receiptModel = receiptModel });
            }
            else
                return PartialView("_Receipt", receiptModel);
        }

        /// <summary>
        /// Requests a one-time password for paying with points on the posted card. The returned
        /// request id and reference number are stored on the card model, so the later DorreNoCard
        /// post sends them as OTPRequestId and OtpPointReferenceNumber.
        /// </summary>
        [HttpPost]
        public ActionResult OTPPoint(CardPaymentModel model)
        {
            #region calculate points
            string expiry;
            // The expiry is rebuilt into YYMM the same way as in DorreNoCard; a typed Expiration
            // shorter than seven characters makes Substring throw here.
            if (string.IsNullOrEmpty(model.Expiration))
            {
                expiry = model.ExYear + model.ExMonth;
            }
            else
            {
                expiry = model.Expiration;
                expiry = expiry.Substring(5, 2) + expiry.Substring(0, 2);
            }
            // The amount is sent in minor units of the posted currency, with 2 places when the
            // currency is not in the cache.
            int decimalPlace = GetDecimalPlace(model.Currency, model.MerchantId, model.TerminalId);
            var otpPointReq = new GenerateOTPForPointReq()
            {
                MerchantId = model.MerchantId,
                TerminalId = model.TerminalId,
                PAN = model.CardNumber.Replace(" ", ""),
                AmountTrxn = ConvertToPiaster(model.Amount, decimalPlace).ToString(),
                CardHolderName = model.NameOnCard,
                DateExpiration = expiry
            };

            CubeCommunicator.GenerateRequestSecureHash(otpPointReq, null);
            GenerateOTPForPointRes otpPoint = CubeCommunicator.Instance.Send<GenerateOTPForPointReq, GenerateOTPForPointRes>(otpPointReq, CubeCommunicatorActions.GenerateOTPForPoint, RequestLanguage.ToString());

            if (otpPoint != null && otpPoint.Success)
            {
                model.OTPRId = otpPoint.OTPRequestId;
                model.OtpPointRN = otpPoint.OTPReferenceNumber;
                return PartialView("_OTPPoint", new PointsModel() { CardModel = model });
            }
            else
            {
                // Falls back to the text Error when the backend gives no message, and wipes the
                // card fields before showing the form again.
                var error = "Error";
                if (otpPoint != null && !string.IsNullOrWhiteSpace(otpPoint.Message))
                {
                    error = otpPoint.Message;
                }
                ClearCardModel(model);
                ModelState.AddModelError("", error);
                return PartialView("_CardPayment", model);
            }
            #endregion
        }

        /// <summary>Whether the 3-D Secure outcome carries the Cube's SecureHash over its other values with the merchant's secure key.</summary>
        private bool IsSignedOutcome(SortedList<string, string> outcome, string merchantId, string terminalId)
        {
            // An outcome without a SecureHash entry fails at once, before any backend call.
            string secureHash;
            if (!outcome.TryGetValue("SecureHash", out secureHash))
                return false;
            // The merchant's secure key is looked up fresh for the posted merchant and terminal; a
            // null lookup counts as unsigned.
            var merchant = CubeCommunicator.Instance.FetchMerchantDetails(new FetchMerchantDetailsRequest()
            {
                MerchantId = Convert.ToDecimal(merchantId),
                TerminalId = Convert.ToInt64(terminalId),
                SecureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(merchantId), Convert.ToInt64(terminalId))
            });
            if (merchant == null)
                return false;
            // SecureHash is left out before composing, because the hash cannot cover itself. The
            // remaining keys are composed with SecureHash.ComposeData, hashed with the
            // RC4-decrypted merchant key, and compared ignoring case.
            var values = outcome.Where(v => v.Key != "SecureHash").ToDictionary(v => v.Key, v => v.Value);
            return SecureHash.GenerateSecureHash(SecureHash.ComposeData(values), SOLRANEX.Security.RC4DataEncryption.DecryptData(merchant.MerchantSecureKey))
                .Equals(secureHash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Signs a receipt for the merchant callback. The hash covers terminal, merchant,
        /// transaction date, amount, currency and payment channel, plus the merchant reference for
        /// merchants on the version-two scheme, and uses the merchant's decrypted secure key. It
        /// returns null when the lookup fails or the key is empty, and callers store that null as
        /// the receipt's SecureHash.
        /// </summary>
        public string GetSecureKeyForCallBack(ReceiptModel model, string merchantId, string terminalId)
        {
            var hash = new Dictionary<string, string>();

            hash.Add(MwServerConstants.TerminalId, terminalId);
            hash.Add(MwServerConstants.MerchantId, merchantId);
            hash.Add(MwServerConstants.TxnDate, model.TxnDate);
            hash.Add(MwServerConstants.Amount, model.Amount);
            hash.Add(MwServerConstants.Currency, model.Currency);
            hash.Add(MwServerConstants.PaidThrough, model.PaidThrough);

            var secureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(merchantId), Convert.ToInt64(terminalId));
            FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
            {
                MerchantId = Convert.ToDecimal(merchantId),
                TerminalId = Convert.ToInt64(terminalId),
                SecureHash = secureHash
            };
            var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);
            if (responseFetchMerchantDetailsRes != null && !string.IsNullOrEmpty(responseFetchMerchantDetailsRes.MerchantSecureKey))
            {
                // Version two adds the merchant reference, so the merchant must verify with the
                // same field set or the hashes differ.
                if (responseFetchMerchantDetailsRes.IsLBAnonymousSecureHashVersionTwo)
                {
                    hash.Add(MwServerConstants.MerchantReference, model.MerchantReference);
                }
                return SecureHash.GenerateSecureHash(SecureHash.ComposeData(hash), SOLRANEX.Security.RC4DataEncryption.DecryptData(responseFetchMerchantDetailsRes.MerchantSecureKey));

            }
            else
                return null;
        }

        /// <summary>
        /// Registers pay on delivery for an existing order (Id above 0), or creates a new order for
        /// it, and then returns a receipt. The same model serves both paths; the new-order path
        /// copies the returned OrderId into Id so the receipt refers to it.
        /// </summary>
        [HttpPost]
        public ActionResult PayOnDelivery(PayOnDeliveryModel model)
        {
            if (model.Id > 0)
            {
                var request = new PayOnDeliveryServiceRequest
                {
                    OrderId = model.Id.ToString(),
                    PreferredDate = model.PreferredDate.ToString("yyyyMMddHHmm"),
                    PayerName = model.CustomerName,
                    PayerAddress = model.Address,
                    MerchantId = model.MerchantID.ToString("0"),
                    TerminalId = model.TerminalID,
                    NotificationValue = model.MobileNumber,
                    BillerReferenceNumber = model.BillerReferenceNumber,
                    CallbackUrl = model.CallbackUrl,
                    Currency = model.Currency
                };
                CubeCommunicator.GenerateRequestSecureHash(request, null);
                PayOnDeliveryServiceResponse res = CubeCommunicator.Instance.Send<PayOnDeliveryServiceRequest, PayOnDeliveryServiceResponse>(request, CubeCommunicatorActions.PayOnDelivery, RequestLanguage.ToString());
                if (res == null || !res.Success)
                {
                    ModelState.AddModelError("", Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                    return PartialView("_PayOnDelivery", model);
                }
            }
            else
            {
                var request = new InitiateOrderRequest
                {
                    Amount = model.Amount,
                    PreferredDate = model.PreferredDate.ToString("yyyyMMddHHmm"),
                    PayerName = model.CustomerName,
                    PayerAddress = model.Address,
                    NotificationMethod = NotificationMethod.Mobile,
                    NotificationValue = model.MobileNumber,
                    MerchantId = model.MerchantID.ToString("0"),
                    TerminalId = model.TerminalID,
                    OrderPaymentStatus = OrderPaymentStatus.NA,
                    BillerRefNumber = model.BillerReferenceNumber,
                    CallbackUrl = model.CallbackUrl,
                    Currency = model.Currency
                };
                CubeCommunicator.GenerateRequestSecureHash(request, null);
                InitiateOrderResponse res = CubeCommunicator.Instance.Send<InitiateOrderRequest, InitiateOrderResponse>(request, CubeCommunicatorActions.InitiateOrder, RequestLanguage.ToString());
                if (res == null || !res.Success)
                {
                    ModelState.AddModelError("", Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                    return PartialView("_PayOnDelivery", model);
                }
                model.Id = res.OrderId;
            }

            // The receipt uses the order id for both reference and system reference, leaves the
            // network reference empty and names PayOnDelivery as the channel, which also enters
            // the callback hash.
            var receiptModel = new ReceiptModel
            {
                IsCard = false,
                ReferenceNumber = model.Id.ToString(),
                CallBackURL = model.CallbackUrl,
                TxnDate = DateTime.Now.ToString("yyMMddHHmmss"),
                SystemReference = model.Id.ToString(),
                NetworkReference = string.Empty,
                MerchantReference = model.BillerReferenceNumber,
                Amount = model.Amount.ToString(),
                Currency = model.Currency.ToString(),
                PaidThrough = "PayOnDelivery",
                PayerAccount = string.Empty,
                PayerName = model.CustomerName,
                ProviderSchemeName = string.Empty,
                TerminalId = model.TerminalID,
                MerchantId = model.MerchantID.ToString("0")
            };
            SetReceiptFormattedAmount(receiptModel);
            receiptModel.SecureHash = GetSecureKeyForCallBack(receiptModel, model.MerchantID.ToString("0"), model.TerminalID);
            return PartialView("_Receipt", receiptModel);
        }

        /// <summary>
        /// Landing point for the 3-D Secure return. Each query parameter is copied into a sorted
        /// list, serialized to JSON and handed to the _Check3DSecure partial, in the shape
        /// DorreNoCard reads from VPCData.
        /// </summary>
        public ActionResult Check3DSecure()
        {
            Check3DSecureModel model = new Check3DSecureModel();
            SortedList<string, string> queryString = new SortedList<string, string>();

            foreach (var item in Request.QueryString)
            {
                var value = Request.QueryString[item.ToString()];
                // A blank MerchantReference is left out entirely, while other keys are kept even
                // when empty.
                if (item.ToString() == "MerchantReference")
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        queryString.Add(item.ToString(), value);
                    }
                }
                else if (value.Contains(","))
                {
                    var values = value.Split(',');
                    queryString.Add(item.ToString(), values[0]);
                }
                else
                {
                    queryString.Add(item.ToString(), Request.QueryString[item.ToString()]);
                }
            }

            model.ThreeDsResponse = JsonConvert.SerializeObject(queryString);

            // The Samsung Pay error flag needs IsSamsungPay equal to the exact text True and
            // Success equal to the exact text False.
            model.ErrorSamsungPay = queryString != null && queryString.Any(s => s.Key == "IsSamsungPay") &&
                queryString.First(s => s.Key == "IsSamsungPay").Value == bool.TrueString &&
                    queryString.Any(s => s.Key == "Success") && queryString.First(s => s.Key == "Success").Value == bool.FalseString;

            var res = PartialView("_Check3DSecure", model);

            return res;
        }

        /// <summary>
        /// Sends a mobile-pay OTP and returns the backend answer as JSON. Without a POID, a
        /// merchant name, a positive amount and a non-zero currency are required instead. Missing
        /// input or an exception returns null, which MVC sends as an empty response.
        /// </summary>
        [HttpPost]
        public ActionResult SendOTP(string pOID, string MID, string TID, string mobileNumber, string merchantName, int currency, decimal amount)
        {
            if (string.IsNullOrWhiteSpace(mobileNumber))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(pOID))
            {
                if (string.IsNullOrWhiteSpace(merchantName) || amount <= 0 || currency == 0)
                {
                    return null;
                }
            }
            try
            {
                SendMobilePayOtpRequest req = new SendMobilePayOtpRequest
                {
                    POID = pOID,
                    MobileNumber = mobileNumber,
                    MerchantName = merchantName,
                    Currency = currency,
                    Amount = amount,
                    MerchantId = MID,
                    TerminalId = TID
                };
                CubeCommunicator.GenerateRequestSecureHash(req, null);
                // A null backend answer is replaced by a failure carrying the cannot-connect
                // message, so the client still receives Success and Message.
                SendMobilePayOtpResponse res = CubeCommunicator.Instance.Send<SendMobilePayOtpRequest, SendMobilePayOtpResponse>(
                    req, CubeCommunicatorActions.SendMobilePayOTP, RequestLanguage.ToString()) ?? new SendMobilePayOtpResponse
                    {
                        Success = false,
                        Message = Resources.LightBox.Can_tConnectToService
                    };
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Checks a mobile-pay OTP. Mobile number and code are required, and without a POID a
        /// non-zero NotificationId must identify the OTP instead; missing input or an exception
        /// returns an empty response.
        /// </summary>
        [HttpPost]
        public ActionResult CheckOTP(string pOID, string MID, string TID, string mobileNumber, string oTP, long NotificationId)
        {
            if (string.IsNullOrWhiteSpace(mobileNumber) || string.IsNullOrWhiteSpace(oTP))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(pOID))
            {
                if (NotificationId == 0)
                    return null;
            }
            try
            {
                CheckMobilePayOtpRequest req = new CheckMobilePayOtpRequest
                {
                    TerminalId = TID,
                    MerchantId = MID,
                    POID = pOID,
                    MobileNumber = mobileNumber,
                    OTP = oTP,
                    NotificationId = NotificationId
                };
                CubeCommunicator.GenerateRequestSecureHash(req, null);
                CheckMobilePayOtpResponse res = CubeCommunicator.Instance.Send<CheckMobilePayOtpRequest, CheckMobilePayOtpResponse>(
                   req, CubeCommunicatorActions.CheckMobilePayOTP, RequestLanguage.ToString()) ?? new CheckMobilePayOtpResponse
                   {
                       Success = false,
                       Message = Resources.LightBox.Can_tConnectToService
                   };
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks whether a QR or wallet transaction has been paid. An unpaid or failed lookup
        /// returns the status flags and the backend reason. A paid one confirms the order with the
        /// backend, builds a signed receipt and returns it with the flags as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult CheckTxnStatus(int txnId, string MID, string TID, string orderId, int sourcePayementMethod, string MoMoPayR2PRef = null)
        {
            bool isPaid = false;
            bool isTahweelPaid = false;
            bool isMPaid = false;
            bool isMoMoPayPaid = false;

            var externalTxnId = string.Empty;
            long cubeTxnId = 0;

            var isReachedMaxNumOfPayment = false;
            var alreadyPaid = false;
            var cancelled = false;

            var message = string.Empty;

            CheckTxnStatusRequest req = new CheckTxnStatusRequest { TxnId = txnId, TerminalId = TID, MerchantId = MID, MoMoPayR2PRef = MoMoPayR2PRef };
            CubeCommunicator.GenerateRequestSecureHash(req, null);
            CheckTxnStatusResponse res = CubeCommunicator.Instance.Send<CheckTxnStatusRequest, CheckTxnStatusResponse>(req, CubeCommunicatorActions.CheckTxnStatus, RequestLanguage.ToString());

            // Cancelled, already-paid and max-payments flags are taken only from a successful
            // response.
            if (res != null && res.Success)
            {
                if (res.IsCancelled)
                {
                    cancelled = true;
                }
                if (res.IsAlreadyPaid)
                {
                    alreadyPaid = true;
                }
                if (res.IsReachedMaxNumOfPayment)
                {
                    isReachedMaxNumOfPayment = true;
                }
            }

            // message carries the backend Reason whenever a response exists, including a
            // successful lookup that is simply not paid yet.
            if (res == null || !res.Success || !res.IsPaid)
            {
                if (res != null)
                    message = res.Reason;
                return Json(new
                {
                    result = isPaid,
                    externalTxnId,
                    cubeTxnId,
                    isMVisaPaid = isMPaid,
                    isTahweelPaid,
                    isReachedMaxNumOfPayment,
                    alreadyPaid,
                    cancelled,
                    message
                });
            }
            isPaid = true;
            isTahweelPaid = res.IsTahweelPaid;
            isMPaid = res.IsMVisaPaid;
            isMoMoPayPaid = res.IsMoMoPayPaid;
            cubeTxnId = res.CubeTxnId;
            // Tahweel references longer than six characters are cut to their last six behind an
            // ellipsis, so ABC1234567 becomes ...234567; mVisa keeps the full value.
            if (isTahweelPaid && !string.IsNullOrWhiteSpace(res.ExternalTxnId))
                externalTxnId = res.ExternalTxnId.Length > 6 ? string.Format("...{0}", res.ExternalTxnId.Substring(res.ExternalTxnId.Length - 6)) : res.ExternalTxnId;
            if (isMPaid)
                externalTxnId = res.ExternalTxnId;
            string paymentRefNumber = string.Empty;
            // The payment reference is the wallet's external id for Tahweel, mVisa or MoMo, and
            // the numeric txnId otherwise. The single | evaluates all three flags, which has no
            // side effects here.
            if (isTahweelPaid | isMPaid | isMoMoPayPaid)
                paymentRefNumber = res.ExternalTxnId;
            else
                paymentRefNumber = txnId.ToString();
            #region Confirm POID
            // The source is the posted integer cast to BraroNiaSource, and its name text is what
            // gets sent; a value with no enum member turns into its digits.
            var confirmPaymentRequest = new ConfirmPaymentOrderRequest()
            {
                PaymentRefNumber = paymentRefNumber,
                OrderId = orderId,
                BraroNiaTxnSource = ((BraroNiaSource)sourcePayementMethod).ToString(),
                TerminalId = TID,
                MerchantId = MID,
                PayerName = res.PayerName
            };
            // The order id is forced into the confirmation hash, the same way POID is forced into
            // order-detail lookups.
            var toBeChecked = new Dictionary<string, string> { { MwServerConstants.OrderId, confirmPaymentRequest.OrderId } };
            CubeCommunicator.GenerateRequestSecureHash(confirmPaymentRequest, toBeChecked);
            CubeCommunicator.Instance.Send<ConfirmPaymentOrderRequest, ConfirmPaymentOrderResponse>(confirmPaymentRequest, CubeCommunicatorActions.ConfirmPaymentOrder, RequestLanguage.ToString());

            #endregion
            // Currency is the fixed literal shown rather than a value from the response, and the
            // amount is the response's AmountTrxn as text.
            var receiptModel = new ReceiptModel
            {
                ReferenceNumber = cubeTxnId.ToString(),
                ExternalTxnId = externalTxnId,
                IsMVisaPaid = isMPaid,
                IsTahweelPaid = isTahweelPaid,
                IsMoMoPayPaid = isMoMoPayPaid,
                TxnDate = res.TxnDate,
                SystemReference = res.SystemReference.ToString(),
                NetworkReference = res.NetworkReference,
                MerchantReference = res.MerchantReference,
                Amount = res.AmountTrxn.ToString(),
                Currency = "818",
                PaidThrough = res.PaidThrough,
                PayerAccount = res.Payer,
                PayerName = res.PayerName,
                ProviderSchemeName = res.Scheme,
                TerminalId = TID,
                MerchantId = MID,
            };
            receiptModel.SecureHash = GetSecureKeyForCallBack(receiptModel, MID, TID);

            return Json(new
            {
                result = isPaid,
                POID = confirmPaymentRequest.OrderId,
                receiptModel = receiptModel,
                isReachedMaxNumOfPayment,
                cancelled,
                alreadyPaid
            });
        }

        /// <summary>
        /// Renders a receipt posted back as a model, after filling the formatted amount where the
        /// environment uses one.
        /// </summary>
        public ActionResult TxnReceipt(ReceiptModel receiptModel)
        {
            SetReceiptFormattedAmount(receiptModel);
            return PartialView("_Receipt", receiptModel);
        }

        /// <summary>
        /// Only in the IXNETRO environment, the receipt Amount, held in minor units, is divided by
        /// 10 to the currency's decimal places and joined with the currency description. For
        /// example, 12345 with two places gives 123.45 followed by the description. The receipt
        /// Currency must be an integer currency id for int.Parse.
        /// </summary>
        private void SetReceiptFormattedAmount(ReceiptModel receiptModel)
        {
            if (PayInterface.Resources.Portal.Environment.ToLower() == "IXNETRO".ToLower())
            {
                var currency = PayInterface.Extentions.CacheManager.CurrencyList.FirstOrDefault(x => x.Id == int.Parse(receiptModel.Currency));
                var Amount = ConvertFromPiaster(Convert.ToDecimal(receiptModel.Amount), currency.DecimalPlace);
                receiptModel.FormattedAmountWithCurrency = Amount.ToString() + " " + currency.Describtion;
            }
        }

        /// <summary>
        /// These three actions only render fixed partials, whose names match the
        /// isReachedMaxNumOfPayment, alreadyPaid and cancelled flags returned by the status checks.
        /// </summary>
        public ActionResult ReachedMaxNumOfPayment()
        {
            return PartialView("_ReachedMaxNumOfPayment");
        }

        public ActionResult AlreadyPaid()
        {
            return PartialView("_AlreadyPaid");
        }

        public ActionResult Cancelled()
        {
            return PartialView("_Cancelled");
        }



        /// <summary>
        /// Binds the MoMo order status from the request and renders it unchanged.
        /// </summary>
        public ActionResult MomoOrderStatus(MomoPayOrderStatusModel model)
        {
            return PartialView("_MomoOrderStatus", model);
        }

        /// <summary>
        /// Entry point for the embedded checkout, marked AllowCrossSiteJson. Without OrderID, it
        /// builds an ad hoc payment from the query amount after checking the terminal, an optional
        /// anonymous secure hash, the invoice fee, the calling domain and an optional expiry. With
        /// OrderID, it loads the stored order much as Index does. Each refusal returns the Index
        /// view with a null or flag-only model.
        /// </summary>
        [AllowCrossSiteJson]
        public ActionResult LightboxHostedCheckout(string MID, string TID, string OrderID, string MerchantReference, int? paymentMethodFromLightBox = null
            , decimal? amount = null, bool hideCloseButton = false, string returnUrl = "", string secureHashAnonymous = "", string trxDateTime = "",
            AdditionalCustomerDataReq additionalCustomerDataReq = null, LightBoxColorConfig lightBoxColorConfig = null, string ExpirationDateTime = "",
            string invoiceNo = null, string invoiceServicesStr = null, decimal? feeAmount = null, string momoPaySubMerchantsDataStr = null, string SKU = "",
            string ProductType = "", string ProductName = "", string CustomRegister = "", decimal momoPayCommissionAmount = 0, decimal momoPayLogisticFees = 0, decimal momoPayDiscounts = 0, string customerlang = null)
        {
            // The culture is set from customerlang before anything is fetched or rendered.
            if (!string.IsNullOrWhiteSpace(customerlang))
            {
                SetCulture(GetINVLang(customerlang));
            }
            // The lightbox flag is forced on here, whereas Index takes it from the query.
            TempData["IsLightBox"] = true;
            TempData["HideCloseButton"] = hideCloseButton;

            if (ConfigurationManager.AppSettings["IsUseSignalR"] == null || !Convert.ToBoolean(ConfigurationManager.AppSettings["IsUseSignalR"]))
                ViewBag.IsUseSignalR = false;
            else
                ViewBag.IsUseSignalR = true;

            // Dynamic QR means the consumer enters the amount, so a missing amount is allowed and
            // the mVisa and Tahweel QR options are turned off further down.
            bool IsDynamicQr = (additionalCustomerDataReq != null && additionalCustomerDataReq.ConsumerEnterAmount == true);

            if (string.IsNullOrEmpty(MID) || string.IsNullOrEmpty(TID))
                return View("Index", null);
            if (string.IsNullOrEmpty(OrderID))
            {
                // A fixed-amount checkout needs a positive amount; dynamic QR skips this check.
                if (!IsDynamicQr && (!amount.HasValue || amount.Value <= 0))
                    return View("Index", null);
                PaymentMethod? dorreNo = null;
                if (paymentMethodFromLightBox != null)
                    dorreNo = (PaymentMethod)paymentMethodFromLightBox.Value;

                List<MomoPaySubMerchantData> momoPaySubMerchantsData = null;
                // Malformed sub-merchant JSON ends the checkout with the empty page instead of
                // throwing.
                try
                {
                    if (!string.IsNullOrWhiteSpace(momoPaySubMerchantsDataStr))
                    {
                        momoPaySubMerchantsData = JsonConvert.DeserializeObject<List<MomoPaySubMerchantData>>(momoPaySubMerchantsDataStr);
                    }
                }
                catch (Exception)
                {
                    return View("Index", null);
                }
                // The amount is sent as text, 0 when absent, together with the MoMo commission,
                // logistic-fee and discount totals and the optional sub-merchant list; the payment
                // method is null unless the lightbox chose one.
                CheckPaymentMethodRequest req = new CheckPaymentMethodRequest()
                {
                    MerchantId = MID,
                    TerminalId = TID,
                    Amount = amount.GetValueOrDefault().ToString(),
                    TotalCommissionAmount= momoPayCommissionAmount,
                    TotalLogisticFees = momoPayLogisticFees,
                    TotalDiscounts = momoPayDiscounts,
                    PaymentMethod = dorreNo,
                    MomoPaySubMerchantsData = momoPaySubMerchantsData == null ? null : new MomoPaySubMerchantsData
                    {
                        SubMerchantsData = momoPaySubMerchantsData
                    }
                };

                CubeCommunicator.GenerateRequestSecureHash(req, null);


                CheckPaymentMethodResponse response = CubeCommunicator.Instance.Send<CheckPaymentMethodRequest, CheckPaymentMethodResponse>
                    (req, CubeCommunicatorActions.CheckPaymentMethod, RequestLanguage.ToString());

                // A points-amount problem is reported only on an unsuccessful response; any other
                // failure shows the empty page.
                if (response != null && !response.Success && response.InvalidPtsAmount)
                {
                    var result = new OrderDetailsModel();
                    result.InvalidPtsAmount = true;
                    return View("Index", result);
                }

                else if (response == null || !response.Success)
                    return View("Index", null);

                // The currency is the merchant's configured currency id when the response has one,
                // otherwise the cache entry whose description equals INVConstants.DefaultCurrency.
                CubeCurrency defaultCurrency = null;
                if (!string.IsNullOrWhiteSpace(response.MerchantCurrency))
                    defaultCurrency = PayInterface.Extentions.CacheManager.CurrencyList.FirstOrDefault(s => s.Id == Convert.ToInt32(response.MerchantCurrency));

                if (defaultCurrency == null)
                    defaultCurrency = PayInterface.Extentions.CacheManager.CurrencyList.FirstOrDefault(s => s.Describtion == INVConstants.DefaultCurrency);


                int defaultCurrencyDecimalPlace = GetDecimalPlace((int)defaultCurrency.Id, MID, TID);


                // Merchants on either anonymous secure-hash scheme must send a hash, which the
                // backend checks against the amount in minor units, the transaction date and the
                // merchant reference. For example, 150.75 with two places is sent as 15075. A
                // failed check ends the checkout.
                if (response.IsAnonymousSecureHash || response.IsAnonymousSecureHashVersionTwo)
                {
                    var validateSecureHashReq = new LBAnonymousSecureHashRequest()
                    {
                        TerminalId = req.TerminalId,
                        MerchantId = req.MerchantId,
                        SecureHashAnonymous = secureHashAnonymous,
                        Amount = Convert.ToInt32(ConvertToPiaster(amount, defaultCurrencyDecimalPlace)),
                        TransactionDateAnonymous = trxDateTime,
                        MerchantReference = MerchantReference,
                    };
                    CubeCommunicator.GenerateRequestSecureHash(validateSecureHashReq, null);
                    var validateSecureHashRes = CubeCommunicator.Instance.Send<LBAnonymousSecureHashRequest,
                        LBAnonymousSecureHashResponse>(validateSecureHashReq, CubeCommunicatorActions.AnonymousSecureHashOperations, RequestLanguage.ToString());
                    if (!validateSecureHashRes.Success)
                    {
                        return View("Index", null);
                    }
                }
                // An inactive merchant or terminal gets a flag-only model, checked only after the
                // secure hash.
                if (response.IsMerchantOrTerminalInactive)
                {
                    var result = new OrderDetailsModel();
                    result.IsMerchantOrTerminalInactive = true;
                    return View("Index", result);
                }

                // The same fee rule as in DorreNoCard applies, 3% rounded to two places plus 2, so
                // an amount of 200 needs a fee of 8; it is checked here before the page and again
                // on payment.
                if (!string.IsNullOrWhiteSpace(invoiceNo) || !string.IsNullOrWhiteSpace(invoiceServicesStr))
                {
                    // Check Fee
                    if (amount < 0 || feeAmount == null || feeAmount.GetValueOrDefault() <= 0 || System.Math.Round(amount.GetValueOrDefault() * 3 / 100, 2) + 2 != feeAmount.GetValueOrDefault())
                    {
                        return View("Index", null);
                    }
                }

                // The request is refused only when all of these hold: a merchant domain list is
                // set and is not *, a referrer exists, the referrer host is not in the list, and
                // the referrer does not share scheme, host and port with this page. Requests
                // without a referrer pass.
                if (Request.Url != null && !string.IsNullOrWhiteSpace(response.Domain) && response.Domain.Trim().ToLower() != "*" &&
                    Request.UrlReferrer != null && !ValidateMerchantDomain(Request.UrlReferrer.Host, response.Domain) &&
                    !IsMatchedURL(Request.Url, Request.UrlReferrer))
                {
                    var result = new OrderDetailsModel();
                    result.InvalidDomainRequest = true;
                    return View("Index", result);
                }

                // The request for the model keeps only what the payment-method check returned plus
                // the query's amount, ids and merchant reference; a missing amount becomes 0.
                var newreq = new GetOrderDetailsModelWithoutOrderIdReq()
                {
                    Amount = amount.HasValue ? amount.Value : 0,
                    PaymentMethod = (PaymentMethod)response.PaymentMethod,
                    MerchantName = response.MerchantName,
                    TerminalPublicKey = response.TerminalPublicKey,
                    MerchantId = MID,
                    TerminalId = TID,
                    Is3DS = response.Is3DS,
                    MerchantReference = MerchantReference,
                    IsPayOnDelivery = response.IsPayOnDelivery
                };
                newreq.Currency = (int)defaultCurrency.Id;


                if (!string.IsNullOrWhiteSpace(ExpirationDateTime))
                {
                    DateTime endDate;
                    if (DateTime.TryParseExact(ExpirationDateTime, "yyyyMMddHHmmss", CultureInfo.CreateSpecificCulture("en-us"), DateTimeStyles.None, out endDate))
                    {
                        TimeSpan t = endDate - DateTime.Now;
                        // Remaining time is counted in whole minutes, and seconds are dropped; 1
                        // day, 2 hours, 5 minutes and 30 seconds give 1565. Zero or fewer minutes
                        // shows the expired page; otherwise the count becomes the QR validity
                        // text.
                        int minutes = t.Days * 24 * 60 + t.Hours * 60 + t.Minutes;
                        if (minutes <= 0)
                        {
                            return View("Index", new OrderDetailsModel()
                            {
                                IsExpired = true,
                                MerchantName = newreq.MerchantName,
                                FormatedAmount = string.Format("{0} {1:N" + defaultCurrencyDecimalPlace.ToString() + "}", GetCurrencyLang(newreq.Currency.Value), newreq.Amount)
                            });
                        }
                        newreq.Validity = minutes.ToString();
                    }
                    else
                    {
                        // An ExpirationDateTime that does not parse as yyyyMMddHHmmss is treated
                        // as already expired.
                        return View("Index", new OrderDetailsModel()
                        {
                            IsExpired = true,
                            MerchantName = newreq.MerchantName,
                            FormatedAmount = string.Format("{0} {1:N" + defaultCurrencyDecimalPlace.ToString() + "}", GetCurrencyLang(newreq.Currency.Value), newreq.Amount)
                        });
                    }
                }
                // The model gets a card form when the method is None or Both or the terminal is
                // MoMo, and a QR code when the method is Wallet or Both.
                var model = GetOrderDetailsModelWithoutOrderId(newreq, returnUrl, response.IsMoMoPay);

                model.IsmVisa = !IsDynamicQr && response.IsmVisa;
                model.IsTahweel = !IsDynamicQr && response.IsTahweel;

                model.IsMoMoPay = response.IsMoMoPay;
                // DefaultPaymentMethod is set only for MoMo terminals when the lightbox named a
                // method.
                if (model.IsMoMoPay && paymentMethodFromLightBox.HasValue)
                {
                    model.DefaultPaymentMethod = (PaymentMethod)paymentMethodFromLightBox.Value;
                }
                // The link expiry is copied to the card form, so DorreNoCard can refuse payment
                // after it passes.
                model.CardModel.ExpiryDateTime = ExpirationDateTime;
                model.MerchantBankLogo = response.MerchantBankLogo;
                model.MerchantBankLightBoxLogo = response.MerchantBankLightBoxLogo;

                // Invoice, fee and MoMo data are copied onto the card form, because DorreNoCard
                // re-checks the fee and forwards these fields from the posted card model.
                model.InvoiceNo = invoiceNo;
                model.InvoiceServicesStr = invoiceServicesStr;
                model.FeeAmount = feeAmount;
                if (model.CardModel != null)
                {
                    model.CardModel.InvoiceNo = invoiceNo;
                    model.CardModel.InvoiceServicesStr = invoiceServicesStr;
                    model.CardModel.FeeAmount = feeAmount;
                    model.CardModel.MomoPaySubMerchantsDataStr = momoPaySubMerchantsDataStr;
                    model.CardModel.SKU = SKU;
                    model.CardModel.ProductName = ProductName;
                    model.CardModel.ProductType = ProductType;
                    model.CardModel.CustomRegister = CustomRegister;
                    model.CardModel.MomoPayCommissionAmount = momoPayCommissionAmount;
                }
                // A missing fee is shown as 0. When amount is absent, amount plus fee is null and
                // the number part of the total formats as empty text.
                model.FormatedFeeAmount = string.Format("{0} {1:N" + defaultCurrencyDecimalPlace.ToString() + "}", GetCurrencyLang(newreq.Currency.Value), feeAmount.GetValueOrDefault());
                model.FormatedTotalAmountWithFees = string.Format("{0} {1:N" + defaultCurrencyDecimalPlace.ToString() + "}", GetCurrencyLang(newreq.Currency.Value), amount + feeAmount.GetValueOrDefault());
                model.CardModel.FormatedTotalAmountWithFees = model.FormatedTotalAmountWithFees;
                // The card form gets the merchant reference from the query, which
                // GetOrderDetailsModelWithoutOrderId stored as MerchantReferenceNumber.
                model.CardModel.MerchantReference = model.MerchantReferenceNumber;

                // Customer data from the merchant fills email and mobile and is also serialized to
                // JSON on the card form; DorreNoCard parses that JSON back into
                // AdditionalCustomerData.
                if (additionalCustomerDataReq != null)
                {
                    if (model.CardModel != null)
                    {
                        model.CardModel.email = additionalCustomerDataReq.CustomerEmail;
                        model.CardModel.ShowEmail = additionalCustomerDataReq.ShowCustomerEmail;
                        model.CardModel.ShowMobile = additionalCustomerDataReq.ShowCustomerMobile;
                        model.CardModel.MobileNumber = additionalCustomerDataReq.CustomerMobile;
                        var additionalData = new AdditionalCustomerData()
                        {
                            AdditionalFees = additionalCustomerDataReq.AdditionalFees,
                            CurrencyTwo = additionalCustomerDataReq.CurrencyTwo,
                            CurrencyTwoValue = additionalCustomerDataReq.CurrencyTwoValue,
                            CustomerMobile = additionalCustomerDataReq.CustomerMobile,
                            MerchantCustomerId = additionalCustomerDataReq.MerchantCustomerId,
                            MessageCustomer = additionalCustomerDataReq.MessageCustomer,
                            TokenCustomerId = additionalCustomerDataReq.TokenCustomerId,
                            TokenCustomerSession = additionalCustomerDataReq.TokenCustomerSession
                        };
                        model.CardModel.AdditionalCustomerData = JsonConvert.SerializeObject(additionalData);
                        model.AdditionalCustomerDataReqObj = additionalCustomerDataReq;
                    }
                }
                // Merchant details are fetched for the query's merchant and terminal with the
                // terminal-secret hash.
                string secureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(MID), Convert.ToInt64(TID));
                FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
                {
                    MerchantId = Convert.ToDecimal(MID),
                    TerminalId = Convert.ToInt64(TID),
                    SecureHash = secureHash
                };
                var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);
                if (model.CardModel != null && responseFetchMerchantDetailsRes != null && responseFetchMerchantDetailsRes.BankConfiguration != null)
                {
                    model.CardModel.IsNPS = responseFetchMerchantDetailsRes.IsMeeza && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_NPS;
                    model.CardModel.IsDRAVOLIN = responseFetchMerchantDetailsRes.IsDRAVOLIN && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_DRAVOLIN;
                    model.CardModel.IsMiGS = responseFetchMerchantDetailsRes.IsMiGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.CardModel.IsMPGS = responseFetchMerchantDetailsRes.IsMPGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.CardModel.IsCyberSource = responseFetchMerchantDetailsRes.IsCyberSource && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.CardModel.IsEPG = responseFetchMerchantDetailsRes.IsEPG && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.LightBoxTopBarColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxTopBarColor;
                    model.LightBoxButtonPayColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxButtonPayColor;
                    model.IsAllowSamsungPay = CallSamsungPayServiceWithFillModel(model.CardModel.IsCyberSource && responseFetchMerchantDetailsRes.IsAllowSamsungPay, model);
                    model.CardModel.IsAllowDorreNoPoint = responseFetchMerchantDetailsRes.IsAllowDorreNoPoint;
                    model.CardModel.IsTokenized = responseFetchMerchantDetailsRes.IsTokenized;
                    // Saved cards are listed only for tokenized merchants, when both the customer
                    // token session and the customer id are given, and not for dynamic QR.
                    if (model.CardModel.IsTokenized &&
                        !string.IsNullOrWhiteSpace(additionalCustomerDataReq?.TokenCustomerSession) &&
                        !string.IsNullOrWhiteSpace(additionalCustomerDataReq?.TokenCustomerId) && !IsDynamicQr)
                    {

                        var checkCardBalancePointReq = new GetAllCardsForCustomerTokenReq()
                        {
                            SessionId = additionalCustomerDataReq.TokenCustomerSession,
                            CustomerId = additionalCustomerDataReq.TokenCustomerId,
                            MerchantId = MID,
                            TerminalId = TID,
                        };

                        // The amount goes as text, 0 when absent.
                        checkCardBalancePointReq.Amount = amount.GetValueOrDefault().ToString();

                        CubeCommunicator.GenerateRequestSecureHash(checkCardBalancePointReq, null);

                        var getAllCardsForCustomerTokenRes = CubeCommunicator.Instance.Send<GetAllCardsForCustomerTokenReq, GetAllCardsForCustomerTokenRes>
                            (checkCardBalancePointReq, CubeCommunicatorActions.GetAllCardsForCustomerToken, RequestLanguage.ToString());

                        // Saved cards become drop-down items with display name and card id,
                        // followed by a preselected New Card entry with value 0. The list is
                        // serialized to JSON for the view, and value 0 is what DorreNoCard treats
                        // as no saved card.
                        if (getAllCardsForCustomerTokenRes?.cardsLists?.Count() > 0)
                        {
                            List<SelectListItem> cardsSelectlist = new List<SelectListItem>();
                            getAllCardsForCustomerTokenRes.cardsLists.ForEach(s => cardsSelectlist.Add(new SelectListItem { Text = s.DisplayName, Value = s.CardId.ToString() }));
                            cardsSelectlist.Add(new SelectListItem { Selected = true, Text = "New Card", Value = "0" });
                            model.CardModel.TokenizedCardsStr = JsonConvert.SerializeObject(cardsSelectlist).ToString();
                        }
                    }
                    //according to config in case terminal is already apple pay enabled , terminal config will have enable apple pay in config.
                    if (responseFetchMerchantDetailsRes.BankConfiguration.IsApplePay && responseFetchMerchantDetailsRes.IsApplePay
                        && !string.IsNullOrWhiteSpace(responseFetchMerchantDetailsRes.ApplePayInternalMerchantIdentifier)
                        && !string.IsNullOrWhiteSpace(responseFetchMerchantDetailsRes.BankConfiguration.EncryptTo))
                    {
                        // Besides the bank and terminal switches and the internal identifier, this
                        // path also requires a non-blank EncryptTo before filling the Apple Pay
                        // fields.
                        model.IsApplePay = responseFetchMerchantDetailsRes.IsApplePay;
                        model.InternalMerchantIdentifier = responseFetchMerchantDetailsRes.ApplePayInternalMerchantIdentifier;
                        model.DomainName = responseFetchMerchantDetailsRes.BankConfiguration.DomainNames;
                        model.PartnerMerchantName = responseFetchMerchantDetailsRes.BankConfiguration.PartnerMerchantName;
                        model.EncryptTo = responseFetchMerchantDetailsRes.BankConfiguration.EncryptTo;
                    }
                    // Terms on the card form are skipped in the CYDAREL environment; elsewhere
                    // they are decrypted and HTML-decoded as in Index.
                    if (PayInterface.Resources.Portal.Environment.ToLower() != "CYDAREL".ToLower())
                    {
                        model.CardModel.TermsAndConditionsEnabled = responseFetchMerchantDetailsRes.TermsAndConditionsEnabled;
                        if (model.CardModel.TermsAndConditionsEnabled && !string.IsNullOrWhiteSpace(responseFetchMerchantDetailsRes.TermsAndConditions))
                        {
                            model.CardModel.TermsAndConditions = HttpUtility.HtmlDecode(SOLRANEX.Security.RC5DataEncryption.DecryptData(responseFetchMerchantDetailsRes.TermsAndConditions));
                        }
                    }
                    model.CardModel.AggregatorId = responseFetchMerchantDetailsRes.AggregatorId;
                }

                // Top bar and pay button colors are copied only when non-blank, leaving the new
                // config's values otherwise; the other colors and the logo are copied as given,
                // blanks included.
                if (lightBoxColorConfig != null)
                {

                    model.LightBoxColorConfig = new LightBoxColorConfig();
                    var topBarColor = lightBoxColorConfig.TopBarColor;
                    if (!string.IsNullOrWhiteSpace(topBarColor))
                    {
                        model.LightBoxColorConfig.TopBarColor = topBarColor;
                    }


                    var buttonPayColor = lightBoxColorConfig.ButtonPayColor;
                    if (!string.IsNullOrWhiteSpace(buttonPayColor))
                    {
                        model.LightBoxColorConfig.ButtonPayColor = buttonPayColor;
                    }
                    model.LightBoxColorConfig.BodyBackgroundColor = lightBoxColorConfig.BodyBackgroundColor;
                    model.LightBoxColorConfig.Textcolor = lightBoxColorConfig.Textcolor;
                    model.LightBoxColorConfig.LinkTextColor = lightBoxColorConfig.LinkTextColor;
                    model.LightBoxColorConfig.ScrollbarColor = lightBoxColorConfig.ScrollbarColor;
                    model.LightBoxColorConfig.ScrollbarBackgroundColor = lightBoxColorConfig.ScrollbarBackgroundColor;
                    model.LightBoxColorConfig.PaymentInfoBackgroundColor = lightBoxColorConfig.PaymentInfoBackgroundColor;
                    model.LightBoxColorConfig.PaymentInfoLineColor = lightBoxColorConfig.PaymentInfoLineColor;
                    model.LightBoxColorConfig.HeaderOrFooterLineColor = lightBoxColorConfig.HeaderOrFooterLineColor;
                    model.LightBoxColorConfig.CloseButtonColor = lightBoxColorConfig.CloseButtonColor;
                    model.LightBoxColorConfig.CloseButtonBackgroundColor = lightBoxColorConfig.CloseButtonBackgroundColor;
                    model.LightBoxColorConfig.LogoOne = lightBoxColorConfig.LogoOne;
                }

                if (model.CardModel != null && model.CardModel.IsNPS)
                    model.CardModel.ShowMizaLogo = true;
                if (model.CardModel != null && model.CardModel.IsDRAVOLIN)
                    model.CardModel.ShowDRAVOLINLogo = true;

                // Fingerprint data is prepared after all other card fields, using the same
                // merchant lookup.
                FillCyberSourceFingerPrintData(model.CardModel, responseFetchMerchantDetailsRes);

                return View("Index", model);
            }
            else
            {
                // The stored-order path passes the lightbox's chosen method along with the order
                // lookup.
                var orderDetailsInquiryRequest = new OrderDetailsInquiryRequest { MerchantId = MID, TerminalId = TID, POID = OrderID, VisitorDomain = Request.UserHostAddress, PaymentMethodFromLightBox = paymentMethodFromLightBox };
                var toBeChecked = new Dictionary<string, string> { { MwServerConstants.POID, orderDetailsInquiryRequest.POID } };
                CubeCommunicator.GenerateRequestSecureHash(orderDetailsInquiryRequest, toBeChecked);
                OrderDetailsInqResponse orderRes = CubeCommunicator.Instance.Send<OrderDetailsInquiryRequest, OrderDetailsInqResponse>(orderDetailsInquiryRequest, CubeCommunicatorActions.FetchOrderDetails, RequestLanguage.ToString());

                if (orderRes == null || !orderRes.Success)
                    return View("Index", null);
                else if (orderRes.OrderStatus == 3)
                {
                    // An order in status 3 answers with HTTP 201 and the empty page instead of the
                    // usual status.
                    Response.StatusCode = 201;
                    return View("Index", null);
                }
                else if (orderRes.IsPaid)
                {
                    // A paid order is shown as paid only to the merchant and terminal that own it;
                    // a mismatch gets the empty page.
                    if (orderRes.MerchantId != MID || orderRes.TerminalId != TID)
                        return View("Index", null);
                    var amountCurrencyCode = GetCurrencyLang(orderRes.Currency);
                    int decimalPlace = GetDecimalPlace(orderRes.Currency, MID, TID);
                    var amountStr = string.Format("{0} {1:N" + decimalPlace.ToString() + "}", amountCurrencyCode, orderRes.Amount);
                    return View("Index", new OrderDetailsModel { IsPaid = true, TerminalID = orderRes.TerminalId, MerchantID = orderRes.MerchantId, MerchantName = orderRes.MerchantName, OrderID = OrderID, FormatedAmount = amountStr, BillerRefNumber = orderRes.BillerRefNumber });
                }
                else if (orderRes.MerchantId != MID || orderRes.TerminalId != TID)
                    return View("Index", null);

                // A blank returnUrl is passed as null, so the order's own callback URL or null is
                // used.
                var model = GetOrderDetailsModel(orderRes, OrderID, !string.IsNullOrWhiteSpace(returnUrl) ? returnUrl : null, MerchantReference);
                // The hash is built from the order's ids while the request uses MID and TID; the
                // mismatch check above makes them equal.
                string secureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(orderRes.MerchantId), Convert.ToInt64(orderRes.TerminalId));
                FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
                {
                    MerchantId = Convert.ToDecimal(MID),
                    TerminalId = Convert.ToInt64(TID),
                    SecureHash = secureHash
                };
                var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);

                // Only card schemes, colors and Samsung Pay are set on this path; saved cards,
                // Apple Pay and card-form terms are handled only in the no-order branch.
                if (model.CardModel != null && responseFetchMerchantDetailsRes != null && responseFetchMerchantDetailsRes.BankConfiguration != null)
                {
                    model.CardModel.IsNPS = responseFetchMerchantDetailsRes.IsMeeza && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_NPS;
                    model.CardModel.IsDRAVOLIN = responseFetchMerchantDetailsRes.IsDRAVOLIN && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_DRAVOLIN;
                    model.CardModel.IsMiGS = responseFetchMerchantDetailsRes.IsMiGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.CardModel.IsMPGS = responseFetchMerchantDetailsRes.IsMPGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.CardModel.IsCyberSource = responseFetchMerchantDetailsRes.IsCyberSource && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.CardModel.IsEPG = responseFetchMerchantDetailsRes.IsEPG && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                    model.LightBoxTopBarColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxTopBarColor;
                    model.LightBoxButtonPayColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxButtonPayColor;
                    model.IsAllowSamsungPay = CallSamsungPayServiceWithFillModel(model.CardModel.IsCyberSource && responseFetchMerchantDetailsRes.IsAllowSamsungPay, model);
                }
                if (model.CardModel != null && model.CardModel.IsNPS)
                    model.CardModel.ShowMizaLogo = true;
                if (model.CardModel != null && model.CardModel.IsDRAVOLIN)
                    model.CardModel.ShowDRAVOLINLogo = true;

                FillCyberSourceFingerPrintData(model.CardModel, responseFetchMerchantDetailsRes);

                return View("Index", model);
            }

        }

        /// <summary>
        /// ValidateInput(false) lets the serialized model, which may contain markup characters,
        /// past ASP.NET request validation. The whole card model comes back as a JSON string and is
        /// rendered into the MoMo partial.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public PartialViewResult OpenMomoPay(string CardPaymentModelStr)
        {
            var model = JsonConvert.DeserializeObject<CardPaymentModel>(CardPaymentModelStr);
            return PartialView("_MomoPay", model);
        }

        [HttpPost]
        [ValidateInput(false)]
        public PartialViewResult RequestMomoPayment(string CardPaymentModelStr)
        {

            // Starts a MoMo request-to-pay for the posted mobile number. A null or unsuccessful
            // answer shows the failure partial with the backend message when there is one. On
            // success, the R2P reference is stored on the model, and CheckTxnStatus accepts it as
            // MoMoPayR2PRef.
            var model = JsonConvert.DeserializeObject<CardPaymentModel>(CardPaymentModelStr);

            model.IsMomoPay = true;
            //call request to pay service
            RequestToPayRequest req = new RequestToPayRequest
            {
                MobileNumber = model.MobileNumber,
                TerminalId = model.TerminalId,
                MerchantId = model.MerchantId,
                Amount = model.Amount.ToString(),
                Currency = model.Currency.ToString(),
                MomoPaySubMerchantsDataStr = model.MomoPaySubMerchantsDataStr,
                MerchantReference = model.MerchantReference
            };
            CubeCommunicator.GenerateRequestSecureHash(req, null);
            var res = CubeCommunicator.Instance.Send<RequestToPayRequest, RequestToPayResponse>(req, CubeCommunicatorActions.RequestToPay, RequestLanguage.ToString());
            if (res?.Success != true)
            {
                ModelState.AddModelError("", res?.Message ?? Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                return PartialView("_MTNpaymentFailure", model);
            }
            model.MoMoPayR2PRef = res.MoMoPayR2PRef;
            return PartialView("_waitingMomoPayment", model);
        }

        [HttpPost]
        [ValidateInput(false)]
        public PartialViewResult RetryPayment(string CardPaymentModelStr, bool isMoMoPay = false)
        {
            // Restores the card model from its JSON text and reopens either the MoMo partial,
            // marked IsMomoPay, or the card form.
            var model = JsonConvert.DeserializeObject<CardPaymentModel>(CardPaymentModelStr);

            if (isMoMoPay)
            {
                model.IsMomoPay = true;
                return PartialView("_MomoPay", model);
            }
            else
            {
                return PartialView("_CardPayment", model);
            }
        }

        private bool ValidateMerchantDomain(string requestHost, string merchantDomain)
        {
            if (string.IsNullOrWhiteSpace(merchantDomain))
                return true;

            requestHost = requestHost.Replace("www.", string.Empty);
            string[] domains = merchantDomain.Split(',');
            if (domains?.Length > 0)
            {
                foreach (string domain in domains)
                {
                    if (requestHost.Equals(domain.Replace("www.", string.Empty), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    else if (domain.Replace("www.", string.Empty).Contains("*") &&
                        !requestHost.Equals("localhost", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var requestHostSplit = requestHost.Split('.');
                        if (requestHost.Contains(requestHostSplit[1]))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Two URLs match only when scheme, host and port all agree, ignoring case; the same host
        /// on http port 80 and https port 443 does not match.
        /// </summary>
        private bool IsMatchedURL(Uri url, Uri urlReferrer)
        {
            if (urlReferrer == null || url == null)
                return false;

            if (string.Format("{0}://{1}:{2}", url.Scheme, url.Host, url.Port).
                Equals(string.Format("{0}://{1}:{2}", urlReferrer.Scheme, urlReferrer.Host, urlReferrer.Port), StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Initiates Samsung Pay only when asked to. It returns true only when the backend answers
        /// successfully with a 3-D Secure URL, which is stored on the model for the view.
        /// </summary>
        private bool CallSamsungPayServiceWithFillModel(bool isSamsungPay, OrderDetailsModel model)
        {
            if (!isSamsungPay)
            {
                return isSamsungPay;
            }

            // The amount goes in minor units of the model's currency, defaulting to two places.
            var decimalPlace = GetDecimalPlace(model.Currency, model.MerchantID, model.TerminalID);

            // OrderID carries the numeric OrderNo, which GetOrderDetailsModelWithoutOrderId does
            // not set, so the no-order checkout sends it as null.
            InitiateSamsungPayReq req = new InitiateSamsungPayReq
            {
                AmountTrxn = ConvertToPiaster(model.Amount, decimalPlace),
                CurrencyCodeTrxn = model.Currency.ToString(),
                OrderID = model.OrderNo,
                ReturnURL = Url.Action("Check3DSecure", null, null, Request.Url.Scheme),
                MerchantId = model.MerchantID,
                TerminalId = model.TerminalID
            };

            CubeCommunicator.GenerateRequestSecureHash(req, null);

            InitiateSamsungPayRes res = CubeCommunicator.Instance.Send<InitiateSamsungPayReq, InitiateSamsungPayRes>(req, CubeCommunicatorActions.InitiateSamsungPay, RequestLanguage.ToString());

            if (res == null || !res.Success || string.IsNullOrWhiteSpace(res.ThreeDSUrl))
            {
                return false;
            }
            model.ThreeDSUrl = res.ThreeDSUrl;
            return isSamsungPay;
        }
        /// <summary>
        /// Builds the page model for a checkout without a stored order from the payment-method
        /// check result. It adds a pay-on-delivery sub-model when enabled, a card form for None,
        /// Both or MoMo, and a QR code for Wallet or Both. The QR asks for both Tahweel and mVisa
        /// and carries the link validity in minutes.
        /// </summary>
        public OrderDetailsModel GetOrderDetailsModelWithoutOrderId(GetOrderDetailsModelWithoutOrderIdReq request, string returnUrl = null, bool isMOMO = false)
        {
            var model = new OrderDetailsModel
            {
                MerchantID = request.MerchantId,
                MerchantName = request.MerchantName,
                OrderID = null,
                TerminalID = request.TerminalId,
                MerchantReferenceNumber = request.MerchantReference,
            };

            var currencyCode = GetCurrencyLang(request.Currency.Value);
            int decimalPlace = GetDecimalPlace(request.Currency.Value, request.MerchantId, request.TerminalId);
            // A zero amount shows the currency followed by *** instead of a number, which is how
            // dynamic QR pages appear before the consumer enters an amount.
            model.FormatedAmount = request.Amount > 0 ? string.Format("{0} {1:N" + decimalPlace.ToString() + "}", currencyCode, request.Amount) : string.Format("{0} ***", currencyCode);
            model.Amount = request.Amount;
            model.Currency = request.Currency.Value;
            model.PaymentMethod = request.PaymentMethod.ToString();
            model.DorreNo = request.PaymentMethod;

            if (request.IsPayOnDelivery)
            {
                model.PayOnDeliveryModel = new PayOnDeliveryModel
                {
                    MerchantID = decimal.Parse(request.MerchantId),
                    BillerReferenceNumber = request.MerchantReference,
                    TerminalID = request.TerminalId,
                    Currency = request.Currency.Value
                };
            }

            // A blank card form is set first, so the model has one even when it is not replaced by
            // the full form below.
            model.CardModel = new CardPaymentModel();
            if (model.DorreNo == PayInterface.Enums.PaymentMethod.None || model.DorreNo == PayInterface.Enums.PaymentMethod.Both || isMOMO)
            {
                model.CardModel = new CardPaymentModel()
                {
                    Amount = request.Amount,
                    Currency = request.Currency.Value,
                    OrderID = null,
                    TerminalPublicKey = request.TerminalPublicKey,
                    CallBackURL = returnUrl,
                    MerchantId = model.MerchantID,
                    TerminalId = model.TerminalID,
                    MerchantName = model.MerchantName,
                    MerchantReference = request.MerchantReference,
                    
                };
                FillCardLookups(model.CardModel);
            }
            // Only Wallet and Both go on to QR generation; QRModel stays null otherwise.
            if (model.DorreNo != PayInterface.Enums.PaymentMethod.Wallet && model.DorreNo != PayInterface.Enums.PaymentMethod.Both)
                return model;
            model.QRModel = new QrPaymentModel();

            // Both QR types are requested with the expiry-derived Validity; there is no order id
            // or bill number.
            var qrRequest = new GenerateQrRequest
            {
                Amount = request.Amount,
                MerchantId = request.MerchantId,
                TerminalId = request.TerminalId,
                TahweelQR = true,
                mVisaQR = true,
                MerchantReference = request.MerchantReference,
                IsFromLightBox = true,
                Validity = request.Validity,
                Currency = request.Currency.ToString()
            };
            CubeCommunicator.GenerateRequestSecureHash(qrRequest, null);
            GenerateQrResponse res = CubeCommunicator.Instance.Send<GenerateQrRequest, GenerateQrResponse>(qrRequest, CubeCommunicatorActions.GenerateQR, RequestLanguage.ToString());

            // A failed QR call still returns the model, with an empty QRModel.
            if (res == null || !res.Success)
                return model;

            model.QRModel.QrData = res.ISOQR;
            model.QRModel.TxnId = res.TxnId;
            model.QRModel.OrderId = null;
            model.QRModel.CallBackUrl = returnUrl;
            // Unlike GetOrderDetailsModel, the QR model also carries merchant and terminal ids,
            // because there is no order to look them up from.
            model.QRModel.MerchantId = request.MerchantId;
            model.QRModel.TerminalId = request.TerminalId;
            if (string.IsNullOrWhiteSpace(model.QRModel.QrData) && res.InActiveMerchantOrTerminal)
            {
                model.QRModel.Message = Resources.LightBox.MerchantOrTerminalInactive.ToString();
            }
            if (!string.IsNullOrWhiteSpace(res.ISOQR))
            {
                var codeDescriptor = CodeDescriptor.Init(res.ISOQR);
                if (codeDescriptor != null && codeDescriptor.TryEncode())
                {
                    var stream = new MemoryStream();
                    codeDescriptor.Render(stream);

                    model.QRModel.QrImage = string.Format("data:image/png;base64,{0}", Convert.ToBase64String(stream.ToArray()));
                    stream.Flush();
                    stream.Dispose();
                }
            }
            return model;
        }

        /// <summary>
        /// Sends a request-to-pay for a displayed QR code to a value the payer typed. For an
        /// existing order, it first refuses failed lookups and paid orders. The value must be all
        /// digits, 9 or 11 long, and an 11-character value must start with 01; 123456789 and
        /// 01234567890 pass, while 12345678901 fails the prefix check.
        /// </summary>
        [HttpPost]
        public ActionResult RequestMoney(OrderDetailsModel qRPaymentModel)
        {
            if (!string.IsNullOrWhiteSpace(qRPaymentModel.OrderID))
            {
                var orderDetailsInquiryRequest = new OrderDetailsInquiryRequest { MerchantId = qRPaymentModel.MerchantID, TerminalId = qRPaymentModel.TerminalID, POID = qRPaymentModel.OrderID, VisitorDomain = Request.UserHostAddress };
                var toBeChecked = new Dictionary<string, string> { { MwServerConstants.POID, orderDetailsInquiryRequest.POID } };
                CubeCommunicator.GenerateRequestSecureHash(orderDetailsInquiryRequest, toBeChecked);
                OrderDetailsInqResponse orderRes = CubeCommunicator.Instance.Send<OrderDetailsInquiryRequest, OrderDetailsInqResponse>(orderDetailsInquiryRequest, CubeCommunicatorActions.FetchOrderDetails, RequestLanguage.ToString());
                if (orderRes == null || !orderRes.Success)
                {
                    return Json(new { success = false, message = Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder }, JsonRequestBehavior.AllowGet);
                }
                else if (orderRes.IsPaid)
                {
                    return Json(new { success = false, message = Resources.LightBox.OrderIsAlreadyPaid }, JsonRequestBehavior.AllowGet);
                }
            }
            var r2pValue = qRPaymentModel.QRModel.R2PValue;
            if (string.IsNullOrWhiteSpace(r2pValue))
            {
                return Json(new { success = false, message = Resources.LightBox.EmptyText }, JsonRequestBehavior.AllowGet);
            }
            else if (!long.TryParse(r2pValue, out long value))
            {
                return Json(new { success = false, message = Resources.LightBox.NumberValue }, JsonRequestBehavior.AllowGet);
            }
            else if (r2pValue.Length != 9 && r2pValue.Length != 11)
            {
                return Json(new { success = false, message = Resources.LightBox.CheckR2PValue }, JsonRequestBehavior.AllowGet);
            }
            else if (r2pValue.Length == 11 && !r2pValue.StartsWith("01"))
            {
                return Json(new { success = false, message = Resources.LightBox.CheckR2PMobileValue }, JsonRequestBehavior.AllowGet);

            }
            // The request ties the typed value to the QR's transaction id and payload, so the
            // backend can match it to the displayed code.
            var request = new RequestToPayRequest
            {
                TxnId = qRPaymentModel.QRModel.TxnId,
                MobileNumber = qRPaymentModel.QRModel.R2PValue,
                ISOQR = qRPaymentModel.QRModel.QrData,
                TerminalId = qRPaymentModel.TerminalID,
                MerchantId = qRPaymentModel.MerchantID,
                Amount = qRPaymentModel.Amount.ToString(),
                Currency = qRPaymentModel.Currency.ToString(),
            };
            CubeCommunicator.GenerateRequestSecureHash(request, null);
            // A null answer is replaced by a failure carrying the connection message.
            var res = CubeCommunicator.Instance.Send<RequestToPayRequest, RequestToPayResponse>(request, CubeCommunicatorActions.RequestToPay, RequestLanguage.ToString()) ?? new RequestToPayResponse { Success = false, Message = Resources.LightBox.FailedToConnectToPWMS };
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SendSMS(string SystemReference, string MobileNumber, string TerminalId, string MerchantId)
        {
            // Asks the backend to send a transaction-complete SMS for a system reference; a null
            // answer becomes a failure with the FailedSendSMS message.
            var request = new SendSmsRequest
            {
                TransactionId = SystemReference,
                MobileNumber = MobileNumber,
                TerminalId = TerminalId,
                MerchantId = MerchantId,
                NotificationData = new NotificationObject { NotificationType = (int)NotificationType.TxnComplete }
            };
            CubeCommunicator.GenerateRequestSecureHash(request, null);
            var res = CubeCommunicator.Instance.Send<SendSmsRequest, SendSmsResponse>(request, CubeCommunicatorActions.SendSms, RequestLanguage.ToString()) ?? new SendSmsResponse { Success = false, Message = Resources.LightBox.FailedSendSMS };
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Scales an amount to minor units and truncates toward zero through the long cast, so
        /// 12.345 with two places becomes 1234 and null becomes 0. Math.Pow returns a double, so
        /// the factor is converted to decimal first.
        /// </summary>
        private long ConvertToPiaster(decimal? amount, int decimalPlace)
        {
            return (long)(amount.GetValueOrDefault() * Convert.ToDecimal(Math.Pow(10, decimalPlace)));
        }

        /// <summary>
        /// Divides by the same factor without rounding, so 1234 with two places gives 12.34 and
        /// null gives 0.
        /// </summary>
        private decimal ConvertFromPiaster(decimal? amount, int decimalPlace)
        {
            return amount.GetValueOrDefault() / Convert.ToDecimal(Math.Pow(10, decimalPlace));
        }

        /// <summary>
        /// Returns the cached currency's decimal places, or 2 when the id is null, zero or
        /// negative, or not in the cache.
        /// </summary>
        private int GetDecimalPlace(int? currencyId, string merchantId, string terminalId)
        {
            int decimalPlace = 2;
            if (currencyId != null && currencyId > 0)
            {
                var currency = PayInterface.Extentions.CacheManager.CurrencyList.FirstOrDefault(s => s.Id == currencyId);
                if (currency != null)
                    decimalPlace = currency.DecimalPlace;
            }
            return decimalPlace;
        }

        /// <summary>
        /// Wipes card data and points flags so a form shown again does not echo the card number or
        /// CVV; the email is kept when it came from the script. ModelState.Clear makes the helpers
        /// render these blanks instead of the posted values, and it also drops earlier errors, so
        /// callers add their error after this call.
        /// </summary>
        private void ClearCardModel(CardPaymentModel model)
        {
            model.CardNumber = string.Empty;
            model.CVV = string.Empty;
            model.Expiration = string.Empty;
            model.NameOnCard = string.Empty;
            if (!model.EmailFromJS)
            {
                model.email = string.Empty;
            }
            model.VPCData = string.Empty;
            model.IsDorreNoPoint = false;
            model.WithoutCheckPoint = false;
            ModelState.Clear();
        }

        /// <summary>
        /// Fills the month and year drop-downs. Values are two-digit text and years show four
        /// digits, so DorreNoCard can join year and month into YYMM.
        /// </summary>
        private static void FillCardLookups(CardPaymentModel model)
        {
            model.ExMonthes = new List<SelectListItem>
            {
                new SelectListItem {Text = "Jan", Value = "01"},
                new SelectListItem {Text = "Feb", Value = "02"},
                new SelectListItem {Text = "Mar", Value = "03"},
                new SelectListItem {Text = "Apr", Value = "04"},
                new SelectListItem {Text = "May", Value = "05"},
                new SelectListItem {Text = "Jun", Value = "06"},
                new SelectListItem {Text = "Jul", Value = "07"},
                new SelectListItem {Text = "Aug", Value = "08"},
                new SelectListItem {Text = "Sep", Value = "09"},
                new SelectListItem {Text = "Oct", Value = "10"},
                new SelectListItem {Text = "Nov", Value = "11"},
                new SelectListItem {Text = "Dec", Value = "12"}
            };

            model.ExYears = new List<SelectListItem>
            {
                new SelectListItem {Text = "2017", Value = "17"},
                new SelectListItem {Text = "2018", Value = "18"},
                new SelectListItem {Text = "2019", Value = "19"},
                new SelectListItem {Text = "2020", Value = "20"},
                new SelectListItem {Text = "2021", Value = "21"},
                new SelectListItem {Text = "2022", Value = "22"},
                new SelectListItem {Text = "2023", Value = "23"},
                new SelectListItem {Text = "2024", Value = "24"},
                new SelectListItem {Text = "2025", Value = "25"},
                new SelectListItem {Text = "2026", Value = "26"},
                new SelectListItem {Text = "2027", Value = "27"},
                new SelectListItem {Text = "2028", Value = "28"},
                new SelectListItem {Text = "2029", Value = "29"}
            };
        }

        /// <summary>
        /// Builds the hash carried by FetchMerchantDetails requests from the terminal id and the
        /// merchant id formatted without decimals, so 1000 is hashed as 1000, signed with
        /// MwServerConstants.TerminalSecretKey. It does not use the merchant's own key, so it can
        /// be computed before that key is known.
        /// </summary>
        private string GenerateCubeRequestSecureHash(decimal merchantId, long terminalId)
        {
            var data = SecureHash.ComposeData(
                             new Dictionary<string, string> { { MwServerConstants.CardAcceptorTerminalID, terminalId.ToString() }
                                , { MwServerConstants.CardAcceptorIDcode, merchantId.ToString("0") } });

            return SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
        }

        /// <summary>
        /// Rebuilds the merchant callback URL from query parameters into ViewBag.Message for the
        /// view. Each value is URL-encoded but the base url is not, and parameters are joined with
        /// &amp;, so url is expected to carry its own query part already. Without a url no message
        /// is set.
        /// </summary>
        public ActionResult RedirectToMerchantURL()
        {
            var url = Request.QueryString["url"];
            var SystemReference = Request.QueryString["SystemReference"];
            var NetworkReference = Request.QueryString["NetworkReference"];
            var success = Request.QueryString["success"];
            var TxnDate = Request.QueryString["TxnDate"];
            var MerchantReference = Request.QueryString["MerchantReference"];
            var Amount = Request.QueryString["Amount"];
            var Currency = Request.QueryString["Currency"];
            var PaidThrough = Request.QueryString["PaidThrough"];
            var PayerAccount = Request.QueryString["PayerAccount"];
            var PayerName = Request.QueryString["PayerName"];
            var ProviderSchemeName = Request.QueryString["ProviderSchemeName"];
            var SecureHash = Request.QueryString["SecureHash"];

            if (!string.IsNullOrWhiteSpace(url))
                ViewBag.Message = url + "&SystemReference=" + HttpUtility.UrlEncode(SystemReference) + "&NetworkReference=" + HttpUtility.UrlEncode(NetworkReference) + "&success=" + HttpUtility.UrlEncode(success) + "&TxnDate=" + HttpUtility.UrlEncode(TxnDate) + "&MerchantReference=" + HttpUtility.UrlEncode(MerchantReference) + "&Amount=" + HttpUtility.UrlEncode(Amount)
                   + "&Currency=" + HttpUtility.UrlEncode(Currency) + "&PaidThrough=" + HttpUtility.UrlEncode(PaidThrough) + "&PayerAccount=" + HttpUtility.UrlEncode(PayerAccount) + "&PayerName=" + HttpUtility.UrlEncode(PayerName) + "&ProviderSchemeName=" + HttpUtility.UrlEncode(ProviderSchemeName) + "&SecureHash=" + HttpUtility.UrlEncode(SecureHash);
            return View();
        }

        /// <summary>
        /// Produces a signed error callback for merchants on the version-two scheme: terminal,
        /// merchant, local time, amount, merchant reference and error text, hashed with the
        /// decrypted merchant key. Other merchants, or a failed lookup, get an empty signature and
        /// date; success is true in both answers.
        /// </summary>
        [HttpPost]
        public ActionResult GetErrorCallback(string MID, string TID, string error, string MerchantReference, string amount)
        {
            var secureHash = GenerateCubeRequestSecureHash(Convert.ToDecimal(MID), Convert.ToInt64(TID));
            FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
            {
                MerchantId = Convert.ToDecimal(MID),
                TerminalId = Convert.ToInt64(TID),
                SecureHash = secureHash
            };
            var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);
            if (responseFetchMerchantDetailsRes != null && !string.IsNullOrEmpty(responseFetchMerchantDetailsRes.MerchantSecureKey)
                && responseFetchMerchantDetailsRes.IsLBAnonymousSecureHashVersionTwo
             )
            {
                // The signing time is local time as yyMMddHHmmss and is returned with the
                // signature so the merchant can rebuild the same hash.
                var TxnDate = DateTime.Now.ToString("yyMMddHHmmss");

                var hash = new Dictionary<string, string>();

                hash.Add(MwServerConstants.TerminalId, TID);
                hash.Add(MwServerConstants.MerchantId, MID);
                hash.Add(MwServerConstants.DateTimeLocalTrxn, TxnDate);
                hash.Add(MwServerConstants.Amount, amount);
                hash.Add(MwServerConstants.MerchantReference, MerchantReference);
                hash.Add(MwServerConstants.ErrorMessage, error);

                var signature = SecureHash.GenerateSecureHash(SecureHash.ComposeData(hash), SOLRANEX.Security.RC4DataEncryption.DecryptData(responseFetchMerchantDetailsRes.MerchantSecureKey));
                return Json(new { success = true, isAnonymousSecureHashVersionTwo = true, SecureHash = signature, TxnDate = TxnDate });
            }
            else
            {
                return Json(new { success = true, isAnonymousSecureHashVersionTwo = false, SecureHash = "", TxnDate = "" });
            }

        }

        /// <summary>
        /// Shows the invoice payment page. The invoice is fetched, the terminal's payment methods
        /// are checked, a card form is prepared for Both, and merchant details add schemes, colors,
        /// terms and fingerprint data. Not-found and paid invoices share the InvoiceError view,
        /// told apart by its flags.
        /// </summary>
        public ActionResult PayInvoice(PayInvoiceModel model)
        {
            InvoiceErrorViewModel result = new InvoiceErrorViewModel();

            if (model.isChangeLanguage)
                TempData["IsChangeLanguage"] = true;
            TempData["IsLightBox"] = model.isLightBox;

            // Invoice ids of zero or less are refused before any backend call.
            if(model.invcid <=  0)
            {
                result.IsNotFound = true;
                return View("InvoiceError", result);
            }

            // Add Request To Fetch Invoice Details
            var req = new GetLocalInvoiceReq
            {
                MerchantId = model.mid.ToString(),
                TerminalId = model.tid.ToString(),
                InvoiceId = model.invcid,
                BillerId = model.bid
            };
            // The invoice id is forced into the request hash, the same way POID is for orders.
            var toBeChecked = new Dictionary<string, string> { { MwServerConstants.InvoiceId, model.invcid.ToString() } };
            
            CubeCommunicator.GenerateRequestSecureHash(req, toBeChecked);
            var response = CubeCommunicator.Instance.Send<GetLocalInvoiceReq, GetLocalInvoiceRes>(req, CubeCommunicatorActions.GetLocalInvoice, RequestLanguage.ToString());
            if (response == null || !response.Success)
            {
                result.IsNotFound = true;
                return View("InvoiceError", result);
            }

            if (response.IsPaid)
            {
                result.IsPaid = true;
                return View("InvoiceError", result);
            }
             
            // The currency label comes from the numeric CurrencyCode, while decimal places come
            // from the Currency text when present, and 2 otherwise.
            var amountCurrencyCode = GetCurrencyLang(response.CurrencyCode);
            var decimalPlace = 2;
            if (!string.IsNullOrWhiteSpace(response.Currency))
            {
                decimalPlace = GetDecimalPlace(Convert.ToInt32(response.Currency), model.mid.ToString(), model.tid.ToString());
            }
                

            var invoiceDetails = new InvoiceDetailsModel
            {
                FormatedAmount = string.Format("{0} {1:N" + decimalPlace.ToString() + "}", amountCurrencyCode, response.Amount),
                Amount = response.Amount,
                Currency = response.CurrencyCode,
                AccountName= response.AccountName,
                MerchantAddress = response.Address,
                MerchantName= response.MerchantName, 
                TerminalID = response.TerminalId,
                InvoiceNo= response.InvoiceNo.ToString(),
                MerchantID = response.MerchantId,
                BillerId = model.bid,
                IssueDate = response.IssueDate == null ? "" : response.IssueDate.Value.ToShortDateString(),
                DueDate = response.DueDate == null ? "" : response.DueDate.Value.ToShortDateString(),
                MerchantLogo= response.MerchantLogo,
                AccountNumber = response.AccountReference
            };

            // No preferred method is sent, so the terminal's own setting decides which channels
            // the invoice page offers.
            var checkPaymentMethodReq = new CheckPaymentMethodRequest()
            {
                MerchantId = invoiceDetails.MerchantID,
                TerminalId = invoiceDetails.TerminalID,
                PaymentMethod = null
            };
            CubeCommunicator.GenerateRequestSecureHash(checkPaymentMethodReq, null);
            var responseCpm = CubeCommunicator.Instance.Send<CheckPaymentMethodRequest, CheckPaymentMethodResponse>(checkPaymentMethodReq, CubeCommunicatorActions.CheckPaymentMethod, RequestLanguage.ToString());
            if (responseCpm == null || !responseCpm.Success)
            {
                result.IsNotFound = true;
                return View("InvoiceError", result);
            }
            else if (responseCpm.IsMerchantOrTerminalInactive)
            {
                return View("MerchantOrTerminalInactive");
            }

            invoiceDetails.DorreNo = (PaymentMethod)responseCpm.PaymentMethod;
            // An invoice cannot be paid when the terminal reports no channel or None.
            if (invoiceDetails.DorreNo == PayInterface.Enums.PaymentMethod.NoChannelAllowed || invoiceDetails.DorreNo == PayInterface.Enums.PaymentMethod.None)
                return View("NoChannelsAllowed");
            invoiceDetails.PaymentMethod = invoiceDetails.DorreNo.ToString();
            invoiceDetails.MerchantBankLogo = responseCpm.MerchantBankLogo;
            // The card form carries the invoice id, biller id and account email; InvoiceId later
            // makes DorreNoCard send a local-invoice payment.
            if (invoiceDetails.DorreNo == PayInterface.Enums.PaymentMethod.None || invoiceDetails.DorreNo == PayInterface.Enums.PaymentMethod.Both)
            {
                invoiceDetails.CardModel = new CardPaymentModel()
                {
                    Amount = response.Amount,
                    Currency = response.CurrencyCode,
                    MerchantId = invoiceDetails.MerchantID,
                    TerminalId = invoiceDetails.TerminalID,
                    MerchantName = invoiceDetails.MerchantName,
                    InvoiceId = response.InvoiceNo.ToString(),
                    BillerId = invoiceDetails.BillerId,
                    email = response.AccountEmail
                };
                FillCardLookups(invoiceDetails.CardModel);
            }
            else
                invoiceDetails.CardModel = new CardPaymentModel();


            // The merchant lookup uses the ids from the link rather than those in the invoice
            // response.
            string secureHash = GenerateCubeRequestSecureHash(model.mid, model.tid);
            FetchMerchantDetailsRequest fetchMerchantDetailsReq = new FetchMerchantDetailsRequest()
            {
                MerchantId = model.mid,
                TerminalId = model.tid,
                SecureHash = secureHash
            };
            var responseFetchMerchantDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchMerchantDetailsReq);
            // Unlike the other pages, a failed merchant lookup ends the invoice page with a
            // not-found error.
            if (responseFetchMerchantDetailsRes == null || !responseFetchMerchantDetailsRes.Success)
            {
                result.IsNotFound = true;
                return View("InvoiceError", result);
            }

            // Fingerprint data is prepared even when the card form is the empty instance.
            FillCyberSourceFingerPrintData(invoiceDetails.CardModel, responseFetchMerchantDetailsRes);
            if (responseFetchMerchantDetailsRes.BankConfiguration != null)
            {
                invoiceDetails.CardModel.IsNPS = responseFetchMerchantDetailsRes.IsMeeza && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_NPS;
                invoiceDetails.CardModel.IsDRAVOLIN = responseFetchMerchantDetailsRes.IsDRAVOLIN && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_DRAVOLIN;
                invoiceDetails.CardModel.IsMiGS = responseFetchMerchantDetailsRes.IsMiGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                invoiceDetails.CardModel.IsMPGS = responseFetchMerchantDetailsRes.IsMPGS && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                invoiceDetails.CardModel.IsCyberSource = responseFetchMerchantDetailsRes.IsCyberSource && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                invoiceDetails.CardModel.IsEPG = responseFetchMerchantDetailsRes.IsEPG && responseFetchMerchantDetailsRes.BankConfiguration.IsEcommerce_ICS && responseFetchMerchantDetailsRes.BankConfiguration.Ecommerce_ICS_IsMiGS;
                invoiceDetails.LightBoxTopBarColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxTopBarColor;
                invoiceDetails.LightBoxButtonPayColor = responseFetchMerchantDetailsRes.BankConfiguration.LightBoxButtonPayColor;
            }

            // Terms are decrypted and HTML-decoded whenever present, independent of the enabled
            // flag set just before.
            invoiceDetails.TermsAndConditionsEnabled = responseFetchMerchantDetailsRes.TermsAndConditionsEnabled;
            if (responseFetchMerchantDetailsRes.TermsAndConditions != null)
            {
                invoiceDetails.TermsAndConditions = HttpUtility.HtmlDecode(SOLRANEX.Security.RC5DataEncryption.DecryptData(responseFetchMerchantDetailsRes.TermsAndConditions));
            }
            if (invoiceDetails.CardModel.IsNPS)
                invoiceDetails.CardModel.ShowMizaLogo = true;
            if (invoiceDetails.CardModel.IsDRAVOLIN)
                invoiceDetails.CardModel.ShowDRAVOLINLogo = true;

            return View(invoiceDetails);
        }

        /// <summary>
        /// Requests a Yalla payment code for the posted order. Validation failures, a null answer
        /// and an unsuccessful answer show the form again, and a success shows the code partial.
        /// </summary>
        [HttpPost]
        public ActionResult GetYallaCode(YallaPayModel model)
        {
            if (ModelState.IsValid)
            {
                // The notification goes to the email when IsEmailNotify is set, otherwise to the
                // mobile number, while both are also sent as customer details.
                OrderYallaCodeRequest request = new OrderYallaCodeRequest()
                {
                    MerchantId = model.MerchantID,
                    TerminalId = model.TerminalID,
                    OrderId = model.Id,
                    PayerName = model.CustomerName,
                    NotificationValue = model.IsEmailNotify ? model.Email : model.MobileNumber,
                    POID = model.POID,
                    DataSerialized = model.InvoiceServicesStr,
                    Amount = model.Amount.ToString(),
                    CustomerEmail = model.Email,
                    CustomerMobile = model.MobileNumber
                };

                CubeCommunicator.GenerateRequestSecureHash(request, null);
                var res = CubeCommunicator.Instance.Send<OrderYallaCodeRequest, OrderYallaCodeRespons>(
                    request, CubeCommunicatorActions.GetYallaCode, RequestLanguage.ToString());

                if (res == null)
                {
                    ModelState.AddModelError("", Resources.LightBox.AnErrorOccurredWhileProcessingPaymentOrder);
                    return PartialView("_YallaPay", model);
                }

                if (!res.Success)
                {
                    ModelState.AddModelError("", res.Message);
                    return PartialView("_YallaPay", model);
                }

                model.YallaCode = res.YallaCode;
                return PartialView("_YallaPayCode", model);

            }
            else
                return PartialView("_YallaPay", model);
        }

        /// <summary>
        /// Asks for the Yalla code of an order with empty customer fields and amount 0; returns the
        /// code, or an empty string when the call fails or returns null.
        /// </summary>
        private string GetCodeIfExist(string POID, string MID, string TerminalId, int OrderId)
        {
            OrderYallaCodeRequest request = new OrderYallaCodeRequest()
            {
                MerchantId = MID,
                TerminalId = TerminalId,
                OrderId = OrderId,
                PayerName = "",
                NotificationValue = "",
                POID = POID,
                DataSerialized = "",
                Amount = "0",
                CustomerEmail = "",
                CustomerMobile = ""
            };

            CubeCommunicator.GenerateRequestSecureHash(request, null);
            var res = CubeCommunicator.Instance.Send<OrderYallaCodeRequest, OrderYallaCodeRespons>(
                request, CubeCommunicatorActions.GetYallaCode, RequestLanguage.ToString());

            if (res == null || !res.Success)
            {
                return "";
            }

            return res.YallaCode;
        }

        [HttpPost]
        public ActionResult SamsungPayErrorResponse(string VPCData)
        {
            // The message is Error unless the parsed outcome reports Success as the exact text
            // False, in which case its Message is shown; an outcome without Success throws when
            // indexed.
            var error = "Error";
            if (!string.IsNullOrWhiteSpace(VPCData))
            {
                var parsedVPC = JsonConvert.DeserializeObject<SortedList<string, string>>(VPCData);
                if (parsedVPC["Success"] == bool.FalseString)
                {
                    error = parsedVPC["Message"];
                }
            }
            ViewBag.ErrorMessage = error;
            return PartialView("_WalletErrorView");
        }
        [HttpPost]
        public ActionResult ApplePayStartSession(ApplePayStartSessionModel model)
        {
            // Starts an Apple Pay merchant session for the posted merchant and terminal, and
            // relays each session field unchanged into the merchantSession JSON that the page
            // expects.
            ApplePayStartSessionReq request = new ApplePayStartSessionReq()
            {
                MerchantId = model.MID,
                TerminalId = model.TID,
            };

            CubeCommunicator.GenerateRequestSecureHash(request, null);
            ApplePayStartSessionRes res = CubeCommunicator.Instance.Send<ApplePayStartSessionReq, ApplePayStartSessionRes>(
                request, CubeCommunicatorActions.ApplePayStartSession, RequestLanguage.ToString());
            return Json(new PayInterface.Models.merchantSession
            {
                displayName = res.displayName,
                domainName = res.domainName,
                epochTimestamp = res.epochTimestamp,
                expiresAt = res.expiresAt,
                merchantIdentifier = res.merchantIdentifier,
                merchantSessionIdentifier = res.merchantSessionIdentifier,
                nonce = res.nonce,
                operationalAnalyticsIdentifier = res.operationalAnalyticsIdentifier,
                retries = res.retries,
                signature = res.signature,
            });
        }

        /// <summary>
        /// Starts a Benefit payment. Status text 1 means success, and only the result is returned.
        /// Any other status is logged and its error text returned, preferring Message over
        /// ErrorText.
        /// </summary>
        public ActionResult PayBenefit(string orderId, string mId, string tId, string amount, string merchantReference, string currency, string extraInfo)
        {

            DorreNoBenefitReq request = new DorreNoBenefitReq
            {
                MerchantId = mId,
                TerminalId = tId,
                AmountTrxn = amount,
                MerchantReference = merchantReference,
                OrderId = orderId,
                Currency = currency,
                ExtraInfo = extraInfo
            };
            CubeCommunicator.GenerateRequestSecureHash(request, null);
            DorreNoBenefitRes res = CubeCommunicator.Instance.Send<DorreNoBenefitReq, DorreNoBenefitRes>(request, CubeCommunicatorActions.DorreNoBenefit, RequestLanguage.ToString());
            if (res.Status == "1")
            {
                return Json(new
                {
                    Result = res.Result
                });
            }
            else
            {
                var BenefitErrorModel = new BenefitErrorModel
                {
                    Error = res.Error,
                    ErrorText = !string.IsNullOrEmpty(res.Message) ? res.Message : res.ErrorText,
                    MerchantId = mId,
                    TerminalId = tId,
                    Amount = amount,
                    MerchantRefrence = merchantReference,
                    OrderId = orderId
                };
                // Each failure is appended as one line with local time and the JSON error model to
                // ErrorLog.txt in the application base folder; AppendAllText creates the file when
                // it is missing.
                System.IO.File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "ErrorLog.txt",
                    string.Format("At: {0}, {1}", DateTime.Now, JsonConvert.SerializeObject(BenefitErrorModel) + Environment.NewLine));
                return Json(new { message = BenefitErrorModel.ErrorText });
            }
        }

        /// <summary>
        /// Checks a Benefit transaction and, when it is paid, confirms the order and returns a
        /// signed receipt, following the same pattern as CheckTxnStatus. Here the message is set
        /// only for unsuccessful responses, and no external id or payment reference is filled.
        /// </summary>
        [HttpPost]
        public ActionResult CheckBenefitTxnStatus(string extraInfo, string MID, string TID, string orderId, string amount, string currency)
        {
            bool isPaid = false;
            string externalTxnId = string.Empty;
            long cubeTxnId = 0;

            bool isReachedMaxNumOfPayment = false;
            bool alreadyPaid = false;
            bool cancelled = false;
            string message = string.Empty;

            CheckBenefitTxnStatusRequest req = new CheckBenefitTxnStatusRequest { ExtraInfo = extraInfo, TerminalId = TID, MerchantId = MID, Amount = amount, Currency = currency };
            CubeCommunicator.GenerateRequestSecureHash(req, null);
            var res = CubeCommunicator.Instance.Send<CheckBenefitTxnStatusRequest, CheckBenefitTxnStatusResponse>(req, CubeCommunicatorActions.CheckBenefitTxnStatus, RequestLanguage.ToString());
            if (res != null && res.Success)
            {
                if (res.IsCancelled)
                {
                    cancelled = true;
                }
                if (res.IsAlreadyPaid)
                {
                    alreadyPaid = true;
                }
                if (res.IsReachedMaxNumOfPayment)
                {
                    isReachedMaxNumOfPayment = true;
                }
            }
            else if (res != null)
                message = res.Message;

            if (res == null || !res.Success || !res.IsPaid)
                return Json(new
                {
                    result = isPaid,
                    externalTxnId = externalTxnId,
                    cubeTxnId = cubeTxnId,
                    isReachedMaxNumOfPayment = isReachedMaxNumOfPayment,
                    alreadyPaid = alreadyPaid,
                    cancelled = cancelled,
                    message = message
                });

            isPaid = true;
            cubeTxnId = res.CubeTxnId;
            #region Confirm POID
            // The source is the Benefit payment method cast through int to BraroNiaSource, so both
            // enums must keep matching values for the name to come out right.
            var confirmPaymentRequest = new ConfirmPaymentOrderRequest()
            {
                OrderId = orderId,
                BraroNiaTxnSource = ((BraroNiaSource)(int)PaymentMethod.Benefit).ToString(),
                TerminalId = TID,
                MerchantId = MID,
                PayerName = res.PayerName
            };
            var toBeChecked = new Dictionary<string, string> { { MwServerConstants.OrderId, confirmPaymentRequest.OrderId } };
            CubeCommunicator.GenerateRequestSecureHash(confirmPaymentRequest, toBeChecked);
            CubeCommunicator.Instance.Send<ConfirmPaymentOrderRequest, ConfirmPaymentOrderResponse>(confirmPaymentRequest, CubeCommunicatorActions.ConfirmPaymentOrder, RequestLanguage.ToString());

            #endregion
            // As in CheckTxnStatus, Currency is the fixed literal shown, and the receipt signature
            // covers the response's amount and date.
            var receiptModel = new ReceiptModel
            {
                ReferenceNumber = cubeTxnId.ToString(),
                ExternalTxnId = externalTxnId,
                TxnDate = res.TxnDate,
                SystemReference = res.SystemReference.ToString(),
                NetworkReference = res.NetworkReference,
                MerchantReference = res.MerchantReference,
                Amount = res.AmountTrxn.ToString(),
                Currency = "818",
                PaidThrough = res.PaidThrough,
                PayerAccount = res.Payer,
                PayerName = res.PayerName,
                ProviderSchemeName = res.Scheme,
                TerminalId = TID,
                MerchantId = MID,
            };
            receiptModel.SecureHash = GetSecureKeyForCallBack(receiptModel, MID, TID);

            return Json(new
            {
                result = isPaid,
                POID = confirmPaymentRequest.OrderId,
                receiptModel = receiptModel,
                isReachedMaxNumOfPayment = isReachedMaxNumOfPayment,
                cancelled = cancelled,
                alreadyPaid = alreadyPaid
            });
        }
    }
}
