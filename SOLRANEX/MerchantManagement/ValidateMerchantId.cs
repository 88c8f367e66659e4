/*
 * Checks a merchant's merchant id, acquirer id and name against other merchants, throwing a
 * business exception at the first clash. The static Validate is also called per row by
 * ValidateBulkMerchant, and the operation's Execute simply passes its request fields to it. The
 * caller's own MerchantRefId is excluded, so a merchant can be checked against its own values; a
 * new merchant passes 0.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/ValidateMerchantId: refuses a merchant id that another merchant has (a deleted one too), and an acquirer id
    /// or a name that another merchant of the bank has.
    /// </summary>
    public class ValidateMerchantId : ValidateMerchantId<ValidateMerchantIdReq, ValidateMerchantIdRes>
    {
        /// <summary>Throws the message of the first of the merchant's values that another merchant holds.</summary>
        internal static void Validate(long merchantRefId, decimal merchantId, long bankId, string acquirerId, string merchantName)
        {
            // A zero or negative merchant id skips this check. A holder with a different
            // MerchantRefId counts as a clash.
            if (merchantId > 0)
            {
                var other = MerchantDBHelper.GetMerchantByMerchantId(merchantId, true);
                if (other != null && other.MerchantRefId != merchantRefId)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantIdAlreadyExist);
                }
            }
            // The bank-level checks are skipped when there is no bank, or when both the acquirer
            // id and the name are blank.
            if (bankId <= 0 || (string.IsNullOrWhiteSpace(acquirerId) && string.IsNullOrWhiteSpace(merchantName)))
            {
                return;
            }
            // All non-deleted merchants of the bank are fetched in one page of int.MaxValue, the
            // merchant itself is removed, and the comparison runs in memory.
            var bankMerchants = MerchantDBHelper.SearchMerchants(new SearchMerchantReq { BankId = bankId, IsDeleted = false, DisplayLength = int.MaxValue })
                .Where(m => m.MerchantRefId != merchantRefId).ToList();
            // The trimmed input is compared case-insensitively with stored values that are not
            // trimmed. An acquirer clash is reported before a name clash.
            if (!string.IsNullOrWhiteSpace(acquirerId) && bankMerchants.Any(m => string.Equals(m.AcquirerId, acquirerId.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AcquirerIdAlreadyExist);
            }
            if (!string.IsNullOrWhiteSpace(merchantName) && bankMerchants.Any(m => string.Equals(m.MerchantName, merchantName.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNameAlreadyExist);
            }
        }
    }

    public class ValidateMerchantId<T, R> : TransformOperationBase<T, R>
        where T : ValidateMerchantIdReq, new()
        where R : ValidateMerchantIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            ValidateMerchantId.Validate(requestParameter.MerchantRefId, requestParameter.MerchantId, requestParameter.BankId,
                requestParameter.AcquirerId, requestParameter.MerchantName);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
