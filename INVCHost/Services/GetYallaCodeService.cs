/*
 * Validates the request, loads the order if it is neither paid nor refunded, gives it a random
 * eight-digit payment code if it has none, and stores the payer name and notification value. Only
 * after saving does it build the amount text and send the code by email or SMS, depending on the
 * method stored on the order. GenerateYallaCode draws candidate codes from NextSecureInt and
 * checks each one against existing orders through the same context.
 */
using Common.Constants;
using DAL;
using INVCHost.Communicator;
using INVCHost.Communicator.Messages;
using INVCHost.Messages;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace INVCHost.Services
{
    /// <summary>
    /// service class to assign a payment code to a pending invoice order and notify the payer
    /// </summary>
    public class GetYallaCodeService : ServiceBase<GetYallaCodeReq, GetYallaCodeRes>
    {
        /// <summary>
        /// Implement code to assign the payment code, store the payer details and send the code by email or sms
        /// </summary>
        /// <param name="request">request message with order id, payer name and notification value</param>
        /// <param name="response">response message with the payment code</param>
        protected override void Execute(GetYallaCodeReq request, GetYallaCodeRes response)
        {
            // The order id must be positive, and the payer name and notification value must
            // contain more than whitespace.
            if (request.OrderId <= 0 || string.IsNullOrWhiteSpace(request.PayerName) || string.IsNullOrWhiteSpace(request.NotificationValue))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.RequiredFieldsMissing);
            }

            var ctx = new InvoiceCloudEntities();

            // Any status other than paid or refunded counts as pending.
            var order = ctx.InvoiceOrders
                .FirstOrDefault(x => x.Id == request.OrderId &&
                x.OrderStatus != (int)OrderStatus.Paid &&
                x.OrderStatus != (int)OrderStatus.Refunded);

            if (order == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.NoPendingInvoice);
            }

            // An existing code is kept, so repeated calls for one order return the same code.
            if (string.IsNullOrWhiteSpace(order.YallaCode))
            {
                order.YallaCode = GenerateYallaCode(ctx);
            }

            order.PayerName = request.PayerName;
            order.NotificationValue = request.NotificationValue;
            // Saving comes before any notification is sent, so a failed send still leaves the code
            // and payer details stored.
            ctx.SaveChanges();

            response.YallaCode = order.YallaCode;
            response.Success = true;

            // here to prepare either sms or email sending to the user's mobile or email.
            var orderCurr = ctx.Currencies.FirstOrDefault(s => s.Code == order.Currency);
            // With no matching currency row, the amount uses two decimals and the default
            // currency. For example, DecimalPlace 3, name ABC and amount 12.5 give "ABC 12.500".
            int currencyDecimalDigits = orderCurr != null ? orderCurr.DecimalPlace : 2;
            string currencySymbol = orderCurr != null ? orderCurr.Name : INVConstants.DefaultCurrency;
            string amtStr = string.Format("{0} {1:N" + currencyDecimalDigits.ToString() + "}",
                currencySymbol, order.Amount);

            // The method comes from the stored order, not the request. Any value other than email
            // or SMS sends nothing.
            switch ((NotificationMethod)order.NotificationMethod)
            {
                case NotificationMethod.Email:
                    string subject = InvoiceNotificationMessages.Get(InvoiceMessageConstants.YallaCodeEmailSubjectTemplate);
                    subject = subject.Replace(INVConstants.MN, order.MerchantName);
                    string emailBody = InvoiceNotificationMessages.Get(InvoiceMessageConstants.YallaCodeEmailBodyTemplate);
                    emailBody = emailBody.Replace(INVConstants.CN, request.PayerName)
                        .Replace(INVConstants.MN, order.MerchantName)
                        .Replace(INVConstants.AMNTFRMT, amtStr)
                        .Replace(INVConstants.YC, response.YallaCode);

                    // Missing merchant or terminal ids are sent as "0".
                    var emailReq = new SendEmailRequest()
                    {
                        MerchantId = order.MerchantId.GetValueOrDefault().ToString("0"),
                        TerminalId = order.TerminalId.GetValueOrDefault().ToString("0"),
                        EmailAddress = request.NotificationValue,
                        EmailSubject = subject,
                        EmailBody = emailBody,
                        NotificationData = null
                    };

                    CubeCommunicator.Instance.SendEmail(emailReq);
                    break;
                case NotificationMethod.SMS:
                    string smsMessage = InvoiceNotificationMessages.Get(InvoiceMessageConstants.YallaCodeSMSTemplate);
                    smsMessage = smsMessage.Replace(INVConstants.MN, order.MerchantName)
                        .Replace(INVConstants.YC, response.YallaCode);

                    var smsRequest = new SendSmsRequest()
                    {
                        MerchantId = order.MerchantId.GetValueOrDefault().ToString("0"),
                        TerminalId = order.TerminalId.GetValueOrDefault().ToString("0"),
                        MobileNumber = request.NotificationValue,
                        SmsMessage = smsMessage
                    };

                    CubeCommunicator.Instance.SendSms(smsRequest);
                    break;
            }
        }

        private string GenerateYallaCode(InvoiceCloudEntities ctx)
        {
            using (var rnd = new RNGCryptoServiceProvider())
            {
                string code = null;
                // There are up to 101 attempts. If every candidate is already taken, the last one
                // is returned anyway.
                for (int i = 0; i <= 100; i++)
                {
                    // The upper bound is exclusive, so codes run from 10000000 to 99999998 and
                    // always have eight digits.
                    code = NextSecureInt(rnd, 10000000, 99999999).ToString();
                    if (!ctx.InvoiceOrders.Any(x => x.YallaCode == code))
                    {
                        break;
                    }
                }
                return code;
            }
        }

        /// <summary>
        /// maxValue must exceed minValue, or range is zero and the modulo divides by zero.
        /// </summary>
        private static int NextSecureInt(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            // Limit is the largest multiple of range that fits in a uint. Values at or above it
            // are redrawn so that every remainder is equally likely. For range 89999999, the
            // remainder of uint.MaxValue is 64967342, which gives a limit of 4229999953.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            var buffer = new byte[4];
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);
            return (int)(minValue + (value % range));
        }
    }
}
