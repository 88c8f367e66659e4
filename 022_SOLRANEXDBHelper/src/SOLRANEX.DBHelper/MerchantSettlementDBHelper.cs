using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class MerchantSettlementDBHelper
    {
        #region Parameter Constants
        static string Id = "@Id";
        #endregion

        public static MerchantSettlement GetMerchantSettlement(long id)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<MerchantSettlement>(true, Procedures.solranex_MerchantSettlementSelect.ToString(), parameters);
        }
    }
}
