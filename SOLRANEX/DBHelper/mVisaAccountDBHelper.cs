/*
 * Wraps the stored procedures that manage mVisaAccount rows, each method building a Dapper
 * parameter set and calling DataAccessDapper. The lookups find an account by id, account id,
 * merchant reference, merchant and terminal pair, or the latest or temporary account for a bank,
 * with aggregator and range filters where asked. SavemVisaAccount chooses between update and
 * insert by the entity's Id and uses the matching private wrapper to fill parameters. Reads pass
 * true as the first argument and writes pass false.
 */
using Common.Constants;
using Common.DbPropertyLayer;

using Dapper;

using SOLRANEX.Data;

using System;

namespace SOLRANEX.DBHelper
{
    public class mVisaAccountDBHelper
    {
        /// <summary>
        /// Parameter names shared by the two wrappers; the update wrapper sends all ten and the
        /// insert wrapper sends every one except Id.
        /// </summary>
        private static string Id = "@Id";
        private static string AccountId = "@AccountId";
        private static string MerchantAccountId = "@MerchantAccountId";
        private static string IsMerchant = "@IsMerchant";
        private static string mVisaRange = "@mVisaRange";
        private static string mVisaSequence = "@mVisaSequence";
        private static string BankId = "@BankId";
        private static string MerchantRefId = "@MerchantRefId";
        private static string TerminalNodeId = "@TerminalNodeId";
        private static string IsTemp = "@IsTemp";

        public static mVisaAccount GetmVisaAccount(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_mVisaAccountSelect.ToString(), p);
        }

        public static mVisaAccount GetmVisaAccountNotRegisterMerchantTerminal(long bankId, string mVisaAccountId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            p.Add("@mVisaAccountId", mVisaAccountId);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_mVisaAccountNotRegisterMerchantTerminal.ToString(), p);
        }
        public static mVisaAccount GetmVisaAccountSelectByAccountId(string mVisaAccountId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@mVisaAccountId", mVisaAccountId);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_mVisaAccountSelectByAccountId.ToString(), p);
        }
        /// <summary>
        /// A null scalar result converts to false, so an empty result reads as not found.
        /// </summary>
        public static bool IsFoundmVisaAccount(string accountId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@AccountId", accountId);
            return Convert.ToBoolean(DataAccessDapper.ExecuteScalar(true, Procedures.solranex_mVisaAccountIsFound.ToString(), p));
        }

        public static mVisaAccount GetLastmVisaAccountByBank(long bankId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_LastmVisaAccountByBank.ToString(), p);
        }

        /// <summary>
        /// The aggregator lookups are separate procedures from GetLastmVisaAccountByBank; the
        /// second also narrows by range.
        /// </summary>
        public static mVisaAccount GetLastmVisaAccountAggregatorByBank(long bankId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_LastmVisaAccountAggregatorByBank.ToString(), p);
        }

        public static mVisaAccount GetLastmVisaAccountAggregatorByBankAndmVisaRange(long bankId, int mVisaRange)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            p.Add("@mVisaRange", mVisaRange);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_LastmVisaAccountAggregatorByBankAndmVisaRange.ToString(), p);
        }

        public static mVisaAccount GetmVisaAccountByMerchantRefId(int merchantRefId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_mVisaAccountByMerchantRefId.ToString(), p);
        }

        /// <summary>
        /// Matches on both merchant reference and terminal node, unlike
        /// GetmVisaAccountByMerchantRefId, which takes only the reference.
        /// </summary>
        public static mVisaAccount GetmVisaAccountByMerchantRefIdAndTerminalNodeId(int merchantRefId, int terminalNodeId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@TerminalNodeId", terminalNodeId);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_mVisaAccountByMerchantRefIdAndTerminalNodeId.ToString(), p);
        }

        /// <summary>
        /// The int parameter mVisaRange hides the field of the same name here, so the literal name
        /// is used; a null range is still added as a parameter with a null value.
        /// </summary>
        public static mVisaAccount GetTempByBank(long bankId, bool isAggregator, int? mVisaRange)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            p.Add("@IsAggregator", isAggregator);
            p.Add("@mVisaRange", mVisaRange);
            return DataAccessDapper.SelectSingleObject<mVisaAccount>(true, Procedures.solranex_mVisaAccountTempByBankId.ToString(), p);
        }

        /// <summary>
        /// Returns -1 for a null entity. An Id above zero, for example 5, goes to the update
        /// procedure with Id included; an Id of 0 or below goes to the insert procedure without it.
        /// Either way the scalar result is converted to long, and a null result becomes 0.
        /// </summary>
        public static long SavemVisaAccount(mVisaAccount entity)
        {
            long identity = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters w = WrapeObjectUpdate(entity);
                    identity = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_mVisaAccountUpdate.ToString(), w));
                }
                else
                {
                    DynamicParameters w = WrapeObjectInsert(entity);
                    identity = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_mVisaAccountInsert.ToString(), w));
                }
            }
            return identity;
        }

        public static void DeletemVisaAccount(long AccountId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@AccountId", AccountId);
            DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_mVisaAccountDelete.ToString(), p);
        }

        /// <summary>
        /// Includes Id so the update procedure can find the row; the other nine values are the same
        /// as for insert.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(mVisaAccount objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(Id, objectModel.Id);
            w.Add(AccountId, objectModel.AccountId);
            w.Add(MerchantAccountId, objectModel.MerchantAccountId);
            w.Add(IsMerchant, objectModel.IsMerchant);
            w.Add(mVisaRange, objectModel.mVisaRange);
            w.Add(mVisaSequence, objectModel.mVisaSequence);
            w.Add(BankId, objectModel.BankId);
            w.Add(MerchantRefId, objectModel.MerchantRefId);
            w.Add(TerminalNodeId, objectModel.TerminalNodeId);
            w.Add(IsTemp, objectModel.IsTemp);
            return w;
        }

        /// <summary>
        /// Leaves Id out, so SavemVisaAccount takes the identity of the new row from the
        /// procedure's scalar result.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(mVisaAccount objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(AccountId, objectModel.AccountId);
            w.Add(MerchantAccountId, objectModel.MerchantAccountId);
            w.Add(IsMerchant, objectModel.IsMerchant);
            w.Add(mVisaRange, objectModel.mVisaRange);
            w.Add(mVisaSequence, objectModel.mVisaSequence);
            w.Add(BankId, objectModel.BankId);
            w.Add(MerchantRefId, objectModel.MerchantRefId);
            w.Add(TerminalNodeId, objectModel.TerminalNodeId);
            w.Add(IsTemp, objectModel.IsTemp);
            return w;
        }
    }
}
