/*
 * Loads and saves terminal file records, including their binary content, through stored
 * procedures. Three GetTerminalFile overloads each return a single object. They look a file up by
 * Id, by Id with configuration, node and template, or by profile and file name. SaveTerminalFile
 * chooses the update or insert procedure by the entity's ID. Both of its private builders send
 * FileContent as a max-length binary input.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Data;

namespace SOLRANEX.DBHelper
{
    public class TerminalFilesDBHelper
    {
        /// <summary>
        /// These names also work as column names once the leading '@' is stripped, as
        /// ConvertFileContentToByteArray does with FileContent.
        /// </summary>
        static string ID = "@ID";
        static string FileName = "@FileName";
        static string FileContent = "@FileContent";
        static string UploadDate = "@UploadDate";
        static string ISTerminalSpecific = "@ISTerminalSpecific";
        static string TerminalFileCategoryId = "@TerminalFileCategoryId";

        public static TerminalFile GetTerminalFile(long id)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(ID, id);
            return DataAccessDapper.SelectSingleObject<TerminalFile>(true, Procedures.solranex_TerminalFilesSelect.ToString(), parameters);
        }

        public static TerminalFile GetTerminalFile(long id, long configId, long? nodeId, long? templateId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(ID, id);
            // nodeId and templateId are nullable, so either can go to the by-node procedure as
            // null. configId is always sent.
            parameters.Add("@NodeId", nodeId);
            parameters.Add("@ConfigId", configId);
            parameters.Add("@TemplateId", templateId);
            return DataAccessDapper.SelectSingleObject<TerminalFile>(true, Procedures.solranex_TerminalFilesSelectByNode.ToString(), parameters);
        }

        public static TerminalFile GetTerminalFile(int profileId, string fileName)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@ProfileId", profileId);
            parameters.Add(FileName, fileName);
            // Looks the file name up within one profile through the existence-check procedure and
            // reads the result as a TerminalFile, not as a bool.
            return DataAccessDapper.SelectSingleObject<TerminalFile>(true, Procedures.solranex_TerminalFilesCheckExists.ToString(), parameters);
        }

        private static byte[] ConvertFileContentToByteArray(IDataRecord dataRecord)
        {
            // Remove(0, 1) turns "@FileContent" into "FileContent", the column name that
            // GetOrdinal looks up. If the record has no such column, GetOrdinal throws.
            object fileContentObject = dataRecord.GetValue(dataRecord.GetOrdinal(FileContent.Remove(0, 1)));
            // A database NULL arrives as DBNull.Value, which cannot be cast to byte[], so it is
            // mapped to null here.
            if (fileContentObject != DBNull.Value)
            {
                return (byte[])fileContentObject;
            }
            else
            {
                return null;
            }
        }

        public static long SaveTerminalFile(TerminalFile entity)
        {
            long result = -1;
            if (entity != null)
            {
                // ID 3 sends all six parameters to the update procedure. ID 0 sends five
                // parameters, without ID, to the insert procedure. A null entity returns -1 and
                // makes no call.
                if (entity.ID > 0)
                {
                    DynamicParameters dynamicParameters = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalFilesUpdate.ToString(), dynamicParameters));
                }
                else
                {
                    DynamicParameters dynamicParameters = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalFilesInsert.ToString(), dynamicParameters));
                }
            }
            return result;
        }

        private static DynamicParameters WrapeObjectUpdate(TerminalFile objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(ID, objectModel.ID);
            dynamicParameters.Add(FileName, objectModel.FileName);
            // Size -1 marks the binary parameter as max length for SQL Server providers, so file
            // content of any length fits the declared parameter.
            dynamicParameters.Add(FileContent, objectModel.FileContent, DbType.Binary, ParameterDirection.Input, -1);
            dynamicParameters.Add(UploadDate, objectModel.UploadDate);
            dynamicParameters.Add(ISTerminalSpecific, objectModel.IsTerminalSpecific);
            dynamicParameters.Add(TerminalFileCategoryId, objectModel.TerminalFileCategoryId);
            return dynamicParameters;
        }
        private static DynamicParameters WrapeObjectInsert(TerminalFile objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(FileName, objectModel.FileName);
            dynamicParameters.Add(FileContent, objectModel.FileContent, DbType.Binary, ParameterDirection.Input, -1);
            dynamicParameters.Add(UploadDate, objectModel.UploadDate);
            dynamicParameters.Add(ISTerminalSpecific, objectModel.IsTerminalSpecific);
            dynamicParameters.Add(TerminalFileCategoryId, objectModel.TerminalFileCategoryId);
            return dynamicParameters;
        }
    }
}
