/*
 * Returns a group's name, owning bank and two settlement day counts, the same fields SaveGroupReq
 * writes apart from the group id.
 */
using Framework.Definitions.Transform;

namespace Common.Message.GroupCategoryCodeMessages
{
    public class FetchGroupDataRes : TransformResponseBase
    {
        public string GroupName { get; set; }
        public long BankId { get; set; }
        public int AutoSettlementDays { get; set; }
        public int QRSettlementDays { get; set; }
    }
}
