/*
 * Keeps the auto-settlement schedule for MomoPay transactions in the database through stored
 * procedures. Saving inserts or updates a row depending on whether its Id is positive.
 * GetDueDateTransactions lists rows for a requested date, optionally narrowed to one transaction,
 * and another lookup returns the row for a given transaction id. The private wrappers map entity
 * fields to the parameter names below.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class MomoPayAutoSettelmentTransactionsDbHelper
    {
        /// <summary>
        /// These names have no "@" prefix; Dapper strips that prefix anyway, so they bind like the
        /// "@" forms in the other helpers. RequestedDate is used only by the due-date query.
        /// </summary>
        private static string Id = "Id";
        private static string TransactionId = "TransactionId";
        private static string SettelmentDate = "SettelmentDate";
        private static string CreationDate = "CreationDate";
        private static string RequestedDate = "RequestedDate";
        private static string IsSettled = "IsSettled";
        private static string IsRefund = "IsRefund";
        private static string OriginalId = "OriginalId";
        /// <summary>
        /// Unlike the other names, Source is public and readable from outside the class.
        /// </summary>
        public static string Source = "Source";

        /// <summary>
        /// Returns -1 for null input, otherwise the scalar as long; Id 12 updates row 12, while Id
        /// 0 inserts.
        /// </summary>
        public static long SaveAutoSettelmentTransactions(MomoPayAutoSettelmentTransactions autoSettelmentTransactions)
        {
            long returnId = -1;
            try
            {
                if (autoSettelmentTransactions != null)
                {
                    if (autoSettelmentTransactions.Id > 0)
                    {
                        DynamicParameters wrapper = WrapeObjectUpdate(autoSettelmentTransactions);
                        returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayAutoSettelmentTransactionsUpdate.ToString(), wrapper));
                    }
                    else
                    {
                        DynamicParameters wrapper = WrapeObjectInsert(autoSettelmentTransactions);
                        returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayAutoSettelmentTransactionsInsert.ToString(), wrapper));
                    }
                }
                return returnId;
            }
            catch (Exception ex)
            {

                // Any failure is rethrown as a plain Exception that carries only the message, so
                // callers see neither the original exception type nor its stack trace.
                throw new Exception(ex.Message);
            }
        }
        
        public static List<MomoPayAutoSettelmentTransactions> GetDueDateTransactions(DateTime requesteDate,long? transactionId=null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(RequestedDate, requesteDate);
            // When transactionId is null, Dapper sends a database null, and any filtering on it is
            // left to the procedure.
            param.Add(TransactionId, transactionId);
            return DataAccessDapper.SelectList<MomoPayAutoSettelmentTransactions>(true, Procedures.solranex_GetAutoSettelmentTransactionsDueDate.ToString(), param);
        }

        public static MomoPayAutoSettelmentTransactions GetMomoPayAutoSettlmentTransactionByTransactionId(long transactionId)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(TransactionId, transactionId);
            return DataAccessDapper.SelectSingleObject<MomoPayAutoSettelmentTransactions>(true, Procedures.solranex_GetMomoPayAutoSettlmentTransactionByTransactionId.ToString(), param);
        }

        private static DynamicParameters WrapeObjectUpdate(MomoPayAutoSettelmentTransactions objectModel)
        {
            var wrapper = new DynamicParameters();
            // The update differs from the insert only by sending Id first; both send the same
            // seven fields.
            wrapper.Add(Id, objectModel.Id);
            wrapper.Add(TransactionId, objectModel.TransactionId);
            wrapper.Add(CreationDate, objectModel.CreationDate);
            wrapper.Add(SettelmentDate, objectModel.SettelmentDate);
            wrapper.Add(IsSettled, objectModel.IsSettled);
            wrapper.Add(IsRefund, objectModel.IsRefund);
            wrapper.Add(OriginalId, objectModel.OriginalId);
            wrapper.Add(Source, objectModel.Source);

            return wrapper;
        }

        private static DynamicParameters WrapeObjectInsert(MomoPayAutoSettelmentTransactions objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(TransactionId, objectModel.TransactionId);
            wrapper.Add(CreationDate, objectModel.CreationDate);
            wrapper.Add(SettelmentDate, objectModel.SettelmentDate);
            wrapper.Add(IsSettled, objectModel.IsSettled);
            wrapper.Add(IsRefund, objectModel.IsRefund);
            wrapper.Add(OriginalId, objectModel.OriginalId);
            wrapper.Add(Source, objectModel.Source);
            return wrapper;
        }
    }
}
