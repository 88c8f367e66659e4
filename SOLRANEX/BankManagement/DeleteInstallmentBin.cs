/*
 * Closes the generic delete route over installment BIN messages.
 */
using Common.Message.InstallmentBinMessages;

namespace SOLRANEX.BankManagement
{
    public class DeleteInstallmentBin: DeleteransactionRoute<DeleteInstallmentBinReq, DeleteInstallmentBinRes>
    {
       
    }
}
