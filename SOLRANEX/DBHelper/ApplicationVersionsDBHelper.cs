using System;
using System.Collections.Generic;
using System.Data;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.AppVersionMessages;
using Common.Exceptions;
using SOLRANEX.Data;
using Dapper;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Static helpers that turn ApplicationVersion data into Dapper parameters for the application
    /// version stored procedures. Nothing is kept between calls.
    /// </summary>
    public class ApplicationVersionsDBHelper
    {
        #region constants
        /// <summary>
        /// Each name carries the leading "@". ConvertApplicationDataToByteArray strips that first
        /// character to get the matching column name, so these names and the column names must stay
        /// in step.
        /// </summary>
        private static string Id = "@Id";
        private static string VersionNo = "@VersionNo";
        private static string ApplicationFile = "@ApplicationFile";
        private static string VersionGUID = "@VersionGUID";
        private static string UploadDate = "@UploadDate";
        private static string VersionDate = "@VersionDate";

        private static string ApplicationData = "@ApplicationData";
        private static string VersionMD5 = "@VersionMD5";
        private static string IsDeleted = "@IsDeleted";
        private static string BankId = "@BankId";
        private static string TerminalType_Id = "@TerminalType_Id";
        #endregion
        /// <summary>
        /// this function will get application version object by application version id
        /// </summary>
        /// <param name="id">application version id</param>
        /// <returns>application version object</returns>
        public static ApplicationVersion GetApplicationVersion(long id)
        {
            DynamicParameters parameter = new DynamicParameters();

            parameter.Add("@Id", id);

            ApplicationVersion ret = DataAccessDapper.SelectSingleObject<ApplicationVersion>(true, Procedures.solranex_ApplicationVersionsSelect.ToString(), parameter);
            return ret;
        }

        private static byte[] ConvertApplicationDataToByteArray(IDataRecord dataRecord)
        {
            // Remove(0, 1) turns "@ApplicationData" into the column name "ApplicationData". The
            // read fails if the record has no column of that name.
            object obj = dataRecord.GetValue(dataRecord.GetOrdinal(ApplicationData.Remove(0, 1)));
            // A database NULL comes back as DBNull.Value, not null, so it is mapped to null here
            // rather than cast.
            if (obj != DBNull.Value)
                return (byte[])obj;

            return null;
        }
        /// <summary>
        /// this function will get all application versions objects available
        /// </summary>
        public static List<ApplicationVersion> GetAllApplicationVersions()
        {
            // This calls the same select procedure as GetApplicationVersion. Passing @Id as null
            // is the only thing that separates this list call from the single-record lookup.
            int? id = null;
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@Id", id);

            List<ApplicationVersion> ret = DataAccessDapper.SelectList<ApplicationVersion>(true, Procedures.solranex_ApplicationVersionsSelect.ToString(), parameter);
            return ret;
        }
        /// <summary>
        /// this function will get all available application versions by a bank id
        /// </summary>
        /// <param name="bankId">bank id</param>
        /// <returns>list of application versions</returns>
        public static List<ApplicationVersion> GetAllApplicationVersionsByBank(long bankId)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@BankId", bankId);

            List<ApplicationVersion> ret = DataAccessDapper.SelectList<ApplicationVersion>(true, Procedures.solranex_ApplicationVersionsSelectByBank.ToString(), parameter);
            return ret;
        }
        /// <summary>
        /// this function will get all application versions based on search criteria
        /// </summary>
        /// <param name="request">search message</param>
        /// <returns>list of search app version objects</returns>
        public static List<SearchAppVersion> SearchAppVersions(SearchAppVersionReq request)
        {
            // The paging and sort values are passed through as given, with no range or null checks
            // here.
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@DisplayLength", request.DisplayLength);
            parameter.Add("@DisplayStart", request.DisplayStart);
            parameter.Add("@SortCol", request.SortCol);
            parameter.Add("@SortDir", request.SortDir);
            parameter.Add("@BankId", request.BankId);
            List<SearchAppVersion> ret = DataAccessDapper.SelectList<SearchAppVersion>(true, Procedures.solranex_AppVersionSearch.ToString(), parameter);

            return ret;
        }
        /// <summary>
        /// this function will assign an application version to a group of terminals
        /// </summary>
        /// <param name="appVersionId">application version id</param>
        /// <param name="isUpdateNow">if true, the terminal should be updated now</param>
        /// <param name="updateStartDate">update start date which the application will be updated (either now or at a specific date)</param>
        /// <param name="updateTimeFrom">update time from</param>
        /// <param name="updateTimeTo">upadate time to</param>
        /// <param name="terminals">terminals which will be assigned to</param>
        /// <returns>true if the saving action has been done successfully, otherwise false</returns>
        public static bool AssignApplicationVersionToTerminals(int appVersionId, bool isUpdateNow, DateTime? updateStartDate, DateTime? updateTimeFrom
            , DateTime? updateTimeTo, List<Terminal> terminals)
        {
            // Each terminal in the caller's list is changed in place, then saved with its own
            // procedure call. No rollback happens here, so if one call throws, the terminals
            // before it have already been sent. An empty list sends nothing and still returns
            // true.
            foreach (Terminal t in terminals)
            {
                t.ApplicationVersionId = appVersionId;
                t.IsUpdateNow = isUpdateNow;
                t.UpdateStartDate = updateStartDate;

                // Only the time of day is kept. A value at 14:30 on any date stores 14:30:00. When
                // the argument is null, the terminal keeps whatever value it already had; it is
                // not cleared.
                if (updateTimeFrom.HasValue)
                    t.UpdateTimeFrom = updateTimeFrom.Value.TimeOfDay;
                if (updateTimeTo.HasValue)
                    t.UpdateTimeTo = updateTimeTo.Value.TimeOfDay;

                DynamicParameters parameter = TerminalDBHelper.WrapeObjectAssignToAppVersion(t);

                DataAccessDapper.ExecuteScalar(true, Procedures.solranex_AssignTerminalToAppVersion.ToString(), parameter);
            }

            // This always returns true. Failures reach the caller only as exceptions.
            return true;
        }
        /// <summary>
        /// this function check if an application version exists based on application version id
        /// </summary>
        /// <param name="appVersionId">application version id</param>
        /// <returns>true if it exists, otherwise false</returns>
        public static bool CheckApplicationVersionExists(int appVersionId)
        {
            DynamicParameters parameter = new DynamicParameters();

            parameter.Add("@Id", appVersionId);

            bool ret = DataAccessDapper.CheckExists(true, Procedures.solranex_ApplicationVersionsSelect.ToString(), parameter);

            // A missing version throws instead of returning false, so when this method returns
            // normally the result is true.
            if (ret == false)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.AppVersionNotExist);

            return ret;
        }
        /// <summary>
        /// this function will save an application version data to the database
        /// </summary>
        /// <param name="entity"></param>
        public static long SaveApplicationVersions(ApplicationVersion entity)
        {
            // A null entity returns -1. An Id of 0 or below means insert; above 0 means update.
            long id = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parameter = WrapeObjectUpdate(entity);

                    // Convert.ToInt64 turns a null scalar into 0 and throws on DBNull.
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApplicationVersionsUpdate.ToString(), parameter));
                }
                else
                {
                    DynamicParameters parameter = WrapeObjectInsert(entity);

                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApplicationVersionsInsert.ToString(), parameter));
                }
            }

            return id;
        }

        #region wrapper functions
        private static DynamicParameters WrapeObjectUpdate(ApplicationVersion objectModel)
        {
            DynamicParameters wrapeObject = new DynamicParameters();
            wrapeObject.Add(Id, objectModel.Id);
            wrapeObject.Add(VersionNo, objectModel.VersionNo);
            wrapeObject.Add(ApplicationFile, objectModel.ApplicationFile);
            wrapeObject.Add(VersionGUID, objectModel.VersionGuid);
            wrapeObject.Add(UploadDate, objectModel.UploadDate);
            wrapeObject.Add(VersionDate, objectModel.VersionDate);

            // Size -1 is the provider convention for a MAX-length binary parameter, so the whole
            // file goes as one value.
            wrapeObject.Add(ApplicationData, objectModel.ApplicationData, DbType.Binary, ParameterDirection.Input, -1);

            wrapeObject.Add(VersionMD5, objectModel.VersionMd5);
            wrapeObject.Add(IsDeleted, objectModel.IsDeleted);
            wrapeObject.Add(BankId, objectModel.BankId);
            wrapeObject.Add(TerminalType_Id, objectModel.TerminalType_Id);
            return wrapeObject;
        }

        private static DynamicParameters WrapeObjectInsert(ApplicationVersion objectModel)
        {
            DynamicParameters wrapeObject = new DynamicParameters();

            wrapeObject.Add(VersionNo, objectModel.VersionNo);
            wrapeObject.Add(ApplicationFile, objectModel.ApplicationFile);
            wrapeObject.Add(VersionGUID, objectModel.VersionGuid);
            wrapeObject.Add(UploadDate, objectModel.UploadDate);
            wrapeObject.Add(VersionDate, objectModel.VersionDate);

            wrapeObject.Add(ApplicationData, objectModel.ApplicationData, DbType.Binary, ParameterDirection.Input, -1);

            wrapeObject.Add(VersionMD5, objectModel.VersionMd5);
            wrapeObject.Add(IsDeleted, objectModel.IsDeleted);
            wrapeObject.Add(BankId, objectModel.BankId);
            wrapeObject.Add(TerminalType_Id, objectModel.TerminalType_Id);
            return wrapeObject;
        }
        #endregion

    }
}
