using Common.Constants;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class BulkR2PMasterDBHelper
    {
        public static List<BulkR2PMasterModel> SearchBulkR2PMaster(SearchBulkR2PMasterReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@Id", request.Id);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@Status", request.Status);
            return DataAccessDapper.SelectList<BulkR2PMasterModel>(true, Procedures.solranex_BulkR2PMasterSearch.ToString(), p);
        }
    }
}
