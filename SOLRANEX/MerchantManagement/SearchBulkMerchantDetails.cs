/*
 * Fixes the generic bulk merchant details search to its own request and response types.
 */
using Common.Message.MerchantMessages;

namespace SOLRANEX.MerchantManagement
{
    public class SearchBulkMerchantDetails : SearchBulkMerchantDetails<SearchBulkMerchantDetailsReq, SearchBulkMerchantDetailsRes>
    {
    }
}
