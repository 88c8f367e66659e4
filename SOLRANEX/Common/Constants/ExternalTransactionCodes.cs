namespace Common.Constants
{
    /// <summary>
    /// Transaction codes sent to external (bank) hosts in SharedReq.TranCode.
    /// </summary>
    public enum ExternalTransactionCodes
    {
        /// <summary>
        /// The explicit value 1 keeps the code sent independent of member order.
        /// </summary>
        BankNotification = 1
    }
}
