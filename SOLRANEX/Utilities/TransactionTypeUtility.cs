/*
 * Translates between the ways a transaction is described: a message-type id with a processing
 * code, a text label, a numeric lookup id, a debit/credit action with a transaction code, and
 * signed totals. WrapTransactionType turns a type/code pair into a label, the two lookup lists
 * turn labels into ids, and MapTransactionType turns an id back into a pair, e.g. 200/0 → "Sale" →
 * 1 → 200/0. The SumTotalNet* and Count* methods sort lookup ids into card, tahweel, mVisa, cash
 * and dispute groups, adding amount, fee and tip and negating debit-side ids. Nothing is stored
 * between calls, and the refund and action checks each keep their own set of cases.
 */
using System;
using System.Collections.Generic;
using static Common.Constants.BankNotificationManagementConstants;
using static Common.Constants.MessageTypeConstants;
using static Common.Constants.PWMSCommunicatorConstants;
using Common.Constants;
using Common.Exceptions;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// TransactionTypeUtilityClass contains methods and small utilities to work with transaction types.
    /// </summary>
    public static class TransactionTypeUtility
    {
        /// <summary>
        /// Wrap Transaction Type based on transactionTypeId & ProcessingCode values.
        /// </summary>
        public static string WrapTransactionType(int? transactionTypeId, int? ProcessingCode, bool isOffline = false, string messageFormat = null)
        {
            // Tested first: MT100, or MT200 only when messageFormat equals the ECommerce enum
            // name, with processing code 0 gives the e-commerce sale label. Because these tests
            // come before the card branches, any pair they match never reaches those branches, and
            // a null or blank messageFormat leaves MT200 to the later checks. A null
            // transactionTypeId or ProcessingCode compares false under lifted int? equality, so
            // nulls fall through to string.Empty at the end.
            if ((transactionTypeId == MT100 || ((transactionTypeId == MT200 && !string.IsNullOrWhiteSpace(messageFormat) && messageFormat == MessageFormat.ECommerce.ToString())))
                && ProcessingCode == 0)
                return "Sale ECommerce";

            // Same type test with processing code 200000; isOffline only chooses between the two
            // refund labels, e.g. MT100/200000 with isOffline true gives "Offline Refund
            // ECommerce".
            if ((transactionTypeId == MT100 || ((transactionTypeId == MT200 && !string.IsNullOrWhiteSpace(messageFormat) && messageFormat == MessageFormat.ECommerce.ToString())))
                && ProcessingCode == 200000)
                return isOffline ? "Offline Refund ECommerce" : "Refund ECommerce";

            //cards
            if (transactionTypeId == 200 && ProcessingCode == 0)
                return "Sale";

            // Installments differ from a plain sale only by processing code 2000 under type 200;
            // the label matches the "Sale with Installments" key (35) in the lookup lists, and
            // MapTransactionType turns 35 back into 200/2000.
            if (transactionTypeId == 200 && ProcessingCode == 2000)
                return "Sale with Installments";

            // Processing code 20000 under type 200 is the void sale; MapTransactionType maps
            // lookup id 3 back to this same pair.
            if (transactionTypeId == 200 && ProcessingCode == 20000)
                return "Void Sale";

            // 200000 under type 200 is the card refund; TransactionIsRefund and IsRefundTranaction
            // both treat this pair as a refund.
            if (transactionTypeId == 200 && ProcessingCode == 200000)
                return "Refund";

            // 220000 is the void of a refund; neither refund check treats it as a refund, and
            // MapTransactionAction books it as a credit with code 39.
            if (transactionTypeId == 200 && ProcessingCode == 220000)
                return "Void Refund";

            // Type 220 carries point transactions: code 0 is the point sale (lookup id 37) and
            // 20000 the point void (lookup id 38).
            if (transactionTypeId == 220 && ProcessingCode == 0)
                return "Sale Point";

            if (transactionTypeId == 220 && ProcessingCode == 20000)
                return "Void Point";

            // Type 400 matches on type alone, so any processing code, null included, yields
            // "Reversal"; this is why MapTransactionType sets only the type for lookup id 11.
            if (transactionTypeId == 400)
                return "Reversal";

            // Types 1000 and 999 use the same numbers that TransactionTypeAddWithdrawalLookupList
            // gives "Manual Withdrawal" and "Automatic Withdrawal", so the label and its lookup id
            // share a number; both need processing code 0.
            if (transactionTypeId == 1000 && ProcessingCode == 0)
                return "Manual Withdrawal";

            if (transactionTypeId == 999 && ProcessingCode == 0)
                return "Automatic Withdrawal";

            //tahweel
            if (transactionTypeId == MT700)
            {
                // Under MT700 the label depends only on which ProcessingCodeConstants value the
                // code equals; a code matching none of PC0 to PC9 leaves this block and falls
                // through to the checks below.
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC0)
                    return "Meeza Digital Receive (P)";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC1)
                    return "Cash Out";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC2)
                    return "Cash In";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC3)
                    return "Meeza Digital Send";
                // PC4 is the merchant-side receive; MapTransactionType sends lookup id 8 back to
                // this code.
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC4)
                    return "Meeza Digital Receive (M)";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC5)
                    return "Deposit Send";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC6)
                    return "Deposit Receive";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC7)
                    return "Meeza Digital Refund";
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC8)
                    return "Meeza Digital Refund (M)";
                // PC9 counts as a refund in TransactionIsRefund but not in IsRefundTranaction.
                if (ProcessingCode == Common.Constants.ProcessingCodeConstants.PC9)
                    return "M2M Refund Receive";
            }
            //mvisa
            if (transactionTypeId == MT600)
                return "mVisa P2M";
            // Both mVisa types match on type alone and ignore ProcessingCode, which agrees with
            // MapTransactionType setting a null processing code for lookup ids 15 and 16.
            if (transactionTypeId == MT610)
                return "mVisa P2M Refund";

            // Only the PC0 code is labelled under MT300; other codes with this type fall through
            // to string.Empty.
            if (transactionTypeId == MT300 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC0)
                return "Cash";

            // An unrecognized pair gives an empty string, not null, so a caller must test for
            // empty rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Is refund Transaction of valid.
        /// </summary>
        public static bool TransactionIsRefund(int? transactionTypeId, int? ProcessingCode)
        {

            // The checks run top to bottom, the first match wins and each branch returns at once,
            // so the comment under a branch describes the test above it. Plain sales (200/0,
            // 220/0) and voids (200/20000, 220/20000) are not refunds here, whereas
            // IsRefundTranaction treats both voids as refunds. The true cases are 200/200000,
            // MT700 with PC7, PC8 or PC9, any MT610, and 100/200000; everything else, including a
            // null type and 200/2000, ends at the final false.
            if (transactionTypeId == 200 && ProcessingCode == 0 || transactionTypeId == 220 && ProcessingCode == 0)
                return false;
            // from adaptor processingCode = 0 (sale) , processingCode = 2000 sale with installments

            if (transactionTypeId == 200 && ProcessingCode == 20000 || transactionTypeId == 220 && ProcessingCode == 20000)
                return false;
            // from adaptor processingCode = 20000 (void) , for save on database
            if (transactionTypeId == 200 && ProcessingCode == 200000)
                return true;
            // from adaptor processingCode = 200000 (refund) , for save on database

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC0)
                return false;
            // tahweel transaction receive

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC3)
                return false;
            // tahweel transaction Send

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC4)
                return false;
            // tahweel transaction Receive for Merchant code 2

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC5)
                return false;
            // tahweel transaction Send deposit

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC6)
                return false;
            // tahweel transaction Receive deposit

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC7)
                return true;
            // tahweel transaction Refund receive co receive

            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC8)
                return true;
            // tahweel transaction Refund receive merchant Code 2


            if (transactionTypeId == MT700 && ProcessingCode == Common.Constants.ProcessingCodeConstants.PC9)
                return true;
            // tahweel transaction M2M refund receive

            if (transactionTypeId == MT600)
                return false;
            // mVisa P2M

            if (transactionTypeId == MT610)
                return true;
            // mVisa P2M Refund

            if (transactionTypeId == 100 && ProcessingCode == 0)
                return false;
            // meeza transaction sale

            if (transactionTypeId == 100 && ProcessingCode == 200000)
                return true;
            // meeza transaction refund

            return false;
        }

        /// <summary>
        /// Return output paramater as population LookUPTransactionType with nessecry columns to in , channel type normalise to make utility hub current flow without change any thing
        /// </summary>
        public static Dictionary<string, int> TransactionTypeLookupList()
        {
            // A new dictionary is built on every call, so a caller may change it without affecting
            // later calls. Keys are labels and values are the lookup ids that MapTransactionType
            // and the SumTotalNet and Count helpers switch on, e.g. "Refund" → 2 →
            // MapTransactionType sets 200/200000 → WrapTransactionType gives "Refund". The
            // collection initializer calls Add, so a repeated key would throw ArgumentException
            // when the method runs; entry order has no effect on lookups.
            var _paramters = new Dictionary<string, int> { { "Sale", 1 },
                                                           { "Refund", 2 },
                                                           { "Void Sale", 3 },
                                                           { "Void Refund", 4 },
                                                           { "Meeza Digital Receive (P)", 6 },
                                                           { "Meeza Digital Refund", 12 },
                                                           { "Meeza Digital Send", 7 },
                                                           { "Meeza Digital Receive (M)", 8 },
                                                           { "Meeza Digital Refund(M)", 13 },
                                                           { "Meeza Authorization", 33 },
                                                           { "Meeza Completion", 34 },
                                                           { "M2M Refund Receive", 14 },
                                                           { "Deposit Send", 9 },
                                                           { "Deposit Receive", 10 },
                                                           { "Reversal", 11 },
                                                           { "mVisa P2M", 15 },
                                                           { "mVisa P2M Reversal", 39 },
                                                           { "mVisa P2M Refund", 16 },
                                                           { "Sale meeza", 17 },
                                                           { "Refund meeza", 18 },
                                                           { "Offline Refund meeza", 19 },
                                                           { "Authorize Sale", 23 },
                                                           { "Capture Sale", 24 },
                                                           { "Void Authorize", 25 },
                                                           { "Authorize Capture", 26 },
                                                           { "Cash", 20 },
                                                           { "Cash Collection", 36 },
                                                           { "ATM CashOut", 27 },
                                                           { "Dispute Credit", 32 },
                                                           { "Dispute Debit", 31 },
                                                           { "ATM CashIn", 28 },
                                                           { "ATM CashOut Reversal", 29 },
                                                           { "Aggregator Commission", 998 },
                                                           { "Sale with Installments", 35 },
                                                           { "Sale MOTO", 1001 },
                                                           { "Sale Point", 37 },
                                                           { "Void Point", 38 },
                                                           { "Benefit Sale", 40 },

            };
            return _paramters;
        }

        /// <summary>
        /// Return output paramater as population LookUPTransactionType with nessecry columns to in , channel type for add withdrawal with varify hold amount feature
        /// </summary>
        public static Dictionary<string, int> TransactionTypeAddWithdrawalLookupList()
        {
            // Differs from TransactionTypeLookupList in which labels it carries: it adds
            // "Automatic Withdrawal" (999) and "Manual Withdrawal" (1000), the labels
            // WrapTransactionType gives types 999 and 1000 with processing code 0, and leaves out
            // "Cash", "Cash Collection" and "Sale MOTO". Labels present in both lists carry the
            // same ids, so an id read from either means the same type. It is also rebuilt on each
            // call.
            var _paramters = new Dictionary<string, int> { { "Sale", 1 },
                                                           { "Sale with Installments", 35 },
                                                           { "Refund", 2 },
                                                           { "Void Sale", 3 },
                                                           { "Void Refund", 4 },
                                                           { "Meeza Digital Receive (P)", 6 },
                                                           { "Meeza Digital Refund", 12 },
                                                           { "Meeza Digital Send", 7 },
                                                           { "Meeza Digital Receive (M)", 8 },
                                                           { "Meeza Digital Refund(M)", 13 },
                                                           { "Meeza Authorization", 33 },
                                                           { "Meeza Completion", 34 },
                                                           { "M2M Refund Receive", 14 },
                                                           { "Deposit Send", 9 },
                                                           { "Deposit Receive", 10 },
                                                           { "Reversal", 11 },
                                                           { "mVisa P2M", 15 },
                                                           { "mVisa P2M Reversal", 39 },
                                                           { "mVisa P2M Refund", 16 },
                                                           { "Sale meeza", 17 },
                                                           { "Refund meeza", 18 },
                                                           { "Offline Refund meeza", 19 },
                                                           { "Authorize Sale", 23 },
                                                           { "Capture Sale", 24 },
                                                           { "VoidAuthorize", 25 },
                                                           { "Authorize Capture", 26 },
                                                           { "ATM CashOut", 27 },
                                                           { "ATM CashIn", 28 },
                                                           { "Automatic Withdrawal", 999 },
                                                           { "Manual Withdrawal", 1000 },
                                                           { "Dispute Credit", 32 },
                                                           { "Dispute Debit", 31 },
                                                           { "Aggregator Commission", 998 },
                                                           { "ATM CashOut Reversal", 29 },
                                                           { "Sale Point", 37 },
                                                           { "Void Point", 38 },
                                                           { "Benefit Sale", 40 },

            };

            return _paramters;
        }

        /// <summary>
        /// To Get Transaction Type by LookUpTransactionType ID
        /// </summary>
        /// <param name="lookUpId"></param>
        /// <param name="messageTypeID"></param>
        /// <param name="proccesingcode"></param>
        /// <param name="isOffline"></param>
        /// <returns></returns>
        public static bool MapTransactionType(int lookUpId, ref int messageTypeID, ref int? proccesingcode, ref bool? isOffline)
        {
            // Non-positive ids change nothing: all three ref arguments keep the caller's values
            // and the method still returns true.
            if (lookUpId > 0)
            {
                // isOffline is reset to null for every positive id and set again only for ids 18,
                // 19, 20 and 36; a positive id with no case below leaves it null and leaves
                // messageTypeID and proccesingcode as the caller passed them.
                isOffline = null;
                switch (lookUpId)
                {
                    // Example: id 1 gives 200/0, the pair WrapTransactionType labels "Sale",
                    // closing the loop with the lookup lists.
                    case 1:
                        messageTypeID = 200;
                        proccesingcode = 0;
                        break;
                    case 35:
                        messageTypeID = 200;
                        proccesingcode = 2000;
                        break;
                    case 2:
                        messageTypeID = 200;
                        proccesingcode = 200000;
                        break;
                    case 3:
                        messageTypeID = 200;
                        proccesingcode = 20000;
                        break;
                    case 4:
                        messageTypeID = 200;
                        proccesingcode = 220000;
                        break;
                    case 37:
                        messageTypeID = 220;
                        proccesingcode = 0;
                        break;
                    case 38:
                        messageTypeID = 220;
                        proccesingcode = 20000;
                        break;
                    // Reversal sets only the type, so proccesingcode keeps whatever value the
                    // caller passed in.
                    case 11:
                        messageTypeID = 400;
                        break;
                    // The tahweel ids (6 to 14) all use MT700 with distinct
                    // ProcessingCodeConstants values; id 12 gets PC7 and id 13 gets PC8, the codes
                    // WrapTransactionType labels as the two digital refunds.
                    case 6:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC0;
                        break;
                    case 12:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC7;
                        break;
                    case 7:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC3;
                        break;
                    case 8:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC4;
                        break;
                    case 13:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC8;
                        break;
                    case 14:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC9;
                        break;
                    case 9:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC5;
                        break;
                    case 10:
                        messageTypeID = MT700;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC6;
                        break;
                    case 15:
                        messageTypeID = MT600;
                        proccesingcode = null;  //Transaction type null so processing code null
                        break;
                    case 16:
                        messageTypeID = MT610;
                        proccesingcode = null;  //Transaction type null so processing code null
                        break;
                    // Ids 17 to 19 use type 100; 18 and 19 share 100/200000 and differ only in
                    // isOffline, false for 18 and true for 19.
                    case 17:
                        messageTypeID = 100;
                        proccesingcode = 0;
                        break;
                    case 18:
                        messageTypeID = 100;
                        proccesingcode = 200000;
                        isOffline = false;
                        break;
                    case 19:
                        messageTypeID = 100;
                        proccesingcode = 200000;
                        isOffline = true;
                        break;
                    // Both cash ids use MT300 and set isOffline to false; 20 gets PC0 and 36 gets
                    // PC2.
                    case 20:
                        messageTypeID = MT300;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC0;
                        isOffline = false;
                        break;
                    case 36:
                        messageTypeID = MT300;
                        proccesingcode = Common.Constants.ProcessingCodeConstants.PC2;
                        isOffline = false;
                        break;

                }
            }
            // The result is true on every path, so whether anything was mapped shows only in the
            // ref outputs, not in this value.
            return true;
        }

        /// <summary>
        /// To Calculate Total Net Fro Card Transactions
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="feeAmount"></param>
        /// <param name="tipAmount"></param>
        /// <param name="transactionTypeId"></param>
        /// <param name="responseCode"></param>
        /// <param name="isRefund"></param>
        /// <returns></returns>
        public static decimal? SumTotalNet(decimal? amount, decimal? feeAmount, decimal? tipAmount, int transactionTypeId, int? responseCode, bool isRefund)
        {
            // signValue negates refunds. Nothing is summed unless responseCode is present and
            // exactly 0 and the type id is neither 23 nor 25 ("Authorize Sale" and "Void
            // Authorize" in the lookup lists).
            int signValue = -1;
            if (responseCode.HasValue && responseCode.Value == 0 && transactionTypeId != 23 && transactionTypeId != 25)
            {
                // Example: amount 100, fee 5, tip null gives 105, or -105 when isRefund is true.
                // Fee and tip default to 0 when null but amount has no default, so a null amount
                // makes the lifted sum null rather than 0.
                if (isRefund)
                    return ((amount + (feeAmount ?? 0)) + (tipAmount ?? 0)) * signValue;

                return (amount + (feeAmount ?? 0)) + (tipAmount ?? 0);
            }

            // A nonzero or missing response code, or type 23 or 25, yields 0 rather than null.
            return 0;
        }



        /// <summary>
        /// To Calculate Total Net Fro Card Transactions
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="feeAmount"></param>
        /// <param name="tipAmount"></param>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static decimal? SumTotalNetCardTransactions(decimal? amount, decimal? feeAmount, decimal? tipAmount, int transactionTypeId)
        {
            // Type ids split three ways: credit-side ids (1, 35, 4, 17, 21, 24, 26, 37) give the
            // positive sum, debit-side ids (3, 2, 18, 22, 19, 38) the negated sum, and any other
            // id 0. Example: id 2 with amount 50, fee 2, tip 0 gives -52, while id 4 ("Void
            // Refund") with the same amounts gives 52. As in SumTotalNet, a null amount yields
            // null.
            int signValue = -1;

            //rule No.1
            if (transactionTypeId == 1 ||
                transactionTypeId == 35 ||
                transactionTypeId == 4 ||
                transactionTypeId == 17 ||
                transactionTypeId == 21 ||
                transactionTypeId == 24 ||
                transactionTypeId == 26 ||
                transactionTypeId == 37)
                return (amount + (feeAmount ?? 0)) + (tipAmount ?? 0);

            //rule No.2
            if (transactionTypeId == 3 || transactionTypeId == 2 || transactionTypeId == 18 ||
                transactionTypeId == 22 || transactionTypeId == 19
                || transactionTypeId == 38)
                return ((amount + (feeAmount ?? 0)) + (tipAmount ?? 0)) * signValue;
            //rule No.3
            return 0;
        }

        /// <summary>
        /// To determine Card Transactions From All Transaction
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static bool CountCardTransactions(int transactionTypeId)
        {
            // The set is both signed groups of SumTotalNetCardTransactions plus 23 and 25, so
            // those two are counted as card transactions even though that sum returns 0 for them.
            if (transactionTypeId == 1 ||
                transactionTypeId == 35 ||
                transactionTypeId == 3 ||
                transactionTypeId == 2 ||
                transactionTypeId == 4 ||
                transactionTypeId == 17 ||
                transactionTypeId == 18 ||
                transactionTypeId == 21 ||
                transactionTypeId == 22 ||
                transactionTypeId == 19 ||
                transactionTypeId == 23 ||
                transactionTypeId == 24 ||
                transactionTypeId == 25 ||
                transactionTypeId == 26 ||
                transactionTypeId == 37 ||
                transactionTypeId == 38)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To Calculate Total Net From Tahweel Transactions
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="feeAmount"></param>
        /// <param name="tipAmount"></param>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static decimal? SumTotalNetTahweelTransactions(decimal? amount, decimal? feeAmount, decimal? tipAmount, int transactionTypeId)
        {
            // Ids 6, 8, 14, 10, 28 and 29 add the positive sum; 12, 7, 13, 9 and 27 give the
            // negated one; other ids give 0. Example: id 7 ("Meeza Digital Send") with amount 200,
            // fee 3, tip null gives -203. A null amount gives null.
            int signValue = -1;

            //rule No.1
            if (transactionTypeId == 6 ||
                transactionTypeId == 8 ||
                transactionTypeId == 14 ||
                transactionTypeId == 10 ||
                transactionTypeId == 28 ||
                transactionTypeId == 29)
                return (amount + (feeAmount ?? 0)) + (tipAmount ?? 0);

            //rule No.2
            if (transactionTypeId == 12 ||
                transactionTypeId == 7 ||
                transactionTypeId == 13 ||
                transactionTypeId == 9 ||
                transactionTypeId == 27)
                return ((amount + (feeAmount ?? 0)) + (tipAmount ?? 0)) * signValue;

            //rule No.3
            return 0;
        }

        /// <summary>
        /// To determine Tahweel Transactions From All Transaction
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static bool CountTahweelTransactions(int transactionTypeId)
        {
            // Exactly the ids of both signed groups in SumTotalNetTahweelTransactions, so every id
            // counted here gets a signed amount there and none falls to that method's 0.
            if (transactionTypeId == 6 ||
                transactionTypeId == 12 ||
                transactionTypeId == 7 ||
                transactionTypeId == 8 ||
                transactionTypeId == 13 ||
                transactionTypeId == 14 ||
                transactionTypeId == 9 ||
                transactionTypeId == 10 ||
                transactionTypeId == 27 ||
                transactionTypeId == 28 ||
                transactionTypeId == 29)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To Calculate Total Net From mVisa Transactions
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="feeAmount"></param>
        /// <param name="tipAmount"></param>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static decimal? SumTotalNetmVisaTransactions(decimal? amount, decimal? feeAmount, decimal? tipAmount, int transactionTypeId)
        {
            // Only 15 ("mVisa P2M") is added and 16 ("mVisa P2M Refund") negated; e.g. amount 30
            // with no fee or tip gives 30 for id 15 and -30 for id 16.
            int signValue = -1;

            //rule No.1
            if (transactionTypeId == 15)
                return (amount + (feeAmount ?? 0)) + (tipAmount ?? 0);

            //rule No.2
            if (transactionTypeId == 16)
                return ((amount + (feeAmount ?? 0)) + (tipAmount ?? 0)) * signValue;

            //rule No.3
            return 0;
        }

        /// <summary>
        /// To Calculate Total Net From Cash Transactions
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="feeAmount"></param>
        /// <param name="tipAmount"></param>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static decimal? SumTotalNetCashTransactions(decimal? amount, decimal? feeAmount, decimal? tipAmount, int transactionTypeId)
        {

            // Both cash ids add the positive sum and there is no negated case, so no cash id
            // lowers the total; a null amount still gives null.
            if (transactionTypeId == 20 || transactionTypeId == 36)
                return ((amount + (feeAmount ?? 0)) + (tipAmount ?? 0));

            return 0;
        }

        /// <summary>
        /// To Calculate Total Net From Payment Disputes
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="feeAmount"></param>
        /// <param name="tipAmount"></param>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static decimal? SumTotalNetDisputeTransactions(decimal? amount, decimal? feeAmount, decimal? tipAmount, int transactionTypeId)
        {
            // 32 ("Dispute Credit") adds and 31 ("Dispute Debit") subtracts; e.g. amount 10 with
            // fee 1 gives 11 or -11.
            int signValue = -1;

            //rule No.1
            if (transactionTypeId == 32)
                return (amount + (feeAmount ?? 0)) + (tipAmount ?? 0);

            //rule No.2
            if (transactionTypeId == 31)
                return ((amount + (feeAmount ?? 0)) + (tipAmount ?? 0)) * signValue;

            //rule No.3
            return 0;
        }

        /// <summary>
        /// To determine mVisa Transactions From All Transaction
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static bool CountmVisaTransactions(int transactionTypeId)
        {
            // The same two ids that SumTotalNetmVisaTransactions signs, so counting and summing
            // cover the same ids.
            if (transactionTypeId == 15 || transactionTypeId == 16)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To determine Cash Transactions From All Transaction
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static bool CountCashTransactions(int transactionTypeId)
        {
            // The same two ids that SumTotalNetCashTransactions adds.
            if (transactionTypeId == 20 || transactionTypeId == 36)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To determine Payment Disputes From All Transaction
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <returns></returns>
        public static bool CountDisputeTransactions(int transactionTypeId)
        {
            // The same two ids that SumTotalNetDisputeTransactions signs.
            if (transactionTypeId == 32 || transactionTypeId == 31)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To Check Show Refund
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <param name="isRefunded"></param>
        /// <param name="enableMultiRefundTransactionPerBank"></param>
        /// <param name="messageFormat"></param>
        /// <returns></returns>
        public static bool RefundEnabled(int transactionTypeId, bool isRefunded, bool enableMultiRefundTransactionPerBank,
            decimal totalAmount, decimal totalAmountRefunded, MessageFormat messageFormat, DateTime? txnDate = null)
        {
            // The checks run in a fixed order and the first decisive one wins. A transaction
            // already refunded stays refundable only if some amount was actually refunded,
            // multi-refund is enabled for the bank and its type is not 14, 10 or 15; ids 10 and 14
            // would reach the final false anyway, while 15 would otherwise reach the true below.
            if (isRefunded)
            {
                if (totalAmountRefunded == 0 || !enableMultiRefundTransactionPerBank || transactionTypeId == 14
                    || transactionTypeId == 10 || transactionTypeId == 15)
                    return false;
            }

            // A fully refunded transaction is not refundable; totalAmount 0 with nothing refunded
            // also matches here and returns false.
            if (totalAmount == totalAmountRefunded)
            {
                return false;
            }
            // Phone-format transactions are refundable only on the day they were made: txnDate
            // must be supplied and its Date must equal today's local date from DateTime.Now, so
            // one made at 23:59 stops being refundable a minute later. Other formats ignore
            // txnDate.
            if (messageFormat == MessageFormat.Phone)
            {
                if (txnDate == null || txnDate.Value.Date != DateTime.Now.Date)
                {
                    return false;
                }
            }
            // From here the decision depends only on the type id: 8, 6 and 15 (the two Meeza
            // receives and mVisa P2M in the lookup lists) are refundable.
            if (transactionTypeId == 8)
            {
                return true;
            }
            if (transactionTypeId == 6)
            {
                return true;
            }
            if (transactionTypeId == 15) //MVISA Transfer Send
            {
                return true;
            }

            // This set is the positive group of SumTotalNetCardTransactions plus 23, 33 and 34;
            // refunds and voids such as 2, 3, 18, 19 and 38 are absent, so they cannot be refunded
            // themselves.
            if (transactionTypeId == 1 ||
                transactionTypeId == 35 ||
                transactionTypeId == 4 ||
                transactionTypeId == 17 ||
                transactionTypeId == 21 ||
                transactionTypeId == 24 ||
                transactionTypeId == 23 ||
                transactionTypeId == 26 ||
                transactionTypeId == 33 ||
                transactionTypeId == 34 ||
                transactionTypeId == 37)
            {
                return true;
            }

            // Every other type id, including the debit-side tahweel, cash and dispute ids, is not
            // refundable.
            return false;
        }

        /// <summary>
        /// To map transaction messageTypeId and processing code to transaction action
        /// </summary>
        public static TransactionAction MapTransactionAction(int transactionTypeId, int? processingCode)
        {
            // Overload for callers that need only the action; the transaction code, including the
            // -1 fallback, is discarded, so this overload cannot tell an unmatched pair from a
            // credit.
            int _code;
            return MapTransactionAction(transactionTypeId, processingCode, out _code);
        }

        /// <summary>
        /// To map transaction messageTypeId and processing code to transaction action
        /// </summary>
        public static TransactionAction MapTransactionAction(int transactionTypeId, int? processingCode, out int transactionCode)
        {
            // Branches are tested in order and each assigns transactionCode before returning, as
            // an out parameter must be set on every path. Sale and installment sale both give code
            // 36 with CR, so the code does not tell them apart.
            if (transactionTypeId == 200 && processingCode == 0)
            {
                transactionCode = 36;
                return TransactionAction.CR;
            }
            if (transactionTypeId == 200 && processingCode == 2000)
            {
                transactionCode = 36;
                return TransactionAction.CR;
            }
            else if (transactionTypeId == 200 && processingCode == 200200)
            {
                // Processing codes 200200 and 200400 get codes 40 and 41 here, though
                // WrapTransactionType gives these pairs no label.
                transactionCode = 40;
                return TransactionAction.CR;
            }
            else if (transactionTypeId == 200 && processingCode == 200400)
            {
                transactionCode = 41;
                return TransactionAction.CR;
            }
            // Type 100 with code 0 is booked like a card sale (36, CR); its refund 100/200000 is
            // checked near the end and gets 38, DR, the same as the card refund.
            if (transactionTypeId == 100 && processingCode == 0)
            {
                transactionCode = 36;
                return TransactionAction.CR;
            }

            // The void sale is DR with code 37, the card refund DR with 38, and the void of a
            // refund CR with 39.
            if (transactionTypeId == 200 && processingCode == 20000)
            {
                transactionCode = 37;
                return TransactionAction.DR;
            }
            if (transactionTypeId == 200 && processingCode == 200000)
            {
                transactionCode = 38;
                return TransactionAction.DR;
            }
            if (transactionTypeId == 200 && processingCode == 220000)
            {
                transactionCode = 39;
                return TransactionAction.CR;
            }

            // Under MT700 each ProcessingCodeConstants value has its own code between 21 and 35:
            // PC0, PC1, PC4, PC6, PC9, PC14 and PC15 are CR, while PC2, PC3, PC5, PC7, PC8 and
            // PC13 are DR. A processing code outside these leaves the block and continues to the
            // checks below.
            if (transactionTypeId == MT700)
            {
                if (processingCode == Common.Constants.ProcessingCodeConstants.PC0)
                {
                    transactionCode = 21;
                    return TransactionAction.CR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC1)
                {
                    transactionCode = 30;
                    return TransactionAction.CR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC2)
                {
                    transactionCode = 27;
                    return TransactionAction.DR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC3)
                {
                    transactionCode = 22;
                    return TransactionAction.DR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC4)
                {
                    transactionCode = 23;
                    return TransactionAction.CR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC5)
                {
                    transactionCode = 31;
                    return TransactionAction.DR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC6)
                {
                    transactionCode = 32;
                    return TransactionAction.CR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC7)
                {
                    transactionCode = 24;
                    return TransactionAction.DR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC8)
                {
                    transactionCode = 25;
                    return TransactionAction.DR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC9)
                {
                    transactionCode = 26;
                    return TransactionAction.CR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC13)
                {
                    // PC13 to PC15 are also what GetProcessingCode returns for service codes "13"
                    // to "15".
                    transactionCode = 34;
                    return TransactionAction.DR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC14)
                {
                    transactionCode = 33;
                    return TransactionAction.CR;
                }
                else if (processingCode == Common.Constants.ProcessingCodeConstants.PC15)
                {
                    transactionCode = 35;
                    return TransactionAction.CR;
                }
            }
            // MT600 reuses code 21 and MT610 code 24, the same codes as MT700 with PC0 and PC7, so
            // the code alone does not identify the message type.
            if (transactionTypeId == MT600)
            {
                transactionCode = 21;
                return TransactionAction.CR;
            }

            if (transactionTypeId == MT610)
            {
                transactionCode = 24;
                return TransactionAction.DR;
            }

            if (transactionTypeId == 100 && processingCode == 200000)
            {
                transactionCode = 38;
                return TransactionAction.DR;
            }
            // Unmatched pairs, including a null processingCode outside MT600 and MT610, get code
            // -1 with CR; only the code shows that nothing matched.
            transactionCode = -1;
            return TransactionAction.CR;
        }



        /// <summary>
        /// Check the transaction is a refund transaction or not
        /// Move this method from card and tahweel Utility function to another utility
        /// </summary>
        /// <param name="transactionTypeId"></param>
        /// <param name="processingCode"></param>
        /// <returns></returns>
        public static bool IsRefundTranaction(int transactionTypeId, int? processingCode)
        {
            // Unlike TransactionIsRefund, voids (200/20000 and 220/20000) and MT700 with PC2, PC3
            // or PC5 count as refunds here, while PC9 does not, so the two checks give different
            // answers for these pairs.
            bool isRefund = false;
            // A null processing code is accepted only for MT610, which is matched on type alone;
            // for any other type null returns false at once.
            if (processingCode == null && transactionTypeId != MT610)
            {
                return isRefund;
            }

            if (transactionTypeId == 200 && processingCode == 200000  //Card Refund
                || transactionTypeId == 200 && processingCode == 20000 //card void
                || transactionTypeId == 220 && processingCode == 20000)//card void point
            {
                isRefund = true;
            }
            else if (transactionTypeId == MT700 && processingCode == Common.Constants.ProcessingCodeConstants.PC2  //cash out
                || transactionTypeId == MT700 && processingCode == Common.Constants.ProcessingCodeConstants.PC3     //meeza send
                || transactionTypeId == MT700 && processingCode == Common.Constants.ProcessingCodeConstants.PC5     //deposit Send
                || transactionTypeId == MT700 && processingCode == Common.Constants.ProcessingCodeConstants.PC7     //meeza refund
                || transactionTypeId == MT700 && processingCode == Common.Constants.ProcessingCodeConstants.PC8     //meeza refund M
                || transactionTypeId == MT610                                                                        //mvisa refund
                || transactionTypeId == 100 && processingCode == 200000)                                             //meeza Refund
            {
                // This MT700 set matches the DR branches of MapTransactionAction except PC13; any
                // MT610 and 100/200000 are also refunds.
                isRefund = true;
            }
            return isRefund;
        }

        /// <summary>
        /// Convert defined service code ,which returned from PWMS ,to processing code
        /// </summary>
        public static int GetProcessingCode(string serviceCode)
        {
            //tahweel service code => processing code
            switch (serviceCode)
            {
                // Matching is exact and ordinal on the whole string, so "0" or " 00" match
                // nothing; a null serviceCode also reaches default.
                case "00": return Common.Constants.ProcessingCodeConstants.PC0;
                case "01": return Common.Constants.ProcessingCodeConstants.PC1;
                case "02": return Common.Constants.ProcessingCodeConstants.PC2;
                case "12": return Common.Constants.ProcessingCodeConstants.PC3;
                // Several service codes collapse to one processing code ("03" and "04" to PC4,
                // "05" and "07" to PC6, "09" and "10" to PC9), so the mapping cannot be reversed
                // uniquely.
                case "03": case "04": return Common.Constants.ProcessingCodeConstants.PC4;
                case "06": return Common.Constants.ProcessingCodeConstants.PC5;
                case "05": case "07": return Common.Constants.ProcessingCodeConstants.PC6;
                case "08": return Common.Constants.ProcessingCodeConstants.PC7;
                case "11": return Common.Constants.ProcessingCodeConstants.PC8;
                case "10": case "09": return Common.Constants.ProcessingCodeConstants.PC9;

                //card processing code => service code
                case "13": return Common.Constants.ProcessingCodeConstants.PC13;
                case "14": return Common.Constants.ProcessingCodeConstants.PC14;
                case "15": return Common.Constants.ProcessingCodeConstants.PC15;
                // Any other service code throws SOLRANEXSystemException with InvalidServiceCode
                // instead of returning a default code.
                default: throw new SOLRANEXSystemException(InvalidServiceCode);
            }
        }

        /// <summary>
        /// Returns Bank Notification Transaction Type By Transaction Type Id
        /// </summary>
        public static string MapToBankNotificationTransactionType(int? txnTypeId)
        {
            // Null gives null, the same result as an id with no case below.
            if (txnTypeId == null)
                return null;

            // Ids are the lookup-list ids, e.g. 1 ("Sale") to the Sale constant and 24 ("Capture
            // Sale") to Capture; only the eight listed ids map, and every other id returns null.
            switch (txnTypeId)
            {
                case 1:
                    return Sale;
                case 2:
                    return Refund;
                case 24:
                    return Capture;
                case 25:
                    return VoidAuth;
                case 15:
                    return P2M;
                case 12:
                    return RefundP2M;
                case 3:
                    return BankNotificationManagementConstants.Void;
                case 4:
                    return VoidRefund;
                default:
                    return null;
            }
        }

    }
}
