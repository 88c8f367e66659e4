// The Cube's Transaction operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Transaction service (POST {CubeServerUrl}/Transaction/{Action}).</summary>
    public partial class TransactionManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Built once by the static initializer and handed out through Instance, so every caller in
        /// the process shares this one object, and any field a partial part adds is shared by all
        /// concurrent requests.
        /// </summary>
        private static readonly TransactionManagementHelper instance = new TransactionManagementHelper();

        /// <summary>
        /// Each operation below is an instance method that only passes its request to Post with the
        /// Transaction service and one TransactionServiceActions value. Whatever Post returns or
        /// throws reaches the caller unchanged.
        /// </summary>
        public static TransactionManagementHelper Instance => instance;

        public Common.Message.TransactionMessages.AggMerchantWithdrawalRes AggMerchantWithdrawal(Common.Message.TransactionMessages.AggMerchantWithdrawalReq request)
        {
            return Post<Common.Message.TransactionMessages.AggMerchantWithdrawalRes>(Services.Transaction, TransactionServiceActions.AggMerchantWithdrawal, request);
        }

        /// <summary>
        /// The method name says SVA while the message types say AMS. The Cube operation is chosen
        /// by the action constant, not by the message type names.
        /// </summary>
        public Common.Message.TransactionMessages.BulkMerchantWithdrawalAMSRes BulkMerchantSVAWithdrawal(Common.Message.TransactionMessages.BulkMerchantWithdrawalAMSReq request)
        {
            return Post<Common.Message.TransactionMessages.BulkMerchantWithdrawalAMSRes>(Services.Transaction, TransactionServiceActions.BulkMerchantSVAWithdrawal, request);
        }

        /// <summary>
        /// Debit and credit share this single action and message pair, so nothing in this method
        /// tells them apart.
        /// </summary>
        public Common.Message.TransactionMessages.DebitCreditTransactionRes DebitCreditTransaction(Common.Message.TransactionMessages.DebitCreditTransactionReq request)
        {
            return Post<Common.Message.TransactionMessages.DebitCreditTransactionRes>(Services.Transaction, TransactionServiceActions.DebitCreditTransaction, request);
        }

        /// <summary>
        /// Like every read in this helper, it goes out as a POST, because Post is the only
        /// transport used here.
        /// </summary>
        public Common.Message.TransactionMessages.FetchBillingReportRes FetchBillingReport(Common.Message.TransactionMessages.FetchBillingReportReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchBillingReportRes>(Services.Transaction, TransactionServiceActions.FetchBillingReport, request);
        }

        /// <summary>
        /// Reads fees. UpdateFees below writes them through its own action and message pair.
        /// </summary>
        public Common.Message.TransactionMessages.FetchFeesRes FetchFees(Common.Message.TransactionMessages.FetchFeesReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchFeesRes>(Services.Transaction, TransactionServiceActions.FetchFees, request);
        }

        /// <summary>
        /// The method name says Merchant, the message types say Merchants, and the action constant
        /// keeps the method's spelling. Renaming one of them does not rename the others.
        /// </summary>
        public Common.Message.TransactionMessages.MerchantsAvailableWithdrawalBalanceRes FetchMerchantAvailableWithdrawalBalance(Common.Message.TransactionMessages.MerchantsAvailableWithdrawalBalanceReq request)
        {
            return Post<Common.Message.TransactionMessages.MerchantsAvailableWithdrawalBalanceRes>(Services.Transaction, TransactionServiceActions.FetchMerchantAvailableWithdrawalBalance, request);
        }

        public Common.Message.TransactionMessages.FetchMerchantBalanceRes FetchMerchantBalance(Common.Message.TransactionMessages.FetchMerchantBalanceReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchMerchantBalanceRes>(Services.Transaction, TransactionServiceActions.FetchMerchantBalance, request);
        }

        /// <summary>
        /// This method and FetchMerchantSettlementLibya below take and return the same message
        /// types, and only the action constant differs. A change to those types therefore affects
        /// both Cube operations.
        /// </summary>
        public Common.Message.TransactionMessages.FetchMerchantSettlementRes FetchMerchantSettlement(Common.Message.TransactionMessages.FetchMerchantSettlementReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchMerchantSettlementRes>(Services.Transaction, TransactionServiceActions.FetchMerchantSettlement, request);
        }

        /// <summary>
        /// It has the same request and response as FetchMerchantSettlement. The caller picks
        /// between the two, because the helper only switches the action.
        /// </summary>
        public Common.Message.TransactionMessages.FetchMerchantSettlementRes FetchMerchantSettlementLibya(Common.Message.TransactionMessages.FetchMerchantSettlementReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchMerchantSettlementRes>(Services.Transaction, TransactionServiceActions.FetchMerchantSettlementLibya, request);
        }

        /// <summary>
        /// The method name says Transactions while the message types say Transaction, and the
        /// action constant follows the method's spelling.
        /// </summary>
        public Common.Message.TransactionMessages.FetchMomoPayRefundTransactionDetailsRes FetchMomoPayRefundTransactionsDetails(Common.Message.TransactionMessages.FetchMomoPayRefundTransactionDetailsReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchMomoPayRefundTransactionDetailsRes>(Services.Transaction, TransactionServiceActions.FetchMomoPayRefundTransactionsDetails, request);
        }

        /// <summary>
        /// The name FetchReceipt posts the FetchReceipt action but uses the FetchTransactionReceipt
        /// message pair.
        /// </summary>
        public Common.Message.TransactionMessages.FetchTransactionReceiptRes FetchReceipt(Common.Message.TransactionMessages.FetchTransactionReceiptReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchTransactionReceiptRes>(Services.Transaction, TransactionServiceActions.FetchReceipt, request);
        }

        /// <summary>
        /// The method is named Get but posts the plain Fetch action, so searching for its use by
        /// action name means looking for TransactionServiceActions.Fetch.
        /// </summary>
        public Common.Message.TransactionMessages.FetchTransactionRes GetTransaction(Common.Message.TransactionMessages.FetchTransactionReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchTransactionRes>(Services.Transaction, TransactionServiceActions.Fetch, request);
        }

        public Common.Message.TransactionMessages.ManualSettlementRes ManualSettlement(Common.Message.TransactionMessages.ManualSettlementReq request)
        {
            return Post<Common.Message.TransactionMessages.ManualSettlementRes>(Services.Transaction, TransactionServiceActions.ManualSettlement, request);
        }

        /// <summary>
        /// Single-merchant counterpart of BulkMerchantSVAWithdrawal, with the same SVA versus AMS
        /// naming split.
        /// </summary>
        public Common.Message.TransactionMessages.MerchantWithdrawalAMSRes MerchantSVAWithdrawal(Common.Message.TransactionMessages.MerchantWithdrawalAMSReq request)
        {
            return Post<Common.Message.TransactionMessages.MerchantWithdrawalAMSRes>(Services.Transaction, TransactionServiceActions.MerchantSVAWithdrawal, request);
        }

        /// <summary>A refund (or void) of a transaction from its details page, through the Cube to the transaction's host.</summary>
        public Common.Message.TransactionMessages.RefundTransactionRes RefundTransaction(Common.Message.TransactionMessages.RefundTransactionReq request)
        {
            // Refund and void share the one RefundTransaction action, so which of them happens is
            // not decided in this method.
            return Post<Common.Message.TransactionMessages.RefundTransactionRes>(Services.Transaction, TransactionServiceActions.RefundTransaction, request);
        }

        public Common.Message.TransactionMessages.SaveBulkDisputeRes SaveBulkDispute(Common.Message.TransactionMessages.SaveBulkDisputeReq request)
        {
            // The bulk-dispute calls here (ValidateBulkDispute, SaveBulkDispute and the two
            // searches) are independent posts. The helper does not enforce validating before
            // saving, so any such order is up to the caller.
            return Post<Common.Message.TransactionMessages.SaveBulkDisputeRes>(Services.Transaction, TransactionServiceActions.SaveBulkDispute, request);
        }

        public Common.Message.TransactionMessages.SearchAMSTransactionRes SearchAMSTransactions(Common.Message.TransactionMessages.SearchAMSTransactionReq request)
        {
            // Two overloads share this name, and C# picks one by the request's static type:
            // SearchAMSTransactionReq posts AMSTransactionSearch, SearchAggAMSTransactionReq posts
            // AggAMSTransactionSearch. A bare null argument does not compile, because it fits both
            // overloads.
            return Post<Common.Message.TransactionMessages.SearchAMSTransactionRes>(Services.Transaction, TransactionServiceActions.AMSTransactionSearch, request);
        }

        /// <summary>The aggregator's AMS transactions (the aggregator screens).</summary>
        public Common.Message.TransactionMessages.SearchAggAMSTransactionRes SearchAMSTransactions(Common.Message.TransactionMessages.SearchAggAMSTransactionReq request)
        {
            // Chosen over the overload above only when the argument's static type is
            // SearchAggAMSTransactionReq, even though the method name is identical.
            return Post<Common.Message.TransactionMessages.SearchAggAMSTransactionRes>(Services.Transaction, TransactionServiceActions.AggAMSTransactionSearch, request);
        }

        public Common.Message.TransactionMessages.SearchBulkDisputeDetailsRes SearchBulkDisputeDetails(Common.Message.TransactionMessages.SearchBulkDisputeDetailsReq request)
        {
            // It fetches the detail rows, while SearchBulkDisputeMaster below posts a separate
            // action with its own message pair.
            return Post<Common.Message.TransactionMessages.SearchBulkDisputeDetailsRes>(Services.Transaction, TransactionServiceActions.SearchBulkDisputeDetails, request);
        }

        public Common.Message.TransactionMessages.SearchBulkDisputeMasterRes SearchBulkDisputeMaster(Common.Message.TransactionMessages.SearchBulkDisputeMasterReq request)
        {
            return Post<Common.Message.TransactionMessages.SearchBulkDisputeMasterRes>(Services.Transaction, TransactionServiceActions.SearchBulkDisputeMaster, request);
        }

        public Common.Message.TransactionMessages.SearchTransactionRes SearchTransactions(Common.Message.TransactionMessages.SearchTransactionReq request)
        {
            // This method and SearchTransactionsGrid take the same request and return the same
            // response type. Only the posted action differs: Search here, SearchGrid below.
            return Post<Common.Message.TransactionMessages.SearchTransactionRes>(Services.Transaction, TransactionServiceActions.Search, request);
        }

        public Common.Message.TransactionMessages.SearchTransactionRes SearchTransactionsGrid(Common.Message.TransactionMessages.SearchTransactionReq request)
        {
            return Post<Common.Message.TransactionMessages.SearchTransactionRes>(Services.Transaction, TransactionServiceActions.SearchGrid, request);
        }

        public Common.Message.TransactionMessages.SearchTransferAfterDeliveryTransactionRes SearchTransferAfterDeliveryTransaction(Common.Message.TransactionMessages.SearchTransferAfterDeliveryTransactionReq request)
        {
            return Post<Common.Message.TransactionMessages.SearchTransferAfterDeliveryTransactionRes>(Services.Transaction, TransactionServiceActions.SearchTransferAfterDeliveryTransaction, request);
        }

        public Common.Message.TransactionMessages.SearchWithdrawalHistoryRes SearchWithdrawalHistory(Common.Message.TransactionMessages.SearchWithdrawalHistoryReq request)
        {
            // The method name puts Search first while the action constant puts it last
            // (WithdrawalHistorySearch). The same holds for the details call below.
            return Post<Common.Message.TransactionMessages.SearchWithdrawalHistoryRes>(Services.Transaction, TransactionServiceActions.WithdrawalHistorySearch, request);
        }

        public Common.Message.TransactionMessages.SearchWithdrawalHistoryDetailsRes SearchWithdrawalHistoryDetails(Common.Message.TransactionMessages.SearchWithdrawalHistoryDetailsReq request)
        {
            return Post<Common.Message.TransactionMessages.SearchWithdrawalHistoryDetailsRes>(Services.Transaction, TransactionServiceActions.WithdrawalHistoryDetailsSearch, request);
        }

        public Common.Message.TransactionMessages.UpdateFeesRes UpdateFees(Common.Message.TransactionMessages.UpdateFeesReq request)
        {
            // Writes fees through its own action. It is not tied to FetchFees, so nothing here
            // rereads the fees after the update.
            return Post<Common.Message.TransactionMessages.UpdateFeesRes>(Services.Transaction, TransactionServiceActions.UpdateFees, request);
        }

        public Common.Message.TransactionMessages.ValidateBulkDisputeRes ValidateBulkDispute(Common.Message.TransactionMessages.ValidateBulkDisputeReq request)
        {
            // Validation is a separate call from SaveBulkDispute and does not save anything
            // through this method.
            return Post<Common.Message.TransactionMessages.ValidateBulkDisputeRes>(Services.Transaction, TransactionServiceActions.ValidateBulkDispute, request);
        }
    }
}
