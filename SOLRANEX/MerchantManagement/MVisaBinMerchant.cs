/*
 * Composes mVisa account numbers and returns either a merchant's existing one or a newly composed
 * one. NextAccountId reads the bank's mVisa BIN, finds the last sequence used in the chosen range,
 * and appends the next sequence and a Luhn check digit. The MVisaBinMerchant operation picks the
 * range, while mVisaAccountMerchant uses range 0. Nothing in this file stores the numbers it
 * composes.
 */
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/MVisaBinMerchant: the merchant's mVisa account number, or the next free one of its bank: the bank's mVisa
    /// BIN (8 digits), a range (2 digits: 0 for the bank's merchants, its own for an aggregator that sets an mVisa BIN range
    /// and for that aggregator's sub-merchants), a sequence (5 digits) and the Luhn check digit.
    /// </summary>
    public class MVisaBinMerchant : MVisaBinMerchant<MVisaBinMerchantReq, MVisaBinMerchantRes>
    {
        /// <summary>The next account number of the bank's range, or null when the bank has no mVisa BIN.</summary>
        internal static string NextAccountId(long bankId, int range)
        {
            var configuration = BankConfigurationDBHelper.GetBankConfigurationByBankId(bankId);
            // A missing bank configuration, or one with DigQR_IsmVisa off, is treated the same as
            // a missing BIN.
            var bin = configuration == null || !configuration.DigQR_IsmVisa ? null : configuration.mVisaBin;
            // Requiring exactly 8 digits fixes the layout: 8 BIN, 2 range, 5 sequence and 1 check
            // digit, 16 digits in all.
            if (string.IsNullOrWhiteSpace(bin) || bin.Length != 8 || !bin.All(char.IsDigit))
            {
                return null;
            }
            // Range 0 looks up the bank's last account; any other range looks up the last account
            // of that aggregator range.
            var last = range == 0 ? mVisaAccountDBHelper.GetLastmVisaAccountByBank(bankId)
                : mVisaAccountDBHelper.GetLastmVisaAccountAggregatorByBankAndmVisaRange(bankId, range);
            // For example, BIN 12345678, range 3 and last sequence 41 give 12345678 + 03 + 00042 =
            // 123456780300042. With no earlier account, the sequence starts at 00001.
            var number = bin + range.ToString("D2") + ((last == null ? 0 : last.mVisaSequence) + 1).ToString("D5");
            // For the example above the Luhn digit is 5, so the full number is 1234567803000425.
            return number + LuhnCheckDigit(number);
        }

        private static int LuhnCheckDigit(string number)
        {
            var sum = 0;
            // The digits are walked from the right, and i = 0 is doubled because the check digit
            // will sit to its right. Every second digit after that is also doubled.
            for (var i = 0; i < number.Length; i++)
            {
                var digit = number[number.Length - 1 - i] - '0';
                if (i % 2 == 0)
                {
                    // For example, 7 doubles to 14 and 14 − 9 = 5, the same as adding its digits 1
                    // + 4.
                    digit = digit * 2 > 9 ? digit * 2 - 9 : digit * 2;
                }
                sum += digit;
            }
            // The outer % 10 turns a sum ending in 0 into check digit 0 instead of 10; for
            // example, a sum of 45 gives 5.
            return (10 - sum % 10) % 10;
        }
    }

    public class MVisaBinMerchant<T, R> : TransformOperationBase<T, R>
        where T : MVisaBinMerchantReq, new()
        where R : MVisaBinMerchantRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A MerchantRefId of 0 or less means there is no saved merchant, so no lookup is made.
            var merchant = requestParameter.MerchantRefId > 0 ? MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, true) : null;
            var current = merchant != null && merchant.mVisaAccountId.HasValue ? mVisaAccountDBHelper.GetmVisaAccount(merchant.mVisaAccountId.Value) : null;
            string accountId;
            // A stored account number wins over composing a new one; it is passed through
            // RC4DataEncryption.DecryptData before being returned.
            if (current != null && !string.IsNullOrWhiteSpace(current.AccountId))
            {
                accountId = RC4DataEncryption.DecryptData(current.AccountId);
            }
            else
            {
                var range = 0;
                // The range is the aggregator's own range when the named aggregator has an mVisa
                // account. When IsSetmVisaBinRange is set, it is one above the bank's last
                // aggregator range, so last range 4 gives 5. Otherwise it is 0, for a plain bank
                // merchant.
                var aggregatorAccount = requestParameter.AggregatorMerchantRefId > 0
                    ? mVisaAccountDBHelper.GetmVisaAccountByMerchantRefId((int)requestParameter.AggregatorMerchantRefId.Value) : null;
                if (aggregatorAccount != null)
                {
                    range = aggregatorAccount.mVisaRange;
                }
                else if (requestParameter.IsSetmVisaBinRange)
                {
                    var lastRange = mVisaAccountDBHelper.GetLastmVisaAccountAggregatorByBank(requestParameter.BankId);
                    range = (lastRange == null ? 0 : lastRange.mVisaRange) + 1;
                }
                accountId = MVisaBinMerchant.NextAccountId(requestParameter.BankId, range);
                if (accountId == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidmVisaBin);
                }
            }
            // The composed 16-digit number fits in a long, which holds up to 19 digits.
            responseParameter.NewmVisaAccountId = long.Parse(accountId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>Merchant/mVisaAccount: the next mVisa account number of the bank's range for a merchant and its merchant account id.</summary>
    public class mVisaAccountMerchant : mVisaAccountMerchant<mVisaAccountReq, mVisaAccountRes>
    {
    }

    public class mVisaAccountMerchant<T, R> : TransformOperationBase<T, R>
        where T : mVisaAccountReq, new()
        where R : mVisaAccountRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var accountId = MVisaBinMerchant.NextAccountId(requestParameter.BankId, 0);
            // A missing BIN is reported as a flag with Success, not as an error as
            // MVisaBinMerchant does.
            responseParameter.BankNotmVisaBin = accountId == null;
            if (accountId != null)
            {
                responseParameter.AccountId = accountId;
                // Substring(8, 7) takes the 2-digit range and 5-digit sequence after the BIN and
                // drops the check digit; for example, 1234567803000425 gives 0300042.
                responseParameter.MerchantAccountId = accountId.Substring(8, 7);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
