/*
 * Maps one payment transaction record: amount and currency, card and cardholder data, the host
 * response, terminal and merchant links, foreign-currency and invoice details, and refund
 * tracking. Most columns are nullable. ID, TerminalId, TerminalTypeId, TxnTypeId, Reported,
 * TotalAmountRefunded, IsRefunded and IsRefund always hold a value.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class Transaction
    {
        public Transaction()
        {

        }

        public virtual long ID { get; set; }

        public virtual string EncryptedTrach2 { get; set; }

        public virtual DateTime? Date { get; set; }

        public virtual decimal? Amount { get; set; }

        public virtual short? CVV2 { get; set; }

        public virtual int? AcquirerId { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual string Mobile { get; set; }

        public virtual string CardNo { get; set; }

        public virtual string Email { get; set; }

        public virtual byte[] Signature { get; set; }

        public virtual string PosConditionCode { get; set; }

        public virtual int? BatchNo { get; set; }

        public virtual bool? IsOfflinePinValid { get; set; }

        public virtual bool? IsOnlinePinValid { get; set; }

        public virtual string Iso { get; set; }

        public virtual int? MerchantRefId { get; set; }

        public virtual int? ResponseCode { get; set; }

        public virtual string AuthCode { get; set; }

        /// <summary>
        /// Held as a decimal, so any leading zeros in its source text are lost.
        /// </summary>
        public virtual decimal? RRN { get; set; }

        public virtual DateTime? HostDate { get; set; }

        /// <summary>
        /// Non-nullable, so an unset row holds 0 rather than null, unlike the nullable
        /// TerminalNodeId.
        /// </summary>
        public virtual decimal TerminalId { get; set; }

        public virtual int? TerminalNodeId { get; set; }

        public virtual short? CurrencyId { get; set; }

        public virtual int? TransactionMethodId { get; set; }

        public virtual int? HostRefId { get; set; }

        public virtual decimal? MerchantId { get; set; }

        public virtual string CardHolderName { get; set; }

        public virtual string ApplicationId { get; set; }

        public virtual string ApplicationName { get; set; }

        public virtual string ApplicationLabel { get; set; }

        public virtual double? Lat { get; set; }

        public virtual double? Lng { get; set; }

        public virtual int? SettlementId { get; set; }

        public virtual string STAN { get; set; }

        public virtual string URN { get; set; }

        public virtual string ExternalReceiptNo { get; set; }

        public virtual string ReceiptToken { get; set; }

        public virtual int Reported { get; set; }

        public virtual string InstallCampaign { get; set; }

        public virtual long? DCCTxnId { get; set; }

        public virtual string ForeignCurrency { get; set; }

        public virtual string ForeignAmount { get; set; }

        /// <summary>
        /// The foreign amount and exchange rate are strings, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        public virtual string ExchangeRate { get; set; }

        public virtual int TerminalTypeId { get; set; }

        /// <summary>
        /// IsRefunded, IsRefund and TotalAmountRefunded are separate values; nothing here keeps
        /// them consistent.
        /// </summary>
        public virtual bool IsRefunded { get; set; }

        public virtual decimal? FeeAmount { get; set; }

        public virtual decimal? TipAmount { get; set; }

        public virtual string OrderId { get; set; }

        public virtual string InvoiceNumber { get; set; }

        public virtual string InvoiceReference1 { get; set; }

        public virtual string InvoiceReference2 { get; set; }

        public virtual string InvoiceReference3 { get; set; }

        public virtual string ExtraInformation { get; set; }

        public virtual string TahweelSchemeName { get; set; }

        /// <summary>
        /// A nullable long, the same type as ID, so it can hold another row's ID.
        /// </summary>
        public virtual long? OriginalTxnId { get; set; }

        public virtual decimal TotalAmountRefunded { get; set; }

        public virtual int TxnTypeId { get; set; }

        public virtual bool IsRefund { get; set; }

        public virtual int? AggregatorId { get; set; }

        public virtual bool? IsCaptured { get; set; }

        public virtual long? MerchantBranchId { get; set; }

        /// <summary>
        /// MemberwiseClone copies every backing field. Value types and immutable strings act as
        /// independent copies, but Signature's array stays the same instance, so changing its bytes
        /// on the copy changes the source. The result is typed object and must be cast back to
        /// Transaction.
        /// </summary>
        public object Shallowcopy()
        {
            return this.MemberwiseClone();
        }
    }
}
