using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using SOLRANEX.DBHelper;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Tells whether the transaction of a QR GenerateQRService issued for the merchant and terminal has been paid
    /// (approved: response code 0).
    /// </summary>
    public class CheckTxnStatusService : PayLinkOperationBase<CheckTxnStatusReq, CheckTxnStatusRes>
    {
        protected override void ExecuteInternal(CheckTxnStatusReq requestParameter, CheckTxnStatusRes responseParameter)
        {
            Transaction transaction = requestParameter.TxnId > 0 ? TransactionDBHelper.GetTransaction(requestParameter.TxnId) : null;
            if (transaction == null || transaction.MerchantRefId != requestMerchant.MerchantRefId || transaction.TerminalId != requestTerminal.TerminalId)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionNotFound);
            }

            responseParameter.CubeTxnId = transaction.ID;
            responseParameter.IsPaid = transaction.ResponseCode == (int)ResponseCode.Done;
            responseParameter.TxnDate = transaction.Date.HasValue ? transaction.Date.Value.ToString("yyyyMMddHHmmss") : null;
            responseParameter.AmountTrxn = (int)(transaction.Amount.GetValueOrDefault() * 100);
            responseParameter.Success = true;
        }
    }
}
