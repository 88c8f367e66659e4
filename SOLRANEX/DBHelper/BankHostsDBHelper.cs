/*
 * Keeps the links between a bank and its hosts, each link a BankId paired with a HostRefId. It
 * reads them three ways through BankHostVM, inserts one link and deletes one by the same pair of
 * ids. Reads pass true and writes pass false as DataAccessDapper's first argument.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class BankHostsDBHelper
    {
        #region Parameter Constants
        static string BankId = "@BankId";
        static string HostRefId = "@HostRefId";
        static string CreateDate = "@CreateDate";
        /// <summary>
        /// Used only by GetBankHostMaster.
        /// </summary>
        static string CommunicationMessageFormatId = "@CommunicationMessageFormatId";
        #endregion

        /// <summary>
        /// The hosts linked to the bank, each with whether it is enabled.
        /// </summary>
        public static List<BankHostVM> GetBankHostByBankId(long bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectList<BankHostVM>(true, Procedures.solranex_BankHostSelectByBankId.ToString(), parameters);
        }

        /// <summary>
        /// All hosts of the hosts master, each marked enabled when it is linked to the bank.
        /// </summary>
        public static List<BankHostVM> GetAllBankHostByBankId(long bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectList<BankHostVM>(true, Procedures.solranex_BankHostSelectAllByBankId.ToString(), parameters);
        }

        /// <summary>
        /// The bank's link to the host of the given message format.
        /// </summary>
        public static BankHostVM GetBankHostMaster(int communicationMessageFormatId, long bankId)
        {
            var parameters = new DynamicParameters();
            // The message format id and the bank id together select a single link row.
            parameters.Add(CommunicationMessageFormatId, communicationMessageFormatId);
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectSingleObject<BankHostVM>(true, Procedures.solranex_BankHostSelectByMessageFormat.ToString(), parameters);
        }

        /// <summary>
        /// Sends only BankId, HostRefId and CreateDate and returns the insert procedure's scalar,
        /// or -1 for a null entity.
        /// </summary>
        public static long SaveBankHost(BankHost entity)
        {
            long result = -1;
            if (entity != null)
            {
                var parameters = new DynamicParameters();
                parameters.Add(BankId, entity.BankId);
                parameters.Add(HostRefId, entity.HostRefId);
                parameters.Add(CreateDate, entity.CreateDate);
                result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankHostInsert.ToString(), parameters));
            }
            return result;
        }

        /// <summary>
        /// Deletes by the bank and host pair rather than by a row id, so the caller needs only the
        /// ids that SaveBankHost was given. The result is whatever ExecuteNoneQuery reports.
        /// </summary>
        public static bool DeleteBankHost(int hostRefId, long bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(HostRefId, hostRefId);
            parameters.Add(BankId, bankId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_BankHostDelete.ToString(), parameters);
        }
    }
}
