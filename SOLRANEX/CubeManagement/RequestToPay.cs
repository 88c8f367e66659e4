/*
 * Validates the merchant, the MoMo host and the request fields, then loads or builds the Sale
 * transaction and saves it with the payer's mobile and the host. Only after that does it call the
 * host, so the transaction's ID can serve as the ExternalId. A fresh GUID links the host request,
 * the call-back record and the answer. A rejection marks the saved transaction failed. Acceptance
 * stores a Pending call-back record and schedules a check.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.MOMOPay;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using PayInterface.Messages.Cube;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using TransactionType = Common.Constants.TransactionType;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Asks the payer's MoMo wallet to pay a MoMo merchant's order: stores the order as a pending transaction of the
    /// merchant's terminal (or takes the QR transaction TxnId), sends the request to pay (MOMOPayMessagesAdapter) through
    /// the MoMo host of the merchant's bank with the Cube's call-back address (conf parameter MomoPayCallBackUrl), and
    /// keeps the request (MomoPayCallBackRequest of type RequestToPay) for MomoPayCheckStatus, which the call-back or,
    /// without it, the poller runs. Answers the transaction and the request's reference (MoMoPayR2PRef).
    /// </summary>
    public class RequestToPay : PayLinkOperationBase<RequestToPayReq, RequestToPayResponse>
    {
        /// <summary>Seconds after which the poller checks a request to pay that no call-back has ended.</summary>
        private const int PollAfterSeconds = 10;

        protected override void ExecuteInternal(RequestToPayReq requestParameter, RequestToPayResponse responseParameter)
        {
            // The host is looked up before validation. A missing host gives InvalidPaymentMethod,
            // the same as a merchant that is not MoMo.
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.MOMOPay && h.BankId == requestMerchant.BankId);
            decimal amount;
            short currencyId;
            if (!requestMerchant.IsMoMoPay || host == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            // The amount is parsed with NumberStyles.Number and the invariant culture, so
            // "1,234.50" reads as 1234.50 whatever the server culture. A zero or negative amount,
            // a blank mobile, or a currency that is not a short number all give InvalidRequest.
            if (string.IsNullOrWhiteSpace(requestParameter.MobileNumber)
                || !decimal.TryParse(requestParameter.Amount, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0
                || !short.TryParse(requestParameter.Currency, out currencyId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // The currency must also exist in the cached list. Its DecimalPlace sets the
            // minor-unit conversion below.
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(c => c.Id == currencyId);
            if (currency == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }

            // A positive TxnId reuses the stored transaction. Otherwise a new Sale is built here,
            // and it is not saved until below.
            Transaction transaction = requestParameter.TxnId > 0 ? TransactionDBHelper.GetTransaction(requestParameter.TxnId) : new Transaction
            {
                Date = DateTime.Now,
                Amount = AmountConverter.ConvertToPiaster(amount, currency.DecimalPlace),
                CurrencyId = currencyId,
                MerchantId = requestMerchant.MerchantId,
                MerchantRefId = requestMerchant.MerchantRefId,
                MerchantName = requestMerchant.MerchantName,
                AggregatorId = requestMerchant.AggregatorId,
                TerminalId = requestTerminal.TerminalId,
                TerminalNodeId = requestTerminal.NodeId,
                TxnTypeId = (int)TransactionType.Sale,
                URN = requestParameter.MerchantReference
            };
            // This check guards both paths. A reused transaction must belong to this merchant,
            // must not be Done, and must match the amount in minor units and the currency exactly.
            // A failed lookup also ends here as TransactionNotFound. A newly built transaction
            // matches by construction.
            if (transaction == null || transaction.MerchantRefId != requestMerchant.MerchantRefId || transaction.ResponseCode == (int)ResponseCode.Done
                || transaction.Amount != AmountConverter.ConvertToPiaster(amount, currency.DecimalPlace) || transaction.CurrencyId != currencyId)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionNotFound);
            }
            transaction.Mobile = requestParameter.MobileNumber;
            transaction.HostRefId = host.HostRefId;
            // Saved before the host call. From this point transaction.ID is read for the
            // ExternalId, the payer message and the call-back record.
            TransactionDBHelper.SaveTransaction(transaction);

            // This GUID is the host's request reference, the call-back record's IdGuid and the
            // returned MoMoPayR2PRef.
            var reference = Guid.NewGuid();
            var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.TransactionTypeId = 4; // request to pay
            // When no MerchantReference is given, payerMessage falls back to the transaction ID,
            // for example "Payment of order 42 to" followed by the merchant name.
            adapter.AdditionalData = new MOMOPayInternalReq
            {
                Amount = amount.ToString(CultureInfo.InvariantCulture),
                Currency = currency.Describtion,
                PartyTypeId = MOMOPayConstants.PartyIdTypeEnum.MSISDN,
                PartyId = requestParameter.MobileNumber,
                ExternalId = transaction.ID.ToString(),
                payerMessage = string.Format("Payment of order {0} to {1}", requestParameter.MerchantReference ?? transaction.ID.ToString(), requestMerchant.MerchantName),
                payeeNote = requestParameter.MerchantReference
            };
            var externalRequest = adapter.ConvertToExternalRequest(new ExecuteTransactionReq(), host.MessageFormat);
            ExternalRequest = JsonConvert.SerializeObject(externalRequest);
            var externalResponse = host.SendMessage(externalRequest, new MOMOPayConfigurations
            {
                TransactionType = MOMOPayConstants.MOMOPayTransactionType.Sale,
                RequestReferenceId = reference.ToString(),
                BaseURL = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MomoPayCallBackUrl)
            }) as MOMOPayExternalRes;
            ExternalResponse = JsonConvert.SerializeObject(externalResponse);
            // Only HTTP 202 Accepted counts as sent. Anything else marks the already saved
            // transaction Faild before throwing.
            if (externalResponse == null || externalResponse.ResponseCode != HttpStatusCode.Accepted)
            {
                // The host's answer is converted into a fresh response only when one arrived. The
                // error text falls back to ServerConnectionError when Message is null.
                var hostResponse = new ExecuteTransactionRes();
                if (externalResponse != null)
                {
                    adapter.ConvertFromExternalResponse(externalResponse, hostResponse);
                }
                transaction.ResponseCode = (int)ResponseCode.Faild;
                TransactionDBHelper.SaveTransaction(transaction);
                throw new SOLRANEXBusinessException(hostResponse.Message ?? MwServerConstants.ServerConnectionError);
            }

            // Written only after acceptance, with status Pending. TransactionId and
            // MasterTransactionId both take the same transaction ID, and RequestStr keeps the
            // operation's InternalRequest.
            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest
            {
                IdGuid = reference,
                CallBackType = (int)MomoPayCallBackType.RequestToPay,
                CallBackStatus = (int)MomoPayCallBackStatus.Pending,
                MerchantRefId = requestMerchant.MerchantRefId,
                TerminalNodeId = requestTerminal.NodeId,
                MobileNumber = requestParameter.MobileNumber,
                TransactionId = transaction.ID,
                MasterTransactionId = transaction.ID,
                HostRefId = host.HostRefId,
                TransactionAmount = AmountConverter.ConvertToLongPiaster(amount, currency.DecimalPlace),
                MerchantReference = requestParameter.MerchantReference,
                RequestStr = InternalRequest
            });
            // Queues this reference for a status check after PollAfterSeconds, so the request is
            // followed up even if no call-back arrives.
            MoMoPayCallBackManager.ToReRunAgain(reference, PollAfterSeconds);

            responseParameter.TxnId = transaction.ID;
            responseParameter.MoMoPayR2PRef = reference.ToString();
            responseParameter.Success = true;
        }
    }
}
