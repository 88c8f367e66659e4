/*
 * Builds named parameters for the survey procedures and returns their result; saving picks update
 * or insert by the survey's Id.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.SurveyMessages;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    /// <summary>The surveys: search by creation dates or number, fetch, insert or update.</summary>
    public class SurveyDBHelper
    {
        static string Id = "@Id";
        static string Title = "@Title";
        static string CreateDate = "@CreateDate";

        public static Survey GetSurvey(long id)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<Survey>(true, Procedures.solranex_SurveySelect.ToString(), p);
        }

        public static List<SearchSurvey> SearchSurvey(SearchSurveyReq request)
        {
            var p = new DynamicParameters();
            // The request's paging, sorting, date and ticket-number filters are passed through
            // unchanged; a null request throws before the call.
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@DateFrom", request.DateFrom);
            p.Add("@DateTo", request.DateTo);
            p.Add("@TicketNo", request.TicketNo);
            return DataAccessDapper.SelectList<SearchSurvey>(true, Procedures.solranex_SurveySearch.ToString(), p);
        }

        public static long SaveSurvey(Survey entity)
        {
            // Title is the only field both procedures get; the survey must not be null, since its
            // fields are read without a check.
            var p = new DynamicParameters();
            p.Add(Title, entity.Title);
            if (entity.Id > 0)
            {
                // An update sends only @Title and @Id, so CreateDate is never sent on this path.
                p.Add(Id, entity.Id);
                return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SurveyUpdate.ToString(), p));
            }
            // CreateDate is sent only on insert, taken from the entity as it is.
            p.Add(CreateDate, entity.CreateDate);
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SurveyInsert.ToString(), p));
        }
    }
}
