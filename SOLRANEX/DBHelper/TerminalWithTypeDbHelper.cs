/*
 * Lists a merchant's terminals with their types by sending the merchant reference id to one stored
 * procedure through DataAccessDapper.SelectList.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public static class TerminalWithTypeDbHepler
    {
        public static List<TerminalWithType> GetAllMerchantTerminalsWithTypes(int merchantRefId)
        {
            DynamicParameters proc = new DynamicParameters();

            proc.Add("@MerchantRefId", merchantRefId);

            return DataAccessDapper.SelectList<TerminalWithType>(true, Procedures.Solranex_GetAllMerchantTerminalsWithTypes.ToString(), proc);

        }
    }
}
