/*
 * Describes one MDR template for a channel, linked to a bank MDR template id: which rule kinds it
 * switches on, the order of its rules as a string, and an installment flag.
 */
namespace Common.DbPropertyLayer
{
    public class MDRTemplate
    {
        public virtual long Id { get; set; }

        public virtual long BankMDRTemplateId { get; set; }

        public virtual int ChanelId { get; set; }

        public virtual bool IsBinRule { get; set; }

        public virtual bool IsSeasonalRule { get; set; }

        public virtual bool IsAmountRule { get; set; }

        public virtual bool IsMIDRule { get; set; }

        public virtual bool IsMCCRule { get; set; }

        public virtual string RuleOrder { get; set; }

        public virtual bool IsInstallment { get; set; }
    }
}
