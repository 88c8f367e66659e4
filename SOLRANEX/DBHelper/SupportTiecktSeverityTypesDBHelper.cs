/*
 * Reads and saves support ticket severity types through stored procedures using Dapper parameters.
 * The select call always sends a null Id. The save call routes by Id to the update or insert
 * procedure, building parameters with the WrapeObject method that matches.
 */
using Dapper;
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class SupportTiecktSeverityTypesDBHelper
    {
        #region Constants

        private static string Id = "@Id";
        private static string Name = "@Name";

        #endregion

        #region Selects

        public static List<SupportTiecktSeverityType> GetAllSupportTiecktSeverityTypes()
        {
            // A typed null is sent so that the procedure receives @Id as NULL instead of the
            // parameter being absent.
            int? id = null;

            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);

            return (List<SupportTiecktSeverityType>)DataAccessDapper.SelectList<SupportTiecktSeverityType>(true, Procedures.solranex_SupportTiecktSeverityTypesSelect.ToString(), param);
        }


        /// <summary>
        /// A null entity yields -1 with no database call. Id 3 would run the update procedure and
        /// Id 0 the insert procedure, and the scalar each returns, converted to long, becomes the
        /// result.
        /// </summary>
        public static long SaveSupportTiecktSeverityType(SupportTiecktSeverityType entity)
        {
            long recordId = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    recordId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SupportTiecktSeverityTypesUpdate.ToString(), param));
                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity);
                    recordId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SupportTiecktSeverityTypesInsert.ToString(), param));
                }
            }

            return recordId;
        }

        #endregion

        #region [WrapeObject]

        private static DynamicParameters WrapeObjectUpdate(SupportTiecktSeverityType objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id);
            param.Add(Name, objectModel.Name);
            return param;
        }

        /// <summary>
        /// Same as the update set without Id.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(SupportTiecktSeverityType objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Name, objectModel.Name);
            return param;
        }

        #endregion
    }
}
