/*
 * Fixes the generic SaveBulkMerchant operation to its concrete request and response types.
 */
using Common.Message.MerchantMessages;


namespace SOLRANEX.MerchantManagement 
{
    public class SaveBulkMerchant: SaveBulkMerchant<SaveBulkMerchantReq,SaveBulkMerchantRes>
    {

    }

}
