/*
 * Fetches billing report data for one bank by sending the bank id and date values to three report
 * procedures through DataAccessDapper. Transaction totals and subscription fees come back as
 * lists, and SMS fees come back as a single object. The methods share no state and can be called
 * in any order.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BillingReportDBHelper
    {

        #region GetTransactionTotalAmount
        public static List<TransctionTotalAmount> GetTransactionTotalAmount(long bankId, DateTime from, DateTime to)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@bankId", bankId);
            spParams.Add("@startDate", from);
            spParams.Add("@endDate", to);
            return DataAccessDapper.SelectList<TransctionTotalAmount>(true, Procedures.solranex_TransactionTotalAmountFees.ToString(), spParams);
        }

        public static SMSFees GetSMSFees(long bankId, DateTime from, DateTime to)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@BankId", bankId);
            spParams.Add("@startDate", from);
            spParams.Add("@endDate", to);
            return DataAccessDapper.SelectSingleObject<SMSFees>(true, Procedures.solranex_SMSFees.ToString(), spParams);
        }

        public static List<SubscriptionFees> GetSubscriptionAmount(GetTransactionTotalAmountReq request)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@bankId", request.BankId);
            spParams.Add("@isSystem", request.IsSystem);
            spParams.Add("@ByDate", request.StartDate);
            return DataAccessDapper.SelectList<SubscriptionFees>(true, Procedures.solranex_GetSubscriptionFeesAmount.ToString(), spParams);
        }
        #endregion
    }
}
