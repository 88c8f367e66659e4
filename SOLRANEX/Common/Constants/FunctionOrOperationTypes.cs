namespace Common.Constants
{
    /// <summary>
    /// The module of an approval pipeline as named in reports; the values of OperationTypes.
    /// </summary>
    public enum FunctionOrOperationTypes
    {
        /// <summary>
        /// Cast from OperationTypes, so the report names follow that enum's numbers.
        /// </summary>
        Merchant_Management = (int)OperationTypes.Merchant,
        User_Management = (int)OperationTypes.User,
        Transaction_Management = (int)OperationTypes.Transaction
    }
}
