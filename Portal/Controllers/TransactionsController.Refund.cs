/*
 * Handles the refund form's post: it refuses users who may not refund, composes the form's model
 * from the transaction id and reason, and records an amount or reason error in ModelState. Only
 * when ModelState is valid does it send a RefundTransactionReq through SecureExecute. A successful
 * response renders _RefundSuccess. Every other path, whether invalid input, a null response or an
 * unsuccessful one, re-renders _ShowRefund with the composed model so the errors show.
 */
using System.Web.Mvc;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using Framework.Definitions;
using Portal.Base;
using Portal.ViewModels;
using SOLRANEX.Utilities;

namespace Portal.Controllers
{
    /// <summary>What the refund form of a transaction (_ShowRefund) posts.</summary>
    public partial class TransactionsController
    {
        /// <summary>
        /// Refunds refundAmount (major units) of the transaction, or voids what is left of it (isVoid), for the reason
        /// given; answers the refund made, or the form again with what was wrong.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        [AuthorizeRoles(UserAccount.LOCALMERCHANTROLENAME, UserAccount.AGGREGATORMERCHANTROLENAME, UserAccount.AGGREGATORACCOUNTROLENAME,
            UserAccount.BANKROLENAME, UserAccount.MERCHANTBRANCHROLENAME)]
        public ActionResult RefundTransaction(TransactionRefundModel model, decimal? refundAmount, bool isVoid = false)
        {
            if (!UserCanRefund())
            {
                throw new SOLRANEXNotAuthorizedException();
            }

            // Composed before validation because both views use it: the form on failure, and
            // OriginalTransactionAmount on success.
            var refund = ComposeTransactionRefundModel(model.TxnId, model.RefundReason);
            // A void needs no amount. A null amount counts as 0, so null, 0 or a negative amount
            // is rejected only for a refund. A void with no amount passes and sends Amount 0.
            if (!isVoid && refundAmount.GetValueOrDefault() <= 0)
            {
                ModelState.AddModelError("refundAmount", "Please enter the amount to refund.");
            }
            if (string.IsNullOrWhiteSpace(model.RefundReason))
            {
                ModelState.AddModelError("RefundReason", "Please enter the reason of the refund.");
            }
            // Also false when binding `model` itself added errors, which blocks the call just the
            // same.
            if (ModelState.IsValid)
            {
                var response = SecureExecute(TransactionManagementHelper.Instance.RefundTransaction, new RefundTransactionReq
                {
                    TransactionId = model.TxnId,
                    Amount = refundAmount.GetValueOrDefault(),
                    RefundReason = model.RefundReason,
                    IsVoid = isVoid
                });
                // A null response or any non-Success status adds no ModelState error; it falls
                // through to the form unchanged.
                if (response != null && response.Success == SuccessEnum.Success)
                {
                    // RefundedAmount from the response is converted and formatted with the
                    // response's own DecimalFraction, not the posted amount.
                    return PartialView("_RefundSuccess", new SuccessTransactionRefundModel
                    {
                        ExternalTxnId = response.TransactionId.ToString(),
                        RefundReason = model.RefundReason,
                        RefunddedAmount = AmountConverter.FormatAmount(AmountConverter.ConvertFromPiaster(response.RefundedAmount, response.DecimalFraction),
                            response.DecimalFraction),
                        OriginalTransactionAmount = refund.OriginalTransactionAmount,
                        IsVoid = isVoid,
                        DecimalFraction = response.DecimalFraction
                    });
                }
            }
            return PartialView("_ShowRefund", refund);
        }
    }
}
