/*
 * Lists and saves file categories through named stored procedures, carrying values in Dapper
 * DynamicParameters to the DataAccessDapper helper. GetAllFileCategories sends a null @Id to the
 * select procedure. SaveFileCategories chooses update or insert from the entity's Id, building its
 * parameters with one of two private wrappers that share the @Id and @Name names.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class FileCategoriesDBHelper
    {
        private static string Id = "@Id";
        private static string Name = "@Name";

        /// <summary>
        /// Get all file categories
        /// </summary>
        /// <returns>FileCategories</returns>
        public static List<FileCategory> GetAllFileCategories()
        {
            DynamicParameters param = new DynamicParameters();
            // Declared as int? rather than long?, and its null value means @Id is sent as null, so
            // no single category is chosen.
            int? id = null;
            param.Add(Id, id, null, null, null, null, null);

            return DataAccessDapper.SelectList<FileCategory>(true, Procedures.solranex_FileCategoriesSelect.ToString(),
              param);
        }

        public static long SaveFileCategories(FileCategory entity)
        {
            // Returned as -1 when entity is null, since neither procedure is called.
            long retId = -1;
            if (entity != null)
            {
                // Id 3 goes to update, and 0 or below goes to insert. The scalar is converted by
                // Convert.ToInt64, so a null result becomes 0.
                if (entity.Id > 0)
                {
                    DynamicParameters parUpdate = WrapeObjectUpdate(entity);
                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_FileCategoriesUpdate.ToString(),
                     parUpdate));
                }
                else
                {
                    DynamicParameters parInsert = WrapeObjectInsert(entity);

                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_FileCategoriesInsert.ToString(),
                      parInsert));
                }
            }
            return retId;
        }



        #region helpers
        /// <summary>
        /// The update sends both Id and Name.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(FileCategory objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id, null, null, null, null, null);
            param.Add(Name, objectModel.Name, null, null, null, null, null);

            return param;
        }
        /// <summary>
        /// Name is the only value an insert sends.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(FileCategory objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Name, objectModel.Name, null, null, null, null, null);
            return param;
        }
        #endregion
    }
}
