/*
 * Verifies a one-time code sent to a mobile number. With a POID it checks the order's newest code
 * and, on a match, records the payment through ConfirmPaymentOrderService. Without a POID it only
 * checks the Otp row picked by request.Id. Failed checks come back as Success = false with a
 * template message rather than as exceptions.
 */
using Common.Constants;
using DAL;
using INVCHost.Messages;
using System;
using System.Linq;

namespace INVCHost.Services
{
	public class CheckOTPService : ServiceBase<CheckOTPServiceInqReq, CheckOTPServiceInqRes>
	{
		protected override void Execute(CheckOTPServiceInqReq request, CheckOTPServiceInqRes response)
		{
			string MobileNumber = request.MobileNumber;
			string OTP         = request.OTP;
			string POID        = request.POID;
			if (string.IsNullOrWhiteSpace(MobileNumber) || string.IsNullOrWhiteSpace(OTP))
			{
				throw new InvoiceCloudException(ErrorMessagesEnum.MissingArgument);
			}

			using (InvoiceCloudEntities dbContext = new InvoiceCloudEntities())
			{
				if (!string.IsNullOrWhiteSpace(POID))
				{
					var dbInvoice = dbContext.InvoiceOrders.FirstOrDefault(i => i.OrderKey == POID);
					if (dbInvoice == null)
					{
						throw new InvoiceCloudException(ErrorMessagesEnum.OrderNotFound);
					}
					// An order whose OrderStatus is 1 gets the OrderIsPaid template instead of a
					// code check; the paid-date placeholder gets PaidDate, or an empty string when
					// it is null.
					if (dbInvoice.OrderStatus == 1)
					{
						response.Success = false;
						string msg1 = InvoiceNotificationMessages.Get(InvoiceMessageConstants.OrderIsPaid);
						msg1 = msg1.Replace(INVConstants.PaidDate, dbInvoice.PaidDate.HasValue ? dbInvoice.PaidDate.ToString() : string.Empty);
						response.Message = msg1;
						return;
					}
					// Only the newest code counts, taken as the Otp with the highest Id, so
					// earlier codes stop working once another is issued.
					var otp = dbInvoice.Otps.OrderByDescending(s => s.Id).FirstOrDefault();
					if (otp == null)
					{
						string msg = InvoiceNotificationMessages.Get(InvoiceMessageConstants.NotFoundNotification);
						msg = msg.Replace(INVConstants.POID, POID);

						response.Message = msg;
						response.Success = false;
						return;
					}
					// Expired and mismatched codes share one message; ExpireDate is compared with
					// local time and the code comparison is exact and case-sensitive.
					if (otp.ExpireDate < DateTime.Now || otp.Code != OTP )
					{
						string msg = InvoiceNotificationMessages.Get(InvoiceMessageConstants.InvalidOTPOrExpireDate);

						response.Message = msg;
						response.Success = false;
						return;
					}

					// The mobile number becomes the payment reference and "OTP" the source name,
					// so the stored OrderPayment carries these two values.
					ConfirmPaymentOrderReq confirmPaymentRequest = new ConfirmPaymentOrderReq
					{
						OrderId = POID,
						PaymentRefNumber = MobileNumber,
						BraroNiaTxnSource = BraroNiaSource.OTP.ToString()
					};

					var serviceConfirmPayment = new ConfirmPaymentOrderService
					{
						AllowAnonymous = true
					};
					
					// Any exception from the confirmation propagates out of this method; otherwise
					// success is reported without reading the confirmation's response.
					serviceConfirmPayment.ExecuteOperation(confirmPaymentRequest);
					response.Message = string.Empty;
					response.Success = true;
				}
				else
				{
					var otpDB = dbContext.Otps.FirstOrDefault(s =>  s.Id == request.Id);
					if (otpDB == null)
					{
						string msg = InvoiceNotificationMessages.Get(InvoiceMessageConstants.NotFoundNotification);
						// With no POID this branch substitutes null, which String.Replace treats
						// as removing the placeholder.
						msg = msg.Replace(INVConstants.POID, POID);

						response.Message = msg;
						response.Success = false;
						return;
					}
					if (otpDB.ExpireDate < DateTime.Now || otpDB.Code != OTP)
					{
						string msg = InvoiceNotificationMessages.Get(InvoiceMessageConstants.InvalidOTPOrExpireDate);

						response.Message = msg;
						response.Success = false;
						return;
					}

					response.Message = string.Empty;
					response.Success = true;
				}
			}

		}
	}
}
