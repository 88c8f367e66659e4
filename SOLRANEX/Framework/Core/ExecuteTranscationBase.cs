/*
 * Holds the MPGS, NPS and notification helpers of ExecuteTransaction, working on instance state
 * such as merchantChannel, transactionMerchant, transactionTerminal, TxnTypeId, originalTrxn and
 * braroNiaRefNo. On the MPGS path, the merchant is first checked against its auth/capture mode,
 * then ComposeMPGSConfg builds the host configuration and records MPGSOrderId and MPGSTrxnId.
 * StoreMPGSTransaction reads those two fields later, so it saves nothing unless composition has
 * run. After a transaction, CheckNotification posts results to principal and aggregator URLs, and
 * AddNotificationAndPushNotificationForUser stores one user notification and pushes it to merchant
 * and terminal profiles. The NPS helpers fill request fields, run refunds, save detail rows and
 * check the link before use.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.Framework.core;
using Framework.Definitions;
using Framework.Interfaces;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Framework.Core
{
    public partial class ExecuteTransaction<T, R> : CubeOperationBase<T, R> where T : ExecuteTransactionReq, new() where R : ExecuteTransactionRes, new()
    {
        /// <summary>
        /// Rejects MPGS combinations the merchant's auth/capture setting does not allow. Only
        /// applies when the destination host uses the MPGS message format.
        /// </summary>
        private void CheckMerchantForMPGS(ExecuteTransactionReq transaction, HostsCommunicator dstHost)
        {
            // Non-web requests from a merchant without auth/capture may not be sent as purchase,
            // cash advance or purchase with cashback.
            if (dstHost != null
                && dstHost.MessageFormat == MessageFormat.MPGS
                && !transaction.IsWebRequest
                && !merchantChannel.IsAuthCaptureMPGS
                && (TxnTypeId == (int)Common.Constants.TransactionType.PURCHASE
                || TxnTypeId == (int)Common.Constants.TransactionType.CASH_ADVANCE
                || TxnTypeId == (int)Common.Constants.TransactionType.PURCHASE_WITH_CASHBACK))
            {
                throw new SOLRANEXBusinessException(MPGSConstants.MerchantNotAllowedAuthCapture);
            }

            // Web requests from an auth/capture merchant may not be sent as a plain purchase.
            if (dstHost != null
                && dstHost.MessageFormat == MessageFormat.MPGS
                && transaction.IsWebRequest
                && merchantChannel.IsAuthCaptureMPGS
                && TxnTypeId == (int)Common.Constants.TransactionType.PURCHASE)
            {
                throw new SOLRANEXBusinessException(MPGSConstants.MerchantNotAllowedPurchase);
            }
        }

        /// <summary>
        /// Builds the MPGS host settings from the merchant's stored MPGS account, or returns null
        /// when no account matches merchant, bank and host. A null bankId is looked up as 0.
        /// Besides returning the config, it sets the MPGSOrderId and MPGSTrxnId fields that
        /// StoreMPGSTransaction later depends on.
        /// </summary>
        private MPGSConfigurations ComposeMPGSConfg(ExecuteTransactionReq transaction, int merchantRefId, long? bankId, int hostRefId)
        {
            MPGSConfigurations mpgsConfg = null;

            // The account's merchant name, URL, user name and password are stored encrypted and
            // are decrypted with RC4DataEncryption.DecryptData when the config is built.
            var mpgsAccount = MPGSAccountDBHelper.GetMPGSAccountByMerchantRefIdTxn(merchantRefId, bankId ?? 0, hostRefId);

            if (mpgsAccount != null)
            {
                // OrderId keeps the caller's vpc_OrderId when given; otherwise it is a
                // 32-character GUID in "N" form followed by the current millisecond (0 to 999).
                // TrxnType is Pay for merchants without auth/capture; for auth/capture merchants
                // it is Capture when the request is MT0200 with processing code PC200200, and
                // Authorize otherwise.
                mpgsConfg = new MPGSConfigurations()
                {
                    MerchantName = RC4DataEncryption.DecryptData(mpgsAccount.MerchantName),
                    URL = RC4DataEncryption.DecryptData(mpgsAccount.URL),
                    MPGSUser = RC4DataEncryption.DecryptData(mpgsAccount.UserName),
                    MPGSPass = RC4DataEncryption.DecryptData(mpgsAccount.Password),

                    OrderId = string.IsNullOrWhiteSpace(transaction.vpc_OrderId) ? Guid.NewGuid().ToString("N") + DateTime.Now.Millisecond.ToString() : transaction.vpc_OrderId,
                    TranactionNo = DateTime.Now.Millisecond.ToString() + Guid.NewGuid().ToString("N"),
                    POSEntryMode = transaction.POSEntryMode,
                    IsWebRequest = transaction.IsWebRequest,
                    MerchantIsAuthCapture = merchantChannel.IsAuthCaptureMPGS,
                    MerchantIsAuthCaptureOneShot = merchantChannel.IsAuthCaptureOneShotMPGS,
                    TrxnType = !merchantChannel.IsAuthCaptureMPGS ? MPGSConstants.TransactionType.Pay : transaction.MessageTypeID == MessageTypeConstants.MT0200 && transaction.ProcessingCode == ProcessingCodeConstants.PC200200 ? MPGSConstants.TransactionType.Capture : MPGSConstants.TransactionType.Authorize,
                    TerminalId = transactionTerminal.TerminalId,
                    MerchantId = transactionMerchant.MerchantId,
                    IsSubMerchant = mpgsAccount.IsSubMerchant,
                    Is3ds2 = true
                };

                // An authorize leg carries the authorization code from the request, while a
                // capture must reuse the order id of the earlier authorization, supplied in
                // MPGSOrderId.
                if (mpgsConfg.TrxnType == MPGSConstants.TransactionType.Authorize)
                {
                    mpgsConfg.AuthCode = transaction.AuthCode;
                }
                else if (mpgsConfg.TrxnType == MPGSConstants.TransactionType.Capture)
                {
                    mpgsConfg.OrderId = transaction.MPGSOrderId;
                }

                // Voids and refunds replace the type chosen above: VOID_SALE becomes VoidPay,
                // while VOID_CASH_ADVANCE and REFUND become Refund.
                if (TxnTypeId == (int)Common.Constants.TransactionType.VOID_SALE
                    || TxnTypeId == (int)Common.Constants.TransactionType.VOID_CASH_ADVANCE
                    || TxnTypeId == (int)Common.Constants.TransactionType.REFUND)
                {
                    mpgsConfg.TrxnType = TxnTypeId == (int)Common.Constants.TransactionType.VOID_SALE ? MPGSConstants.TransactionType.VoidPay : MPGSConstants.TransactionType.Refund;

                    // The order id is taken from the MPGS record saved for the original
                    // transaction; when no record exists the generated or request order id stays
                    // in place.
                    var mpgsTxnInfo = MPGSTransactionDBHelper.GetMPGSTransactionByOriginalTrxn(originalTrxn.ID);

                    if (mpgsTxnInfo != null)
                    {
                        mpgsConfg.OrderId = mpgsTxnInfo.OrderId;
                    }
                }

                // These fields carry the final order and transaction numbers to
                // StoreMPGSTransaction.
                MPGSOrderId = mpgsConfg.OrderId;
                MPGSTrxnId = mpgsConfg.TranactionNo;
            }

            return mpgsConfg;
        }

        /// <summary>
        /// Rewrites the request as MT0200 with processing code PC200100 in every case. The
        /// transaction type is changed to AUTHORIZATION only for non-web requests from a merchant
        /// that has both auth/capture and one-shot auth/capture enabled.
        /// </summary>
        private void UpdateReqIfTxnAuthrizationForMPGS(ExecuteTransactionReq transaction)
        {
            transaction.MessageTypeID = MessageTypeConstants.MT0200;
            transaction.ProcessingCode = ProcessingCodeConstants.PC200100;

            if (!transaction.IsWebRequest
                && merchantChannel.IsAuthCaptureMPGS
                && merchantChannel.IsAuthCaptureOneShotMPGS)
            {
                TxnTypeId = (int)Common.Constants.TransactionType.AUTHORIZATION;
            }
        }

        /// <summary>
        /// Persists the MPGS order and transaction numbers against braroNiaRefNo. It does nothing
        /// when either field is blank, for example when ComposeMPGSConfg found no MPGS account.
        /// </summary>
        private void StoreMPGSTransaction(T requestParameter)
        {
            if (!string.IsNullOrWhiteSpace(MPGSOrderId) && !string.IsNullOrWhiteSpace(MPGSTrxnId))
            {
                // The type is derived again from the request with the same Pay/Capture/Authorize
                // rule as ComposeMPGSConfg's first choice, without that method's void and refund
                // replacement.
                MPGSConstants.TransactionType trxnType = !merchantChannel.IsAuthCaptureMPGS ? MPGSConstants.TransactionType.Pay : requestParameter.MessageTypeID == MessageTypeConstants.MT0200 && requestParameter.ProcessingCode == ProcessingCodeConstants.PC200200 ? MPGSConstants.TransactionType.Capture : MPGSConstants.TransactionType.Authorize;

                MPGSTransactionDBHelper.SaveMPGSTransaction(new MPGSTransaction()
                {
                    CubeOriginalTxnId = braroNiaRefNo,
                    MPGSTxnId = Convert.ToString(MPGSTrxnId),
                    OrderId = Convert.ToString(MPGSOrderId),
                    TxnType = (int)trxnType,
                    AuthCode = MPGSAuthCode
                });
            }
        }

        /// <summary>
        /// Check merchant notification setting to send notification to merchant and return the last notification send status if its aggregator or principal 
        /// </summary>
        /// <param name="transactionId"></param>
        /// <returns>Common.Constants.TxnNotificationStatus.NotificationSent if request send notification successfully else return TxnNotificationStatus.NotificationFailed</returns>
        private Common.Constants.TxnNotificationStatus CheckNotification(T requestParameter, R responseParameter, long transactionId, DateTime? tranactionDate, int? TxnTypeId, string maskedCardNo, Merchant transactionMerchant, Terminal transactionTerminal, string notifyURL, string notifySecretKey, string aggNotifyURL, string aggNotifySecretKey)
        {
            // Both statuses start as NotificationSent, so a party whose URL is empty, or whose
            // transaction type is not enabled, counts as sent when the final status is chosen.
            int? PrincipalNotificationStatus =
                (int)TxnNotificationStatus.NotificationSent;
            int? AggregatorNotificationStatus = (int)TxnNotificationStatus.NotificationSent;

            // send notification to principal and aggregator
            if (!string.IsNullOrWhiteSpace(notifyURL) || !string.IsNullOrWhiteSpace(aggNotifyURL))
            {
                // A leg is marked failed before sending, and that value is then replaced by
                // whatever SendNotification returns.
                if (EnableSendNotification(TxnTypeId) && !string.IsNullOrWhiteSpace(notifyURL))
                {
                    PrincipalNotificationStatus = (int)TxnNotificationStatus.NotificationFailed;
                    // The reference sent to the merchant is the transaction number, falling back
                    // to the retrieval reference number when the transaction number is blank.
                    string RetRefNo = responseParameter.TransactionNo;
                    if (string.IsNullOrWhiteSpace(RetRefNo))
                    {
                        RetRefNo = responseParameter.RetrievalRefNr;
                    }

                    // Approval is decided only by the action code matching
                    // MiGSConstants.SuccessActionCode.
                    bool isApproved = responseParameter.ActionCode == MiGSConstants.SuccessActionCode ? true : false;
                    PrincipalNotificationStatus = SendNotification(requestParameter.CardAcceptorIDcode, requestParameter.CardAcceptorTerminalID, RetRefNo, requestParameter.MerchantReference, (SOLRANEX.Utilities.TransactionTypeLookup)TxnTypeId, isApproved, requestParameter.AmountTrxn, requestParameter.CurrencyCodeTrxn, maskedCardNo, responseParameter.ActionCode, responseParameter.Message, requestParameter.CardHolderName, transactionId, tranactionDate, requestParameter.email, requestParameter.AdditionalCustomerData, requestParameter.TipAmount, requestParameter.OriginalTransactionId, transactionMerchant, transactionTerminal, notifyURL, notifySecretKey, aggNotifyURL, aggNotifySecretKey);
                }

                // Uses the same enablement check as the principal leg, so for one transaction type
                // both parties are notified or neither is.
                if (EnableSendNotification(TxnTypeId) && !string.IsNullOrWhiteSpace(aggNotifyURL))
                {
                    AggregatorNotificationStatus = (int)TxnNotificationStatus.NotificationFailed;

                    // The principal URL and key are overwritten here so that SendNotification
                    // posts to the aggregator URL and signs with the aggregator key.
                    notifyURL = aggNotifyURL;
                    notifySecretKey = aggNotifySecretKey;

                    string RetRefNo = responseParameter.TransactionNo;
                    if (string.IsNullOrWhiteSpace(RetRefNo))
                    {
                        RetRefNo = responseParameter.RetrievalRefNr;
                    }

                    bool isApproved = responseParameter.ActionCode == MiGSConstants.SuccessActionCode ? true : false;
                    AggregatorNotificationStatus = SendNotification(requestParameter.CardAcceptorIDcode, requestParameter.CardAcceptorTerminalID, RetRefNo, requestParameter.MerchantReference, (SOLRANEX.Utilities.TransactionTypeLookup)TxnTypeId, isApproved, requestParameter.AmountTrxn, requestParameter.CurrencyCodeTrxn, maskedCardNo, responseParameter.ActionCode, responseParameter.Message, requestParameter.CardHolderName, transactionId, tranactionDate, requestParameter.email, requestParameter.AdditionalCustomerData, requestParameter.TipAmount, requestParameter.OriginalTransactionId, transactionMerchant, transactionTerminal, notifyURL, notifySecretKey, aggNotifyURL, aggNotifySecretKey);
                }

                // Returns the numerically greater of the two status values, and the principal's
                // status on a tie. For example, when the aggregator URL is empty, the aggregator
                // stays NotificationSent and the result is whichever of the two values is larger.
                return (TxnNotificationStatus)(PrincipalNotificationStatus < AggregatorNotificationStatus ? AggregatorNotificationStatus.Value : PrincipalNotificationStatus.Value);
            }

            // Reached only when neither a principal nor an aggregator URL is configured.
            return TxnNotificationStatus.NotificationNA;
        }

        /// <summary>
        /// check if send notification is enabled
        /// </summary>
        private bool EnableSendNotification(int? txnTypeId)
        {
            // Sixteen transaction types are enabled. A null txnTypeId matches none of them,
            // because lifted nullable comparisons are false, so it returns false.
            if (txnTypeId == (int)Common.Constants.TransactionType.PURCHASE
                    || txnTypeId == (int)Common.Constants.TransactionType.VOID_SALE
                    || txnTypeId == (int)Common.Constants.TransactionType.VOID_CASH_ADVANCE
                    || txnTypeId == (int)Common.Constants.TransactionType.SALE_COMPLETION_ONLINE
                    || txnTypeId == (int)Common.Constants.TransactionType.PREPAID_ACTIVATION
                    || txnTypeId == (int)Common.Constants.TransactionType.PREPAID_RELOAD
                    || txnTypeId == (int)Common.Constants.TransactionType.PREPAID_PARTIAL_REDEMPTION
                    || txnTypeId == (int)Common.Constants.TransactionType.PREPAID_FULL_REDEMPTION
                    || txnTypeId == (int)Common.Constants.TransactionType.PREPAID_BALANCE_ENQUIRY_REQUEST
                    || txnTypeId == (int)Common.Constants.TransactionType.CASH_ADVANCE
                    || txnTypeId == (int)Common.Constants.TransactionType.PURCHASE_WITH_CASHBACK
                    || txnTypeId == (int)Common.Constants.TransactionType.REFUND
                    || txnTypeId == (int)Common.Constants.TransactionType.AUTHORIZATION
                    || txnTypeId == (int)Common.Constants.TransactionType.VERIFICATION
                    || txnTypeId == (int)Common.Constants.TransactionType.FAWRY
                    || txnTypeId == (int)Common.Constants.TransactionType.DORRENO_QR)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the notification.
        /// </summary>
        /// <param name="merchId">The merch identifier.</param>
        /// <param name="termId">The term identifier.</param>
        /// <param name="payReferenceNo">The pay reference no.</param>
        /// <param name="billerRefNumber">The biller reference number.</param>
        /// <param name="txnType">Type of the transaction.</param>
        /// <param name="isApproved">if set to <c>true</c> [is approved].</param>
        /// <param name="amount">The amount.</param>
        /// <param name="currencyCode">The currency code.</param>
        /// <param name="maskedCardNo">The masked card no.</param>
        /// <param name="actionCode">The action code.</param>
        /// <param name="message">The message.</param>
        /// <param name="cardHolderName">Name of the card holder.</param>
        /// <param name="transactionId">The transaction identifier.</param>
        /// <param name="transactionDate">The transaction date.</param>
        /// <param name="email">The email.</param>
        /// <param name="additionalCustomerData">The additional customer data.</param>
        /// <param name="tip">The tip.</param>
        /// <param name="originalTxnId">The original TXN identifier.</param>
        private int SendNotification(string merchId, string termId, string payReferenceNo, string billerRefNumber, TransactionTypeLookup txnType, bool isApproved, string amount, string currencyCode, string maskedCardNo, string actionCode, string message, string cardHolderName, long transactionId, DateTime? transactionDate, string email, AdditionalCustomerData additionalCustomerData, string tip, long? originalTxnId, Merchant transactionMerchant, Terminal transactionTerminal, string notifyURL, string notifySecretKey, string aggNotifyURL, string aggNotifySecretKey)
        {
            // Posts one payment notification to notifyURL and returns the integer status from
            // SendNotificationToMerchant.Notifiy, which CheckNotification casts to
            // TxnNotificationStatus.
            var url = notifyURL;
            string notifyData = string.Empty;
            // A configured per-merchant secret is stored encrypted and is decrypted first. Without
            // one, the shared MwServerConstants.TerminalSecretKey is used.
            if (!string.IsNullOrWhiteSpace(notifySecretKey))
                notifyData = RC4DataEncryption.DecryptData(notifySecretKey);
            else
                notifyData = Common.Constants.MwServerConstants.TerminalSecretKey;

            // DateTimeLocalTrxn is the send time, while AuthorizationDateTime comes from the
            // transaction date. A null date becomes DateTime's default and is formatted as
            // "00010101000000". PaidThrough is always POS.
            return SendNotificationToMerchant.Notifiy(new Common.Message.IntegrationMessages.NotifyPaymentReq
            {
                MerchantId = merchId,
                TerminalId = termId,
                DateTimeLocalTrxn = System.DateTime.Now.ToString("yyyyMMddHHmmss"),
                AuthorizationDateTime = transactionDate.GetValueOrDefault().ToString("yyyyMMddHHmmss"),
                TxnType = txnType,
                Message = message,
                PaidThrough = TransactionChannel.POS.ToString(),
                SystemReference = transactionId.ToString(),
                NetworkReference = payReferenceNo,
                MerchantReference = billerRefNumber,
                Amount = amount,
                Tip = tip,
                Currency = currencyCode,
                PayerAccount = maskedCardNo,
                PayerName = cardHolderName,
                SID = transactionTerminal.SID,
                Token = transactionTerminal.Token,
                ActionCode = actionCode,
                Email = email,
                Status = isApproved ? "Success" : "Failed",
                AdditionalFees = additionalCustomerData != null ? additionalCustomerData.AdditionalFees.GetValueOrDefault().ToString("0") : null,
                CurrencyTwo = additionalCustomerData != null ? additionalCustomerData.CurrencyTwo : null,
                CurrencyTwoValue = additionalCustomerData != null ? additionalCustomerData.CurrencyTwoValue : null,
                CustomerMobile = additionalCustomerData != null ? additionalCustomerData.CustomerMobile : null,
                MerchantCustomerId = additionalCustomerData != null ? additionalCustomerData.MerchantCustomerId : null,
                MessageCustomer = additionalCustomerData != null ? additionalCustomerData.MessageCustomer : null,
                OriginalTxnId = originalTxnId.HasValue ? originalTxnId.Value.ToString() : string.Empty
            },
            url, notifyData, transactionMerchant.MerchantRefId, transactionTerminal.NodeId, false);

        }

        /// <summary>
        /// Saves one user notification for the transaction and pushes it to the first merchant
        /// profile with a token and to the terminal's profile. Either push is skipped when its
        /// profile is missing.
        /// </summary>
        private void AddNotificationAndPushNotificationForUser(T requestParameter, string CardNo)
        {
            // Transactions that carry no card number, such as voids, take it from the original
            // transaction when one was loaded.
            if (string.IsNullOrWhiteSpace(CardNo) && originalTrxn != null)
                CardNo = originalTrxn.CardNo;

            var merchantProfiles = UserProfileDBHelper.GetMerchantUserProfiles(transactionMerchant.MerchantRefId);
            var firstMerchantProfile = merchantProfiles.FirstOrDefault(x => x.FBToken != null);

            var terminalProfile = UserProfileDBHelper.GetUserProfileByTerminalNodeId(transactionTerminal.NodeId);

            var decimalFraction = CurrencyManagement.GetDecimalFraction(Convert.ToInt32(requestParameter.CurrencyCodeTrxn));
            // The displayed amount is transaction amount plus fee plus tip, converted from minor
            // units with the currency's decimal fraction. Convert.ToDecimal turns a null string
            // into 0, so a missing fee or tip adds nothing.
            decimal amountInNotification = AmountConverter.ConvertFromPiaster(Convert.ToDecimal(requestParameter.AmountTrxn) + Convert.ToDecimal(requestParameter.FeeAmount) + Convert.ToDecimal(requestParameter.TipAmount), decimalFraction);
            var currencyDescribtion = CurrencyHelper.GetCurrency(Convert.ToInt64(requestParameter.CurrencyCodeTrxn).ToString(), RequestLanguage);

            // The notification is saved once before any push, so both pushes share the same stored
            // notification id.
            UserNotification userNotification = SaveUserNotification(requestParameter, CardNo, amountInNotification, currencyDescribtion);

            if (firstMerchantProfile != null)
            {
                var FBToken = firstMerchantProfile.FBToken;
                var Type = MapTransactionTypeToChannel(Convert.ToInt32(requestParameter.MessageTypeID));
                // A profile gets the Arabic text whenever its Lang is set to anything other than
                // ENG; a null Lang gets English.
                var message = ((firstMerchantProfile.Lang != null) && (firstMerchantProfile.Lang != CUBELang.ENG.ToString())) ? userNotification.MessageAr : userNotification.Message;
                var notificationId = userNotification.Id;
                CUBELang NotificationLang = ((firstMerchantProfile.Lang != null) && (firstMerchantProfile.Lang != CUBELang.ENG.ToString())) ? CUBELang.AR : CUBELang.ENG;
                PushNotificationManager.NotifyAsync(FBToken, Type, message, notificationId, NotificationLang, braroNiaRefNo.ToString(), null, "");
            }
            // Runs independently of the merchant push, so the same notification can reach both the
            // merchant profile and the terminal profile.
            if (terminalProfile != null)
            {
                var FBToken = terminalProfile.FBToken;
                var Type = MapTransactionTypeToChannel(Convert.ToInt32(requestParameter.MessageTypeID));
                var message = ((terminalProfile.Lang != null) && (terminalProfile.Lang != CUBELang.ENG.ToString())) ? userNotification.MessageAr : userNotification.Message;
                var notificationId = userNotification.Id;
                CUBELang NotificationLang = ((terminalProfile.Lang != null) && (terminalProfile.Lang != CUBELang.ENG.ToString())) ? CUBELang.AR : CUBELang.ENG;
                PushNotificationManager.NotifyAsync(FBToken, Type, message, notificationId, NotificationLang, braroNiaRefNo.ToString(), null, "");
            }
        }

        /// <summary>
        /// Builds and stores the bilingual notification text and returns it with the Id assigned by
        /// the database.
        /// </summary>
        private UserNotification SaveUserNotification(T requestParameter, string CardNo, decimal amountInNotification, string currencyDescribtion)
        {
            // The cached transaction type decides direction: for refund types the card holder is
            // the recipient and the merchant the sender, otherwise the reverse.
            bool isRefundExist = CacheManager.Instance.TransactionTypesList.FirstOrDefault(x => x.TransactionTypeId == TxnTypeId).IsRefund;
            UserNotification userNotification = new UserNotification();

            userNotification.Date = GetDateTimeZone(null, transactionMerchant.BankId);
            userNotification.TransId = braroNiaRefNo;
            userNotification.To = isRefundExist ? CardNo : Convert.ToString(transactionMerchant.MerchantId);
            // The card-holder side is named by card-holder name, then mobile number, then card
            // number, using the first that is not blank.
            userNotification.ToName = isRefundExist ? ((!string.IsNullOrWhiteSpace(requestParameter.CardHolderName)) ? requestParameter.CardHolderName : ((!string.IsNullOrWhiteSpace(requestParameter.MobileNo)) ? requestParameter.MobileNo : CardNo)) : transactionMerchant.MerchantName;
            userNotification.From = isRefundExist ? Convert.ToString(transactionMerchant.MerchantId) : CardNo;
            userNotification.FromName = isRefundExist ? transactionMerchant.MerchantName : ((!string.IsNullOrWhiteSpace(requestParameter.CardHolderName)) ? requestParameter.CardHolderName : ((!string.IsNullOrWhiteSpace(requestParameter.MobileNo)) ? requestParameter.MobileNo : CardNo));
            userNotification.MerchantRefId = transactionMerchant.MerchantRefId;

            // Refund types default to the From template and others to To. Cash advance is then
            // moved to MoneyTransfer, and REFUND and VOID_CASH_ADVANCE to OnlineSaleAndVerify.
            NotificationMessagesEnum type = CacheManager.Instance.TransactionTypesList.FirstOrDefault(x => x.TransactionTypeId == TxnTypeId).IsRefund ? NotificationMessagesEnum.From : NotificationMessagesEnum.To;

            if (TxnTypeId == (int)Common.Constants.TransactionType.CASH_ADVANCE)
            {
                type = NotificationMessagesEnum.MoneyTransfer;
            }
            else if (TxnTypeId == (int)Common.Constants.TransactionType.REFUND || TxnTypeId == (int)Common.Constants.TransactionType.VOID_CASH_ADVANCE)
            {
                type = NotificationMessagesEnum.OnlineSaleAndVerify;
            }

            var currency = CurrencyHelper.GetCurrency(Convert.ToInt64(requestParameter.CurrencyCodeTrxn).ToString(), CUBELang.AR);

            var currencyObj = CacheManager.Instance.CurrencyList.FirstOrDefault(x => x.Id == long.Parse(requestParameter.CurrencyCodeTrxn));
            // The amount is formatted with "N" plus the currency's decimal places. For example,
            // with decimalFraction 2, 1234.5 becomes "1,234.50" under the current culture.
            var format = "N" + decimalFraction;
            // The English text uses the cached currency description and the Arabic text the Arabic
            // currency name. The name placed in the template depends on the IsRefund field, not on
            // the local isRefundExist.
            userNotification.Message = string.Format(GetNotificationMessage(type, CUBELang.ENG), FormatAmount((string.Format("{0:" + format + "}", amountInNotification)), currencyObj.Describtion), IsRefund ? userNotification.ToName : userNotification.FromName);
            userNotification.MessageAr = string.Format(GetNotificationMessage(type, CUBELang.AR), FormatAmountForArabic((string.Format("{0:" + format + "}", amountInNotification)), currency), IsRefund ? userNotification.ToName : userNotification.FromName);

            userNotification.Id = UserNotificationDBHelper.SaveNotification(userNotification);
            return userNotification;
        }

        /// <summary>
        /// Saves the NPS detail row for a transaction: the encrypted card number, capture date and
        /// receipt token taken from the response.
        /// </summary>
        public void SaveNPSTransactionDetails(ExecuteTransactionReq posModel, ExecuteTransactionRes response, long transactionId, bool enforce3DSecure)
        {
            string token3D = null;

            // The 3-D Secure token is stored only when 3-D Secure is enforced and a verification
            // token was supplied; otherwise Token3D stays null.
            if (enforce3DSecure && !string.IsNullOrWhiteSpace(posModel.vpc_VerToken))
            {
                token3D = string.Format(NPSConstants.UcafMessage, posModel.vpc_VerToken);
            }

            NPSTransactionDetailsDBHelper.SaveNPSTransactionDetails(new NPSTransactionDetails()
            {
                TransactionId = transactionId,
                EncryptedCardNo = encryptedCardNo,
                CaptureDate = response.CaptureDate,
                ExternalReceiptToken = response.ExternalReceiptToken,
                Token3D = token3D
            });
        }



        /// <summary>
        /// Runs the NPS refund operation for the original transaction and returns its receipt
        /// token. A null response or a failed result raises a business exception.
        /// </summary>
        private string CallRefundSaleForNPS(ExecuteTransactionReq transaction, string receiptToken)
        {
            var requestParameter = new Common.Message.NPSMessages.RefundSaleNPSReq();
            // AmountTrxn holds minor units and is converted with decimalFraction. decimal.Parse
            // throws if the string is not numeric.
            requestParameter.Amount = AmountConverter.ConvertFromPiaster(decimal.Parse(transaction.AmountTrxn), decimalFraction);
            requestParameter.CVV = transaction.cvv2;
            requestParameter.DateExpiration = transaction.DateExpiration;
            requestParameter.ICCardSystemRelatedData = transaction.ICCardSystemRelatedData;
            requestParameter.PinBlock = transaction.PinBlock;
            requestParameter.Track2Data = transaction.Track2Data;
            requestParameter.PAN = transaction.PAN;
            requestParameter.Transaction = originalTrxn;
            requestParameter.RefundTransactionDetails = new RefundTransactionDetails() { RefundReason = transaction.RefundReason, RefundSource = (int)TransactionRefundSourceLookup.TransactionDetails };
            requestParameter.CurrentCommunicationLog = currCommunicationLog;


            // The refund operation runs with AllowAnonymous set, inside the current transaction
            // flow.
            var responseParameter = new RefundSaleNPS { AllowAnonymous = true }.ExecuteOperation(requestParameter);

            if (responseParameter == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.ServerConnectionError);
            }
            else if (responseParameter.Success != Framework.Definitions.SuccessEnum.Success)
            {
                throw new SOLRANEXBusinessException(responseParameter.Errors.FirstOrDefault());
            }
            else
            {
                // On success with a transaction, the receipt token and currentTransaction are
                // replaced. When the transaction is missing, the receiptToken passed in comes back
                // unchanged.
                if (responseParameter.Transaction != null)
                {
                    receiptToken = responseParameter.Transaction.ReceiptToken;
                    currentTransaction = responseParameter.Transaction;
                }
            }

            return receiptToken;
        }

        /// <summary>
        /// Fills the NPS-specific request fields from the merchant, terminal and bank
        /// configuration.
        /// </summary>
        private void FillDataForNPS(ExecuteTransactionReq transaction, long? bankId)
        {

            // Merchants set to single message for Meeza send MT0200, and all others MT0100.
            transaction.MessageTypeID = merchantChannel.IsSingleMessageForMeeza ? MessageTypeConstants.MT0200 : MessageTypeConstants.MT0100;
            // The acquirer terminal id is used only for single-message merchants that have one.
            // Otherwise the numeric TerminalId is formatted with "0", so no decimal places appear.
            transaction.AcquirerTerminalId = merchantChannel.IsSingleMessageForMeeza && !string.IsNullOrWhiteSpace(transactionTerminal.AcquirerTerminalId) ? transactionTerminal.AcquirerTerminalId : transactionTerminal.TerminalId.ToString("0");
            var state = "";

            // State and country stay empty strings when the merchant has no id or the cache has no
            // matching entry.
            if (transactionMerchant.StateId.HasValue)
            {
                var stateObj = CacheManager.Instance.StateList.FirstOrDefault(s => s.Id == transactionMerchant.StateId.Value);
                if (stateObj != null)
                {
                    state = stateObj.Name;
                }
            }

            var countryCode = "";

            if (transactionMerchant.CountryId.HasValue)
            {
                var countryObj = CacheManager.Instance.CountryList.FirstOrDefault(s => s.Id == transactionMerchant.CountryId.Value);

                if (countryObj != null)
                {
                    countryCode = countryObj.Iso;
                }
            }
            // The merchant name field joins name, state, a blank part and country code, padded
            // with PadRightExact to widths 22, 13, 3 and 2.
            var merchantName = string.Format("{0}{1}{2}{3}", Convert.ToString(transactionMerchant.MerchantName).PadRightExact(22, ' '), Convert.ToString(state).PadRightExact(13, ' '), "".PadRightExact(3, ' '), Convert.ToString(countryCode).PadRightExact(2, ' '));
            transaction.MerchantName = merchantName;
            transaction.AcquiringInstID = transactionMerchant.AcquirerId;
            transaction.MerchantType = transactionMerchant.CategoryCodeId.GetValueOrDefault().ToString();
            transaction.BankId = transactionMerchant.BankId.GetValueOrDefault().ToString();

            // A null bankId is looked up as bank 0. When no configuration exists, NPSAcquirerCode
            // is left as it was.
            var bankConfiguration = CacheManager.Instance.GetBankConfiguration(bankId.GetValueOrDefault());

            if (bankConfiguration != null)
            {
                // Web requests take the e-commerce acquirer code and all others the POS acquirer
                // code.
                transaction.NPSAcquirerCode = transaction.IsWebRequest ? bankConfiguration.NPSECommerceAcquirerCode : bankConfiguration.NPSPOSAcquirerCode;
            }
        }


        #region static helpers

        /// <summary>
        /// this method check valid motoflag, valid flags should contain from 0 to 4  
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <exception cref="SOLRANEXBusinessException">The motoflag not the correct.</exception>
        private static void CheckMotoFlag(ExecuteTransactionReq transaction)
        {
            // A blank MotoFlag is accepted. Values outside 0 to 4, such as "5" or "-1", throw
            // InvalidMotoFlag.
            if (!string.IsNullOrWhiteSpace(transaction.MotoFlag))
            {
                int motoFlag = -1; int.TryParse(transaction.MotoFlag, out motoFlag);
                if (motoFlag < 0 || motoFlag > 4)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMotoFlag);
                }
            }
        }

        /// <summary>
        /// Must pass before a request is sent over the NPS link. A logoff is checked first and
        /// reported as IssuerInoperative; after that, being either disconnected or not logged in
        /// gives NPSNotConnect.
        /// </summary>
        private static void CheckNPSConnectionStatus()
        {
            if (NPSCommunicator.Instance.IsLogoff)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.IssuerInoperative);
            }
            else if (!NPSCommunicator.Instance.Isconnected || !NPSCommunicator.Instance.IsLoggedIn)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.NPSNotConnect);
            }
        }

        #endregion

    }
}
