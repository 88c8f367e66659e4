/*
 * Data holder for an mVisa account row: its account and merchant account ids, mVisa range and
 * sequence, bank, optional merchant and terminal links, and flags.
 */
namespace Common.DbPropertyLayer
{
    public class mVisaAccount
    {
        public virtual long Id { get; set; }
        public virtual string AccountId { get; set; }
        public virtual string MerchantAccountId { get; set; }
        public virtual bool IsMerchant { get; set; }
        public virtual int mVisaRange { get; set; }
        public virtual int mVisaSequence { get; set; }
        public virtual long BankId { get; set; }
        /// <summary>
        /// Nullable, like TerminalNodeId, so an account can carry no merchant reference or terminal
        /// node link.
        /// </summary>
        public virtual int? MerchantRefId { get; set; }
        public virtual int? TerminalNodeId { get; set; }
        public virtual bool IsTemp { get; set; }
    }
}
