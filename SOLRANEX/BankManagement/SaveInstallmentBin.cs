/*
 * Saves an installment BIN and returns the saved id. It first rejects a BIN that the same bank
 * already holds under another record.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.InstallmentBinMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class SaveInstallmentBin : SaveInstallmentBin<SaveInstallmentBinReq, SaveInstallmentBinRes>
    {
    }
    public class SaveInstallmentBin<T, R> : TransformOperationBase<T, R> where T : SaveInstallmentBinReq, new() where R : SaveInstallmentBinRes, new()
    {
        /// <summary>
        /// Execute reads InstallmentBin fields without its own null check, so a null InstallmentBin
        /// is rejected here as an invalid request.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.InstallmentBin == null)
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var installmentBin = requestParameter.InstallmentBin;
            var installmentBins = InstallmentBinDBHelper.GetInstallmentBins(installmentBin.Bin, installmentBin.BankId);
            // Only the first match is compared. For example, a stored record with Id 5 for this
            // BIN and bank rejects a new entry with Id 0 but lets record 5 itself be updated.
            if (installmentBins.Count > 0 && installmentBins[0].Id != installmentBin.Id)
                throw new SOLRANEXBusinessException("This BIN already used before with this bank!");
            responseParameter.Id = InstallmentBinDBHelper.SaveInstallmentBin(installmentBin);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
