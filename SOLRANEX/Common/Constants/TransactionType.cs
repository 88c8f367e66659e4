using System.ComponentModel;

namespace Common.Constants
{
    /// <summary>
    /// Kinds of card transaction a Cube request is (compared with Transaction.TxnTypeId and an adapter's TransactionTypeId);
    /// where a kind is a row of the transaction type lookup it has that row's id (see TransactionTypeLookup).
    /// </summary>
    public enum TransactionType
    {
        PURCHASE = 1,
        /// <summary>
        /// Sale, Refund and RefundTransaction alias 1 and 2, so ToString and GetName may return any
        /// of their names.
        /// </summary>
        Sale = PURCHASE,
        REFUND = 2,
        Refund = REFUND,
        RefundTransaction = REFUND,
        VOID_SALE = 3,
        /// <summary>
        /// These numbers are compared with the stored TxnTypeId, so none may be renumbered, and the
        /// gaps (4 to 10, 12 to 22) are kept.
        /// </summary>
        REV = 11,
        AUTHORIZATION = 23,
        SALE_COMPLETION_ONLINE = 24,
        REDEM = 37,

        /// <summary>
        /// The kinds from 101 up are also compared by number, so appending is the only change that
        /// leaves stored rows intact.
        /// </summary>
        PURCHASE_WITH_CASHBACK = 101,
        CASH_ADVANCE = 102,
        VOID_CASH_ADVANCE = 103,
        VERIFICATION = 104,
        BALANCE_ENQ = 105,
        INITIAL_PAY = 106,
        PREPAID_ACTIVATION = 107,
        PREPAID_RELOAD = 108,
        PREPAID_PARTIAL_REDEMPTION = 109,
        PREPAID_FULL_REDEMPTION = 110,
        PREPAID_BALANCE_ENQUIRY_REQUEST = 111,
        FAWRY = 112,
        DORRENO_QR = 113,

        /// <summary>A withdrawal from a merchant's AMS balance made by a user (the lookup's "Manual Withdrawal").</summary>
        [Description("Manual Withdrawal")]
        Withdrawal = 1000,
        /// <summary>Clearance of a merchant's AMS balance to zero (stored without RRN: its receipt shows the transaction id).</summary>
        [Description("Zero Clearance")]
        ZeroClearance = 1002,
        /// <summary>Clearance of the amount a withdrawal took from the AMS balance (stored without RRN, like ZeroClearance).</summary>
        [Description("Withdrawal Clearance")]
        WithdrawalClearance = 1003
    }
}
