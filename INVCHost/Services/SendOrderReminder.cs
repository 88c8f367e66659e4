/*
 * Sends a payment reminder for an order found by its key alone, using the notification method and
 * address stored on that order. Only pending orders get a reminder. The link is always the
 * configured host's POID link passed through the URL shortener. Email and SMS bodies are built
 * from the same template keys used for new order notifications, and an email may carry a QR image
 * for wallet-capable orders. response.Success is set only after a message has been handed to
 * CubeCommunicator; a missing order, a non-pending order or an order with no stored target ends
 * the call with nothing sent.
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
    public class SendOrderReminder : ServiceBase<SendOrderReminderReq, SendOrderReminderRes>
    {
        /// <summary>
        /// The wallet flags come from the request. Merchant name, payer, notification method and
        /// target come from the stored order. The merchant and terminal ids in outgoing requests
        /// come from the request.
        /// </summary>
        protected override void Execute(SendOrderReminderReq request, SendOrderReminderRes response)
        {
            bool isTahweel = request.IsTahweel;
            bool ismVisa = request.IsmVisa;

            using (var db = new InvoiceCloudEntities())
            {
                // The lookup has no merchant or terminal filter, and the first matching order is
                // used. With no match the method returns without sending anything, throwing, or
                // setting Success.
                var invoiceOrder = db.InvoiceOrders.FirstOrDefault(i => i.OrderKey == request.OrderKey);
                if (invoiceOrder != null)
                {
                    // Statuses other than the two pending values are skipped silently.
                    if (invoiceOrder.OrderStatus == (int)InvoiceOrderStatus.Pending || invoiceOrder.OrderStatus == (int)InvoiceOrderStatus.Pending2)
                    {
                        var orderPaymentHostURL = SysConfigurationManager.GetConfParameterValue("OrderPaymentHost");
                        // This link carries no MID or TID parameters, and no bank URL is passed.
                        // If the shortener returns blank, shortOrderUrl stays empty and every link
                        // placeholder below is replaced with empty text.
                        var url = UrlShortenerManager.GetShortUrl($"{orderPaymentHostURL}/?POID={invoiceOrder.OrderKey}", "");
                        var shortOrderUrl = string.Empty;
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            shortOrderUrl =  $"http://{url}";
                        }
                        // An unknown currency code falls back to 2 decimals and the default
                        // currency name. Example: name C, DecimalPlace 0, Amount 250 gives "C
                        // 250".
                        var currency = new InvoiceCloudEntities().Currencies.FirstOrDefault(s => s.Code == invoiceOrder.Currency);
                        int decimalPlace = currency?.DecimalPlace ?? 2;
                        string name = currency?.Name ?? INVConstants.DefaultCurrency;
                        var amountText = string.Format("{0} {1:N" + decimalPlace + "}", name, invoiceOrder.Amount);
                        var orderKey = invoiceOrder.OrderKey;
                        // With no stored target the method stops before building a message, and
                        // Success stays unset.
                        if (string.IsNullOrWhiteSpace(invoiceOrder.NotificationValue))
                        {
                            return;
                        }
                        // Method codes other than Email and SMS match no case, so nothing is sent
                        // and Success stays unset.
                        switch ((NotificationMethod)invoiceOrder.NotificationMethod)
                        {
                            case NotificationMethod.Email:
                                var subject = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailSubjectTemplateInitiatePayemtOrder);
                                subject = subject.Replace(INVConstants.MN, invoiceOrder.MerchantName);
                                var htmlBody = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderBegining);
                                // A missing payer name is replaced with the word "customer".
                                htmlBody = htmlBody.Replace(INVConstants.CN, string.IsNullOrEmpty(invoiceOrder.PayerName) ? "customer" : invoiceOrder.PayerName);
                                htmlBody = htmlBody.Replace(INVConstants.MN, invoiceOrder.MerchantName);
                                htmlBody = htmlBody.Replace(INVConstants.AMNTFRMT, amountText);
                                var ipgPayment = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderCard);
                                ipgPayment = ipgPayment.Replace(INVConstants.PL, shortOrderUrl);
                                var orText = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderOr);
                                var walletInitiatePayment = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderWallet);
                                // For IpgAndWallet the wallet section carries no link, because the
                                // card section appended before it already has one.
                                walletInitiatePayment = walletInitiatePayment.Replace(INVConstants.PL, invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.IpgAndWallet ? "" : shortOrderUrl);
                                // Both flags give "Meeza Digital / mVisa", a single flag gives its
                                // own name, and neither gives empty text.
                                walletInitiatePayment = walletInitiatePayment.Replace(INVConstants.WalletService, isTahweel && ismVisa ? "Meeza Digital / mVisa": isTahweel? "Tahweel": ismVisa? "mVisa": string.Empty);
                                var ending = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderEnding);
                                // A lookup that returns its own key counts as no ending text.
                                if (ending == InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderEnding)
                                {
                                    ending = string.Empty;
                                }

                                var podText = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateInitiatePayemtOrderPOD);
                                podText = podText.Replace(INVConstants.PL, shortOrderUrl);
                                var htmlBodyBUilder = new StringBuilder();
                                htmlBodyBUilder.Append(htmlBody);
                                GenerateQrResponse generateQrRes = null;
                                var qRImageFile = string.Empty;
                                // A QR is requested for wallet-only and card-plus-wallet orders,
                                // and for card-only orders only when the resource environment name
                                // equals Test.
                                if ((invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.OnlyIPG && Resources.NotificationMessages.EnvironmentName == EnvironmentName.Test.ToString()) || invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.OnlyWallet || invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.IpgAndWallet)
                                {
                                    var generateQrReq = new GenerateQrRequest()
                                    {
                                        Amount = invoiceOrder.Amount,
                                        MerchantId = request.MerchantId.ToString("0"),
                                        TerminalId = request.TerminalId.ToString("0"),
                                        CustomerLabel = invoiceOrder.BillerRefNumber,
                                        TahweelQR = isTahweel,
                                        mVisaQR = ismVisa,
                                        OrderId = invoiceOrder.Id.ToString(),
                                        MaxNumberOfPayment = invoiceOrder.MaxNumberOfPayment
                                    };

                                    generateQrRes = CubeCommunicator.Instance.GenerateQr(generateQrReq);
                                    // An image is produced only when the QR call succeeds and
                                    // encoding works; otherwise the email is sent without an
                                    // attachment.
                                    if (generateQrRes != null && generateQrRes.Success)
                                    {
                                        var isoString = generateQrRes.ISOQR;
                                        var dedicatedCode = CodeDescriptor.Init(isoString);
                                        if (dedicatedCode != null && dedicatedCode.TryEncode())
                                        {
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
                                        // The "or" joiner and the wallet section are added only
                                        // when the QR call returned a response that does not flag
                                        // the merchant or terminal as inactive, whatever its
                                        // Success value.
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
                                    // Unlisted payment method values throw here, before the email
                                    // is sent, and Success stays unset.
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                if (!string.IsNullOrWhiteSpace(ending))
                                {
                                    htmlBodyBUilder.Append(ending);
                                }

                                // The email goes to the address stored on the order, not to one
                                // supplied in the request.
                                SendEmailRequest emailReq = new SendEmailRequest()
                                {
                                    MerchantId = request.MerchantId.ToString("0"),
                                    TerminalId = request.TerminalId.ToString("0"),
                                    EmailAddress = invoiceOrder.NotificationValue,
                                    EmailSubject = subject,
                                    EmailBody = htmlBodyBUilder.ToString()
                                };

                                // The QR is attached as a linked resource named imgQR with the
                                // image/jpeg type, and only when an image was produced.
                                if (!string.IsNullOrWhiteSpace(qRImageFile))
                                {
                                    emailReq.EmailAttachment = qRImageFile;
                                    emailReq.EmailAttachmentMediaType = "image/jpeg";
                                    emailReq.EmailAttachmentName = "imgQR";
                                    emailReq.AttachmentType = AttachmentType.LinkedResource;
                                }

                                CubeCommunicator.Instance.SendEmail(emailReq);
                                // Success is set only after SendEmail returns; if that call
                                // throws, Success is never set.
                                response.Success = true;
                                break;

                            case NotificationMethod.SMS:
                                var message = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrder);
                                // Pay-on-delivery orders switch to their own SMS template before
                                // any placeholder is filled.
                                if (invoiceOrder.PaymentMethod == (int)InvoiceHostPaymentMethod.PayOnDelivery)
                                {
                                    message = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplatePayOnDeliveryOrder);
                                }

                                message = message.Replace(INVConstants.MN, invoiceOrder.MerchantName);
                                var mrMessage = "";
                                // The reference template is formatted with the biller reference as
                                // argument {0}. Without a reference the MR placeholder is replaced
                                // with empty text.
                                if (!string.IsNullOrWhiteSpace(invoiceOrder.BillerRefNumber))
                                {
                                    mrMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrderMR);
                                    mrMessage = string.Format(mrMessage, invoiceOrder.BillerRefNumber);
                                }

                                message = message.Replace(INVConstants.MR, mrMessage);
                                message = message.Replace(INVConstants.PL, shortOrderUrl);
                                SendSmsRequest smsReq = new SendSmsRequest()
                                {
                                    MerchantId = request.MerchantId.ToString("0"),
                                    TerminalId = request.TerminalId.ToString("0"),
                                    MobileNumber = invoiceOrder.NotificationValue,
                                    SmsMessage = message
                                };
                                CubeCommunicator.Instance.SendSms(smsReq);
                                // Success is set only after SendSms returns without throwing.
                                response.Success = true;
                                break;
                        }
                    }
                }
            }
        }
    }
}
