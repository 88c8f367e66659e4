/*
 * Moves invoice orders through their payment states. ConfirmPaymentOrderService counts one more
 * payment against an order, sets it to Paid or PArtialPaid, and stamps the reference, source and
 * date on it. It then stores an OrderPayment row and sends an SMS or email receipt.
 * RevertPaymentOrderService undoes one such payment: it counts down, resets the status and fields,
 * and deletes the OrderPayment row carrying the same reference and source.
 * CancelPaymentOrderService sets a caller-chosen status on an order that is not Paid. Each service
 * opens its own InvoiceCloudEntities and commits with a single SaveChanges, so a throw before that
 * point leaves the database untouched.
 */
using Common.Constants;
using DAL;
using INVCHost.Enums;
using INVCHost.Messages;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace INVCHost.Services
{
    /// <summary>
    /// Inverse of ConfirmPaymentOrderService for one payment; it needs the same reference and
    /// source values that confirmation received, because the OrderPayment row to delete is found by
    /// them.
    /// </summary>
    public class RevertPaymentOrderService : ServiceBase<ConfirmPaymentOrderReq, ConfirmPaymentOrderRes>
    {
        protected override void Execute(ConfirmPaymentOrderReq request, ConfirmPaymentOrderRes response)
        {
            string POID = request.OrderId;
            string PaymentRefNumber = request.PaymentRefNumber;
            string BraroNiaTxnSource = request.BraroNiaTxnSource;
            // Enum.Parse runs before any other check, so a null source throws
            // ArgumentNullException and an unknown name throws ArgumentException before the
            // reference is looked at.
            BraroNiaSource braroNiaSource = (BraroNiaSource)Enum.Parse(typeof(BraroNiaSource), BraroNiaTxnSource);

            if (string.IsNullOrEmpty(PaymentRefNumber))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.MissingArgument);
            }

            InvoiceCloudEntities dbContext = new InvoiceCloudEntities();

            IQueryable<InvoiceOrder> dbQuery;

            // Only orders already past Unpaid can be reverted.
            dbQuery = dbContext.InvoiceOrders
                .Where(s => s.OrderStatus != (int)OrderPaymentStatus.Unpaid);

            // A POID that parses as an integer is matched against Id, and any other text against
            // OrderKey; for example "1042" finds Id 1042 while "A1042" finds OrderKey "A1042". An
            // OrderKey made only of digits therefore cannot be reached through this field.
            if (!string.IsNullOrWhiteSpace(POID))
            {
                Int32 OrderId = 0;
                if (Int32.TryParse(request.OrderId, out OrderId))
                {
                    dbQuery = dbQuery.Where(i => i.Id == OrderId);
                }
                else
                {
                    dbQuery = dbQuery.Where(i => i.OrderKey == POID);
                }
            }
            // OrderRefId is an extra filter joined with AND, so when both it and POID are set they
            // must point to the same order; with neither set, the first qualifying order the
            // database returns is used.
            if (request.OrderRefId > 0)
            {
                dbQuery = dbQuery.Where(i => i.Id == request.OrderRefId);
            }

            var result = dbQuery.FirstOrDefault();

            if (result == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.OrderNotFound);
            }

            string merchantName = result.MerchantName;

            // Counting down comes before the range check. A count of 1 becomes 0 and the order
            // returns to Unpaid; 3 on a Paid order becomes 2 and turns PArtialPaid; 0 becomes -1
            // and throws. The throw happens before SaveChanges, so that decrement is never stored.
            result.NumberOfPayment -= 1;
            if (result.NumberOfPayment<0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.NumberOfPaymentInvalid);
            }
            if (result.NumberOfPayment == 0)
            {
                result.OrderStatus = (int)OrderPaymentStatus.Unpaid;
            }
            else if (result.OrderStatus == (int)OrderPaymentStatus.Paid)
            {
                result.OrderStatus = (int)OrderPaymentStatus.PArtialPaid;
            }

            // Order-level payment fields are cleared even when earlier payments remain, since the
            // order holds only one reference at a time.
            result.PaymentRefNumber = null;
            result.BraroNiaTxnSource = null;
            result.PaidDate = null;

            string currencyCode = dbContext.Currencies.FirstOrDefault(i => i.Code == result.Currency).Name;

            // Matches the values ConfirmPaymentOrderService writes: SystemReferenceNumber holds
            // the payment reference and NetworkReferenceNumber the source name. If no row matches,
            // only the order itself is reverted.
            var payment = dbContext.OrderPayments.FirstOrDefault(s => s.SystemReferenceNumber == PaymentRefNumber && s.NetworkReferenceNumber == BraroNiaTxnSource);
        
            if(payment!=null)
            {
                dbContext.OrderPayments.Remove(payment);
            }
            // One SaveChanges commits the order update and the row removal together.
            dbContext.SaveChanges();

            response.Success = true;
        }
    }
    /// <summary>
    /// Records one payment against an order and notifies the payer, and in some cases the merchant.
    /// </summary>
    public class ConfirmPaymentOrderService : ServiceBase<ConfirmPaymentOrderReq, ConfirmPaymentOrderRes>
    {
        protected override void Execute(ConfirmPaymentOrderReq request, ConfirmPaymentOrderRes response)
        {

            string POID     = request.OrderId;
            string PaymentRefNumber = request.PaymentRefNumber;
            string BraroNiaTxnSource  = request.BraroNiaTxnSource;
            // Stays 0 for a source not listed in the switch, and the payment-method lookup below
            // then searches for Type 0.
            int invoicePaymentMethod = 0;

            BraroNiaSource braroNiaSource = (BraroNiaSource)Enum.Parse(typeof(BraroNiaSource), BraroNiaTxnSource);

            // Maps the source onto an InvoicePaymentMethod: VisaMasterCard and JazzCashWallet
            // count as Card, QPAY as QPAY, and OTP and IbftIMD as OTP.
            switch (braroNiaSource)
            {
                case BraroNiaSource.VisaMasterCard:
                case BraroNiaSource.JazzCashWallet:
                    invoicePaymentMethod = (int)InvoicePaymentMethod.Card;
                    break;
                case BraroNiaSource.QPAY:
                    invoicePaymentMethod = (int)InvoicePaymentMethod.QPAY;
                    break;
                case BraroNiaSource.OTP:
                case BraroNiaSource.IbftIMD:
                    invoicePaymentMethod = (int)InvoicePaymentMethod.OTP;
                    break;
            }
                if (string.IsNullOrEmpty(PaymentRefNumber))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.MissingArgument);
            }

            InvoiceCloudEntities dbContext = new InvoiceCloudEntities();

            IQueryable<InvoiceOrder> dbQuery;

            // Orders in Unpaid or PArtialPaid status, or with the raw status values 3 or 4, can
            // take a payment; any other status leads to OrderNotFound below.
            dbQuery = dbContext.InvoiceOrders.Where(i => i.OrderStatus == (int)OrderPaymentStatus.Unpaid || i.OrderStatus == 3 || i.OrderStatus == 4 || i.OrderStatus == (int)OrderPaymentStatus.PArtialPaid);
            
            // Same lookup rules as the revert: a numeric POID matches Id, other text matches
            // OrderKey, and OrderRefId adds an AND filter.
            if (!string.IsNullOrWhiteSpace(POID))
            {
                Int32 OrderId = 0;
                if (Int32.TryParse(request.OrderId, out OrderId))
                {
                    dbQuery = dbQuery.Where(i => i.Id == OrderId);
                }
                else
                {
                    dbQuery = dbQuery.Where(i =>i.OrderKey == POID);
                }
            }
            if (request.OrderRefId > 0)
            {
                dbQuery = dbQuery.Where(i => i.Id == request.OrderRefId);
            }

           InvoiceOrder result =dbQuery.FirstOrDefault();

            if(result == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.OrderNotFound);
            }

            string merchantName     = result.MerchantName;
            // Counting up comes before the limit check. With MaxNumberOfPayment 3, a count of 1
            // becomes 2 and the order is PArtialPaid; 2 becomes 3 and it is Paid; 3 becomes 4 and
            // throws MaximumPaymentReached before anything is saved.
            result.NumberOfPayment ++;
            if (result.NumberOfPayment > result.MaxNumberOfPayment)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.MaximumPaymentReached);
            }
            if (result.NumberOfPayment == result.MaxNumberOfPayment)
            {
                result.OrderStatus = (int)OrderPaymentStatus.Paid;
            }
            else if (result.NumberOfPayment < result.MaxNumberOfPayment)
            {
                result.OrderStatus = (int)OrderPaymentStatus.PArtialPaid;
            }
            // These fields always hold the latest payment; earlier references survive only in the
            // OrderPayment rows.
            result.PaymentRefNumber = PaymentRefNumber;
            result.BraroNiaTxnSource  = BraroNiaTxnSource;
            result.PaidDate         = DateTime.Now;

            string currencyCode = string.Empty;
            // result is already known to be non-null here, so a payment row is always built. It
            // records the order's whole Amount, the currency found by matching Currency to a
            // Currencies Code, and the first PaymentMethods row whose Type equals the mapped
            // method.
            if (result != null)
            {
                var curency = dbContext.Currencies.FirstOrDefault(i => i.Code == result.Currency);
                var payment = new OrderPayment();
                payment.PaidDate                = DateTime.Now;
                payment.Amount                  = result.Amount;
                payment.SystemReferenceNumber   = PaymentRefNumber;
                payment.NetworkReferenceNumber  = BraroNiaTxnSource;
                payment.PaymentMethodId         = dbContext.PaymentMethods.FirstOrDefault(x => x.Type == invoicePaymentMethod).Id;
                payment.CurrencyId              = curency.Id;
                payment.InvoiceOrderId          = result.Id;
                payment.IsDeleted               = false;
                payment.CreationTime            = DateTime.Now;

                // The currency Name is kept for the amount text in the SMS and email.
                currencyCode = curency.Name;
                dbContext.OrderPayments.Add(payment);

            }

            // Saving before any notification means a failure while sending leaves the payment
            // recorded, while the exception still reaches the caller.
            dbContext.SaveChanges();

            // Stays null unless the Email branch sets it from the request, so the merchant
            // fallback email below goes out without it.
            long? BraroNiaRefNo = null;
            string notificationValue        = result.NotificationValue;
            // A blank NotificationValue ends the method here, before the merchant email and before
            // Success is set.
            if (string.IsNullOrWhiteSpace(notificationValue))
            {
                return;
            }
           
            bool emailSent = false;
            // NotificationValue is read as a mobile number for SMS and as the address list for
            // Email; any other method sends nothing to the payer.
            switch ((NotificationMethod)result.NotificationMethod)
            {
                case NotificationMethod.SMS:
                    // Fills the SMS template placeholders with the order Id, payment reference and
                    // merchant name. The MR placeholder gets a biller-reference fragment built
                    // with string.Format, or is removed when BillerRefNumber is blank.
                    string smsBody = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateConfirmPayemtOrder);
                    smsBody = smsBody.Replace(INVConstants.OID, result.Id.ToString());
                    smsBody = smsBody.Replace(INVConstants.PRN, PaymentRefNumber);
                    smsBody = smsBody.Replace(INVConstants.MN, result.MerchantName);
                    string mr = "";
                    if (!string.IsNullOrWhiteSpace(result.BillerRefNumber))
                    {
                        mr = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateInitiatePayemtOrderMR);
                        mr = string.Format(mr, result.BillerRefNumber);
                    }
                    smsBody = smsBody.Replace(INVConstants.MR, mr);

                    // A missing MerchantId or TerminalId is sent as "0".
                    var sendSmsReq = new Communicator.Messages.SendSmsRequest
                    {
                        MerchantId           = result.MerchantId.GetValueOrDefault().ToString("0"),
                        TerminalId           = result.TerminalId.GetValueOrDefault().ToString("0"),
                        MobileNumber         = notificationValue,
                        SmsMessage           = smsBody
                    };
                    // Uses two decimals unless the matching Currencies row sets another count;
                    // with DecimalPlace 3 and Amount 12.5, the text is the currency name followed
                    // by "12.500".
                    int DecimalPlace = 2;
                    if (result.Currency > 0)
                    {
                        var dbCurrency = dbContext.Currencies.FirstOrDefault(s => s.Code == result.Currency);
                        DecimalPlace = dbCurrency != null ? dbCurrency.DecimalPlace : DecimalPlace;
                    }
                    string amountFormatted = String.Format("{0} {1:N" + DecimalPlace.ToString() + "}", currencyCode, result.Amount);
                    // TransactionAmount is the amount in hundredths with no separator, so 12.34
                    // becomes "1234". PaidDate uses the current time, not the stamped PaidDate.
                    // PaymentMethod and ReceiptNo from the request replace the mapped method name
                    // and the POID when they are not blank.
                    sendSmsReq.NotificationData = new Communicator.Messages.NotificationObject
                    {
                        AmountFormatted = amountFormatted,
                        MerchantName = merchantName,
                        PayerName = request.PayerName,
                        PaidDate = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"),
                        PaymentRefNumber = PaymentRefNumber,
                        InvoicePaymentMethod = string.IsNullOrWhiteSpace(request.PaymentMethod) ? ((InvoicePaymentMethod)invoicePaymentMethod).ToString() : request.PaymentMethod,
                        MerchantReference = string.IsNullOrWhiteSpace(request.ReceiptNo) ? POID : request.ReceiptNo,
                        NotificationType = NotificationType.ConfirmPaymentOrder,
                        TransactionAmount = ((result.Amount) * 100).ToString("0")///Transaction Amount have no decimal points
                    };

                    Communicator.CubeCommunicator.Instance.SendSms(sendSmsReq);
                    break;
                case NotificationMethod.Email:
                    // When the configured environment name equals EnvironmentName.Test, the
                    // merchant email is appended after a semicolon so both addresses receive the
                    // receipt.
                    string environment = InvoiceNotificationMessages.Get(AppCofigurationsConstants.EnvironmentName);
                    if (!string.IsNullOrWhiteSpace(environment))
                    {
                        if (environment == EnvironmentName.Test.ToString() && !string.IsNullOrWhiteSpace(request.MerchantEmail))
                        {
                            notificationValue = notificationValue + ";" + request.MerchantEmail;
                        }
                    }
                    BraroNiaRefNo = request.BraroNiaRefNo;
                    SendEmailNotification(PaymentRefNumber,
                                          result,
                                          merchantName,
                                          notificationValue,
                                          string.IsNullOrWhiteSpace(request.PaymentMethod) ? ((InvoicePaymentMethod)invoicePaymentMethod).ToString() : request.PaymentMethod,
                                          request.PayerName,
                                          string.IsNullOrWhiteSpace(request.ReceiptNo) ? POID : request.ReceiptNo,
                                          currencyCode,
                                          BraroNiaRefNo,
                                          DateTime.Now);
                    // Setting this skips the merchant fallback below for every Email order, so
                    // outside the Test environment the merchant gets no copy.
                    emailSent = true;
                    break;
                default:
                    break;
            }

            // For SMS or other methods, the merchant still gets the confirmation email when
            // MerchantEmail is given.
            if (!emailSent && !string.IsNullOrWhiteSpace(request.MerchantEmail))
            {
                SendEmailNotification(PaymentRefNumber,
                       result,
                       merchantName,
                       request.MerchantEmail,
                       string.IsNullOrWhiteSpace(request.PaymentMethod) ? ((InvoicePaymentMethod)invoicePaymentMethod).ToString() : request.PaymentMethod,
                       request.PayerName,
                       string.IsNullOrWhiteSpace(request.ReceiptNo) ? POID : request.ReceiptNo,
                       currencyCode,
                       BraroNiaRefNo,
                       DateTime.Now);

            }

            response.Success = true;
        }

        /// <summary>
        /// Builds the confirmation email from templates and hands it to the communicator; date
        /// fills the paid date and paid time placeholders.
        /// </summary>
        private static void SendEmailNotification(string paymentRefNumber,
                                                  InvoiceOrder invoiceOrder,
                                                  string merchantName,
                                                  string email,
                                                  string invoicePaymentMethod,
                                                  string payerName,
                                                  string poid,
                                                  string currencyFormat,
                                                  long? BraroNiaRefNo,
                                                  DateTime date)
        {
            string subject = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailSubjectTemplateConfirmPayemtOrder);
            subject = subject.Replace(INVConstants.MN, merchantName);

            string body = InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateConfirmPayemtOrder);
            body = body.Replace(INVConstants.MN, merchantName);
            body = body.Replace(INVConstants.OID, invoiceOrder.Id.ToString());
            body = body.Replace(INVConstants.PRN, paymentRefNumber);
            body = body.Replace(INVConstants.PaidDate, date.ToString("dd/MM/yyyy"));
            body = body.Replace(INVConstants.PaidTime, date.ToString("hh:mm tt"));
            // Multi-payment orders get an extra section with the totals; for example,
            // MaxNumberOfPayment 4 and NumberOfPayment 1 show 4 payments, 1 paid and 3 unpaid,
            // using the count the caller already incremented.
            if (invoiceOrder.MaxNumberOfPayment > 1)
            {
                string bodyInstance =InvoiceNotificationMessages.Get(InvoiceMessageConstants.EmailMessageTemplateConfirmPayemtOrderInstances);
                bodyInstance = bodyInstance.Replace(INVConstants.NoOFPayment, invoiceOrder.MaxNumberOfPayment.ToString());
                bodyInstance = bodyInstance.Replace(INVConstants.NoOFPaid,    invoiceOrder.NumberOfPayment.ToString());
                bodyInstance = bodyInstance.Replace(INVConstants.NoOFUnpaid,  (invoiceOrder.MaxNumberOfPayment - invoiceOrder.NumberOfPayment).ToString());
                body += bodyInstance;
            }
               
           
            var sendEmailReq = new Communicator.Messages.SendEmailRequest
            {
                MerchantId   = invoiceOrder.MerchantId.GetValueOrDefault().ToString("0"),
                TerminalId   = invoiceOrder.TerminalId.GetValueOrDefault().ToString("0"),
                EmailAddress = email,
                EmailSubject = subject,
                EmailBody    = body,
                BraroNiaRefNo  = BraroNiaRefNo
            };

            // Opens its own context only to read the currency's DecimalPlace, with the same
            // default of 2 as the SMS path.
            InvoiceCloudEntities dbContext = new InvoiceCloudEntities();
            int DecimalPlace = 2;
            if (invoiceOrder.Currency > 0)
            { 
                    var dbCurrency = dbContext.Currencies.FirstOrDefault(s => s.Code == invoiceOrder.Currency);
                    DecimalPlace = dbCurrency != null ? dbCurrency.DecimalPlace : DecimalPlace;
            }
            string amountFormatted = String.Format("{0} {1:N" + DecimalPlace.ToString() + "}", currencyFormat, invoiceOrder.Amount);
            // Same NotificationObject fields as the SMS path, including TransactionAmount in
            // hundredths.
            sendEmailReq.NotificationData = new Communicator.Messages.NotificationObject
            {
                AmountFormatted = amountFormatted,
                MerchantName = merchantName,
                PayerName = payerName,
                PaidDate = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"),
                PaymentRefNumber = paymentRefNumber,
                InvoicePaymentMethod = invoicePaymentMethod,
                MerchantReference = poid,
                NotificationType = NotificationType.ConfirmPaymentOrder,
                TransactionAmount = ((invoiceOrder.Amount) * 100).ToString("0")///Transaction Amount have no decimal points
            };
            Communicator.CubeCommunicator.Instance.SendEmail(sendEmailReq);
        }
    }
    /// <summary>
    /// Moves an order to a caller-chosen status other than Unpaid or Paid.
    /// </summary>
    public class CancelPaymentOrderService : ServiceBase<CancelPaymentOrderReq, CancelPaymentOrderRes>
    {
        protected override void Execute(CancelPaymentOrderReq request, CancelPaymentOrderRes response)
        {
            InvoiceOrder iOrder = null;
            InvoiceCloudEntities dbContext = new InvoiceCloudEntities();

            // OrderId is tried first; OrderKey is used only when no Id was given or no order had
            // that Id.
            if (request != null && request.OrderId > 0)
                iOrder = dbContext.InvoiceOrders.FirstOrDefault(x => x.Id == request.OrderId);

            if (iOrder is null && request != null && !string.IsNullOrWhiteSpace(request.OrderKey))
                iOrder = dbContext.InvoiceOrders.FirstOrDefault(x => x.OrderKey == request.OrderKey);

            if (iOrder is null)
                throw new InvoiceCloudException(ErrorMessagesEnum.PaymentOrderNotFound);

            // Only statuses other than Unpaid and Paid may be set here; Unpaid and Paid are set by
            // the confirm and revert services from the payment count.
            if (request.Status == OrderPaymentStatus.Unpaid || request.Status == OrderPaymentStatus.Paid)
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidStatus);

            // A fully Paid order is refused with the MaximumPaymentReached error, while a
            // PArtialPaid order can still be changed.
            if (iOrder.OrderStatus == (int)OrderPaymentStatus.Paid)
                throw new InvoiceCloudException(ErrorMessagesEnum.MaximumPaymentReached);

            iOrder.OrderStatus = ((int)request.Status);
            
            dbContext.SaveChanges();

            // Only Message is set on the response here.
            response.Message = "Success";
        }
    }
}
