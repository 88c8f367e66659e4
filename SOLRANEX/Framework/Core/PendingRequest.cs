using System;

namespace Framework.Core
{
    /// <summary>
    /// A MoMo call-back request waiting for its status check, kept in MoMoPayCallBackManager.PendingRequests under the
    /// request's reference id; the check runs at RunTime.
    /// </summary>
    public class PendingRequest
    {
        /// <summary>
        /// The status check for this request is due at this time, not before it.
        /// </summary>
        public DateTime RunTime { get; set; }

        public int CallBackType { get; set; }

        public int CallBackStatus { get; set; }

        public int HostId { get; set; }

        /// <summary>
        /// These are nullable because a pending request need not be tied to a merchant, terminal or
        /// transaction, so readers must check HasValue.
        /// </summary>
        public int? MerchantRefId { get; set; }

        public long? TerminalNodeId { get; set; }

        public string MobileNumber { get; set; }

        public long? TransactionId { get; set; }

        public long? MasterTransactionId { get; set; }

        public string MerchantReference { get; set; }

        /// <summary>
        /// The fee, commission and discount amounts below may be absent. The transaction amount,
        /// balance and debt always hold a value.
        /// </summary>
        public long TransactionAmount { get; set; }

        public long? TransactionDeliveryAmount { get; set; }

        public long? TransactionLogisticFees { get; set; }

        public long? TransactionCommissionAmount { get; set; }

        public long? TransactionDiscountAmount { get; set; }

        public long MerchantBalance { get; set; }

        public long MerchantDebt { get; set; }

        public string MomoPayApiUser { get; set; }

        public string MomoPayApiPassword { get; set; }
    }
}
