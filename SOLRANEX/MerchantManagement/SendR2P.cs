/*
 * Sends one request to pay from a merchant's terminal to a receiver's wallet. ValidateRequest
 * loads the merchant into a field, so Execute relies on ValidateRequest having run first on the
 * same instance. Execute hands the merchant to the static Request, which picks the terminal, turns
 * the minor-unit amount into a two-decimal string and runs the RequestToPay operation. Any refusal
 * surfaces as a business exception. On success Request returns the transaction id, which Execute
 * ignores.
 */
using System;
using System.Globalization;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.CubeManagement;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class SendR2P : SendR2P<SendR2PReq, SendR2PRes>
    {
        /// <summary>
        /// Asks the receiver's MoMo wallet to pay the merchant the amount (minor units of the bank's currency) through the
        /// Cube's request to pay, from the merchant's terminal (its default one when none is given). Answers the request's
        /// transaction id; throws MoMo's or the Cube's refusal.
        /// </summary>
        internal static long Request(Merchant merchant, int? terminalNodeId, string receiver, decimal minorAmount, string reference)
        {
            // A null, zero or negative terminal node id falls back to the merchant's default
            // terminal, because the lifted comparison of null with 0 is false.
            var terminal = terminalNodeId > 0 ? TerminalDBHelper.GetTerminal(terminalNodeId.Value) : TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(merchant.MerchantRefId);
            if (terminal == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }
            // The currency is the bank's configured default rather than anything in the request,
            // and its decimal fraction sets the divisor used for Amount below.
            var currency = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.DefaultCurrencyCode, merchant.BankId);
            // Amount divides minor units by 10 to the currency's fraction and formats with two
            // decimals under the invariant culture. For example, 12345 with fraction 2 becomes
            // "123.45", while with fraction 3 it becomes 12.345 and is rounded to two places.
            var requested = new RequestToPay { AllowAnonymous = true }.ExecuteOperation(new RequestToPayReq
            {
                MerchantId = merchant.MerchantId.ToString("0"),
                TerminalId = terminal.TerminalId.ToString("0"),
                MobileNumber = receiver,
                Amount = (minorAmount / (decimal)Math.Pow(10, CurrencyManagement.GetDecimalFraction(currency))).ToString("0.00", CultureInfo.InvariantCulture),
                Currency = currency,
                MerchantReference = reference
            });
            // When the Cube gives no message, the generic RequestError text is thrown instead.
            if (!requested.Success)
            {
                throw new SOLRANEXBusinessException(requested.Message ?? MwServerConstants.RequestError);
            }
            return requested.TxnId;
        }
    }

    /// <summary>Merchant/SendR2P: the portal's request to pay of the signed-in merchant to a receiver's wallet.</summary>
    public class SendR2P<T, R> : TransformOperationBase<T, R>
        where T : SendR2PReq, new()
        where R : SendR2PRes, new()
    {
        /// <summary>
        /// Set by ValidateRequest and read by Execute.
        /// </summary>
        private Merchant merchant;

        protected override void ValidateRequest(T requestParameter)
        {
            // A null or non-positive MerchantRefId skips the lookup, so it gets the same
            // not-exists error as an unknown id.
            merchant = requestParameter.MerchantRefId > 0 ? MerchantDBHelper.GetMerchant((int)requestParameter.MerchantRefId.Value) : null;
            if (merchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }
            // A blank receiver is refused here; Execute trims the receiver before sending.
            if (string.IsNullOrWhiteSpace(requestParameter.ReceiverMobileNumber))
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Receiver"));
            }
            // TxnAmount is passed on as minor units, so it must be above zero.
            if (requestParameter.TxnAmount <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The reference sent is TransactionReference when that is not null, otherwise
            // BillNumber.
            SendR2P.Request(merchant, requestParameter.TerminalNodeId, requestParameter.ReceiverMobileNumber.Trim(), requestParameter.TxnAmount,
                requestParameter.TransactionReference ?? requestParameter.BillNumber);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
