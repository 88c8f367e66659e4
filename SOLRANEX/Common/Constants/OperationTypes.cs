namespace Common.Constants
{
    /// <summary>
    /// The module of an approval pipeline (ApprovalPipeline.OperationType); the values of PipelineOperations.
    /// </summary>
    public enum OperationTypes
    {
        /// <summary>
        /// Merchant is 0, User 1 and Transaction 6, the PipelineOperations values.
        /// </summary>
        Merchant = (int)PipelineOperations.SaveMerchant,
        User = (int)PipelineOperations.RegisterUser,
        Transaction = (int)PipelineOperations.DebitCreditTransaction
    }
}
