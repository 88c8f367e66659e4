namespace Common.Constants
{
    /// <summary>
    /// The operation an approval-pipeline request runs when approved (ApprovalPipeline.OperationType, ApprovalModuleAccess.PipelineOperation).
    /// </summary>
    public enum PipelineOperations
    {
        /// <summary>
        /// SaveMerchant is 0, which is also the default of an unset value.
        /// </summary>
        SaveMerchant = 0,
        RegisterUser = 1,
        Create = 2,
        Update = 3,
        Delete = 4,
        Value = 5,
        DebitCreditTransaction = 6,
        Approve = 7
    }
}
