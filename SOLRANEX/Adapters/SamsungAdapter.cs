/*
 * Turns an internal purchase request into a nested create-transaction request object for an HTTP
 * payment service. It totals the amount, fee and tip as integers, takes the currency description
 * from the cached currency list, and fills the payment details. Other transaction types yield
 * null. Of the remaining overrides, the terminal check accepts everything, the SMS template is
 * null, and the other overrides shown either throw or return nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using Common.Constants;
using Common.Message.IntegrationMessages.Samsung;
using Framework.Manager;
using SOLRANEX.Utilities;

namespace SOLRANEX.Adapters
{
    public class SamsungAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Every request passes; this adapter makes no terminal check.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            var externalRes = ((SharedRes)externalResponse).SamsungTransactionType;
        }
        
        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, CYDARELRes internalResponse)
        {
            throw new System.NotImplementedException();
        }

        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new System.NotImplementedException();
        }

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // Starts at 0 and stays 0 when AmountTrxn is blank or non-numeric, because TryParse
            // writes 0 on failure. The fee and tip are added only when AmountTrxn is not blank and
            // each of them parses to a positive value; for example, 1000, 50 and -5 give 1050.
            int finalAmount = 0;
            if (!string.IsNullOrWhiteSpace(internalRequest.AmountTrxn))
            {
                int.TryParse(internalRequest.AmountTrxn,out finalAmount);
                if (int.TryParse(internalRequest.FeeAmount,out int feeAmount) && feeAmount>0)
                {
                    finalAmount += feeAmount;
                }
                if (int.TryParse(internalRequest.TipAmount, out int tipAmount) && tipAmount > 0)
                {
                    finalAmount += tipAmount;
                }
            }

            string currency = string.Empty;
            // Convert.ToInt16 returns 0 for null, and throws FormatException on non-numeric text
            // or OverflowException on out-of-range text. A code with no cached entry leaves
            // currency empty.
            var currencyId = Convert.ToInt16(internalRequest.CurrencyCodeTrxn);
            var currencyDB = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyId);
            if (currencyDB != null)
            {
                currency = currencyDB.Describtion;
            }

            ExternalRequestBase finalResponse = null;

            // Only the purchase type builds a request; any other type returns null to the caller.
            if (SamsungTxnTypeId == SamsungConstants.TrasnactionType.Purchase)
            {
                // recurring is sent as the text False. The total is the summed integer converted
                // by AmountConverter.ConvertFromPiaster with 2 as its second argument, and
                // allowedBrands is fixed to two entries.
                finalResponse = new Common.Message.IntegrationMessages.Samsung.CreateTransactionReq()
                {
                    callback = internalRequest.ResponseUrl,
                    paymentDetails = new Common.Message.IntegrationMessages.Samsung.PaymentDetails()
                    {
                        service = new Common.Message.IntegrationMessages.Samsung.Service
                        {
                            id = SamsungServiceId
                        },
                        recurring = false.ToString(),
                        protocol = new Common.Message.IntegrationMessages.Samsung.Protocol
                        {
                            type = SamsungConstants.ProtocolType,
                            version = SamsungConstants.ProtocolVersion
                        },
                        amount = new Common.Message.IntegrationMessages.Samsung.Amount
                        {
                            total = AmountConverter.ConvertFromPiaster(finalAmount, 2),
                            currency = currency
                        },
                        merchant = new Common.Message.IntegrationMessages.Samsung.Merchant
                        {
                            name = TransactionMerchant.MerchantName
                        },
                        allowedBrands = new List<string>() { "VI", "MC" }
                    }
                };
            }

            return finalResponse;
        }

        public override ExternalCYDARELRequestBase ConvertToExternalRequest(CYDARELReq internalRequest, MessageFormat format)
        {
            throw new System.NotImplementedException();
        }

        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return null;
        }
    }
}
