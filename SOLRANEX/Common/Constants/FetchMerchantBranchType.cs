namespace Common.Constants
{
    /// <summary>
    /// How FetchMerchantBranch finds the branch (FetchMerchantBranchReq.FetchType).
    /// </summary>
    public enum FetchMerchantBranchType
    {
        /// <summary>
        /// Starts at 1, so an unset FetchType of 0 matches no lookup kind.
        /// </summary>
        ById = 1,
        ByCode = 2,
        ByName = 3,
        Basic = 4,
        Branch = 5
    }
}
