namespace Common.Constants
{
    /// <summary>
    /// Processing codes: ISO 8583 field 3 as sent (strings) and the tahweel processing
    /// codes stored with wallet transactions (ints, see TransactionTypeUtility.GetProcessingCode).
    /// </summary>
    public static class ProcessingCodeConstants
    {
        /// <summary>
        /// Six digits, two each: the transaction type, then the from-account type, then the
        /// to-account type. For example, 200100 is a refund (20) from account type 01 to type 00.
        /// The codes are kept as strings to keep their leading zeros.
        /// </summary>
        public const string PC000000 = "000000";
        public const string PC002000 = "002000";
        public const string PC020000 = "020000";
        public const string PC200000 = "200000";
        public const string PC200100 = "200100";
        public const string PC200200 = "200200";
        public const string PC200300 = "200300";
        public const string PC220000 = "220000";
        public const string PC300000 = "300000";
        public const string PC970000 = "970000";
        /// <summary>Balance inquiry (first two digits of the processing code).</summary>
        public const string BalanceInquiry = "31";

        /// <summary>Processing codes of the EBS host's messages (by operation).</summary>
        public const string Purchase = PC000000;
        public const string CashOut = "010000";
        public const string Void = PC020000;
        public const string PurchaseWithCashBack = "090000";
        /// <summary>
        /// Same code, 200000, that MiGSConstants sends for a refund.
        /// </summary>
        public const string Refund = PC200000;
        public const string MoneyDeposit = "210000";
        public const string BillInquiry = "370000";
        public const string MiniStatement = "380000";
        public const string AccountTransfer = "400000";
        public const string CardTransfer = "400020";
        public const string CardLessTransfer = "480000";
        public const string CardLessReceive = "490000";
        public const string BillPayment = "500000";
        public const string PinChange = "900000";
        /// <summary>Network management (0800): echo test and working key exchange.</summary>
        public const string Echo = "990000";
        /// <summary>
        /// WorkingKey equals Batch (920000); only the MTI, 0800 or 0500, separates the two.
        /// </summary>
        public const string WorkingKey = "920000";
        /// <summary>Settlement (0500): batch totals, and totals after a batch upload.</summary>
        public const string Batch = "920000";
        public const string BatchAfterUpload = "960000";

        /// <summary>Meeza digital receive (P).</summary>
        public const int PC0 = 0;
        /// <summary>Cash out.</summary>
        public const int PC1 = 1;
        /// <summary>Cash in.</summary>
        public const int PC2 = 2;
        /// <summary>Meeza digital send.</summary>
        public const int PC3 = 3;
        /// <summary>Meeza digital receive (M).</summary>
        public const int PC4 = 4;
        /// <summary>Deposit send.</summary>
        public const int PC5 = 5;
        /// <summary>Deposit receive.</summary>
        public const int PC6 = 6;
        /// <summary>Meeza digital refund.</summary>
        public const int PC7 = 7;
        /// <summary>Meeza digital refund (M).</summary>
        public const int PC8 = 8;
        /// <summary>M2M refund receive.</summary>
        public const int PC9 = 9;
        /// <summary>
        /// Numbers 10 to 12 are not defined; these ints are their own numbering, unrelated to the
        /// six-digit strings above.
        /// </summary>
        public const int PC13 = 13;
        public const int PC14 = 14;
        public const int PC15 = 15;
    }
}
