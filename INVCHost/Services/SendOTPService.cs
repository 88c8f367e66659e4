/*
 * Validates the POID and mobile number, loads the matching order and stores a new random six-digit
 * code with its expiry. It puts the new row's id in the response, fills the SMS template with the
 * code, the formatted amount and the merchant name, and posts it to the Cube. The Otp row is saved
 * before the SMS is sent, so a failing send still leaves the code stored and throws out of
 * Execute.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Common.Constants;
using DAL;
using INVCHost.Communicator;
using INVCHost.Communicator.Messages;
using INVCHost.Messages;

namespace INVCHost.Services
{
    /// <summary>
    /// Sends the payer of a payment order (by its key, the POID) a one-time code by SMS (through the Cube's SendSms): the
    /// order's newest Otp, valid OtpValidMinutes. Answers its id; CheckOTP checks the code and then pays the order.
    /// </summary>
    public class SendOTPService : ServiceBase<SendOTPServiceInqReq, SendOTPServiceInqRes>
    {
        private const int OtpValidMinutes = 5;

        protected override void Execute(SendOTPServiceInqReq request, SendOTPServiceInqRes response)
        {
            if (string.IsNullOrWhiteSpace(request.POID) || string.IsNullOrWhiteSpace(request.MobileNumber))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.MissingArgument);
            }

            using (var dbContext = new InvoiceCloudEntities())
            {
                var order = dbContext.InvoiceOrders.FirstOrDefault(o => o.OrderKey == request.POID);
                if (order == null)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.OrderNotFound);
                }

                // Four bytes from a cryptographic generator are reduced modulo 1,000,000 and
                // zero-padded; for example, a value of 4,000,123 gives 123, written as 000123.
                byte[] random = new byte[4];
                using (var generator = RandomNumberGenerator.Create())
                    generator.GetBytes(random);
                var otp = new Otp
                {
                    InvoiceOrderId = order.Id,
                    Code = (BitConverter.ToUInt32(random, 0) % 1000000).ToString("D6"),
                    ExpireDate = DateTime.Now.AddMinutes(OtpValidMinutes)
                };
                dbContext.Otps.Add(otp);
                dbContext.SaveChanges();
                response.Id = otp.Id;

                var currency = dbContext.Currencies.FirstOrDefault(c => c.Code == order.Currency);
                // Decimal places come from the currency row, else 2; for example, DecimalPlace 3
                // and Amount 12.5 give the format "{1:N3}" and the text "12.500" after the
                // currency name.
                string amount = string.Format("{0} {1:N" + (currency != null ? currency.DecimalPlace : 2) + "}",
                    currency != null ? currency.Name : INVConstants.DefaultCurrency, order.Amount);
                string message = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplateOTP)
                    .Replace(INVConstants.OTP, otp.Code)
                    .Replace(INVConstants.AMNTFRMT, amount)
                    .Replace(INVConstants.MN, order.MerchantName);
                // The Cube's answer is not read, because a failed call throws from
                // CubeCommunicator.Send instead; a null MerchantId or TerminalId is sent as "0".
                CubeCommunicator.Instance.SendSms(new SendSmsRequest
                {
                    MerchantId = order.MerchantId.GetValueOrDefault().ToString("0"),
                    TerminalId = order.TerminalId.GetValueOrDefault().ToString("0"),
                    MobileNumber = request.MobileNumber,
                    SmsMessage = message
                });
            }
        }
    }
}
