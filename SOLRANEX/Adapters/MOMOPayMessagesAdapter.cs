/*
 * Translates between internal transaction messages and MOMOPay calls. Outgoing, the
 * MOMOPayInternalReq in AdditionalData becomes a SendR2PReq or a TransferReq, chosen by
 * TransactionTypeId. Incoming, the raw JSON body is read according to transaction type and HTTP
 * status: a wallet payment gives a reference id, a pull payment gives currency, amount, retrieval
 * reference and status, and anything else is read as an error message.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using System.Net;

namespace SOLRANEX.Adapters
{
    public class MOMOPayMessagesAdapter : HTTPMessagesAdapter
    {
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // The cast requires a MOMOPayExternalRes; an empty or whitespace body leaves
            // internalResponse unchanged.
            var _extResp = (MOMOPayExternalRes)externalResponse;
            if(!string.IsNullOrWhiteSpace(_extResp.ResponseStr))
            {
                if (_extResp.MoMoPayTxnTypeId == Common.Constants.MOMOPayConstants.MOMOPayTransactionType.WalletPay && _extResp.ResponseCode == HttpStatusCode.OK)
                {
                    // If the body has no auth_req_id, the method returns without setting a
                    // reference, an action code or a message.
                    var _successRes = JsonConvert.DeserializeObject<BC_AuthorizeRes>(_extResp.ResponseStr);
                    if (_successRes?.auth_req_id == null) return;
                    internalResponse.UniqueReferenceNumber = _successRes.auth_req_id;
                    internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                }
                else if(_extResp.MoMoPayTxnTypeId == Common.Constants.MOMOPayConstants.MOMOPayTransactionType.PullPayment && _extResp.ResponseCode == HttpStatusCode.OK)
                {
                    var _automatonResponse = JsonConvert.DeserializeObject<GetR2PStatusRes>(_extResp.ResponseStr);
                    if (_automatonResponse == null) return;
                    // The currency name in the reply is matched against the cached currency
                    // descriptions; with no match, currency and amount stay as they were, but the
                    // reference and status below are still applied.
                    var _currencyCode = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Describtion == _automatonResponse.currency);
                    if (_currencyCode != null)
                    {
                        internalResponse.CurrencyCode = _currencyCode.Id.ToString();
                        // The decimal amount is scaled by AmountConverter.ConvertToPiaster using
                        // that currency's DecimalPlace before it is stored as text.
                        internalResponse.AmountTrxn = AmountConverter.ConvertToPiaster(Convert.ToDecimal(_automatonResponse.amount), _currencyCode.DecimalPlace).ToString();
                    }
                    internalResponse.RetrievalRefNr = _automatonResponse.financialTransactionId;
                    // Only the exact, case-sensitive status "SUCCESSFUL" counts as success; any
                    // other status sets ActionCode to null, overwriting whatever it held.
                    internalResponse.ActionCode = _automatonResponse.status == "SUCCESSFUL" ? MiGSConstants.SuccessActionCode : null;
                }
                else
                {
                    // Reached for any other transaction type and for any non-200 status, including
                    // a wallet or pull payment that failed.
                    var _errorResp = JsonConvert.DeserializeObject<ErrorResponseRes>(_extResp.ResponseStr);
                    if (_errorResp != null)
                        internalResponse.Message = _errorResp.message;
                }
            }
        }

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // A missing AdditionalData is replaced by an empty MOMOPayInternalReq, so the mappings
            // below read default values instead of dereferencing null.
            var _additionalData = AdditionalData != null ? (MOMOPayInternalReq)AdditionalData : new MOMOPayInternalReq();
            if (TransactionTypeId == 4)
            {
                return new SendR2PReq()
                {
                    amount = _additionalData.Amount,
                    currency = _additionalData.Currency,
                    externalId = _additionalData.ExternalId,
                    payeeNote = _additionalData.payeeNote,
                    payer = new Payer()
                    {
                        partyIdType = _additionalData.PartyTypeId.ToString(),
                        partyId = _additionalData.PartyId
                    },
                    payerMessage = _additionalData.payerMessage
                };
            }
            else if (TransactionTypeId == 9)
            {
                // Carries the same fields as the SendR2PReq above, except that the party goes into
                // payee instead of payer.
                return new TransferReq()
                {
                    amount = _additionalData.Amount,
                    currency = _additionalData.Currency,
                    externalId = _additionalData.ExternalId,
                    payeeNote = _additionalData.payeeNote,
                    payee = new Payer()
                    {
                        partyIdType = _additionalData.PartyTypeId.ToString(),
                        partyId = _additionalData.PartyId
                    },
                    payerMessage = _additionalData.payerMessage
                };
            }
            // Any TransactionTypeId other than 4 or 9 builds no request.
            return null;
        }
    }
}
