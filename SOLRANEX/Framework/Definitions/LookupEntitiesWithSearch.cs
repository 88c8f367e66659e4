/*
 * Selects which list the lookup-with-search procedure returns; the numeric value is what is passed
 * as @QueryIdentifier.
 */
namespace Framework.Definitions
{
    /// <summary>
    /// The lists the lookup-with-search procedure returns (its @QueryIdentifier), filtered by @SearchTxt.
    /// </summary>
    public enum LookupEntitiesWithSearch
    {
        /// <summary>
        /// The values are contiguous from 1 to 31, and changing a number changes which list the
        /// procedure returns for that name.
        /// </summary>
        AggregatedByBank = 1,
        AggregatedByBankCTMS = 2,
        AggregatorBankMerchant = 3,
        AggregatorMerchants = 4,
        AggregatorMerchantsWithParent = 5,
        AggregatorOnly = 6,
        BankAggregatorApproverTerminal = 7,
        BankHelpDeskTerminals = 8,
        BankMerchants = 9,
        BankMerchantUsersRequest = 10,
        BankOnly = 11,
        BankUnRegisteredMerchants = 12,
        BankUnRegisteredMerchantsAdmin = 13,
        Merchant = 14,
        /// <summary>
        /// MERCHANT and Merchants are aliases of 14. Enum.ToString on 14 may give any of the three
        /// names, so code shouldn't rely on the text of this value.
        /// </summary>
        MERCHANT = Merchant,
        Merchants = Merchant,
        MerchantListAggregatorMID = 15,
        MerchantListMID = 16,
        MerchantParent = 17,
        Merchants_AcquirerMerchantId = 18,
        Merchants_MerchantId = 19,
        Merchants_MerchantName = 20,
        Merchants_MerchantRefId = 21,
        Merchants_ParentId = 22,
        Merchants_SearchPatentId = 23,
        MerchantsWithoutAggregatorMerchants = 24,
        MerchantsWithoutAggregatorMerchantsWithoutSupervisor = 25,
        MerchantTerminal = 26,
        MerchantWithoutBranch = 27,
        TerminalsByBank = 28,
        TerminalsByMerchant = 29,
        TerminalsWithoutBranch = 30,
        TerminalWithMerchantRefId = 31
    }
}
