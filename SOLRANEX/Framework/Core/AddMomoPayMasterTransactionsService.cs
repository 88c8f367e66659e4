/*
 * Runs as a SOLRANEXOperationBase operation in several steps. It loads the master transaction,
 * then checks every sub merchant and terminal in the request, then for each sub merchant stores
 * the net share, the settlement-after-delivery rows and a transfer status. Because the first pass
 * checks the whole list, an unknown merchant or terminal stops the request before anything is
 * written. A failure later on can still leave rows saved for earlier sub merchants. Whatever the
 * outcome, the finally block serializes the response and saves the communication and exception
 * logs, and any failure is recorded and rethrown.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BalanceManagement;
using Common.Message.Framework.core;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using TransactionType = Common.Constants.TransactionType;

namespace Framework.Core
{
    /// <summary>
    /// Records the shares of a paid MoMo Pay master transaction (amounts of the sub merchants' data in major units):
    /// each sub merchant's share less its commission becomes an approved transaction of the sub merchant, credited to its
    /// balance (the master merchant's own share is the master transaction, credited when paid), with a
    /// settlement-after-delivery row and a transfer status (Created) from which the OVA transfers it to the merchant's wallet.
    /// The row points at the delivery share (the master merchant's, 0 without delivery) and at the commission share, a
    /// transaction of the bank's commission merchant transferred to its wallet with the merchant's.
    /// </summary>
    public class AddMomoPayMasterTransactions<T, R> : SOLRANEXOperationBase<T, R>
        where T : AddMomoPayMasterTransactionsServiceReq, new()
        where R : AddMomoPayMasterTransactionsServiceRes, new()
    {
        /// <summary>
        /// Set by SaveCommunicationLogsAndExceptionLogs in the finally block; nothing here reads
        /// it.
        /// </summary>
        private long currCommunicationLogId;

        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            // The request is captured before any work starts, so it is logged even when validation
            // throws.
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            try
            {
                var subMerchants = requestParameter.MomoPaySubMerchantsData?.SubMerchantsData;
                var master = TransactionDBHelper.GetTransaction(requestParameter.MasterTransactionId);
                // A missing or empty sub merchant list, or a master transaction that cannot be
                // found, makes the request invalid.
                if (subMerchants == null || !subMerchants.Any() || master == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }

                // The currency's decimal fraction drives every conversion of request amounts into
                // the long values that are stored.
                int decimalFraction = CurrencyManagement.GetDecimalFraction(requestParameter.CurrencyId);
                // This may be null; in that case no commission is taken and no commission share is
                // stored.
                var commissionMerchant = MerchantDBHelper.GetBankCommissionMerchant(requestParameter.BankId);
                // The first pass only validates. Merchant and terminal ids are parsed with
                // decimal.Parse, which throws on text that is not a number, and that throw fails
                // the whole operation.
                foreach (var subMerchantData in subMerchants)
                {
                    Merchant checkedMerchant = MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(subMerchantData.MerchantId), false);
                    // When no TerminalId is given, the merchant's default terminal is used;
                    // otherwise the terminal is looked up by its parsed id.
                    Terminal checkedTerminal = checkedMerchant == null ? null : string.IsNullOrWhiteSpace(subMerchantData.TerminalId)
                        ? TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(checkedMerchant.MerchantRefId)
                        : TerminalDBHelper.GetTerminalByTerminalId(decimal.Parse(subMerchantData.TerminalId));
                    if (checkedMerchant == null || checkedTerminal == null)
                    {
                        throw new SOLRANEXBusinessException(checkedMerchant == null ? MwServerConstants.InvalidMerchant : MwServerConstants.InvalidTerminal);
                    }
                }
                // The second pass repeats the same lookups and checks, because every write below
                // needs the merchant and terminal it finds.
                foreach (var subMerchantData in subMerchants)
                {
                    Merchant subMerchant = MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(subMerchantData.MerchantId), false);
                    Terminal subTerminal = subMerchant == null ? null : string.IsNullOrWhiteSpace(subMerchantData.TerminalId)
                        ? TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(subMerchant.MerchantRefId)
                        : TerminalDBHelper.GetTerminalByTerminalId(decimal.Parse(subMerchantData.TerminalId));
                    if (subMerchant == null || subTerminal == null)
                    {
                        throw new SOLRANEXBusinessException(subMerchant == null ? MwServerConstants.InvalidMerchant : MwServerConstants.InvalidTerminal);
                    }

                    // Commission is taken only when the bank has a commission merchant; otherwise
                    // it is 0 and net is the full amount.
                    long commission = commissionMerchant == null ? 0 : AmountConverter.ConvertToLongPiaster(subMerchantData.CommissionAmount, decimalFraction);
                    // For example, if Amount converts to 10000 and CommissionAmount to 500, net is
                    // 9500, and a separate commission share of 500 is stored below.
                    long net = AmountConverter.ConvertToLongPiaster(subMerchantData.Amount, decimalFraction) - commission;
                    // When the sub merchant is the master's own merchant, its share is the master
                    // transaction itself and no new sale is stored. Otherwise StoreShare creates a
                    // sale and credits it.
                    var share = new MomoPaySettelmentAfterDelivery
                    {
                        MasterTransactionId = master.ID,
                        TransactionId = subMerchant.MerchantRefId == master.MerchantRefId ? master.ID : StoreShare(master, subMerchant, subTerminal, net),
                        MerchantRefId = subMerchant.MerchantRefId,
                        TerminalNodeId = subTerminal.NodeId,
                        Amount = net,
                        DeliveryAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.DeliveryAmount, decimalFraction),
                        CommissionAmount = commission,
                        LogisticFeesAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.LogisticFeesAmount, decimalFraction),
                        DiscountAmount = AmountConverter.ConvertToLongPiaster(subMerchantData.DiscountAmount, decimalFraction)
                    };
                    // A delivery row for the requesting merchant and terminal is saved for each
                    // sub merchant, even when DeliveryAmount is 0. Its id becomes the share's
                    // DeliveryOriginalId, so it must exist before the share is saved.
                    share.DeliveryOriginalId = MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(new MomoPaySettelmentAfterDelivery
                    {
                        MasterTransactionId = master.ID,
                        MerchantRefId = requestParameter.MerchantRefId,
                        TerminalNodeId = requestParameter.TerminalNodeId,
                        Amount = share.DeliveryAmount
                    });
                    // Only a positive commission gets its own sale and row. Commission is 0
                    // whenever commissionMerchant is null, so this branch always has a commission
                    // merchant.
                    if (commission > 0)
                    {
                        // The commission share is booked on the commission merchant's default
                        // terminal.
                        var commissionTerminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(commissionMerchant.MerchantRefId);
                        share.CommissionOriginalId = MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(new MomoPaySettelmentAfterDelivery
                        {
                            MasterTransactionId = master.ID,
                            TransactionId = StoreShare(master, commissionMerchant, commissionTerminal, commission),
                            MerchantRefId = commissionMerchant.MerchantRefId,
                            TerminalNodeId = commissionTerminal.NodeId,
                            Amount = commission
                        });
                    }
                    // The share is saved last, once both rows it points at have their ids.
                    MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(share);
                    // Both branches above leave TransactionId holding a value: either the master
                    // id or the stored share's id. The transfer status starts as Created, carrying
                    // the net amount.
                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(new MomoPayTransferAfterDeliveryStatus
                    {
                        TransactionId = share.TransactionId.Value,
                        TransferDateTime = DateTime.Now,
                        Status = MomoPayTransferAfterDeliveryStatusEum.Created,
                        CurrencyId = requestParameter.CurrencyId,
                        MerchantRefId = subMerchant.MerchantRefId,
                        BankId = requestParameter.BankId,
                        NetAmount = net
                    });
                }

                // This is reached only after every sub merchant's rows have been written.
                response.Success = Framework.Definitions.SuccessEnum.Success;
            }
            catch (Exception ex)
            {
                // The exception is kept for the log written in finally and then rethrown, so the
                // caller sees the failure and no response is returned.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                response.Success = Framework.Definitions.SuccessEnum.Fail;
                throw;
            }
            finally
            {
                // Runs on success and on failure; after a failure the logged response carries
                // Fail.
                InternalResponse = JsonConvert.SerializeObject(response);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
            }

            return response;
        }

        /// <summary>A share of the master transaction as an approved sale of the merchant, credited to its balance; answers its id.</summary>
        private static long StoreShare(Transaction master, Merchant merchant, Terminal terminal, long amount)
        {
            // The share copies the currency and references (host ref, mobile, URN, receipt number)
            // from the master, and is stored as a Sale with ResponseCode.Done.
            var transaction = new Transaction
            {
                Date = DateTime.Now,
                Amount = amount,
                CurrencyId = master.CurrencyId,
                MerchantId = merchant.MerchantId,
                MerchantRefId = merchant.MerchantRefId,
                MerchantName = merchant.MerchantName,
                AggregatorId = merchant.AggregatorId,
                TerminalId = terminal.TerminalId,
                TerminalNodeId = terminal.NodeId,
                ResponseCode = (int)ResponseCode.Done,
                TxnTypeId = (int)TransactionType.Sale,
                HostRefId = master.HostRefId,
                Mobile = master.Mobile,
                URN = master.URN,
                ExternalReceiptNo = master.ExternalReceiptNo
            };
            // The transaction is saved before the balance request is built, because that request
            // uses transaction.ID as it stands after the save.
            TransactionDBHelper.SaveTransaction(transaction);
            // TerminalId is formatted with "0", which writes the number with no decimal places.
            var balanceRequest = new ValidateShadowBalanceReq
            {
                CurrencyId = transaction.CurrencyId,
                CurrentMerchant = merchant,
                TerminalId = terminal.TerminalId.ToString("0"),
                TrxnId = transaction.ID,
                TxnTypeId = transaction.TxnTypeId,
                TxnAmount = amount.ToString(),
                Transaction = transaction
            };
            var shadowBalance = new ValidateShadowBalance();
            // The limit check runs before the credit, so a throw there skips the credit and fails
            // the whole operation.
            shadowBalance.ShadowBalanceCheckLimit(balanceRequest);
            shadowBalance.ShadowBalanceSuccess(balanceRequest);
            return transaction.ID;
        }
    }
}
