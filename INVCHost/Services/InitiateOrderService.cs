/*
 * Creates a payment order for a merchant terminal, stores it, and returns a pay link, which can
 * also be sent to the payer by email or SMS. Execute first gets the merchant's name, key, link URL
 * and wallet or card flags. When the request is not from Cube it fetches them from
 * CubeCommunicator, signing that call with GenerateCubeRequestSecureHash; otherwise it takes them
 * from the request. It then checks the merchant's order limit and the amount, saves an
 * InvoiceOrder under a new unique key, and builds the order URL. The notification text comes from
 * message templates, and an email may carry a QR image. GetRequestHashData gives the base class
 * the request's time, terminal and merchant values.
 */
using DAL;
using INVCHost.Communicator;
using INVCHost.Common;
using INVCHost.Enums;
using INVCHost.Manager;
using INVCHost.Messages;
using System;
using System.Configuration;
using Common.Constants;
using System.Linq;
using System.Web;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using INVCHost.Communicator.Messages;
using Gma.QrCodeNet.Encoding;
using static System.Net.Mime.MediaTypeNames;
using Image = System.Drawing.Image;
using System.Collections.Generic;
using SOLRANEX.Security;

namespace INVCHost.Services
{
    public class InitiateOrderService : ServiceBase<InitiateOrderReq, InitiateOrderRes>
    {
        /// <summary>
        /// Runs in five steps, in this order: resolve the merchant, validate the input, save the
        /// order, build the URL, then notify. Because the order is saved before the URL, QR and
        /// message are built, a failure in a later step still leaves the stored order behind.
        /// </summary>
        protected override void Execute(InitiateOrderReq request, InitiateOrderRes response)
        {
            // These locals are filled by exactly one of the two branches below, so everything
            // after the branch reads them the same way whatever the source was.
            string merchantName;
            string merchantPublicKey;
            string merchantPayLinkUrl;

            bool isTahweel;
            bool isMvisa;
            bool isCard;

            if (!request.IsCubeRequest)
            {
                // The hash covers only the terminal id and merchant id, and it is sent with the
                // merchant-details request.
                string secureHash = GenerateCubeRequestSecureHash(request.MerchantId, request.TerminalId);

                var merchantDetailsRequest = new FetchMerchantDetailsRequest()
                {
                    MerchantId = request.MerchantId,
                    TerminalId = request.TerminalId,
                    SecureHash = secureHash
                };

                FetchMerchantDetailsResponse merchantDetailsResponse = CubeCommunicator.Instance.FetchMerchantDetails(merchantDetailsRequest);

                // The checks run in this order. A null reply gives NeededMoreInfo. A non-success
                // middleware status gives CubeConfigurationError. A reply with Success false
                // passes on the middleware's own message.
                if (merchantDetailsResponse == null)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.NeededMoreInfo);
                }
                if (merchantDetailsResponse.Status != (int)MwStatusCode.Success)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.CubeConfigurationError);
                }
                if (!merchantDetailsResponse.Success)
                {
                    throw new InvoiceCloudException(merchantDetailsResponse.Message);
                }

                // A pay-link interface request is accepted only from a terminal whose
                // TerminalTypeId is 103.
                if (request.IsPayLinkInterface && merchantDetailsResponse.TerminalTypeId != 103)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.NotPayLinkInterfaceTerminal);
                }

                isTahweel = merchantDetailsResponse.IsTahweel;
                isMvisa = merchantDetailsResponse.IsmVisa;
                isCard = merchantDetailsResponse.IsCard;

                // The payment method is set from the flags. For example, Tahweel and card both set
                // gives TahweelMVisaAndCard. mVisa alone gives TahweelAndMVisa. Card alone gives
                // Card. No flag at all is rejected with PlDetailsError.
                if ((isTahweel || isMvisa) && isCard)
                {
                    request.PaymentMethod = InvoiceHostPaymentMethod.TahweelMVisaAndCard;
                }
                else if (isTahweel || isMvisa)
                {
                    request.PaymentMethod = InvoiceHostPaymentMethod.TahweelAndMVisa;
                }
                else if (isCard)
                {
                    request.PaymentMethod = InvoiceHostPaymentMethod.Card;
                }
                else
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.PlDetailsError);
                }

                merchantName = merchantDetailsResponse.MerchantName;
                merchantPublicKey = merchantDetailsResponse.TerminalPublicKey;
                merchantPayLinkUrl = merchantDetailsResponse.MerchantPayLinkUrl;
            }
            else
            {
                // On the Cube path the merchant name is required, and request.PaymentMethod is
                // kept exactly as the caller sent it instead of being derived from the flags.
                if (String.IsNullOrWhiteSpace(request.MerchantName))
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvalidMerchant);
                }

                merchantName = request.MerchantName;
                merchantPublicKey = request.TerminalPublicKey;
                isTahweel = request.IsTahweel;
                isMvisa = request.IsmVisa;
                isCard = request.IsCard;
                merchantPayLinkUrl = request.MerchantPayLinkUrl;
            }

            var context = new InvoiceCloudEntities();
            // If the MerchantInvoiceOrdersLimit app setting is missing or not numeric, int.Parse
            // throws before any order is counted.
            int invoiceOrdersLimit = int.Parse(System.Configuration.ConfigurationManager.AppSettings["MerchantInvoiceOrdersLimit"]);
            // Every stored order of the merchant counts toward the limit, whatever its status.
            // With a limit of 100, the request that finds 100 existing orders is refused.
            if(context.InvoiceOrders.Count(io => io.MerchantId == request.MerchantId) >= invoiceOrdersLimit)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.maximumPOIDLimit);
            }
            if (request.Amount <= 0)
                throw new InvoiceCloudException(ErrorMessagesEnum.AmountNotValid);
            var insertionDateTime = DateTime.Now;

            // The default expiry is now plus the configured number of days. Formatting to
            // yyyyMMddHHmmss and parsing back drops the fraction of a second.
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.AddDays(INVConstants.DefaultAddedDaysForOrderExpiry);

            var expiryDateTime = DateTime.ParseExact(dateTime.ToString("yyyyMMddHHmmss"),
                                                                     "yyyyMMddHHmmss",
                                                                     null);
            // Caller dates must be twelve digits, year through minute, so the parsed time has zero
            // seconds. Any other shape makes ParseExact throw.
            if (!string.IsNullOrEmpty(request.InsertionDateTime))
            {
                insertionDateTime = DateTime.ParseExact(
                    request.InsertionDateTime.ToString(CultureInfo.InvariantCulture),
                    "yyyyMMddHHmm", null);
            }
            if (!string.IsNullOrEmpty(request.ExpiryDateTime))
            {
                expiryDateTime = DateTime.ParseExact(request.ExpiryDateTime.ToString(CultureInfo.InvariantCulture),
                "yyyyMMddHHmm", null);
                // Only an expiry supplied by the caller is checked against the current time.
                if (expiryDateTime <= DateTime.Now)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.ExpirationDateNotValid);
                }
            }

            // generate order Key
            var orderKey = SecureHashExtension.GetUniqueKey();

            // An @POID placeholder in the callback URL is replaced with the new order key, so the
            // redirect carries the key of this order.
            if(!String.IsNullOrEmpty(request.CallBackURL))
                request.CallBackURL = request.CallBackURL.Replace("@POID", orderKey);

            // With no preferred date given, the creation moment is used.
            DateTime preferredDate = string.IsNullOrEmpty(request.PreferredDate) ? DateTime.Now : DateTime.ParseExact(
                request.PreferredDate.ToString(CultureInfo.InvariantCulture),
                "yyyyMMddHHmm", null);

            // The order is saved with Template status when the caller marks it as a template, and
            // with Pending status otherwise.
            var io = new InvoiceOrder
            {
                TerminalId = request.TerminalId,
                MerchantId = request.MerchantId,
                PayerName = request.PayerName,
                PayerAddress = request.PayerAddress,
                BillerRefNumber = request.BillerRefNumber,
                Amount = request.Amount,
                Currency = request.Currency,
                CreationTime = insertionDateTime,
                PreferredDate = preferredDate,
                ExpiryDateTime = expiryDateTime,
                PaymentMethod = (int)request.PaymentMethod,
                NotificationMethod = (int)request.NotificationMethod,
                NotificationValue = request.NotificationValue,
                OrderKey = orderKey,
                RedirectUrl = request.CallBackURL,
                TerminalPublicKey = merchantPublicKey,
                MerchantName = merchantName,
                OrderStatus = (request.OrderPaymentStatus ==OrderPaymentStatus.Template) ? (int)PaymentOrderStatus.Template : (int)PaymentOrderStatus.Pending,
                MaxNumberOfPayment = request.MaxNumberOfPayment,
                Notes = request.Notes,
                Description = request.Description
            };

            context.InvoiceOrders.Add(io);
            context.SaveChanges();

            // The configured host is the base URL when there is no merchant pay-link URL, and
            // always in the EGLocal environment.
            var host = SysConfigurationManager.GetConfParameterValue("OrderPaymentHost");

            string PLEnvironment = InvoiceNotificationMessages.Get(AppCofigurationsConstants.EnvironmentName);

            var orderUrl = "";
            // In EGLocal the URL carries only the order key. Elsewhere it also carries MID and
            // TID, formatted with "0" so that no decimal part appears. For example, merchant 12345
            // and terminal 678 give base/?POID=key&MID=12345&TID=678.
            if (PLEnvironment == EnvironmentName.EGLocal.ToString())
            {
                orderUrl = $"{host}/?POID={io.OrderKey}"; // POID enable customer to check the order details for Initiate Payment
            }
            else
            {
                string baseUrlForMerchantPayLink = string.IsNullOrWhiteSpace(merchantPayLinkUrl) ? host : merchantPayLinkUrl;
                orderUrl = string.Format("{0}/?POID={1}&MID={2}&TID={3}",
                    baseUrlForMerchantPayLink,
                    io.OrderKey, 
                    request.MerchantId.ToString("0"), 
                    request.TerminalId.ToString("0"));
            }

            response.OrderURL = orderUrl;
            response.MaxNumberOfPayment = io.MaxNumberOfPayment;

            if (string.IsNullOrWhiteSpace(merchantPayLinkUrl))
            {
                var shortOrderUrl = UrlShortenerManager.GetShortUrl(orderUrl, string.IsNullOrWhiteSpace(request.BankURL) ? "" : request.BankURL);
                if (!string.IsNullOrWhiteSpace(shortOrderUrl))
                {
                    response.OrderURL = $"http://{shortOrderUrl}";
                }

            }
            response.OrderRefId = io.OrderKey;
            response.OrderId = io.Id;
            
            // An unknown currency code falls back to 2 decimal places and the default currency
            // name. For example, a currency named ABC with 3 places formats 12.5 as "ABC 12.500".
            var currency = context.Currencies.FirstOrDefault(s => s.Code == request.Currency);
            var decimalPlace = currency != null ? currency.DecimalPlace : 2;
            var currencyName = currency != null ? currency.Name : INVConstants.DefaultCurrency;
            var amountTxt = $"{currencyName} {request.Amount.ToString("N" + decimalPlace)}";

            // This is the final URL, shortened or not, and it is what every message and the
            // notification data use.
            var merchantPayLink = response.OrderURL;

            // With no notification address, the method returns here. That skips both the message
            // and the EGLocal QR call at the end.
            if(string.IsNullOrWhiteSpace(io.NotificationValue))
                return;

            var userName = string.IsNullOrEmpty(request.PayerName) ? "customer" : request.PayerName;
            // The wallet label depends on the flags. Both Tahweel and mVisa give the combined
            // label. Only one of them gives its own name. Neither gives an empty string.
            var allWalletsTxt = isTahweel && isMvisa ? "Meeza Digital / mVisa" : (isTahweel ? "Tahweel" : (isMvisa ? "mVisa" : String.Empty));
            // TransactionAmount is the amount in minor units. For example, 12.5 becomes "1250".
            var notificationData = new NotificationObject()
            {
                AmountFormatted = amountTxt,
                MerchantName = merchantName,
                PayLink = merchantPayLink,
                PayerName = userName,
                WalletService = allWalletsTxt,
                MerchantReference = request.BillerRefNumber,
                Description = request.Description,
                TransactionAmount = (request.Amount * 100).ToString("0"), // amount formatted in minor
                NotificationType = NotificationType.InitiateOrder
            };

            // Only Email and SMS produce a message. Any other notification method sends nothing.
            switch ((NotificationMethod)io.NotificationMethod)
            {
                case NotificationMethod.Email:
                    {
                        string emailSubject = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailSubjectTemplateInitiatePayemtOrder);
                        emailSubject = emailSubject.Replace(INVConstants.MN, merchantName);

                        string fullBody = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderBegining);
                        fullBody = fullBody.Replace(INVConstants.CN, userName);
                        fullBody = fullBody.Replace(INVConstants.MN, merchantName);
                        fullBody = fullBody.Replace(INVConstants.AMNTFRMT, amountTxt);

                        string mastercardMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderCard);
                        mastercardMessage = mastercardMessage.Replace(INVConstants.PL, merchantPayLink);
                        string allWalletMessageOr = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderOr);

                        string allWalletMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderWallet);
                        // For the combined card-and-wallet method, the wallet part carries no
                        // link, because the card part placed just before it already has one.
                        allWalletMessage = allWalletMessage.Replace(INVConstants.PL, request.PaymentMethod == InvoiceHostPaymentMethod.TahweelMVisaAndCard ? "" : merchantPayLink);
                        allWalletMessage = allWalletMessage.Replace(INVConstants.WalletService, allWalletsTxt);

                        string fullBodyEnding = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderEnding);
                        // When Get returns the key itself, the ending is treated as absent and
                        // left out of the body.
                        if (fullBodyEnding == InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderEnding)
                            fullBodyEnding = string.Empty;

                        string podMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderPOD);
                        podMessage = podMessage.Replace(INVConstants.PL, merchantPayLink);

                        var sb = new StringBuilder();
                        sb.Append(fullBody);

                        GenerateQrResponse generateQrResponse = null;
                        string qrImgBase64 = string.Empty;

                        // A QR is requested for every wallet method, and for Card only when the
                        // resource environment name is EGProduction. This check reads a different
                        // environment setting from PLEnvironment.
                        if ((request.PaymentMethod == InvoiceHostPaymentMethod.Card && Resources.NotificationMessages.EnvironmentName == EnvironmentName.EGProduction.ToString())
                            || request.PaymentMethod == InvoiceHostPaymentMethod.TahweelAndMVisa
                            || request.PaymentMethod == InvoiceHostPaymentMethod.TahweelMVisaAndCard)
                        {
                            var generateQrRequest = new GenerateQrRequest()
                            {
                                Amount = request.Amount,
                                MerchantId = request.MerchantId.ToString("0"),
                                TerminalId = request.TerminalId.ToString("0"),
                                CustomerLabel = request.BillerRefNumber,
                                TahweelQR = isTahweel,
                                mVisaQR = isMvisa,
                                OrderId = io.Id.ToString(),
                                MaxNumberOfPayment = io.MaxNumberOfPayment,
                                IsFromQRLink = request.IsFromQRLink
                            };

                            // The ISO QR string is returned to the caller only on success. It is
                            // then rendered to an image and base64-encoded for the email. If
                            // encoding fails, qrImgBase64 stays empty.
                            generateQrResponse = CubeCommunicator.Instance.GenerateQr(generateQrRequest);
                            if (generateQrResponse != null && generateQrResponse.Success)
                            {
                                string modifiedIsoqr = generateQrResponse.ISOQR;
                                response.ISOQR = generateQrResponse.ISOQR;

                                var code = CodeDescriptor.Init(modifiedIsoqr);

                                if (code != null && code.TryEncode())
                                {
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        code.Render(ms);
                                        qrImgBase64 = Convert.ToBase64String(ms.ToArray());
                                    }
                                }

                            }
                        }

                        // The body is assembled per method. For TahweelMVisaAndCard, the "or" text
                        // and wallet text follow the card text only when the QR call answered and
                        // did not report an inactive merchant or terminal. TahweelOrMVisa adds
                        // nothing. An unlisted method throws, after the order has already been
                        // saved.
                        switch (request.PaymentMethod)
                        {
                            case InvoiceHostPaymentMethod.TahweelMVisaAndCard:
                                sb.Append(mastercardMessage);
                                if (generateQrResponse != null && !generateQrResponse.InActiveMerchantOrTerminal)
                                {
                                    sb.Append(allWalletMessageOr);
                                    sb.Append(allWalletMessage);
                                }
                                break;
                            case InvoiceHostPaymentMethod.Card:
                                sb.Append(mastercardMessage);
                                break;
                            case InvoiceHostPaymentMethod.TahweelAndMVisa:
                                sb.Append(allWalletMessage);
                                break;
                            case InvoiceHostPaymentMethod.COD:
                                sb.Append(podMessage);
                                break;
                            case InvoiceHostPaymentMethod.TahweelOrMVisa:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        if(!string.IsNullOrWhiteSpace(fullBodyEnding))
                            sb.Append(fullBodyEnding);

                        SendEmailRequest sendEmailRequest = new SendEmailRequest()
                        {
                            MerchantId = request.MerchantId.ToString("0"),
                            TerminalId = request.TerminalId.ToString("0"),
                            EmailAddress = io.NotificationValue,
                            EmailSubject = emailSubject,
                            EmailBody = sb.ToString(),
                            NotificationData = notificationData
                        };
                        // The QR image is attached only when one was rendered. It is attached as a
                        // linked resource so the body can show it inline.
                        if (!string.IsNullOrWhiteSpace(qrImgBase64))
                        {
                            sendEmailRequest.EmailAttachment = qrImgBase64;
                            sendEmailRequest.EmailAttachmentMediaType = "image/jpeg";
                            sendEmailRequest.EmailAttachmentName = "imgQR";
                            sendEmailRequest.AttachmentType = AttachmentType.LinkedResource;
                        }

                        CubeCommunicator.Instance.SendEmail(sendEmailRequest);
                        break;
                    }

                case NotificationMethod.SMS:
                    {
                        // Cash-on-delivery orders use their own SMS template in place of the
                        // standard one.
                        string smsMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrder);

                        // Cash On Delivery Payment
                        if (request.PaymentMethod == InvoiceHostPaymentMethod.COD)
                            smsMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplatePayOnDeliveryOrder);

                        smsMessage = smsMessage.Replace(INVConstants.MN, merchantName);
                        // The SMS shows the numeric database id, not the order key used in the
                        // URL.
                        smsMessage = smsMessage.Replace(INVConstants.OID, response.OrderId.ToString());

                        var merchantReferenceTxt = "";
                        // The merchant-reference template is filled through its {0} slot. With no
                        // reference number, the MR placeholder is simply removed.
                        if(!string.IsNullOrWhiteSpace(request.BillerRefNumber)) { 
                            merchantReferenceTxt = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrderMR);
                            merchantReferenceTxt = string.Format(merchantReferenceTxt, request.BillerRefNumber);
                        }
                        smsMessage = smsMessage.Replace(INVConstants.MR, merchantReferenceTxt);
                        smsMessage = smsMessage.Replace(INVConstants.PL, merchantPayLink);

                        SendSmsRequest sendSmsRequest = new SendSmsRequest()
                        {
                            MerchantId = request.MerchantId.ToString("0"),
                            TerminalId = request.TerminalId.ToString("0"),
                            MobileNumber = io.NotificationValue,
                            SmsMessage = smsMessage,
                            NotificationData = notificationData
                        };

                        CubeCommunicator.Instance.SendSms(sendSmsRequest);
                        break;
                    }

            }

            string PLEnvironmentCodeGenForLocal = PLEnvironment;
            // In EGLocal a QR is generated again, this time with the order key as OrderId instead
            // of the numeric id. Its response is ignored.
            if (PLEnvironmentCodeGenForLocal == EnvironmentName.EGLocal.ToString())
            {
                var generateQrRequest = new GenerateQrRequest()
                {
                    Amount = request.Amount,
                    MerchantId = request.MerchantId.ToString("0"),
                    TerminalId = request.TerminalId.ToString("0"),
                    CustomerLabel = request.BillerRefNumber,
                    TahweelQR = isTahweel,
                    mVisaQR = isMvisa,
                    OrderId = io.OrderKey,
                    MaxNumberOfPayment = io.MaxNumberOfPayment,
                    IsFromQRLink = request.IsFromQRLink
                };

                CubeCommunicator.Instance.GenerateQr(generateQrRequest);
            }

        }

        /// <summary>
        /// Formatting differs by field. The terminal id uses plain ToString, while the decimal
        /// merchant id uses "0" so no fraction digits appear. The transaction time is passed
        /// through as sent.
        /// </summary>
        protected override Dictionary<string, string> GetRequestHashData(InitiateOrderReq request)
        {

            return new Dictionary<string, string>
            {
                {INVConstants.TxnDateTime, request.TxnDateTime},
                {INVConstants.TerminalId, request.TerminalId.ToString()},
                {INVConstants.MerchantId, request.MerchantId.ToString("0")},
            };
        }

        /// <summary>
        /// Builds the signature for the merchant-details call. It maps the terminal and merchant
        /// ids to their middleware field names, composes them with ComposeData, and hashes the
        /// result with the terminal secret key constant.
        /// </summary>
        private string GenerateCubeRequestSecureHash(decimal merchantId, long terminalId)
        {
            var keyDic = new Dictionary<string, string>{
            { MwServerConstants.CardAcceptorTerminalID, terminalId.ToString() },
            { MwServerConstants.CardAcceptorIDcode, merchantId.ToString("0") }
            };

            var secureHash = SecureHash.GenerateSecureHash(
                                keyDic.ComposeData(),
                                MwServerConstants.TerminalSecretKey);

            return secureHash;
        }
    }
}
