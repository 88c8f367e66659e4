/*
 * Holds the fields one receipt prints as a single flat row, with no linked entities, so nothing
 * here loads the merchant or terminal separately.
 */
using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A transaction as its receipt shows it: the transaction with its merchant, terminal and currency (Amount, FeeAmount
    /// and TipAmount in piasters).
    /// </summary>
    public class TransactionReceipt
    {
        public virtual long Id { get; set; }

        public virtual long? BankId { get; set; }

        public virtual int? MerchantRefId { get; set; }

        public virtual long? MerchantBranchId { get; set; }

        public virtual int? TerminalNodeId { get; set; }

        public virtual int TxnTypeId { get; set; }

        public virtual string TransactionType { get; set; }

        public virtual int TransactionChannel { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual string MerchantAddress { get; set; }

        public virtual string MerchantCity { get; set; }

        public virtual decimal? MerchantId { get; set; }

        /// <summary>
        /// MonoLogo is a raw byte array that this class neither decodes nor checks, so null or
        /// empty arrays pass through unchanged.
        /// </summary>
        public virtual byte[] MonoLogo { get; set; }

        public virtual string TerminalName { get; set; }

        public virtual decimal TerminalId { get; set; }

        public virtual int? BatchNo { get; set; }

        public virtual string ReceiptNo { get; set; }

        public virtual string RRN { get; set; }

        public virtual string MerchRefTxn { get; set; }

        public virtual int? ResponseCode { get; set; }

        public virtual string AuthCode { get; set; }

        public virtual string CardNo { get; set; }

        public virtual string CardHolderName { get; set; }

        public virtual string Currency { get; set; }

        public virtual decimal Amount { get; set; }

        /// <summary>
        /// FeeAmount and TipAmount are nullable, but Amount is not. In C#, Amount + TipAmount is
        /// null whenever TipAmount is null, so 1500 + null gives null, not 1500. Totals need ?? 0
        /// or a null check.
        /// </summary>
        public virtual decimal? FeeAmount { get; set; }

        public virtual decimal? TipAmount { get; set; }

        public virtual DateTime Date { get; set; }

        public virtual string TransactionMethod { get; set; }

        /// <summary>
        /// Both PIN flags are nullable bools, so null is a third state apart from true and false,
        /// and == true treats it as false.
        /// </summary>
        public virtual bool? IsOnlinePinValid { get; set; }

        public virtual bool? IsOfflinePinValid { get; set; }

        /// <summary>
        /// Signature, like MonoLogo, is kept as raw bytes with no checks.
        /// </summary>
        public virtual byte[] Signature { get; set; }

        public virtual string ExtraInformation { get; set; }

        public virtual string InstallCampaign { get; set; }

        public virtual bool HasToken { get; set; }
    }
}
