/*
 * Reads and saves menu rows through stored procedures called via Dapper. GetUserMenu sends a role
 * and returns the matching rows as Menu objects. SaveMenu picks the update or insert procedure
 * from the entity's Id and returns the procedure's scalar result as a long. The two private
 * builders turn a Menu into DynamicParameters, using the shared static parameter names.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using SOLRANEX.Utilities;

namespace SOLRANEX.DBHelper
{
    public class MenuDBHelper
    {
        /// <summary>
        /// Parameter names shared by both builders; each must match a parameter name of the menu
        /// procedures.
        /// </summary>
        static string Id = "@Id";
        static string Controller = "@Controller";
        static string Action = "@Action";
        static string Area = "@Area";
        static string ImageURL = "@ImageURL";
        static string Title = "@Title";
        static string MenuId = "@MenuId";
        static string IsDeleted = "@IsDeleted";


        public static List<Menu> GetUserMenu(string role)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Role", role);
            return DataAccessDapper.SelectList<Menu>(true, Procedures.solranex_UserMenu.ToString(), parameters);
        }

        /// <summary>
        /// Returns -1 without touching the database when entity is null.
        /// </summary>
        public static long SaveMenu(Menu entity)
        {
            long id = -1;
            if (entity != null)
            {
                // An Id above zero is treated as an existing row, so Id 5 goes to the update
                // procedure while Id 0 or -3 goes to insert.
                if (entity.Id > 0)
                {
                    var parameters = WrapeObjectUpdate(entity);
                    // Convert.ToInt64 turns a null scalar into 0 but throws on DBNull.
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MenuUpdate.ToString(), parameters));
                }
                else
                {
                    var parameters = WrapeObjectInsert(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MenuInsert.ToString(), parameters));
                }
            }
            return id;
        }

        private static DynamicParameters WrapeObjectUpdate(Menu objectModel)
        {
            DynamicParameters wapper = new DynamicParameters();

            wapper.Add(Id, objectModel.Id);
            wapper.Add(Controller, objectModel.Controller);
            wapper.Add(Action, objectModel.Action);
            wapper.Add(Area, objectModel.Area);
            wapper.Add(ImageURL, objectModel.ImageUrl);
            wapper.Add(Title, objectModel.Title);
            wapper.Add(MenuId, objectModel.MenuId);
            wapper.Add(IsDeleted, objectModel.IsDeleted);
            
            return wapper;
        }

        private static DynamicParameters WrapeObjectInsert(Menu objectModel)
        {
            DynamicParameters wapper = new DynamicParameters();

            wapper.Add(Controller, objectModel.Controller);
            wapper.Add(Action, objectModel.Action);
            wapper.Add(Area, objectModel.Area);
            wapper.Add(ImageURL, objectModel.ImageUrl);
            wapper.Add(Title, objectModel.Title);
            wapper.Add(MenuId, objectModel.MenuId);
            wapper.Add(IsDeleted, objectModel.IsDeleted);

            return wapper;
        }
    }
}
