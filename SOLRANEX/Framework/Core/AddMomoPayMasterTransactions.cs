/*
 * Binds the generic AddMomoPayMasterTransactions operation to its MoMo Pay master-transaction
 * request and response message types.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.Framework.core;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    public class AddMomoPayMasterTransactions : AddMomoPayMasterTransactions<AddMomoPayMasterTransactionsServiceReq, AddMomoPayMasterTransactionsServiceRes>
    {
    }

}
