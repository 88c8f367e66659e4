// The Cube's Bank operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Bank service (POST {CubeServerUrl}/Bank/{Action}).</summary>
    public partial class BankManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Created once when the type initializes. Post is static, so the shared instance only
        /// gives callers one access point, and the calls here keep no state between them.
        /// </summary>
        private static readonly BankManagementHelper instance = new BankManagementHelper();

        public static BankManagementHelper Instance => instance;

        /// <summary>
        /// Posts to Bank/Search. The request goes out as the caller filled it, apart from the
        /// identity fields Post stamps when it is a RequestBase.
        /// </summary>
        public Common.Message.BankMessages.SearchBankRes DoBankSearch(Common.Message.BankMessages.SearchBankReq request)
        {
            return Post<Common.Message.BankMessages.SearchBankRes>(Services.Bank, BankServiceActions.Search, request);
        }

        /// <summary>
        /// Installment BIN records are served by the Bank service rather than a service of their
        /// own; this call posts to Bank/DeleteInstallmentBin.
        /// </summary>
        public Common.Message.InstallmentBinMessages.DeleteInstallmentBinRes DoDeleteInstallmentBin(Common.Message.InstallmentBinMessages.DeleteInstallmentBinReq request)
        {
            return Post<Common.Message.InstallmentBinMessages.DeleteInstallmentBinRes>(Services.Bank, BankServiceActions.DeleteInstallmentBin, request);
        }

        /// <summary>
        /// The request type comes from TransactionRouteMessages but the response type from
        /// BankMessages. Transaction routes, too, go through the Bank service, here
        /// Bank/DeleteTransactionRoute.
        /// </summary>
        public Common.Message.BankMessages.DeleteTransactionRouteRes DoDeleteRoute(Common.Message.TransactionRouteMessages.DeleteTransactionRouteReq request)
        {
            return Post<Common.Message.BankMessages.DeleteTransactionRouteRes>(Services.Bank, BankServiceActions.DeleteTransactionRoute, request);
        }

        /// <summary>
        /// Posts to Bank/SearchInstallmentBin. As with every method here, a non-200 answer comes
        /// back as this response with its Errors only if the type derives ResponseBase and errors
        /// were sent; otherwise CubeServerException is thrown.
        /// </summary>
        public Common.Message.InstallmentBinMessages.SearchInstallmentBinRes DoInstallmentBinSearch(Common.Message.InstallmentBinMessages.SearchInstallmentBinReq request)
        {
            return Post<Common.Message.InstallmentBinMessages.SearchInstallmentBinRes>(Services.Bank, BankServiceActions.SearchInstallmentBin, request);
        }

        /// <summary>
        /// Posts to Bank/SearchTransactionRoute, with the same split of request and response
        /// namespaces as DoDeleteRoute.
        /// </summary>
        public Common.Message.BankMessages.SearchTransactionRouteRes DoRouteSearch(Common.Message.TransactionRouteMessages.SearchTransactionRouteReq request)
        {
            return Post<Common.Message.BankMessages.SearchTransactionRouteRes>(Services.Bank, BankServiceActions.SearchTransactionRoute, request);
        }

        /// <summary>
        /// The action is Save, so the path is Bank/Save. The method name and the action name differ
        /// here, as they do in GetAllBanks and GetBank.
        /// </summary>
        public Common.Message.BankMessages.SaveBankRes DoSaveBank(Common.Message.BankMessages.SaveBankReq request)
        {
            return Post<Common.Message.BankMessages.SaveBankRes>(Services.Bank, BankServiceActions.Save, request);
        }

        /// <summary>
        /// Posts to Bank/SaveInstallmentBin. A dispatcher failure without Errors surfaces as
        /// CubeServerException carrying Service "Bank" and Action "SaveInstallmentBin".
        /// </summary>
        public Common.Message.InstallmentBinMessages.SaveInstallmentBinRes DoSaveInstallmentBin(Common.Message.InstallmentBinMessages.SaveInstallmentBinReq request)
        {
            return Post<Common.Message.InstallmentBinMessages.SaveInstallmentBinRes>(Services.Bank, BankServiceActions.SaveInstallmentBin, request);
        }

        /// <summary>
        /// Posts to Bank/SaveTransactionRoute, again with a TransactionRouteMessages request
        /// answered by a BankMessages response.
        /// </summary>
        public Common.Message.BankMessages.SaveTransactionRouteRes DoSaveRoute(Common.Message.TransactionRouteMessages.SaveTransactionRouteReq request)
        {
            return Post<Common.Message.BankMessages.SaveTransactionRouteRes>(Services.Bank, BankServiceActions.SaveTransactionRoute, request);
        }

        /// <summary>
        /// The group and category-code operations use GroupCategoryCodeMessages types, but they all
        /// post to the Bank service, here Bank/FetchBankGroups.
        /// </summary>
        public Common.Message.GroupCategoryCodeMessages.FetchBankGroupsRes FetchBankGroups(Common.Message.GroupCategoryCodeMessages.FetchBankGroupsReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.FetchBankGroupsRes>(Services.Bank, BankServiceActions.FetchBankGroups, request);
        }

        /// <summary>
        /// Posts to Bank/FetchBankMDRTemplate; SaveBankMDRTemplate and SearchBankMDRTemplate post
        /// to the matching Bank actions.
        /// </summary>
        public Common.Message.BankMessages.FetchBankMDRTemplateRes FetchBankMDRTemplate(Common.Message.BankMessages.FetchBankMDRTemplateReq request)
        {
            return Post<Common.Message.BankMessages.FetchBankMDRTemplateRes>(Services.Bank, BankServiceActions.FetchBankMDRTemplate, request);
        }

        /// <summary>
        /// Posts to Bank/FetchEmailTemplate, with request and response both taken from
        /// BankMessages.
        /// </summary>
        public Common.Message.BankMessages.FetchEmailTemplateRes FetchEmailTemplate(Common.Message.BankMessages.FetchEmailTemplateReq request)
        {
            return Post<Common.Message.BankMessages.FetchEmailTemplateRes>(Services.Bank, BankServiceActions.FetchEmailTemplate, request);
        }

        /// <summary>
        /// Posts to Bank/FetchGroupAccounts; SaveGroupAccounts posts the matching save.
        /// </summary>
        public Common.Message.GroupCategoryCodeMessages.FetchGroupAccountsRes FetchGroupAccounts(Common.Message.GroupCategoryCodeMessages.FetchGroupAccountsReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.FetchGroupAccountsRes>(Services.Bank, BankServiceActions.FetchGroupAccounts, request);
        }

        /// <summary>
        /// Posts to Bank/FetchGroupCodes; SaveGroupCodes posts the matching save.
        /// </summary>
        public Common.Message.GroupCategoryCodeMessages.FetchGroupCodesRes FetchGroupCodes(Common.Message.GroupCategoryCodeMessages.FetchGroupCodesReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.FetchGroupCodesRes>(Services.Bank, BankServiceActions.FetchGroupCodes, request);
        }

        /// <summary>
        /// Posts to Bank/FetchGroupData. A 200 body is deserialized with Newtonsoft's default
        /// settings, so fields the dispatcher adds are ignored and fields it omits keep their
        /// defaults.
        /// </summary>
        public Common.Message.GroupCategoryCodeMessages.FetchGroupDataRes FetchGroupData(Common.Message.GroupCategoryCodeMessages.FetchGroupDataReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.FetchGroupDataRes>(Services.Bank, BankServiceActions.FetchGroupData, request);
        }

        /// <summary>
        /// The action is FetchAll, so the path is Bank/FetchAll.
        /// </summary>
        public Common.Message.BankMessages.FetchAllBankRes GetAllBanks(Common.Message.BankMessages.FetchAllBankReq request)
        {
            return Post<Common.Message.BankMessages.FetchAllBankRes>(Services.Bank, BankServiceActions.FetchAll, request);
        }

        /// <summary>
        /// The action is Fetch, so the path is Bank/Fetch.
        /// </summary>
        public Common.Message.BankMessages.FetchBankRes GetBank(Common.Message.BankMessages.FetchBankReq request)
        {
            return Post<Common.Message.BankMessages.FetchBankRes>(Services.Bank, BankServiceActions.Fetch, request);
        }

        public Common.Message.InstallmentBinMessages.FetchInstallmentBinRes GetInstallmentBin(Common.Message.InstallmentBinMessages.FetchInstallmentBinReq request)
        {
            return Post<Common.Message.InstallmentBinMessages.FetchInstallmentBinRes>(Services.Bank, BankServiceActions.FetchInstallmentBin, request);
        }

        /// <summary>
        /// Posts to Bank/FetchTransactionRoute. FetchTransactionRouteReq comes from
        /// TransactionRouteMessages, while the response comes from BankMessages.
        /// </summary>
        public Common.Message.BankMessages.FetchTransactionRouteRes GetRoute(Common.Message.TransactionRouteMessages.FetchTransactionRouteReq request)
        {
            return Post<Common.Message.BankMessages.FetchTransactionRouteRes>(Services.Bank, BankServiceActions.FetchTransactionRoute, request);
        }

        /// <summary>
        /// Takes the general SaveGroupReq/SaveGroupRes pair but posts to the action SaveBankGroup,
        /// so the path is Bank/SaveBankGroup.
        /// </summary>
        public Common.Message.GroupCategoryCodeMessages.SaveGroupRes SaveBankGroup(Common.Message.GroupCategoryCodeMessages.SaveGroupReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.SaveGroupRes>(Services.Bank, BankServiceActions.SaveBankGroup, request);
        }

        public Common.Message.BankMessages.SaveBankMDRTemplateRes SaveBankMDRTemplate(Common.Message.BankMessages.SaveBankMDRTemplateReq request)
        {
            return Post<Common.Message.BankMessages.SaveBankMDRTemplateRes>(Services.Bank, BankServiceActions.SaveBankMDRTemplate, request);
        }

        public Common.Message.GroupCategoryCodeMessages.SaveGroupAccountsRes SaveGroupAccounts(Common.Message.GroupCategoryCodeMessages.SaveGroupAccountsReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.SaveGroupAccountsRes>(Services.Bank, BankServiceActions.SaveGroupAccounts, request);
        }

        public Common.Message.GroupCategoryCodeMessages.SaveGroupCodesRes SaveGroupCodes(Common.Message.GroupCategoryCodeMessages.SaveGroupCodesReq request)
        {
            return Post<Common.Message.GroupCategoryCodeMessages.SaveGroupCodesRes>(Services.Bank, BankServiceActions.SaveGroupCodes, request);
        }

        /// <summary>
        /// Posts to Bank/SearchBankMDRTemplate. As with every call here, a transport failure with
        /// no HTTP response, such as a refused connection, reaches the caller as WebException.
        /// </summary>
        public Common.Message.BankMessages.SearchBankMDRTemplateRes SearchBankMDRTemplate(Common.Message.BankMessages.SearchBankMDRTemplateReq request)
        {
            return Post<Common.Message.BankMessages.SearchBankMDRTemplateRes>(Services.Bank, BankServiceActions.SearchBankMDRTemplate, request);
        }
    }
}
