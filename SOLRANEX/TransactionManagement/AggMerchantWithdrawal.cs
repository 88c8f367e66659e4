/*
 * Withdraws, for an aggregator, the selected open balance movements of its merchants.
 * ValidateRequest checks the aggregator, each merchant and each movement against the database and
 * keeps, per merchant, the reloaded movements in withdrawals; Execute relies on that state, so
 * validation must run first on the same instance. Execute books a debit on every merchant's shadow
 * balance first, releasing all earlier bookings if one is refused, and only when all succeed
 * writes the history, the withdrawal records and the movement updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using TransactionType = Common.Constants.TransactionType;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/AggMerchantWithdrawal: an aggregator withdraws the selected (IsWithdrawal) balance movements of its
    /// merchants. Refused when a merchant is not the aggregator's, a movement is no longer open, or the amount asked
    /// (of a merchant, or in all) is more than its open movements hold. Each merchant's withdrawal is booked on its
    /// shadow balance and recorded as a manual withdrawal transaction and debit movement, which the withdrawn movements
    /// name; the withdrawal and what it took from each merchant go to the aggregator's withdrawal history.
    /// </summary>
    public class AggMerchantWithdrawal : AggMerchantWithdrawal<AggMerchantWithdrawalReq, AggMerchantWithdrawalRes>
    {
    }

    public class AggMerchantWithdrawal<T, R> : TransformOperationBase<T, R>
        where T : AggMerchantWithdrawalReq, new()
        where R : AggMerchantWithdrawalRes, new()
    {
        /// <summary>The amount asked is more than the merchants' open balance movements hold.</summary>
        public const string BalanceNotEnough = "The withdrawal amount is more than the merchants' available balance";

        private Merchant aggregator;
        /// <summary>
        /// Maps each merchant to its reloaded open movements; Add throws on a merchant already
        /// present, so an instance serves a single request.
        /// </summary>
        private readonly Dictionary<Merchant, List<AggAMSTransaction>> withdrawals = new Dictionary<Merchant, List<AggAMSTransaction>>();

        protected override void ValidateRequest(T requestParameter)
        {
            // A missing AggregatorId is looked up as 0.
            aggregator = MerchantDBHelper.GetMerchant(requestParameter.AggregatorId.GetValueOrDefault(), false);
            // A bank's user may act only for an aggregator of the same bank; a profile without a
            // bank passes this check.
            if (aggregator == null || (profile?.BankId != null && aggregator.BankId != profile.BankId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
            }
            var selected = (requestParameter.AggAMSMerchantBalance ?? new List<Common.DbPropertyLayer.AggAMSTransactionSearch>())
                .Where(row => row.IsWithdrawal).ToList();
            if (selected.Count == 0 || requestParameter.WithdrawalAmount <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }
            // Rows are grouped by the posted merchant reference, a string: one that doesn't parse
            // as a long, or a merchant of another aggregator, refuses the whole request.
            foreach (var rows in selected.GroupBy(row => row.MerchantRefID))
            {
                var merchant = long.TryParse(rows.Key, out var merchantRefId) ? MerchantDBHelper.GetMerchant(merchantRefId, false) : null;
                if (merchant == null || merchant.AggregatorId != aggregator.MerchantRefId)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
                }
                // Each posted row is reloaded and kept only if it belongs to this merchant and is
                // neither withdrawn nor tied to a withdrawal movement, so the posted flags and
                // amounts are not relied on.
                var open = rows.Select(row => AggAMSTransactionsDBHelper.GetAggAMSTransaction(row.AMSTransactionId))
                    .Where(ams => ams != null && ams.MerchantRefID == merchantRefId && !ams.IsWithdrawal && ams.WithdrawalAMSId == null)
                    .ToList();
                // A dropped row refuses the request, as does asking more than the open net amounts
                // hold: open 300 and 200 with 250 and 300 asked gives 550 > 500.
                if (open.Count != rows.Count() || rows.Sum(row => row.WithdrawalAmount) > open.Sum(ams => ams.NetAmount.GetValueOrDefault()))
                {
                    throw new SOLRANEXBusinessException(BalanceNotEnough);
                }
                withdrawals.Add(merchant, open);
            }
            // The overall amount is checked again against every merchant's open net total; two
            // merchants with 500 and 400 open allow at most 900.
            if (requestParameter.WithdrawalAmount > withdrawals.Values.Sum(open => open.Sum(ams => ams.NetAmount.GetValueOrDefault())))
            {
                throw new SOLRANEXBusinessException(BalanceNotEnough);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Holds the bookings made so far, kept to release them if a later merchant is refused.
            var booked = new List<ShadowBalanceReq>();
            foreach (var withdrawal in withdrawals)
            {
                // The booked amount is the full net sum of the merchant's open movements, not the
                // per-row amounts asked: open 300 and 200 book 500.
                var amount = withdrawal.Value.Sum(ams => ams.NetAmount.GetValueOrDefault());
                var balanceRequest = new ShadowBalanceReq
                {
                    MerchantRefId = withdrawal.Key.MerchantRefId,
                    TrxnAmount = amount,
                    TrxnNetAmount = amount,
                    TrxnAction = ValidateShadowBalance.BookAction,
                    MethodId = ValidateShadowBalance.DebitMethod,
                    CheckBalanceWithWithdrawal = true,
                    ExcludeBalanceLimit = true,
                    TransactionType = (int)TransactionType.Withdrawal,
                    OriginalTrxnAmount = amount,
                    BankId = withdrawal.Key.BankId
                };
                // A null result means the booking was refused; every earlier booking is released,
                // the current one never having been booked: with A, B and C, a refusal on C
                // releases A and B.
                if (ShadowBalanceDBHelper.UpdateShadowBalance(balanceRequest) == null)
                {
                    booked.ForEach(release =>
                    {
                        release.TrxnAction = ValidateShadowBalance.ReleaseAction;
                        ShadowBalanceDBHelper.UpdateShadowBalance(release);
                    });
                    throw new SOLRANEXBusinessException(BalanceNotEnough);
                }
                booked.Add(balanceRequest);
            }

            // Written only once every booking succeeded, with the total of the booked amounts and
            // the number of merchants; the user is null without a profile.
            var historyId = WithdrawalHistoryDBHelper.SaveWithdrawalHistory(aggregator.MerchantRefId,
                booked.Sum(b => b.TrxnAmount), booked.Count, profile?.UserId);
            foreach (var balanceRequest in booked)
            {
                // Keys are one per merchant reference, from the grouping, so First finds exactly
                // one.
                var merchant = withdrawals.Keys.First(m => m.MerchantRefId == balanceRequest.MerchantRefId);
                var amsId = MerchantSVAWithdrawal.Record(merchant, balanceRequest, DateTime.Now, null);
                // One long column named ID holds the merchant's withdrawn movement IDs for the
                // update.
                var ids = new DataTable("MerchantIDList");
                ids.Columns.Add("ID", typeof(long));
                withdrawals[merchant].ForEach(ams => ids.Rows.Add(ams.AMSTransactionId));
                AggAMSTransactionsDBHelper.UpdateAggAMSTransactionWithdrawalAMSIdByMerchantRefId(ids, merchant.MerchantRefId);
                // Each detail links the history, the merchant, its amount and the withdrawal
                // movement returned by Record.
                WithdrawalHistoryDBHelper.SaveWithdrawalHistoryDetail(historyId, merchant.MerchantRefId, balanceRequest.TrxnAmount, amsId);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
