/*
 * Lists the terminals a bank counts as inactive over a requested date range. Transactions are
 * grouped by terminal node into a count and an amount sum that includes tips. The groups are
 * filtered against the activity threshold, by count or by amount depending on ActivityIsCount. The
 * qualifying node IDs are then excluded from the bank's terminal list, which is returned ordered
 * by TerminalId.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.DasboardMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.SysPrefrenceManagement;
using System.Linq;

namespace DashboardModule
{
    /// <summary>
    /// Binds the generic operation to the concrete table request and response messages.
    /// </summary>
    public class FetchInactiveTerminal : FetchInactiveTerminal<FetchInactiveTerminalTableReq, FetchInactiveTerminalTableRes>
    {
    }

    public class FetchInactiveTerminal<T, R> : TransformOperationBase<T, R>
        where T : FetchInactiveTerminalTableReq, new()
        where R : FetchInactiveTerminalTableRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.RequestPref == null)
            {
                // A missing RequestPref is rejected before Execute runs, since every step reads
                // dates and the threshold from it.
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var pref = requestParameter.RequestPref;

            // A null TipAmount adds 0, so an amount of 100 with no tip sums to 100; the Where
            // keeps only transactions dated inside the inclusive range.
            var activeTerminals = TransactionDBHelper.GetTransactionByBankId(requestBankId: requestParameter.BankId, pref.DateFrom, pref.DateTo, approved: null)
                             .Where(t => t.Date >= pref.DateFrom && t.Date <= pref.DateTo)
                            .GroupBy(p => new { p.TerminalNodeId })
                            .Select(d => new { count = d.Count(), amountSum = d.Sum(tx => tx.Amount + (tx.TipAmount ?? 0)), teminalNodeID = d.Key.TerminalNodeId });

            if (pref.ActivityIsCount)
            {
                // The comparison is strictly greater: with threshold 10, a terminal with exactly
                // 10 transactions is not active and stays in the result.
                activeTerminals = activeTerminals.Where(t => t.count > pref.ActivityTransactionThreshold);
            }
            else
            {
                activeTerminals = activeTerminals.Where(t => t.amountSum > pref.ActivityTransactionThreshold);
            }

            var activeTerminalIds = activeTerminals
                .Where(s => (s.teminalNodeID != null))
                .Select(t => t.teminalNodeID.Value)
                .ToList();

            var allActiveTerminalsWithNodeId = TerminalDBHelper.GetAllTerminalsWithActivities(requestParameter.BankId, pref.DateFrom, pref.DateTo)
                .Where(t => !activeTerminalIds.Contains(t.NodeId));

            responseParameter.Terminals = allActiveTerminalsWithNodeId.OrderBy(x => x.TerminalId).ToList();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
