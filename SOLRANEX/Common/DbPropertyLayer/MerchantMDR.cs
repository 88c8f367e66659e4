/*
 * Holds one MDR setting for a terminal type: its type, a value and flat amount, and minimum and
 * maximum limits, tied to a merchant settlement by an int id.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantMDR
    {
        public virtual int Id { get; set; }

        public virtual int MDRType { get; set; }

        public virtual decimal MDRValue { get; set; }

        public virtual decimal MDRFlat { get; set; }

        public virtual decimal MinMDRLimits { get; set; }

        public virtual decimal MaxMDRLimits { get; set; }

        public virtual int MerchantSettlement_Id { get; set; }

        public virtual int TerminalTypeId { get; set; }
    }
}
