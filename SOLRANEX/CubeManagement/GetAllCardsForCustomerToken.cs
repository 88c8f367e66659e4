using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using GetAllCardsForCustomerTokenReq = Common.Message.CubeMessages.PayLink.GetAllCardsForCustomerTokenReq;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The cards that a customer of a tokenized merchant saved (ExecuteTransaction keeps each as a TransactionsToken of the
    /// payment that saved it: the customer, card, expiry, tokenization account and the card's name, RC4-encrypted), for the
    /// pay page to offer: CardId is the saving payment, which DorreNoCard pays a saved card (TokenCardId) by.
    /// </summary>
    public class GetAllCardsForCustomerToken : PayLinkOperationBase<GetAllCardsForCustomerTokenReq, GetAllCardsForCustomerTokenRes>
    {
        protected override void ExecuteInternal(GetAllCardsForCustomerTokenReq requestParameter, GetAllCardsForCustomerTokenRes responseParameter)
        {
            // Both the customer and the session are required; either one blank refuses.
            if (string.IsNullOrWhiteSpace(requestParameter.CustomerId) || string.IsNullOrWhiteSpace(requestParameter.SessionId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // A merchant without a tokenization account has no saved cards, so the request is
            // refused.
            if (!requestMerchant.TokenizationAccountId.HasValue)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            // Every token is read and decrypted, then filtered in memory. Tokens that
            // SavedCard.Read returns null for are skipped, and only this customer's cards under
            // the merchant's tokenization account remain. An empty list still succeeds.
            responseParameter.cardsLists = TransactionsTokenDBHelper.GetAllTransactionsTokens()
                .Select(t => new { t.OriginalTrxnId, Card = SavedCard.Read(t.Token) })
                .Where(t => t.Card != null && t.Card.CustomerId == requestParameter.CustomerId && t.Card.AccountId == requestMerchant.TokenizationAccountId.Value)
                .Select(t => new TokenizedCard { CardId = t.OriginalTrxnId, DisplayName = t.Card.DisplayName })
                .ToList();
            responseParameter.Success = true;
        }
    }
}
