/*
 * Adds to the logged operation base the language a terminal asked for, and helpers that depend on
 * it. GetErrorMessage turns an error code into text through a fallback chain: first the resource
 * in the request's culture, then the enum member's Description attribute, then the member name
 * made into words. StoreCashTransaction records a payment taken outside the card hosts as an
 * approved transaction. SendSms picks the Arabic text only for Arabic requests and sends it
 * through the bank's SMS gateway. Derived operations set RequestLanguage before calling the
 * message helpers; it defaults to English.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Message.BankNotificationManagement;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace Framework.Core
{
    /// <summary>
    /// Base of the Cube's operations answering POS terminals and PayInterface: the communication log of
    /// SOLRANEXOperationBase plus the language of the request and its error messages.
    /// </summary>
    public abstract class CubeOperationBase<T, R> : SOLRANEXOperationBase<T, R>
        where T : new()
        where R : new()
    {
        /// <summary>Language the terminal asked for; error messages and culture follow it.</summary>
        public CUBELang RequestLanguage { get; set; } = CUBELang.EN;

        /// <summary>
        /// Arabic maps to ar-EG, Farsi to fa-IR, and any other language to en-US. A new culture
        /// object is built on each call.
        /// </summary>
        protected CultureInfo GetCulture(CUBELang language)
        {
            if (language == CUBELang.AR)
            {
                return new CultureInfo("ar-EG");
            }
            if (language == CUBELang.FA)
            {
                return new CultureInfo("fa-IR");
            }
            return new CultureInfo("en-US");
        }

        /// <summary>The text of an error message in the request's language.</summary>
        protected string GetErrorMessage(ErrorMessagesEnum errorMessage)
        {
            // First choice: the resource string for the enum member's name in the request's
            // culture.
            var text = ErrorMessages.ResourceManager.GetString(errorMessage.ToString(), GetCulture(RequestLanguage));
            if (!string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            // Second choice: the Description attribute of the enum member. A value outside the
            // enum has no field, so this step is skipped.
            var field = typeof(ErrorMessagesEnum).GetField(errorMessage.ToString());
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            if (description != null && !string.IsNullOrWhiteSpace(description.Description))
            {
                return description.Description;
            }
            // Last choice: the name as a sentence. "Invalid_PIN" becomes "Invalid PIN" and then
            // "Invalid pin"; "TerminalNotFound" becomes "Terminal not found". An undefined value
            // such as 999 stays "999".
            var words = Regex.Replace(errorMessage.ToString().Replace('_', ' '), "(?<=[a-z0-9])(?=[A-Z])", " ").Trim();
            return words.Length == 0 ? words : char.ToUpper(words[0]) + words.Substring(1).ToLower();
        }

        /// <summary>
        /// Any int is cast without a range check; values the enum does not define fall through to
        /// the last step of the chain.
        /// </summary>
        protected string GetErrorMessage(int errorMessage)
        {
            return GetErrorMessage((ErrorMessagesEnum)errorMessage);
        }

        /// <summary>Stores a payment the Cube took outside the card hosts (cash, wallet) as an approved transaction; answers its id.</summary>
        protected long? StoreCashTransaction(decimal amount, Merchant merchant, Terminal terminal, string receiptToken,
            string mobileNumber = null, string extraInformation = null, string invoiceNumber = null, string systemTraceNr = null,
            string invoiceReference1 = null, string invoiceReference2 = null, string invoiceReference3 = null,
            TransactionTypeLookup? transactionType = null, string orderId = null, TransactionCurrency? currency = null)
        {
            // Nothing is stored without both merchant and terminal; the caller gets null.
            if (merchant == null || terminal == null)
            {
                return null;
            }
            // Stored with ResponseCode 0 and the server's local time. The receipt token serves as
            // both ReceiptToken and URN.
            var transaction = new Transaction
            {
                Date = DateTime.Now,
                Amount = amount,
                MerchantId = merchant.MerchantId,
                MerchantRefId = merchant.MerchantRefId,
                MerchantName = merchant.MerchantName,
                AggregatorId = merchant.AggregatorId,
                TerminalId = terminal.TerminalId,
                TerminalNodeId = terminal.NodeId,
                ResponseCode = 0,
                ReceiptToken = receiptToken,
                URN = receiptToken,
                Mobile = mobileNumber,
                ExtraInformation = extraInformation,
                InvoiceNumber = invoiceNumber,
                STAN = systemTraceNr,
                InvoiceReference1 = invoiceReference1,
                InvoiceReference2 = invoiceReference2,
                InvoiceReference3 = invoiceReference3,
                OrderId = orderId
            };
            // Type and currency stay at the entity's defaults unless the caller passes them.
            if (transactionType.HasValue)
            {
                transaction.TxnTypeId = (int)transactionType.Value;
            }
            if (currency.HasValue)
            {
                transaction.CurrencyId = (short)currency.Value;
            }
            return TransactionDBHelper.SaveTransaction(transaction);
        }

        /// <summary>Sends an SMS in the request's language through the SMS gateway in use (the bank's own when it has one).</summary>
        protected void SendSms(string mobileNumber, string message, string messageAr, long communicationLogId, long? bankId,
            BankNotificationModel bankNotificationModel = null)
        {
            // No number means no SMS and no log entry.
            if (string.IsNullOrWhiteSpace(mobileNumber))
            {
                return;
            }
            // The Arabic text is used only when the request is Arabic and that text is non-blank;
            // otherwise the default message goes out, Farsi requests included.
            var text = RequestLanguage == CUBELang.AR && !string.IsNullOrWhiteSpace(messageAr) ? messageAr : message;
            try
            {
                // The one chosen text fills both message arguments of the gateway call.
                SmsGateway.Get(bankId).SendSms(mobileNumber, text, text, communicationLogId, bankId, bankNotificationModel);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, communicationLogId);
            }
        }
    }
}
