/*
 * Finds a card payment that is waiting for 3-D Secure and returns what the pay page needs to send
 * the card holder to the ACS. The request's token is parsed and looked up, and the record must
 * belong to the request's merchant and still be waiting. The stored payment request is then
 * RC4-decrypted and read back from JSON. Its card data, amount and currency are merged with the
 * stored ACS fields into the response.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The card payment that waits for its card holder's 3-D Secure authentication (by its token), for the pay page to
    /// send the holder to the ACS: the ACS address (PaymentServerURL) and what to post there (Command: the PaReq, MerchTxnRef:
    /// the gateway's authentication id, ResponseURL: where the ACS returns), with the card data the page posts on.
    /// </summary>
    public class Fetch3DTransaction : PayLinkOperationBase<Fetch3DTransactionReq, Fetch3DTransactionResponse>
    {
        /// <summary>
        /// Only a record whose TxnStatus equals this value can be fetched.
        /// </summary>
        private const int ThreeDSWaiting = 0;

        protected override void ExecuteInternal(Fetch3DTransactionReq requestParameter, Fetch3DTransactionResponse responseParameter)
        {
            Guid token;
            // A token that does not parse as a Guid skips the database and leaves waiting null.
            ThreeDSTransaction waiting = Guid.TryParse(requestParameter.TransactionToken, out token) ? ThreeDSTransactionDBHelper.GetThreeDSTransaction(token) : null;
            // An unparseable or unknown token, another merchant's record and a record no longer
            // waiting all end in the same InvalidRequest.
            if (waiting == null || waiting.MerchantRefId != requestMerchant.MerchantRefId || waiting.TxnStatus != ThreeDSWaiting)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // PaymentRequest holds the RC4-encrypted JSON of the original DorreNoCardReq, which
            // carries the card, amount and return address reused below.
            var payment = JsonConvert.DeserializeObject<DorreNoCardReq>(RC4DataEncryption.DecryptData(waiting.PaymentRequest));
            short currencyId;
            var currency = short.TryParse(payment.CurrencyCodeTrxn, out currencyId) ? CacheManager.Instance.CurrencyList.FirstOrDefault(c => c.Id == currencyId) : null;

            // MerchTxnRef and ThreeDSId both carry ThreeDSId. Amount adds the fee, so an
            // AmountTrxn of 100 with FeeAmount 5 gives 105. OrderInfo is the ISO code of the
            // merchant's country, set only for the Samsung Pay gateway type when the merchant has
            // a country.
            responseParameter.ThreeDSTrxn = new ThreeDSTrxn
            {
                TxnId = waiting.TxnId,
                TxnGuid = waiting.TxnGuid,
                ThreeDSXID = waiting.ThreeDSXID,
                ThreeDSEnrolled = waiting.ThreeDSEnrolled,
                TxnStatus = waiting.TxnStatus,
                CreateDate = waiting.CreateDate,
                UpdateDate = waiting.UpdateDate,
                PaymentServerURL = waiting.PaymentServerURL,
                Command = waiting.Command,
                MerchTxnRef = waiting.ThreeDSId,
                ThreeDSId = waiting.ThreeDSId,
                ResponseURL = waiting.ResponseURL,
                ReturnURL = payment.ReturnURL,
                GatewayType = waiting.GatewayType,
                MerchantName = requestMerchant.MerchantName,
                Amount = payment.AmountTrxn + payment.FeeAmount,
                OrderInfo = waiting.GatewayType == InitiateSamsungPay.GatewayType && requestMerchant.CountryId.HasValue
                    ? CacheManager.Instance.CountryList.Where(c => c.Id == requestMerchant.CountryId).Select(c => c.Iso).FirstOrDefault() : null,
                Currency = payment.CurrencyCodeTrxn
            };
            responseParameter.IsoCurrency = currency == null ? payment.CurrencyCodeTrxn : currency.Describtion;
            responseParameter.CardNumber = payment.PAN;
            responseParameter.CardHolderName = payment.CardHolderName;
            responseParameter.CVV = payment.cvv2;
            responseParameter.ExpDate = payment.DateExpiration;
            responseParameter.Success = true;
        }
    }
}
