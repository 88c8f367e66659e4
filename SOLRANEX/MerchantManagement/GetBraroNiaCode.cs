/*
 * Resolves one ParentChildWallet row for a merchant and fills the response from it through
 * CodeTag.Fill, the same filling the ZIP export uses for each terminal. When the request has a
 * wallet account id or a numeric mVisa account id, the row comes from the parent/child wallet
 * search. Otherwise it is built from the merchant record itself. A missing row on either path ends
 * in DataNotFoundException.
 */
using System.Linq;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// The code tag (Merchant/GetBraroNiaCode) of the merchant's terminal that holds the wallet account, else the mVisa
    /// account; with neither, the merchant's own: its QR text, bank logo, Tahweel and mVisa ids and QR size.
    /// </summary>
    public class GetBraroNiaCode : GetBraroNiaCode<GetBraroNiaCodeReq, GetBraroNiaCodeRes>
    {
    }

    public class GetBraroNiaCode<T, R> : TransformOperationBase<T, R>
        where T : GetBraroNiaCodeReq, new()
        where R : GetBraroNiaCodeRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            long mVisaAccountId;
            // mVisaAccountId arrives as text and counts only when it parses as a long. A null,
            // empty or non-numeric value such as "12a" leads to the merchant path unless
            // WalletAccountId is set.
            bool hasmVisa = long.TryParse(requestParameter.mVisaAccountId, out mVisaAccountId);
            ParentChildWallet wallet;
            if (requestParameter.WalletAccountId.HasValue || hasmVisa)
            {
                // The search is limited to the merchant and branch and asks for a single row.
                var search = new GetParentChildWalletReq
                {
                    MerchantRefId = (int)requestParameter.MerchantRefId,
                    MerchantBranchId = requestParameter.MerchantBranckId,
                    DisplayLength = 1
                };
                // Both account filters are passed together. A non-numeric mVisa id is sent as null
                // rather than 0, and only the first returned row is used.
                wallet = CodeTagDBHelper.GetParentChildWallet(search, requestParameter.WalletAccountId, hasmVisa ? mVisaAccountId : (long?)null).FirstOrDefault();
            }
            else
            {
                // Without either account id, the merchant record stands in for a terminal row. It
                // uses the first address line and the merchant's own wallet account, and IsMVisa
                // is set from whether an mVisa account id exists.
                var merchant = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId);
                wallet = merchant == null ? null : new ParentChildWallet
                {
                    MerchantRefId = merchant.MerchantRefId, MerchantId = merchant.MerchantId, MerchantName = merchant.MerchantName,
                    Address = merchant.Address1, BankId = merchant.BankId, WalletAccountId = merchant.WalletAccountId,
                    IsTahweel = merchant.IsTahweel, IsMVisa = merchant.mVisaAccountId.HasValue, mVisaAccountId = merchant.mVisaAccountId
                };
            }
            // This covers an empty search and an unknown merchant alike.
            if (wallet == null)
            {
                throw new DataNotFoundException("The merchant's terminal was not found");
            }
            CodeTag.Fill(responseParameter, wallet);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
