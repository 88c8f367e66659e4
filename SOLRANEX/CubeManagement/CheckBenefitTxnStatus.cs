/*
 * Sends a Benefit inquiry (action 8) with the request's ExtraInfo as the order id, then branches
 * on the gateway's result. NOT CAPTURED, or any error code, throws with the gateway's text.
 * CAPTURED is looked up by payment id on the terminal and recorded only if it is not found there.
 * Any other result answers Success with IsPaid left unset. Because the lookup comes first,
 * repeating the inquiry for a recorded payment answers from the stored transaction.
 */
using System;
using System.Globalization;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using Framework.Manager;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Asks the Benefit gateway about a payment on its payment page (by the pay page's reference of it): a captured one is
    /// recorded once as an approved transaction of the Benefit host (ExecuteTransaction), its payment order confirmed paid,
    /// and answered paid with it; a declined one answers the gateway's reason; one still on the page is not paid yet.
    /// </summary>
    public class CheckBenefitTxnStatus : PayLinkOperationBase<BenefitStatusReq, CheckBenefitTxnStatusResponse>
    {
        private const string Captured = "CAPTURED";
        private const string NotCaptured = "NOT CAPTURED";

        protected override void ExecuteInternal(BenefitStatusReq requestParameter, CheckBenefitTxnStatusResponse responseParameter)
        {
            // Needs both the Benefit host and the merchant's Benefit account; without them, the
            // payment method is refused.
            var gateway = new BenefitGateway(requestMerchant);
            if (!gateway.IsAvailable)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            var payment = gateway.Send(BenefitGateway.Inquiry, new ExecuteTransactionReq
            {
                OrderId = requestParameter.ExtraInfo,
                CardAcceptorIDcode = requestParameter.MerchantId,
                CardAcceptorTerminalID = requestParameter.TerminalId
            });
            // A null answer means the gateway gave no response body, which is reported as a
            // connection error.
            if (payment == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (payment.result == NotCaptured || !string.IsNullOrWhiteSpace(payment.errorCode))
            {
                // The gateway's errorText is preferred; when it is blank, the raw result string is
                // thrown instead.
                throw new SOLRANEXBusinessException(string.IsNullOrWhiteSpace(payment.errorText) ? payment.result : payment.errorText);
            }
            // Success is set before the CAPTURED check, so a payment still in progress answers
            // successfully without IsPaid.
            responseParameter.Success = true;
            if (payment.result != Captured)
            {
                return;
            }

            var transaction = TransactionDBHelper.GetTransactionByExternalReceiptNumberAndTerminal(payment.paymentId, requestTerminal.TerminalId);
            if (transaction == null)
            {
                short currencyId;
                // The currency is found by its numeric code; an unparsable or unknown code leaves
                // it null, and two decimal places are then assumed.
                var currency = short.TryParse(payment.currencycode, out currencyId) ? CacheManager.Instance.CurrencyList.FirstOrDefault(c => c.Id == currencyId) : null;
                decimal amount = decimal.Parse(payment.amt, CultureInfo.InvariantCulture);
                // Records the payment as an approved 0200 transaction on the Benefit host. The
                // amount is moved into minor units with truncation, so "12.345" with 3 places
                // gives 12345, "10.5" with an unknown currency gives 1050, and "1.239" with 2
                // places gives 123.
                var recorded = new ExecuteTransaction { AllowAnonymous = true, RequestLanguage = RequestLanguage }.ExecuteOperation(new ExecuteTransactionReq
                {
                    CardAcceptorIDcode = requestParameter.MerchantId,
                    CardAcceptorTerminalID = requestParameter.TerminalId,
                    MessageTypeID = MessageTypeConstants.MT0200,
                    ProcessingCode = ProcessingCodeConstants.PC000000,
                    DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmss"),
                    HostID = BenefitConstants.BenefitHostId,
                    ActionCode = MiGSConstants.SuccessActionCode,
                    BenefitPaymentId = payment.paymentId,
                    ExtraInformation = requestParameter.ExtraInfo,
                    AmountTrxn = ((long)(amount * (decimal)Math.Pow(10, currency == null ? 2 : currency.DecimalPlace))).ToString(),
                    CurrencyCodeTrxn = payment.currencycode,
                    MerchantReference = payment.udf3,
                    IsWebRequest = true
                });
                // A SystemReference of 0 or less, or no stored row for it, means recording failed;
                // the error then carries ExecuteTransaction's message or ResponseCodeError.
                transaction = recorded.SystemReference > 0 ? TransactionDBHelper.GetTransaction(recorded.SystemReference) : null;
                if (transaction == null)
                {
                    throw new SOLRANEXBusinessException(string.IsNullOrWhiteSpace(recorded.MWMessage) ? MwServerConstants.ResponseCodeError : recorded.MWMessage);
                }
                // udf4 carries the payment order id that BenefitGateway.Send put on the purchase;
                // the order is confirmed with the new transaction's ID as its reference.
                if (!string.IsNullOrWhiteSpace(payment.udf4))
                {
                    new ConfirmPaymentOrder { AllowAnonymous = true, RequestLanguage = RequestLanguage }.ExecuteOperation(new ConfirmPaymentOrderReq
                    {
                        MerchantId = requestParameter.MerchantId,
                        TerminalId = requestParameter.TerminalId,
                        OrderId = payment.udf4,
                        PaymentRefNumber = transaction.ID.ToString(),
                        BraroNiaTxnSource = "VisaMasterCard"
                    });
                }
            }
            responseParameter.IsPaid = true;
            responseParameter.CubeTxnId = transaction.ID;
            responseParameter.SystemReference = (int)transaction.ID;
            responseParameter.NetworkReference = payment.transId;
            responseParameter.MerchantReference = payment.udf3;
            // TxnDate is null when the stored transaction has no date; AmountTrxn is 0 when the
            // stored amount is null.
            responseParameter.TxnDate = transaction.Date.HasValue ? transaction.Date.Value.ToString("yyyyMMddHHmmss") : null;
            responseParameter.AmountTrxn = (int)transaction.Amount.GetValueOrDefault();
            responseParameter.PaidThrough = "Benefit";
        }
    }
}
