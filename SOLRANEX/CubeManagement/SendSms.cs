/*
 * Finds the merchant, chooses the SMS text, checks the text and the mobile number, and sends
 * through the gateway that SmsGateway.Get returns for the bank. Along with the SMS it passes a
 * BankNotificationModel carrying the merchant, terminal and transaction ids. The template's
 * transaction must belong to the same merchant. Exceptions are caught and recorded on the response
 * by OperationResult.SetFailure.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BankNotificationManagement;
using Common.Message.CubeMessages;
using Framework.Core;
using Framework.Manager;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Sends an SMS for the pay page or the invoice host through the SMS gateway in use (the merchant's bank's own when
    /// the bank has one): SmsMessage as given, or for a completed transaction of the merchant (NotificationType 1,
    /// TransactionId) the bank's TransactionSMSTemplate filled with it ({Amount}, {MerchantName}, {MerchantID}, {PAN},
    /// {ReferenceNumber}). Success tells whether the gateway took the SMS.
    /// </summary>
    public class SendSms : CubeOperationBase<SendSmsRequest, SendSmsResponse>
    {
        /// <summary>
        /// NotificationType value that asks for the transaction template.
        /// </summary>
        private const int TxnComplete = 1;

        protected override void Execute(SendSmsRequest requestParameter, SendSmsResponse responseParameter)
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
                string text = requestParameter.SmsMessage;
                // A non-blank SmsMessage always wins. The template is used only when SmsMessage is
                // blank and NotificationType is TxnComplete. Any other blank case fails the next
                // check.
                if (string.IsNullOrWhiteSpace(text) && requestParameter.NotificationData != null
                    && requestParameter.NotificationData.NotificationType == TxnComplete)
                {
                    text = NotificationTemplate.Fill(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TransactionSMSTemplate, merchant.BankId),
                        TransactionSms(requestParameter.TransactionId, merchant));
                }
                // Checked after templating, so a template that fills to nothing is rejected too.
                if (string.IsNullOrWhiteSpace(text) || string.IsNullOrWhiteSpace(requestParameter.MobileNumber))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }
                // The "0" format drops any fraction from the decimal merchant id, so 12345.00
                // becomes "12345".
                var notification = new BankNotificationModel
                {
                    MerchantId = merchant.MerchantId.ToString("0"), MerchantName = merchant.MerchantName, MerchantRefId = merchant.MerchantRefId.ToString(),
                    TerminalId = requestParameter.TerminalId, TransactionId = requestParameter.TransactionId, ExternalReceiptNo = requestParameter.ExternalReceiptNo
                };
                // The same text is passed as both of SendSms's text arguments, together with the
                // log id and the bank id.
                responseParameter.Success = SmsGateway.Get(merchant.BankId).SendSms(requestParameter.MobileNumber, text, text, CommunicationLogId, merchant.BankId, notification);
                responseParameter.Message = responseParameter.Success ? null : MwServerConstants.SendMessageError;
            }
            catch (Exception ex)
            {
                OperationResult.SetFailure(responseParameter, ex, null, CommunicationLogId);
            }
        }

        /// <summary>The values of the merchant's transaction that the SMS template names.</summary>
        private static SMSModel TransactionSms(string transactionId, Merchant merchant)
        {
            long id;
            // A non-numeric id, a missing transaction and another merchant's transaction all
            // become InvalidRequest.
            TransactionData transaction = long.TryParse(transactionId, out id) ? TransactionDBHelper.GetTransaction(id) : null;
            if (transaction == null || transaction.MerchantId != merchant.MerchantId)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // The currency's decimal places set both the conversion and the N format. For example,
            // with 2 the format is {0:N2}, which shows two decimals with the current culture's
            // group separators. Trim removes the trailing space when Currency is empty.
            int decimalFraction = CurrencyManagement.GetDecimalFraction((int?)transaction.CurrencyId);
            return new SMSModel
            {
                Amount = string.Format("{0:N" + decimalFraction + "} {1}", AmountConverter.ConvertFromPiaster(transaction.Amount, decimalFraction), transaction.Currency).Trim(),
                MerchantName = merchant.MerchantName,
                MerchantID = merchant.MerchantId.ToString("0"),
                PAN = transaction.CardNo,
                ReferenceNumber = transaction.ID.ToString()
            };
        }
    }
}
