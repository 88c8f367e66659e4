/*
 * Finds the merchant, may replace the given subject and body with its bank's templates, then hands
 * the message to EmailManager with the bank id and attachment. Any exception, including the
 * validation errors thrown here, is caught and recorded on the response by
 * OperationResult.SetFailure, not passed on to the caller.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Core;
using Framework.Manager;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Sends the invoice host's e-mail of an order through the mail server in use: the subject and body as given, unless
    /// the merchant's bank has its own order template (OrderRequest... for a new order, NotificationType 1, OrderPayment...
    /// for a payment, 0), which is filled with NotificationData ({MerchantName}, {PayerName}, {AmountFormatted},
    /// {PayLink}, ...). Success tells whether the mail server took it.
    /// </summary>
    public class SendEmail : CubeOperationBase<SendEmailRequest, SendEmailResponse>
    {
        /// <summary>
        /// NotificationType value that selects the order-request templates. Any other value selects
        /// the order-payment ones.
        /// </summary>
        private const int InitiateOrder = 1;
        /// <summary>
        /// AttachmentType value that makes EmailManager send the attachment as a linked resource.
        /// </summary>
        private const int LinkedResource = 2;

        protected override void Execute(SendEmailRequest requestParameter, SendEmailResponse responseParameter)
        {
            try
            {
                decimal merchantId;
                // The TryParse result is ignored. An unparsable MerchantId leaves 0, which is
                // looked up like any id, and when nothing matches it ends in
                // MerchantNotExistsError.
                decimal.TryParse(requestParameter.MerchantId, out merchantId);
                Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId);
                if (merchant == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
                }
                string subject = requestParameter.EmailSubject, body = requestParameter.EmailBody;
                var data = requestParameter.NotificationData;
                if (data != null)
                {
                    bool isOrder = data.NotificationType == InitiateOrder;
                    // Subject and body fall back separately, so a bank can override just one of
                    // them. Each ?? keeps the caller's text when BankTemplate returns null.
                    subject = BankTemplate(isOrder ? ConfParameterConstants.OrderRequestSubjectEmailTemplate : ConfParameterConstants.OrderPaymentSubjectEmailTemplate, merchant.BankId, data) ?? subject;
                    body = BankTemplate(isOrder ? ConfParameterConstants.OrderRequestBodyEmailTemplate : ConfParameterConstants.OrderPaymentBodyEmailTemplate, merchant.BankId, data) ?? body;
                }
                // Checked after templating, so a blank body from the caller is accepted when the
                // bank's template fills it.
                if (string.IsNullOrWhiteSpace(requestParameter.EmailAddress) || string.IsNullOrWhiteSpace(body))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }
                responseParameter.Success = EmailManager.SendEmail(requestParameter.EmailAddress, subject, body, merchant.BankId,
                    requestParameter.EmailAttachment, requestParameter.EmailAttachmentMediaType, requestParameter.EmailAttachmentName,
                    requestParameter.AttachmentType == LinkedResource);
                // A message is set only when the mail server did not take the mail.
                responseParameter.Message = responseParameter.Success ? null : MwServerConstants.SendMessageError;
            }
            catch (Exception ex)
            {
                OperationResult.SetFailure(responseParameter, ex, null, CommunicationLogId);
            }
        }

        private static string BankTemplate(string key, long? bankId, NotificationObject data)
        {
            // Read per bank id. A null or blank value gives null, which means the caller's text
            // stays in place.
            string template = SysConfigurationManager.GetConfParameterValue(key, bankId);
            return string.IsNullOrWhiteSpace(template) ? null : NotificationTemplate.Fill(template, data);
        }
    }
}
