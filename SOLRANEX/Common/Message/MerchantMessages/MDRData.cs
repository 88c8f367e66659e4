/*
 * Plain class for one MDR row, with no data contract attributes unlike the messages around it.
 */
namespace Common.Message.MerchantMessages
{
    public class MDRData
    {
        public int Id { get; set; }
        public decimal MDRFlat { get; set; }
        public decimal MDRValue { get; set; }
        public decimal MaxMDRLimits { get; set; }
        public decimal MinMDRLimits { get; set; }
        public int TerminalTypeId { get; set; }
    }
}
