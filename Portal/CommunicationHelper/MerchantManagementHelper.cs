// The Cube's Merchant operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Merchant service (POST {CubeServerUrl}/Merchant/{Action}).</summary>
    public partial class MerchantManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Built once, when the type is first touched, and held in a static readonly field, so the
        /// reference cannot be replaced and every caller of Instance works with this one object.
        /// </summary>
        private static readonly MerchantManagementHelper instance = new MerchantManagementHelper();

        /// <summary>
        /// Returns that shared object on every read; the methods below pass only constants and
        /// their request argument to Post, so one instance serves every call.
        /// </summary>
        public static MerchantManagementHelper Instance => instance;

        /// <summary>
        /// Every method here is a single Post call. The Services.Merchant constant and an action
        /// constant choose the server operation, and the type argument fixes how the reply is read,
        /// so the compiler cannot check that the action and the reply type belong together. Nothing
        /// is caught, so an exception from Post reaches the caller; this includes the
        /// CubeServerException and WebException that PayLinkServicesHelper.Send turns into null.
        /// </summary>
        public Common.Message.MerchantMessages.CheckWalletNumberRes CheckWalletNumber(Common.Message.MerchantMessages.CheckWalletNumberReq request)
        {
            return Post<Common.Message.MerchantMessages.CheckWalletNumberRes>(Services.Merchant, MerchantServiceActions.CheckWalletNumber, request);
        }

        /// <summary>
        /// Routed under the Merchant service even though its request and reply types come from
        /// SysPrefrencesMessages; the service and action constants decide where the request goes,
        /// not the message namespace. ForceAdvice and UnRegisterMobile follow the same pattern.
        /// </summary>
        public Common.Message.SysPrefrencesMessages.DepositRes Deposit(Common.Message.SysPrefrencesMessages.DepositReq request)
        {
            return Post<Common.Message.SysPrefrencesMessages.DepositRes>(Services.Merchant, MerchantServiceActions.Deposit, request);
        }

        /// <summary>
        /// Searches batches under the SearchMerchantBatch action; the single-batch read is
        /// GetMerchantBatch and the write is DoSaveMerchantBatch, each its own post.
        /// </summary>
        public Common.Message.MerchantMessages.SearchMerchantBatchsRes DoMerchantBatchSearch(Common.Message.MerchantMessages.SearchMerchantBatchsReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchMerchantBatchsRes>(Services.Merchant, MerchantServiceActions.SearchMerchantBatch, request);
        }

        /// <summary>
        /// Branch counterpart of the search calls, with branch-specific message types; the
        /// single-branch read is GetMerchantBranch, and GetAllMerchantBranches posts
        /// FetchAllMerchantBranch.
        /// </summary>
        public Common.Message.MerchantMessages.SearchMerchantBranchRes DoMerchantBranchSearch(Common.Message.MerchantMessages.SearchMerchantBranchReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchMerchantBranchRes>(Services.Merchant, MerchantServiceActions.SearchMerchantBranch, request);
        }

        /// <summary>
        /// Sends the same SearchMerchantReq and reads the same SearchMerchantRes as
        /// DoMerchantSearch; only the action differs (SearchGrid instead of Search). Swapping one
        /// method for the other at a call site compiles unchanged, yet reaches a different server
        /// action.
        /// </summary>
        public Common.Message.MerchantMessages.SearchMerchantRes DoMerchantGridSearch(Common.Message.MerchantMessages.SearchMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchMerchantRes>(Services.Merchant, MerchantServiceActions.SearchGrid, request);
        }

        /// <summary>
        /// Plain Search action; see DoMerchantGridSearch for the variant that shares its message
        /// types.
        /// </summary>
        public Common.Message.MerchantMessages.SearchMerchantRes DoMerchantSearch(Common.Message.MerchantMessages.SearchMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchMerchantRes>(Services.Merchant, MerchantServiceActions.Search, request);
        }

        /// <summary>
        /// Saves one merchant under the Save action; the bulk route is the separate
        /// ValidateBulkMerchant, SaveBulkMerchant and StopSaveBulkMerchant posts.
        /// </summary>
        public Common.Message.MerchantMessages.SaveMerchantRes DoSaveMerchant(Common.Message.MerchantMessages.SaveMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.SaveMerchantRes>(Services.Merchant, MerchantServiceActions.Save, request);
        }

        /// <summary>
        /// Batch write; pairs with GetMerchantBatch, which reads back through FetchMerchantBatch.
        /// </summary>
        public Common.Message.MerchantMessages.SaveMerchantBatchRes DoSaveMerchantBatch(Common.Message.MerchantMessages.SaveMerchantBatchReq request)
        {
            return Post<Common.Message.MerchantMessages.SaveMerchantBatchRes>(Services.Merchant, MerchantServiceActions.SaveMerchantBatch, request);
        }

        /// <summary>
        /// Branch write; pairs with GetMerchantBranch and its FetchMerchantBranch action.
        /// </summary>
        public Common.Message.MerchantMessages.SaveMerchantBranchRes DoSaveMerchantBranch(Common.Message.MerchantMessages.SaveMerchantBranchReq request)
        {
            return Post<Common.Message.MerchantMessages.SaveMerchantBranchRes>(Services.Merchant, MerchantServiceActions.SaveMerchantBranch, request);
        }

        /// <summary>
        /// Reads the MDR template under its own action; GetMerchantMDRData posts a different action
        /// with the GetMerchantExceptional message types instead.
        /// </summary>
        public Common.Message.MerchantMessages.FetchMerchantMDRTemplateRes FetchMerchantMDRTemplate(Common.Message.MerchantMessages.FetchMerchantMDRTemplateReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchMerchantMDRTemplateRes>(Services.Merchant, MerchantServiceActions.FetchMerchantMDRTemplate, request);
        }

        /// <summary>
        /// Like Deposit, uses SysPrefrencesMessages types while posting under the Merchant service
        /// and the ForceAdvice action.
        /// </summary>
        public Common.Message.SysPrefrencesMessages.ForceAdviceRes ForceAdvice(Common.Message.SysPrefrencesMessages.ForceAdviceReq request)
        {
            return Post<Common.Message.SysPrefrencesMessages.ForceAdviceRes>(Services.Merchant, MerchantServiceActions.ForceAdvice, request);
        }

        /// <summary>
        /// Sends the single-merchant FetchMerchantReq, the type GetMerchant also sends, yet reads a
        /// FetchAllMerchantRes like GetAllMerchants. Only the FetchAllMerchantByAggregatorId action
        /// separates it from both on the wire.
        /// </summary>
        public Common.Message.MerchantMessages.FetchAllMerchantRes GeAllMerchantsByAggregatorId(Common.Message.MerchantMessages.FetchMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchAllMerchantRes>(Services.Merchant, MerchantServiceActions.FetchAllMerchantByAggregatorId, request);
        }

        /// <summary>
        /// Sends a GetParentChildWalletReq, the request type GetParentChildWallet also sends, but
        /// under the GetAllBraroNiaCode action and reading a GetAllBraroNiaCodeRes; GetBraroNiaCode
        /// has its own request type.
        /// </summary>
        public Common.Message.MerchantMessages.GetAllBraroNiaCodeRes GetAllBraroNiaCode(Common.Message.MerchantMessages.GetParentChildWalletReq request)
        {
            return Post<Common.Message.MerchantMessages.GetAllBraroNiaCodeRes>(Services.Merchant, MerchantServiceActions.GetAllBraroNiaCode, request);
        }

        /// <summary>
        /// List read of branches via FetchAllMerchantBranch; the reply shape is
        /// FetchAllMerchantBranchRes, not the single-branch FetchMerchantBranchRes.
        /// </summary>
        public Common.Message.MerchantMessages.FetchAllMerchantBranchRes GetAllMerchantBranches(Common.Message.MerchantMessages.FetchAllMerchantBranchReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchAllMerchantBranchRes>(Services.Merchant, MerchantServiceActions.FetchAllMerchantBranch, request);
        }

        /// <summary>
        /// List read under the FetchAll action; GeAllMerchantsByAggregatorId returns the same reply
        /// type through a different action.
        /// </summary>
        public Common.Message.MerchantMessages.FetchAllMerchantRes GetAllMerchants(Common.Message.MerchantMessages.FetchAllMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchAllMerchantRes>(Services.Merchant, MerchantServiceActions.FetchAll, request);
        }

        /// <summary>
        /// Single-code read with its own GetBraroNiaCodeReq; compare GetAllBraroNiaCode above.
        /// </summary>
        public Common.Message.MerchantMessages.GetBraroNiaCodeRes GetBraroNiaCode(Common.Message.MerchantMessages.GetBraroNiaCodeReq request)
        {
            return Post<Common.Message.MerchantMessages.GetBraroNiaCodeRes>(Services.Merchant, MerchantServiceActions.GetBraroNiaCode, request);
        }

        /// <summary>
        /// Single-merchant read under the generic Fetch action.
        /// </summary>
        public Common.Message.MerchantMessages.FetchMerchantRes GetMerchant(Common.Message.MerchantMessages.FetchMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchMerchantRes>(Services.Merchant, MerchantServiceActions.Fetch, request);
        }

        public Common.Message.MerchantMessages.FetchMerchantBatchRes GetMerchantBatch(Common.Message.MerchantMessages.FetchMerchantBatchReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchMerchantBatchRes>(Services.Merchant, MerchantServiceActions.FetchMerchantBatch, request);
        }

        public Common.Message.MerchantMessages.FetchMerchantBranchRes GetMerchantBranch(Common.Message.MerchantMessages.FetchMerchantBranchReq request)
        {
            return Post<Common.Message.MerchantMessages.FetchMerchantBranchRes>(Services.Merchant, MerchantServiceActions.FetchMerchantBranch, request);
        }

        /// <summary>
        /// The message types are GetMerchantExceptionalReq and GetMerchantExceptionalRes, while the
        /// action constant is GetMerchantMDRData.
        /// </summary>
        public Common.Message.MerchantMessages.GetMerchantExceptionalRes GetMerchantMDRData(Common.Message.MerchantMessages.GetMerchantExceptionalReq request)
        {
            return Post<Common.Message.MerchantMessages.GetMerchantExceptionalRes>(Services.Merchant, MerchantServiceActions.GetMerchantMDRData, request);
        }

        /// <summary>
        /// Asks the Cube for a new merchant id through its own action; the id comes back inside
        /// GetNewMerchantIdRes, and nothing is generated locally.
        /// </summary>
        public Common.Message.MerchantMessages.GetNewMerchantIdRes GetNewMerchantId(Common.Message.MerchantMessages.GetNewMerchantIdReq request)
        {
            return Post<Common.Message.MerchantMessages.GetNewMerchantIdRes>(Services.Merchant, MerchantServiceActions.GetNewMerchantId, request);
        }

        public Common.Message.MerchantMessages.GetParentChildWalletRes GetParentChildWallet(Common.Message.MerchantMessages.GetParentChildWalletReq request)
        {
            return Post<Common.Message.MerchantMessages.GetParentChildWalletRes>(Services.Merchant, MerchantServiceActions.GetParentChildWallet, request);
        }

        public Common.Message.MerchantMessages.MVisaBinMerchantRes MVisaBinMerchant(Common.Message.MerchantMessages.MVisaBinMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.MVisaBinMerchantRes>(Services.Merchant, MerchantServiceActions.MVisaBinMerchant, request);
        }

        /// <summary>
        /// The bulk merchant calls (ValidateBulkMerchant, SaveBulkMerchant, StopSaveBulkMerchant,
        /// SearchBulkMerchantMaster, SearchBulkMerchantDetails) are independent posts. Nothing here
        /// carries state from one to the next or enforces their order, so any sequence the Cube
        /// expects is up to the caller.
        /// </summary>
        public Common.Message.MerchantMessages.SaveBulkMerchantRes SaveBulkMerchant(Common.Message.MerchantMessages.SaveBulkMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.SaveBulkMerchantRes>(Services.Merchant, MerchantServiceActions.SaveBulkMerchant, request);
        }

        /// <summary>
        /// Same bulk shape for R2P: validate, save, stop and the master and details searches are
        /// each a separate action.
        /// </summary>
        public Common.Message.MerchantMessages.SaveBulkR2PRes SaveBulkR2P(Common.Message.MerchantMessages.SaveBulkR2PReq request)
        {
            return Post<Common.Message.MerchantMessages.SaveBulkR2PRes>(Services.Merchant, MerchantServiceActions.SaveBulkR2P, request);
        }

        /// <summary>
        /// Same bulk shape for refunds.
        /// </summary>
        public Common.Message.MerchantMessages.SaveBulkRefundRes SaveBulkRefund(Common.Message.MerchantMessages.SaveBulkRefundReq request)
        {
            return Post<Common.Message.MerchantMessages.SaveBulkRefundRes>(Services.Merchant, MerchantServiceActions.SaveBulkRefund, request);
        }

        /// <summary>
        /// The details and master searches of a bulk upload go to different actions with different
        /// reply types, so a caller needing both makes two posts.
        /// </summary>
        public Common.Message.MerchantMessages.SearchBulkMerchantDetailsRes SearchBulkMerchantDetails(Common.Message.MerchantMessages.SearchBulkMerchantDetailsReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchBulkMerchantDetailsRes>(Services.Merchant, MerchantServiceActions.SearchBulkMerchantDetails, request);
        }

        public Common.Message.MerchantMessages.SearchBulkMerchantMasterRes SearchBulkMerchantMaster(Common.Message.MerchantMessages.SearchBulkMerchantMasterReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchBulkMerchantMasterRes>(Services.Merchant, MerchantServiceActions.SearchBulkMerchantMaster, request);
        }

        public Common.Message.MerchantMessages.SearchBulkR2PDetailsRes SearchBulkR2PDetails(Common.Message.MerchantMessages.SearchBulkR2PDetailsReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchBulkR2PDetailsRes>(Services.Merchant, MerchantServiceActions.SearchBulkR2PDetails, request);
        }

        public Common.Message.MerchantMessages.SearchBulkR2PMasterRes SearchBulkR2PMaster(Common.Message.MerchantMessages.SearchBulkR2PMasterReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchBulkR2PMasterRes>(Services.Merchant, MerchantServiceActions.SearchBulkR2PMaster, request);
        }

        public Common.Message.MerchantMessages.SearchBulkRefundDetailsRes SearchBulkRefundDetails(Common.Message.MerchantMessages.SearchBulkRefundDetailsReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchBulkRefundDetailsRes>(Services.Merchant, MerchantServiceActions.SearchBulkRefundDetails, request);
        }

        public Common.Message.MerchantMessages.SearchBulkRefundMasterRes SearchBulkRefundMaster(Common.Message.MerchantMessages.SearchBulkRefundMasterReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchBulkRefundMasterRes>(Services.Merchant, MerchantServiceActions.SearchBulkRefundMaster, request);
        }

        /// <summary>
        /// Balance search; SearchMerchantNegativeBalance is a separate action with its own message
        /// types.
        /// </summary>
        public Common.Message.MerchantMessages.SearchMerchantBalanceRes SearchMerchantBalance(Common.Message.MerchantMessages.SearchMerchantBalanceReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchMerchantBalanceRes>(Services.Merchant, MerchantServiceActions.SearchMerchantBalance, request);
        }

        public Common.Message.MerchantMessages.SearchMerchantNegativeBalanceRes SearchMerchantNegativeBalance(Common.Message.MerchantMessages.SearchMerchantNegativeBalanceReq request)
        {
            return Post<Common.Message.MerchantMessages.SearchMerchantNegativeBalanceRes>(Services.Merchant, MerchantServiceActions.SearchMerchantNegativeBalance, request);
        }

        /// <summary>
        /// Sends one R2P request; bulk R2P goes through ValidateBulkR2P, SaveBulkR2P and
        /// StopSaveBulkR2P.
        /// </summary>
        public Common.Message.MerchantMessages.SendR2PRes SendR2P(Common.Message.MerchantMessages.SendR2PReq request)
        {
            return Post<Common.Message.MerchantMessages.SendR2PRes>(Services.Merchant, MerchantServiceActions.SendR2P, request);
        }

        /// <summary>
        /// Stop calls return whatever the Cube replies, like the saves they pair with; nothing here
        /// waits for or checks the outcome of an earlier SaveBulk post.
        /// </summary>
        public Common.Message.MerchantMessages.StopSaveBulkMerchantRes StopSaveBulkMerchant(Common.Message.MerchantMessages.StopSaveBulkMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.StopSaveBulkMerchantRes>(Services.Merchant, MerchantServiceActions.StopSaveBulkMerchant, request);
        }

        public Common.Message.MerchantMessages.StopSaveBulkR2PRes StopSaveBulkR2P(Common.Message.MerchantMessages.StopSaveBulkR2PReq request)
        {
            return Post<Common.Message.MerchantMessages.StopSaveBulkR2PRes>(Services.Merchant, MerchantServiceActions.StopSaveBulkR2P, request);
        }

        public Common.Message.MerchantMessages.StopSaveBulkRefundRes StopSaveBulkRefund(Common.Message.MerchantMessages.StopSaveBulkRefundReq request)
        {
            return Post<Common.Message.MerchantMessages.StopSaveBulkRefundRes>(Services.Merchant, MerchantServiceActions.StopSaveBulkRefund, request);
        }

        /// <summary>
        /// Another SysPrefrencesMessages pair posted under the Merchant service; the action
        /// constant is UnRegisterMobile.
        /// </summary>
        public Common.Message.SysPrefrencesMessages.UnregisterMobileRes UnRegisterMobile(Common.Message.SysPrefrencesMessages.UnregisterMobileReq request)
        {
            return Post<Common.Message.SysPrefrencesMessages.UnregisterMobileRes>(Services.Merchant, MerchantServiceActions.UnRegisterMobile, request);
        }

        /// <summary>
        /// Validation is its own post: calling it does not itself run SaveBulkMerchant, and
        /// SaveBulkMerchant does not call it first.
        /// </summary>
        public Common.Message.MerchantMessages.ValidateBulkMerchantRes ValidateBulkMerchant(Common.Message.MerchantMessages.ValidateBulkMerchantReq request)
        {
            return Post<Common.Message.MerchantMessages.ValidateBulkMerchantRes>(Services.Merchant, MerchantServiceActions.ValidateBulkMerchant, request);
        }

        public Common.Message.MerchantMessages.ValidateBulkR2PRes ValidateBulkR2P(Common.Message.MerchantMessages.ValidateBulkR2PReq request)
        {
            return Post<Common.Message.MerchantMessages.ValidateBulkR2PRes>(Services.Merchant, MerchantServiceActions.ValidateBulkR2P, request);
        }

        public Common.Message.MerchantMessages.ValidateBulkRefundRes ValidateBulkRefund(Common.Message.MerchantMessages.ValidateBulkRefundReq request)
        {
            return Post<Common.Message.MerchantMessages.ValidateBulkRefundRes>(Services.Merchant, MerchantServiceActions.ValidateBulkRefund, request);
        }

        /// <summary>
        /// Checks one merchant id under ValidateMerchantId; GetNewMerchantId is the separate call
        /// that asks for a fresh one.
        /// </summary>
        public Common.Message.MerchantMessages.ValidateMerchantIdRes ValidateMerchantId(Common.Message.MerchantMessages.ValidateMerchantIdReq request)
        {
            return Post<Common.Message.MerchantMessages.ValidateMerchantIdRes>(Services.Merchant, MerchantServiceActions.ValidateMerchantId, request);
        }

        /// <summary>
        /// Posts under the mVisaAccount action, apart from MVisaBinMerchant's action and message
        /// types.
        /// </summary>
        public Common.Message.MerchantMessages.mVisaAccountRes mVisaAccount(Common.Message.MerchantMessages.mVisaAccountReq request)
        {
            return Post<Common.Message.MerchantMessages.mVisaAccountRes>(Services.Merchant, MerchantServiceActions.mVisaAccount, request);
        }
    }
}
