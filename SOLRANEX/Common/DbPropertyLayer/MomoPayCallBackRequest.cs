/*
 * Amounts are whole numbers in long fields; the delivery, logistic fees, commission and discount
 * amounts are nullable and null when not set. The row also keeps the API user and password used,
 * the raw request and response strings, an IsProcessing flag and create and update times.
 */
using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A request sent to the MTN MoMo API whose result is checked later (by its reference IdGuid): the type of the call, its state and the amounts it moves.
    /// </summary>
    public class MomoPayCallBackRequest
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// A Guid, separate from the numeric Id; a new object holds the default Guid until
        /// assigned.
        /// </summary>
        public virtual Guid IdGuid { get; set; }

        /// <summary>
        /// CallBackType and CallBackStatus are plain longs, not enums, so any number can be stored
        /// in them.
        /// </summary>
        public virtual long CallBackType { get; set; }

        public virtual long CallBackStatus { get; set; }

        public virtual int? MerchantRefId { get; set; }

        public virtual long? TerminalNodeId { get; set; }

        public virtual string MobileNumber { get; set; }

        public virtual long? TransactionId { get; set; }

        public virtual long? MasterTransactionId { get; set; }

        public virtual int? HostRefId { get; set; }

        public virtual long TransactionAmount { get; set; }

        public virtual long? TransactionDeliveryAmount { get; set; }

        public virtual long? TransactionLogisticFees { get; set; }

        public virtual long? TransactionCommissionAmount { get; set; }

        public virtual long? TransactionDiscountAmount { get; set; }

        /// <summary>
        /// MerchantBalance and MerchantDebt are not nullable and read 0 when unset.
        /// </summary>
        public virtual long MerchantBalance { get; set; }

        public virtual long MerchantDebt { get; set; }

        public virtual string MerchantReference { get; set; }

        public virtual string MomoPayApiUser { get; set; }

        public virtual string MomoPayApiPassword { get; set; }

        public virtual string RequestStr { get; set; }

        public virtual string ResponseStr { get; set; }

        public virtual bool IsProcessing { get; set; }

        public virtual DateTime CreateDateTime { get; set; }

        /// <summary>
        /// Null until an update time is set.
        /// </summary>
        public virtual DateTime? UpdateDateTime { get; set; }
    }
}
