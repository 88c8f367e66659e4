/*
 * Manages group category code records through stored procedures. It saves a group with insert or
 * update, lists a bank's groups, and checks whether a group name or group id already exists for a
 * bank. It also fetches one group by id or by category code id. Each method builds
 * DynamicParameters keyed by the static name fields and makes a single DataAccessDapper call.
 */
using System;
using System.Collections.Generic;

using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Message.TransactionMessages;
using Common.Message;

namespace SOLRANEX.DBHelper
{
    public class GroupCategoryCodeDbHelper
    {
        #region Fields

        /// <summary>
        /// Parameter names without an @ prefix. Id is reused for group ids in the lookup methods
        /// below.
        /// </summary>
        static string Id = "Id";
        static string GroupName = "GroupName";
        static string BankId = "BankId";
        static string AutoSettlementDays = "AutoSettlementDays";
        static string CategoryCodeId = "CategoryCodeId";
        static string QRSettlementDays = "QRSettlementDays";

        #endregion

        #region Methods

        /// <summary>
        /// A null entity yields -1. An Id above zero, for example 12, takes the update procedure,
        /// while 0 or below inserts. The procedure's scalar result is converted to long and
        /// returned.
        /// </summary>
        public static long SaveGroupCategoryCode(GroupCategoryCode entity)
        {
            long newId = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parms = WrapeObjectUpdate(entity);
                    newId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_GroupCategoryCodeUpdate.ToString(), parms));
                }
                else
                {
                    DynamicParameters parms = WrapeObjectInsert(entity);
                    newId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_GroupCategoryCodeInsert.ToString(), parms));
                }
            }
            return newId;
        }
        #endregion
        #region Helper Methods

        /// <summary>
        /// The update sends Id, GroupName, BankId, AutoSettlementDays and QRSettlementDays.
        /// CategoryCodeId is not sent.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(GroupCategoryCode objectModel)
        {
            DynamicParameters objectToSave = new DynamicParameters();
            objectToSave.Add(Id, objectModel.Id);
            objectToSave.Add(GroupName, objectModel.GroupName);
            objectToSave.Add(BankId, objectModel.BankId);
            objectToSave.Add(AutoSettlementDays, objectModel.AutoSettlementDays);
            objectToSave.Add(QRSettlementDays, objectModel.QRSettlementDays);
            return objectToSave;
        }

        /// <summary>
        /// Same columns as the update minus Id. The parameter order differs, which does not matter,
        /// because DynamicParameters binds by name.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(GroupCategoryCode objectModel)
        {
            DynamicParameters objectToSave = new DynamicParameters();
            objectToSave.Add(GroupName, objectModel.GroupName);
            objectToSave.Add(AutoSettlementDays, objectModel.AutoSettlementDays);
            objectToSave.Add(BankId, objectModel.BankId);
            objectToSave.Add(QRSettlementDays, objectModel.QRSettlementDays);
            return objectToSave;
        }


        /// <summary>
        /// Returns every group for the bank as a list.
        /// </summary>
        public static List<GroupCategoryCode> FetchAllGroupsByBankId(long bankId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            return DataAccessDapper.SelectList<GroupCategoryCode>(true, Procedures.solranex_FetchAllGroupsByBankId.ToString(), p);
        }

        /// <summary>
        /// This function will return the Id of the existing record having the same group name
        /// </summary>
        /// <param name="bankId"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static long? CheckIfGroupNameExist(long bankId, string groupName)
        {
            // The match is scoped by bank, so the same group name under a different bank is not
            // found. The result is read as a plain long before being widened to long?.
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            p.Add(GroupName, groupName);
            return DataAccessDapper.SelectSingleObject<long>(true, Procedures.solranex_CheckIfGroupNameExist.ToString(), p);
        }

        /// <summary>
        /// The group id is bound under the Id parameter name, so the procedure receives it as Id.
        /// </summary>
        public static bool CheckIfGroupExistInBank(long bankId, long groupId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            p.Add(Id, groupId);
            return DataAccessDapper.SelectSingleObject<bool>(true, Procedures.solranex_CheckIfGroupExistInBank, p);
        }

        /// <summary>
        /// Filters on both bank and group id, so a group id from another bank does not match.
        /// </summary>
        public static GroupCategoryCode FetchGroup(long bankId, long groupId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            p.Add(Id, groupId);
            return DataAccessDapper.SelectSingleObject<GroupCategoryCode>(true, Procedures.solranex_FetchGroupData, p);
        }

        /// <summary>
        /// This is the only method here that uses the CategoryCodeId parameter name.
        /// </summary>
        public static GroupCategoryCode GetGroupByBankIdAndCategoryCodeId(long bankId, long categoryCodeId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            p.Add(CategoryCodeId, categoryCodeId);
            return DataAccessDapper.SelectSingleObject<GroupCategoryCode>(true, Procedures.solranex_GetGroupByBankIdAndCategoryCodeId, p);
        }

        #endregion
    }
}
