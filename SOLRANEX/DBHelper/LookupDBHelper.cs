/*
 * Fetches lookup lists by passing a query identifier plus a fixed set of filters to one of two
 * stored procedures through Dapper. GetLookup and GetLookupWithSearch build their parameters the
 * same way. They differ in the identifier enum, the procedure called, and whether the last
 * parameter is @GovernorateId or @SearchTxt.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using Framework.Definitions;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class LookupDBHelper
    {
        /// <summary>
        /// Every argument is added on each call. Non-nullable ones such as merchantBranchId,
        /// countryId and terminalTypeId always carry a value, so the caller must supply one, for
        /// example 0, which is sent unchanged. Optional arguments that are left out are sent as
        /// null.
        /// </summary>
        public static List<Lookup> GetLookup(LookupEntities id, long bankId, int? merchantRefId, long merchantBranchId, long countryId, long stateId, int terminalTypeId, bool? invetoryAllowed, int? supportChannel = null, string language = null, bool? IsSuspend = null, string mVisaBin = null, bool? isAggregator = null, bool? isYallaPay = null, int? governorateId=null)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@QueryIdentifier", id);
            p.Add("@bankId", bankId);
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@MerchantBranchId", merchantBranchId);
            p.Add("@CountryId", countryId);
            p.Add("@StateId", stateId);
            p.Add("@TerminalTypeId", terminalTypeId);
            // These name strings, including the spelling @InvetoryAllowed, must match the
            // procedure's parameter names, since Dapper binds parameters by name.
            p.Add("@InvetoryAllowed", invetoryAllowed);
            p.Add("@supportChannel", supportChannel);
            p.Add("@language", language);
            p.Add("@IsSuspend", IsSuspend);
            p.Add("@MvisaBin", mVisaBin);
            p.Add("@IsAggregator", isAggregator);
            p.Add("@IsYallaPay", isYallaPay);
            p.Add("@GovernorateId", governorateId);
            return DataAccessDapper.SelectList<Lookup>(true, Procedures.solranex_GetLookUp.ToString(), p);
        }

        public static List<Lookup> GetLookupWithSearch(LookupEntitiesWithSearch id, long bankId, int? merchantRefId, long merchantBranchId, long countryId, long stateId, int terminalTypeId, bool? invetoryAllowed, int? supportChannel = null, string language = null, bool? IsSuspend = null, string mVisaBin = null, bool? isAggregator = null, bool? isYallaPay = null, string SearchTxt = null)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@QueryIdentifier", id);
            p.Add("@bankId", bankId);
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@MerchantBranchId", merchantBranchId);
            p.Add("@CountryId", countryId);
            p.Add("@StateId", stateId);
            p.Add("@TerminalTypeId", terminalTypeId);
            p.Add("@InvetoryAllowed", invetoryAllowed);
            p.Add("@supportChannel", supportChannel);
            p.Add("@language", language);
            p.Add("@IsSuspend", IsSuspend);
            p.Add("@MvisaBin", mVisaBin);
            p.Add("@IsAggregator", isAggregator);
            p.Add("@IsYallaPay", isYallaPay);
            // SearchTxt defaults to null, so a call without a search term sends @SearchTxt as
            // null.
            p.Add("@SearchTxt", SearchTxt);
            return DataAccessDapper.SelectList<Lookup>(true, Procedures.solranex_GetLookUpWithSearch.ToString(), p);
        }

    }
}
