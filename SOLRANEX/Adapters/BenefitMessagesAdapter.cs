/*
 * Maps an internal transaction request onto a BenefitPayReq, and accepts every terminal without
 * checking it against its merchant.
 */
using SOLRANEX.Security;
using Common.Message.BankMessages;
using Common.Message.CubeMessages;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.Benefit;
using Common.Message.IntegrationMessages.CYDAREL;
using SOLRANEX.Adapters;
using Framework.Manager;

namespace SOLRANEX.Adapters
{
    public class BenefitMessagesAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Overrides the base check so that it passes for any request; nothing in the request is
        /// read.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // The transaction amount is sent twice, in amt and udf5, and the single ResponseUrl
            // serves as both the response URL and the error URL.
            return new BenefitPayReq()
            {
                amt = internalRequest.AmountTrxn,
                action = internalRequest.ActionCode,
                currencycode = internalRequest.CurrencyCodeTrxn,
                trackId = internalRequest.OrderId,
                udf1 = internalRequest.CardAcceptorIDcode,
                udf2 = internalRequest.CardAcceptorTerminalID,
                udf3 = internalRequest.MerchantReference,
                udf5 = internalRequest.AmountTrxn,
                responseURL = internalRequest.ResponseUrl,
                errorURL = internalRequest.ResponseUrl
            };
        }
    }
}
