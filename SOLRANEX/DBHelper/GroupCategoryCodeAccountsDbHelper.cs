/*
 * Stores and fetches the per-group account settings row: the CyberSource, MIGS and MPGS account
 * ids plus flags such as PayLinkEnabled, EnForce3DS, tokenization, InvoiceCloud, Momopay,
 * settlement currency and NotifyURL. SaveGroupCategoryCode routes to an insert or update procedure
 * by Id. The two private helpers turn the entity into DynamicParameters using the static name
 * fields. Two overloads read the row back, by group alone or by group and bank. Every call goes
 * through DataAccessDapper with a procedure name from Procedures.
 */
using System;

using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Message.TransactionMessages;
using Common.Message;


namespace SOLRANEX.DBHelper
{
    public class GroupCategoryCodeAccountsDbHelper
    {
        #region Methods
        /// <summary>
        /// These names have no @ prefix, which DynamicParameters accepts. Renaming a field changes
        /// the parameter name the procedures receive.
        /// </summary>
        public static string Id = "Id";
        public static string GroupId = "GroupId";
        public static string CyberSourceAccountId = "CyberSourceAccountId";
        public static string MIGSAccountId = "MIGSAccountId";
        public static string MPGSAccountId = "MPGSAccountId";
        static string PayLinkEnabled = "PayLinkEnabled";
        static string EnForce3DS = "EnForce3DS";
        static string IsTokenized = "IsTokenized";
        static string TokenizationType = "TokenizationType";
        static string InvoiceCloudEnable = "InvoiceCloudEnable";
        static string SettlementCurrency = "SettlementCurrency";
        static string MomopayEnable = "MomopayEnable";
        static string NotifyURL = "NotifyURL";

        /// <summary>
        /// Returns -1 for a null entity. An Id greater than zero runs the update procedure.
        /// Otherwise the insert procedure runs, and its scalar result is converted to long and
        /// returned.
        /// </summary>
        public static long SaveGroupCategoryCode(GroupCategoryCodeAccounts entity)
        {
            long newId = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parms = WrapeObjectUpdate(entity);
                    newId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_GroupCategoryCodeAccountsUpdate.ToString(), parms));
                }
                else
                {
                    DynamicParameters parms = WrapeObjectInsert(entity);
                    newId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_GroupCategoryCodeAccountsInsert.ToString(), parms));
                }
            }
            return newId;
        }

        /// <summary>
        /// Looks the row up by group id alone and returns a single object. Use the overload below
        /// when the row must also belong to a given bank.
        /// </summary>
        public static GroupCategoryCodeAccounts GetGroupCategoryCodeAccounts(long groupId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(GroupId, groupId);
            return DataAccessDapper.SelectSingleObject<GroupCategoryCodeAccounts>(false, Procedures.solranex_GetGroupCategoryCodeAccountsByGroupId.ToString(), p);
        }

        /// <summary>
        /// BankId is written as a literal name here, because this class has no field for it.
        /// </summary>
        public static GroupCategoryCodeAccounts GetGroupCategoryCodeAccounts(long groupId, long bankId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(GroupId, groupId);
            p.Add("BankId", bankId);
            return DataAccessDapper.SelectSingleObject<GroupCategoryCodeAccounts>(false, Procedures.solranex_GetGroupCategoryCodeAccountsByGroupIdAndBankId.ToString(), p);
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// The update sends Id and GroupId together with every setting, so each column is
        /// overwritten from the entity. Properties the caller left at their defaults are saved as
        /// those defaults.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(GroupCategoryCodeAccounts objectModel)
        {
            DynamicParameters objectToSave = new DynamicParameters();
            objectToSave.Add(Id, objectModel.Id);
            objectToSave.Add(GroupId, objectModel.GroupId);
            objectToSave.Add(CyberSourceAccountId, objectModel.CyberSourceAccountId);
            objectToSave.Add(MIGSAccountId, objectModel.MIGSAccountId);
            objectToSave.Add(MPGSAccountId, objectModel.MPGSAccountId);
            objectToSave.Add(PayLinkEnabled, objectModel.PayLinkEnabled);
            objectToSave.Add(EnForce3DS, objectModel.EnForce3DS);
            objectToSave.Add(IsTokenized, objectModel.IsTokenized);
            objectToSave.Add(TokenizationType, objectModel.TokenizationType);
            objectToSave.Add(InvoiceCloudEnable, objectModel.InvoiceCloudEnable);
            objectToSave.Add(SettlementCurrency, objectModel.SettlementCurrency);
            objectToSave.Add(MomopayEnable, objectModel.MomopayEnable);
            objectToSave.Add(NotifyURL, objectModel.NotifyURL);
            return objectToSave;
        }

        /// <summary>
        /// The parameters match the update set minus Id, which is the only difference between the
        /// two helpers.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(GroupCategoryCodeAccounts objectModel)
        {
            DynamicParameters objectToSave = new DynamicParameters();
            objectToSave.Add(GroupId, objectModel.GroupId);
            objectToSave.Add(CyberSourceAccountId, objectModel.CyberSourceAccountId);
            objectToSave.Add(MIGSAccountId, objectModel.MIGSAccountId);
            objectToSave.Add(MPGSAccountId, objectModel.MPGSAccountId);
            objectToSave.Add(PayLinkEnabled, objectModel.PayLinkEnabled);
            objectToSave.Add(EnForce3DS, objectModel.EnForce3DS);
            objectToSave.Add(IsTokenized, objectModel.IsTokenized);
            objectToSave.Add(TokenizationType, objectModel.TokenizationType);
            objectToSave.Add(InvoiceCloudEnable, objectModel.InvoiceCloudEnable);
            objectToSave.Add(SettlementCurrency, objectModel.SettlementCurrency);
            objectToSave.Add(MomopayEnable, objectModel.MomopayEnable);
            objectToSave.Add(NotifyURL, objectModel.NotifyURL);
            return objectToSave;
        }
        #endregion
    }
}
