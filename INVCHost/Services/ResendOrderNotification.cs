/*
 * Looks up a pending invoice order for the request's merchant, terminal and order key, builds its
 * payment link, and fills the response with that link, the payment limit and the order
 * identifiers. When the request names a notification target, it builds an email or SMS from
 * message templates and hands it to CubeCommunicator. An email may carry a QR image rendered from
 * the ISO QR string that CubeCommunicator.GenerateQr returns. In the Local environment a second
 * GenerateQr call follows the notification. All database reads go through one InvoiceCloudEntities
 * context opened for the call.
 */
using Common.Constants;
using DAL;
using INVCHost.Communicator;
using INVCHost.Communicator.Messages;
using INVCHost.Enums;
using INVCHost.Manager;
using INVCHost.Messages;
using System;
using System.Data.Entity.Core.Objects;
using System.IO;
using System.Linq;
using System.Text;

namespace INVCHost.Services
{
    /// <summary>
    /// Runs as a ServiceBase handler: Execute writes its results into the response object it is
    /// given instead of returning a value, and rejects bad input by throwing InvoiceCloudException.
    /// </summary>
    public class ResendOrderNotification : ServiceBase<ResendOrderNotificationReq, ResendOrderNotificationRes>
    {
        protected override void Execute(ResendOrderNotificationReq request, ResendOrderNotificationRes response)
        {
            using (var db = new InvoiceCloudEntities())
            {
                // The order must match all three of merchant, terminal and key, so a key that
                // belongs to another merchant or terminal is reported as an unknown order key.
                var invoiceOrder = db.InvoiceOrders.FirstOrDefault(a => a.MerchantId == request.MerchantId && a.TerminalId == request.TerminalId && a.OrderKey == request.OrderKey);
                if (invoiceOrder == null)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.UnknownOrderKey);
                }
                // Only orders in one of the two pending states can be resent; every other status
                // raises InvalidOrderStatus before any link is built.
                if (invoiceOrder.OrderStatus != (int)InvoiceOrderStatus.Pending && invoiceOrder.OrderStatus != (int)InvoiceOrderStatus.Pending2)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvalidOrderStatus);
                }

                var orderPaymentHostURL = SysConfigurationManager.GetConfParameterValue("OrderPaymentHost");
                // The environment name is read through the notification message lookup; the Local
                // value chooses the short link form below and triggers the extra QR call at the
                // end.
                string prefix = InvoiceNotificationMessages.Get(AppCofigurationsConstants.EnvironmentName);
                string orderURLLink;
                // Example with host H, key K, merchant 12 and terminal 34: outside Local the link
                // is "H/?POID=K&MID=12&TID=34", in Local it is "H/?POID=K". ToString("0") writes
                // the ids as plain digits with no grouping.
                if (prefix == EnvironmentName.Local.ToString())
                {
                    orderURLLink = $"{orderPaymentHostURL}/?POID={invoiceOrder.OrderKey}";
                }
                else
                {
                    // A non-blank merchant pay link replaces the configured host as the base of
                    // the link.
                    var orderPaymentHosturl = string.IsNullOrWhiteSpace(request.MerchantPayLinkUrl) ? orderPaymentHostURL : request.MerchantPayLinkUrl;
                    var queryParms = string.Format("{0}/?POID={1}&MID={2}&TID={3}", orderPaymentHosturl, invoiceOrder.OrderKey, request.MerchantId.ToString("0"), request.TerminalId.ToString("0"));
                    orderURLLink = queryParms;
                }
                response.OrderURL = orderURLLink;

                if (string.IsNullOrWhiteSpace(request.MerchantPayLinkUrl))
                {
                    var shortUrl = UrlShortenerManager.GetShortUrl(orderURLLink, string.IsNullOrWhiteSpace(request.BankURL) ? "" : request.BankURL);
                    if (!string.IsNullOrWhiteSpace(shortUrl))
                    {
                        response.OrderURL = $"http://{shortUrl}";
                    }
                }
                response.MaxNumberOfPayment = invoiceOrder.MaxNumberOfPayment;
                response.OrderRefId = invoiceOrder.OrderKey;
                response.OrderId = invoiceOrder.Id;

                // An unknown currency code falls back to 2 decimals and the default currency name.
                // Example: name C, DecimalPlace 2, Amount 1234.5 gives "C 1,234.50" in a culture
                // that groups with commas; with DecimalPlace 3 it gives "C 1,234.500".
                var currency = db.Currencies.FirstOrDefault(s => s.Code == invoiceOrder.Currency);
                int decimalPlace = currency?.DecimalPlace ?? 2;
                string name = currency?.Name ?? INVConstants.DefaultCurrency;
                var amountText = string.Format("{0} {1:N" + decimalPlace + "}", name, invoiceOrder.Amount);
                // The amount is scaled by 100 and later written with the "0" format, so 12.5
                // becomes "1250".
                var transactionAmount = invoiceOrder.Amount * 100;
                var orderKey = invoiceOrder.OrderKey;
                var orderURL = response.OrderURL;
                // With no notification target the method ends here with the response already
                // filled; no message is sent and the Local QR call at the end is skipped too.
                if (string.IsNullOrWhiteSpace(request.NotificationValue))
                {
                    return;
                }
                var CustomerName = string.IsNullOrEmpty(invoiceOrder.PayerName) ? "customer" : invoiceOrder.PayerName;
                // Both wallet flags give "Meeza Digital / mVisa", a single flag gives its own
                // name, and neither gives empty text.
                string walletServices = request.isTahweel && request.ismVisa ? "Meeza Digital / mVisa" : request.isTahweel ? "Tahweel" : request.ismVisa ? "mVisa" : string.Empty;

                // The same notification data goes with both the email and the SMS request, and its
                // pay link is the shortened one when shortening succeeded.
                NotificationObject notificationObject = new NotificationObject()
                {
                    AmountFormatted = amountText,
                    MerchantName = request.MerchantName,
                    PayLink = orderURL,
                    PayerName = CustomerName,
                    WalletService = walletServices,
                    MerchantReference = invoiceOrder.BillerRefNumber,
                    Description = request.Message,
                    TransactionAmount = transactionAmount.ToString("0"),
                    NotificationType = NotificationType.InitiateOrder
                };

                // Codes other than Email and SMS match no case, so nothing is sent and no error is
                // raised.
                switch ((NotificationMethod)request.NotificationId)
                {
                    case NotificationMethod.Email:
                        // Each template is fetched by key and filled by plain string replacement;
                        // Replace substitutes every occurrence of a placeholder.
                        var subject = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailSubjectTemplateInitiatePayemtOrder);
                        subject = subject.Replace(INVConstants.MN, request.MerchantName);
                        var htmlBody = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderBegining);
                        htmlBody = htmlBody.Replace(INVConstants.CN, CustomerName);
                        htmlBody = htmlBody.Replace(INVConstants.MN, request.MerchantName);
                        htmlBody = htmlBody.Replace(INVConstants.AMNTFRMT, amountText);
                        var ipgPayment = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderCard);
                        ipgPayment = ipgPayment.Replace(INVConstants.PL, orderURL);
                        var orText = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderOr);
                        var walletInitiatePayment = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderWallet);
                        // For IpgAndWallet the wallet section's link placeholder is emptied,
                        // because the card section appended before it already carries the link.
                        walletInitiatePayment = walletInitiatePayment.Replace(INVConstants.PL, invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.IpgAndWallet ? "" : orderURL);
                        walletInitiatePayment = walletInitiatePayment.Replace(INVConstants.WalletService, walletServices);
                        var ending = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderEnding);
                        // A lookup that returns the key itself is treated as having no ending
                        // text, so the key string never lands in the email.
                        if (ending == InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderEnding)
                        {
                            ending = string.Empty;
                        }

                        var podText = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderPOD);
                        podText = podText.Replace(INVConstants.PL, orderURL);
                        var htmlBodyBUilder = new StringBuilder();
                        htmlBodyBUilder.Append(htmlBody);
                        GenerateQrResponse generateQrRes = null;
                        var qRImageFile = string.Empty;
                        // A QR is requested for wallet-only and card-plus-wallet orders, and for
                        // card-only orders only when the resource environment name equals Test.
                        // Pay-on-delivery and None orders never get one.
                        if ((invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.OnlyIPG && Resources.NotificationMessages.EnvironmentName == EnvironmentName.Test.ToString()) || invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.OnlyWallet || invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.IpgAndWallet)
                        {
                            var generateQrReq = new GenerateQrRequest()
                            {
                                Amount = invoiceOrder.Amount,
                                MerchantId = request.MerchantId.ToString("0"),
                                TerminalId = request.TerminalId.ToString("0"),
                                CustomerLabel = invoiceOrder.BillerRefNumber,
                                TahweelQR = request.isTahweel,
                                mVisaQR = request.ismVisa,
                                OrderId = invoiceOrder.Id.ToString(),
                                MaxNumberOfPayment = invoiceOrder.MaxNumberOfPayment
                            };

                            // ISOQR is copied to the response only when the call reports success.
                            // The image is made only when the descriptor is created and encoding
                            // succeeds; otherwise the email goes out without an attachment.
                            generateQrRes = CubeCommunicator.Instance.GenerateQr(generateQrReq);
                            if (generateQrRes != null && generateQrRes.Success)
                            {
                                var isoString = generateQrRes.ISOQR;
                                response.ISOQR = generateQrRes.ISOQR;

                                var dedicatedCode = CodeDescriptor.Init(isoString);
                                if (dedicatedCode != null && dedicatedCode.TryEncode())
                                {
                                    // The rendered bytes are Base64 encoded and later attached
                                    // with the image/jpeg media type.
                                    MemoryStream memRender = new MemoryStream();
                                    dedicatedCode.Render(memRender);
                                    qRImageFile = Convert.ToBase64String(memRender.ToArray());
                                }
                            }
                        }
                        switch ((InvoiceHostPaymentMethod)invoiceOrder.PaymentMethod)
                        {
                            case InvoiceHostPaymentMethod.IpgAndWallet:
                                htmlBodyBUilder.Append(ipgPayment);
                                // The "or" joiner and the wallet section are added only when the
                                // QR call returned a response that does not flag the merchant or
                                // terminal as inactive. A null response leaves the card section on
                                // its own. The flag is checked whatever Success says.
                                if (generateQrRes != null && !generateQrRes.InActiveMerchantOrTerminal)
                                {
                                    htmlBodyBUilder.Append(orText);
                                    htmlBodyBUilder.Append(walletInitiatePayment);
                                }

                                break;
                            case InvoiceHostPaymentMethod.OnlyIPG:
                                htmlBodyBUilder.Append(ipgPayment);
                                break;
                            case InvoiceHostPaymentMethod.OnlyWallet:
                                htmlBodyBUilder.Append(walletInitiatePayment);
                                break;
                            case InvoiceHostPaymentMethod.PayOnDelivery:
                                htmlBodyBUilder.Append(podText);
                                break;
                            case InvoiceHostPaymentMethod.None:
                                break;
                            // Any other payment method value throws here, after a QR call may
                            // already have been made and before the email is sent.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        if (!string.IsNullOrWhiteSpace(ending))
                        {
                            htmlBodyBUilder.Append(ending);
                        }

                        SendEmailRequest emailReq = new SendEmailRequest()
                        {
                            MerchantId = request.MerchantId.ToString("0"),
                            TerminalId = request.TerminalId.ToString("0"),
                            EmailAddress = request.NotificationValue,
                            EmailSubject = subject,
                            EmailBody = htmlBodyBUilder.ToString(),
                            NotificationData = notificationObject
                        };

                        // The QR goes in as a linked resource named imgQR, and only when an image
                        // was produced.
                        if (!string.IsNullOrWhiteSpace(qRImageFile))
                        {
                            emailReq.EmailAttachment = qRImageFile;
                            emailReq.EmailAttachmentMediaType = "image/jpeg";
                            emailReq.EmailAttachmentName = "imgQR";
                            emailReq.AttachmentType = AttachmentType.LinkedResource;
                        }
                        CubeCommunicator.Instance.SendEmail(emailReq);
                        break;

                    case NotificationMethod.SMS:
                        var message = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrder);
                        // Pay-on-delivery orders use their own SMS template; every other method
                        // uses the initiate-order template.
                        if (invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.PayOnDelivery)
                        {
                            message = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplatePayOnDeliveryOrder);
                        }
                        message = message.Replace(INVConstants.MN, request.MerchantName);
                        var mrMessage = "";
                        // The reference template is formatted with the biller reference as
                        // argument {0}. Without a reference the MR placeholder is replaced with
                        // empty text.
                        if (!string.IsNullOrWhiteSpace(invoiceOrder.BillerRefNumber))
                        {
                            mrMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrderMR);
                            mrMessage = string.Format(mrMessage, invoiceOrder.BillerRefNumber);
                        }
                        message = message.Replace(INVConstants.MR, mrMessage);
                        message = message.Replace(INVConstants.PL, orderURL);
                        SendSmsRequest smsReq = new SendSmsRequest()
                        {
                            MerchantId = request.MerchantId.ToString("0"),
                            TerminalId = request.TerminalId.ToString("0"),
                            MobileNumber = request.NotificationValue,
                            SmsMessage = message,
                            NotificationData = notificationObject
                        };
                        CubeCommunicator.Instance.SendSms(smsReq);
                        break;
                }

                // In Local, another GenerateQr call runs after the notification and passes the
                // order key as OrderId, whereas the email branch passes the numeric Id.
                if (prefix == EnvironmentName.Local.ToString())
                {
                    GenerateQrRequest generateQrReq = new GenerateQrRequest()
                    {
                        Amount = invoiceOrder.Amount,
                        MerchantId = request.MerchantId.ToString("0"),
                        TerminalId = request.TerminalId.ToString("0"),
                        CustomerLabel = invoiceOrder.BillerRefNumber,
                        TahweelQR = request.isTahweel,
                        mVisaQR = request.ismVisa,
                        OrderId = invoiceOrder.OrderKey,
                        MaxNumberOfPayment = invoiceOrder.MaxNumberOfPayment
                    };
                    CubeCommunicator.Instance.GenerateQr(generateQrReq);
                }
            }
        }
    }
}
