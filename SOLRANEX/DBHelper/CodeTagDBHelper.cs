/*
 * Fetches a page of parent and child wallet rows for merchants and their terminals from one stored
 * procedure; this query is the class's only member.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    /// <summary>The terminals whose code tags merchants print, with their wallet and mVisa accounts.</summary>
    public class CodeTagDBHelper
    {
        /// <summary>
        /// The two account ids are optional and are sent as null when omitted. The request fields
        /// page the result and filter it by bank, merchant, branch, node, creation dates and
        /// TypeId, and WithChild is passed through unchanged. Unlike the other searches here, no
        /// sort column or direction is sent.
        /// </summary>
        public static List<ParentChildWallet> GetParentChildWallet(GetParentChildWalletReq request, long? walletAccountId = null, long? mVisaAccountId = null)
        {
            var p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@BankId", request.BankId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@WithChild", request.WithChild);
            p.Add("@NodeId", request.NodeId);
            p.Add("@MerchantBranchId", request.MerchantBranchId);
            p.Add("@MerchantCreationDateFrom", request.MerchantCreationDateFrom);
            p.Add("@MerchantCreationDateTo", request.MerchantCreationDateTo);
            p.Add("@TypeId", request.TypeId);
            p.Add("@WalletAccountId", walletAccountId);
            p.Add("@mVisaAccountId", mVisaAccountId);
            return DataAccessDapper.SelectList<ParentChildWallet>(true, Procedures.solranex_GetParentChildWallet.ToString(), p);
        }
    }
}
