namespace Common.Constants
{
    /// <summary>
    /// Processing codes: ISO 8583 field 3 as sent (strings) and the tahweel processing
    /// codes stored with wallet transactions (ints, see TransactionTypeUtility.GetProcessingCode).
    /// </summary>
    public static class ProcessingCodeConstants
    {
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
        public const int PC13 = 13;
        public const int PC14 = 14;
        public const int PC15 = 15;
    }
}
