/*
 * Reports a transaction's state after a status query. It gives one general IsPaid flag,
 * per-channel paid flags for Tahweel, mVisa and MoMo Pay, and references from several systems. It
 * also holds payer details, the cap, already-paid and cancelled flags and a free-text Reason,
 * beside the inherited Message and Success.
 */
using System;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class CheckTxnStatusResponse : PayLinkResponseBase
    {
        [DataMember]
        public bool IsPaid { get; set; }
        [DataMember]
        public bool IsTahweelPaid { get; set; }

        [DataMember]
        public bool IsMVisaPaid { get; set; }

        [DataMember]
        public bool IsMoMoPayPaid { get; set; }

        [DataMember]
        public string ExternalTxnId { get; set; }
        /// <summary>
        /// CubeTxnId is long, SystemReference below is int and SystemTxnId is text, so these
        /// identifiers do not share one type.
        /// </summary>
        [DataMember]
        public long CubeTxnId { get; set; }

        [DataMember]
        public string PaidThrough { get; set; }

        [DataMember]
        public string Reference { get; set; }
        [DataMember]
        public string NetworkReference { get; set; }
        [DataMember]
        public string MerchantReference { get; set; }
        [DataMember]
        public string Payer { get; set; }

        [DataMember]
        public string PayerName { get; set; }

        /// <summary>
        /// Nullable, so a missing date serializes as nil rather than as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? Date { get; set; }

        [DataMember]
        public int SystemReference { get; set; }

        [DataMember]
        public string Scheme { get; set; }

        /// <summary>
        /// Holds the date as text, separate from the nullable Date above.
        /// </summary>
        [DataMember]
        public string TxnDate { get; set; }

        /// <summary>
        /// An int, unlike the text Amount of PayLinkRequestBase.
        /// </summary>
        [DataMember]
        public int AmountTrxn { get; set; }

        [DataMember]
        public string SystemTxnId { get; set; }

        [DataMember]
        public bool IsReachedMaxNumOfPayment { get; set; }
        [DataMember]
        public bool IsAlreadyPaid { get; set; }
        [DataMember]
        public bool IsCancelled { get; set; }
        [DataMember]
        public string Reason { get; set; }
    }
}
