/*
 * A bank's named group of category codes with two settlement-day counts, one for auto settlement
 * and one for QR.
 */
namespace Common.DbPropertyLayer
{
    public class GroupCategoryCode
    {
        public virtual long Id { get; set; }

        public virtual string GroupName { get; set; }

        public virtual long BankId { get; set; }

        public virtual int AutoSettlementDays { get; set; }

        public virtual int QRSettlementDays { get; set; }
    }
}
