/*
 * Maps a terminal row: its ids, bank, type and template, software update schedule, status and
 * deletion flags, switches for card, Tahweel, mVisa, pay-on-delivery and other channels, wallet
 * and mVisa accounts, and the merchants linked to it. Every property is virtual and can be set
 * without any checks. Any rule that ties fields together, such as an update window or which
 * channel flag goes with which account id, must be kept by the code that fills the object.
 * Nullable members are columns that may be empty.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class Terminal
    {
        public virtual int NodeId { get; set; }
        /// <summary>
        /// TerminalId is a decimal and NodeId is an int, so the two keys cannot be swapped in
        /// comparisons.
        /// </summary>
        public virtual decimal TerminalId { get; set; }
        public virtual string Name { get; set; }
        public virtual long? BankId { get; set; }
        public virtual int? TerminalTypeId { get; set; }
        public virtual int? TerminalTemplateId { get; set; }
        public virtual int? ConfigurationProfile_Id { get; set; }
        public virtual long? ApplicationVersionId { get; set; }
        public virtual bool IsUpdated { get; set; }
        public virtual DateTime? LastUpdate { get; set; }
        /// <summary>
        /// IsUpdateNow is a nullable bool with three states. A test such as IsUpdateNow == true
        /// treats null as false.
        /// </summary>
        public virtual bool? IsUpdateNow { get; set; }
        public virtual DateTime? UpdateStartDate { get; set; }
        /// <summary>
        /// UpdateTimeFrom and UpdateTimeTo are nullable TimeSpans. A lifted comparison with either
        /// one null gives false, so a window check with a missing bound never passes.
        /// </summary>
        public virtual TimeSpan? UpdateTimeFrom { get; set; }
        public virtual TimeSpan? UpdateTimeTo { get; set; }
        public virtual int Status { get; set; }
        public virtual string TerminalEmail { get; set; }
        public virtual long? WalletAccountId { get; set; }
        public virtual DateTime? DeployDate { get; set; }
        public virtual string WT_Domain { get; set; }
        public virtual string WT_PublicKey { get; set; }
        public virtual int? WT_HostRefId { get; set; }
        /// <summary>
        /// IsDeleted is a flag on the row, so deleted terminals can still be read into this class.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
        public virtual int? DigQRNodeId { get; set; }
        public virtual bool IsCard { get; set; }
        public virtual bool IsTahweel { get; set; }
        public virtual bool IsMVisa { get; set; }
        public virtual bool IsPayOnDelivery { get; set; }
        public virtual long? mVisaAccountId { get; set; }
        public virtual bool SuspendmVisa { get; set; }
        public virtual bool SuspendTahweel { get; set; }
        public virtual string AcquirerTerminalId { get; set; }
        public virtual string Token { get; set; }
        public virtual string SID { get; set; }
        public virtual bool AllowRefund { get; set; }
        public virtual string Lang { get; set; }
        public virtual double? Lat { get; set; }
        public virtual bool IsDefaultTerminal { get; set; }
        public virtual long? BulkTerminalMasterId { get; set; }
        public virtual bool YallaPay { get; set; }
        public virtual int? TerminalGroup { get; set; }
        public virtual bool EnableMoto { get; set; }

        /// <summary>The merchants the terminal serves (the primary one first), where a screen loaded them.</summary>
        public virtual System.Collections.Generic.List<TerminalMerchant> TerminalMerchants { get; set; }
    }
}
