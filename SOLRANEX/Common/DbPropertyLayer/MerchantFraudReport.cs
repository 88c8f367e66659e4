/*
 * One merchant row of a fraud report: its ref id, id and name.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantFraudReport
    {
        public virtual long MerchantRefId { get; set; }

        public virtual string MerchantId { get; set; }

        public virtual string MerchantName { get; set; }
    }
}
