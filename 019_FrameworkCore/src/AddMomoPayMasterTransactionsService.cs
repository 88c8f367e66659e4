using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using System;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// Records the sub merchants of an approved MoMo Pay master transaction: one settlement-after-delivery row per sub
    /// merchant (its amount and its delivery, logistic, commission and discount shares, in minor units) and the transfer
    /// status of the master transaction, from which the shares are transferred once the order is delivered.
    /// </summary>
    public class AddMomoPayMasterTransactions<T, R> : SOLRANEXOperationBase<T, R>
        where T : AddMomoPayMasterTransactionsServiceReq, new()
        where R : AddMomoPayMasterTransactionsServiceRes, new()
    {
        private long currCommunicationLogId;

        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            try
            {
                var subMerchants = requestParameter.MomoPaySubMerchantsData?.SubMerchantsData;
                if (subMerchants == null || !subMerchants.Any())
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }

                int decimalFraction = CurrencyManagement.GetDecimalFraction(requestParameter.CurrencyId);
                long totalNetAmount = 0;
                foreach (var subMerchantData in subMerchants)
                {
                    Merchant subMerchant = MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(subMerchantData.MerchantId), false);
                    if (subMerchant == null)
                    {
                        throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
                    }

                    Terminal subTerminal = string.IsNullOrWhiteSpace(subMerchantData.TerminalId)
                        ? TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(subMerchant.MerchantRefId)
                        : TerminalDBHelper.GetTerminalByTerminalId(decimal.Parse(subMerchantData.TerminalId));
                    if (subTerminal == null)
                    {
                        throw new SOLRANEXBusinessException(MwServerConstants.InvalidTerminal);
                    }

                    var amount = AmountConverter.ConvertToLongPiaster(subMerchantData.Amount, decimalFraction);
                    MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(new MomoPaySettelmentAfterDelivery
                    {
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionId = requestParameter.MasterTransactionId,
                        MerchantRefId = subMerchant.MerchantRefId,
                        TerminalNodeId = subTerminal.NodeId,
                        Amount = amount,
                        DeliveryAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.DeliveryAmount, decimalFraction),
                        LogisticFeesAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.LogisticFeesAmount, decimalFraction),
                        CommissionAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.CommissionAmount, decimalFraction),
                        DiscountAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.DiscountAmount, decimalFraction),
                        ServiceName = nameof(AddMomoPayMasterTransactions<T, R>)
                    });
                    totalNetAmount += amount;
                }

                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(new MomoPayTransferAfterDeliveryStatus
                {
                    TransactionId = requestParameter.MasterTransactionId,
                    TransferDateTime = DateTime.Now,
                    Status = MomoPayTransferAfterDeliveryStatusEum.Created,
                    CurrencyId = requestParameter.CurrencyId,
                    MerchantRefId = requestParameter.MerchantRefId,
                    BankId = requestParameter.BankId,
                    NetAmount = totalNetAmount
                });

                response.Success = Framework.Definitions.SuccessEnum.Success;
            }
            catch (Exception ex)
            {
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                response.Success = Framework.Definitions.SuccessEnum.Fail;
                throw;
            }
            finally
            {
                InternalResponse = JsonConvert.SerializeObject(response);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
            }

            return response;
        }
    }
}
