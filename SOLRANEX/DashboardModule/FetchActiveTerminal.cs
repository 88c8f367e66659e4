/*
 * Reports the split between active and inactive terminals of a bank as two percentage values for a
 * dashboard chart. ValidateRequest requires a RequestPref, whose date range selects the terminal
 * activity rows. Its ActivityIsCount flag decides whether a terminal's transaction count or its
 * amount must reach ActivityTransactionThreshold. Every other terminal of the bank counts as
 * inactive. Any exception during Execute yields an empty result that is still marked successful.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.DasboardMessages;
using Common.Message.DasboardMessages.Dashboard;
using SOLRANEX.DBHelper;
using Framework.Core;
using Framework.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DashboardModule
{
    public class FetchActiveTerminal : FetchActiveTerminal<FetchActiveTerminalsReq, FetchActiveTerminalsRes>
    {
    }
    public class FetchActiveTerminal<T, R> : TransformOperationBase<T, R>
          where T : FetchActiveTerminalsReq, new()
          where R : FetchActiveTerminalsRes, new()
    {

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.RequestPref == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }
        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                var pref = requestParameter.RequestPref;
                List<long> activeTerminals = null;
                // DateTo is moved to its last tick, so a DateTo at midnight covers that whole day;
                // both dates must have values.
                List<FetchDashboardActiveTerm> fetchDashboardActiveTerm = TransactionDBHelper.DashboardFetchActiveTerm(requestParameter.BankId, pref.DateFrom.Value, pref.DateTo.Value.AddDays(1).AddTicks(-1));
                if (pref != null)
                {
                    if (pref.ActivityIsCount == true)
                    {
                        // The comparison is inclusive: with a threshold of 5, a terminal with
                        // exactly 5 transactions is active.
                        fetchDashboardActiveTerm = fetchDashboardActiveTerm.Where(t => (Decimal)t.TotalCount >= pref.ActivityTransactionThreshold).ToList();
                    }
                    else
                    {
                        fetchDashboardActiveTerm = fetchDashboardActiveTerm.Where(t => t.TotalAmount >= pref.ActivityTransactionThreshold).ToList();
                    }
                    activeTerminals = fetchDashboardActiveTerm.Select(t => t.TerminalNodeId).ToList();
                }


                // Total Terminals=Active Terminals+ Inactive Terminals
                var inactiveTerminals = TerminalDBHelper.GetAllTerminalsByBank(requestParameter.BankId).Where(t => !activeTerminals.Contains(t.NodeId)).Count();
                var results = new List<DashBoardValues>();
                var total = ((activeTerminals == null ? 0 : activeTerminals.Count()) + inactiveTerminals);
                // The floor of 1 avoids dividing by zero when the bank has no terminals, so both
                // values come out as 0.
                if (total == 0) total = 1;
                // Labels carry the raw counts and values the percentage rounded to two places,
                // with halves rounded away from zero. For example, 1 active of 3 gives 33.33 and 2
                // inactive give 66.67.
                results.Add(new DashBoardValues() { ElementName = "Active(" + activeTerminals.Count + ")", Value = Decimal.Round((decimal)(activeTerminals.Count) / total * 100, 2, MidpointRounding.AwayFromZero) });
                results.Add(new DashBoardValues() { ElementName = "Inactive(" + inactiveTerminals + ")", Value = Decimal.Round((decimal)inactiveTerminals / total * 100, 2, MidpointRounding.AwayFromZero) });
                responseParameter.Result = results;
                responseParameter.Success = SuccessEnum.Success;
            }
            catch (Exception)
            {
                responseParameter.Result = new List<DashBoardValues> { };
                responseParameter.Success = SuccessEnum.Success;
            }

        }

    }
}
