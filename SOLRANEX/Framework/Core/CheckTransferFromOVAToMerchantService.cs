/*
 * Exposes CheckTransferFromOVAToMerchantService closed over the ChkTransferFromOVAToMerchant
 * request and response messages.
 */
namespace Framework.Core
{
    public class CheckTransferFromOVAToMerchantService
        : CheckTransferFromOVAToMerchantService<Common.Message.MoMoPayManagement.ChkTransferFromOVAToMerchantReq, Common.Message.MoMoPayManagement.ChkTransferFromOVAToMerchantRes>
    {

    }
}
