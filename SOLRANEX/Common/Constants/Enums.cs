namespace Common.Constants
{
    /// <summary>
    /// Lookups the settlement calculations compare transaction type and channel ids with (TransactionType lookup rows).
    /// </summary>
    public static class Enums
    {
        /// <summary>Transaction type ids (TransactionTypeId); the ids follow TransactionTypeLookup.</summary>
        public enum TransactionTypeEnum
        {
            /// <summary>
            /// Ids jump from 4 to 11, 41 and 42; they equal lookup rows, so never renumber them.
            /// </summary>
            Sale = 1,
            Refund = 2,
            VoidSale = 3,
            VoidRefund = 4,
            TReversal = 11,
            NPSRefund = 41,
            ReverseRefund = 42
        }

        /// <summary>Channel of a transaction type (TransactionChannel); 2 is the wallet channel.</summary>
        public enum TransactionChannelEnum
        {
            VisaMaster = 1,
            Tahweel = 2,
            mVisa = 3,
            /// <summary>
            /// VisaMasterOrAMEX is its own channel 4, not a bit-flag union of other members.
            /// </summary>
            VisaMasterOrAMEX = 4
        }

        /// <summary>Who a fee is charged for (Fees.TypeId).</summary>
        public enum AcquisitionProcessorEnum
        {
            Acquirer = 1,
            Processor = 2
        }

        /// <summary>The audited operation types (the same numbers as AdvancedAuditing.Models.AuditingOperationTypes): ISS an issuing/saving operation, DTL a details view.</summary>
        public enum OperationType
        {
            /// <summary>
            /// None is -1, outside the audited types; a default 0 names no member.
            /// </summary>
            None = -1,
            DTL = 1,
            ISS = 3
        }
    }

}
