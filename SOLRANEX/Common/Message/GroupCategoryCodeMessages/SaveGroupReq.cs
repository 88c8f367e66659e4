/*
 * Sends a group's id, name, bank and two settlement day counts; SaveGroupRes answers with a single
 * Id.
 */
using Framework.Definitions.Transform;

namespace Common.Message.GroupCategoryCodeMessages
{
    public class SaveGroupReq : TransformRequestBase
    {
        public long GroupId { get; set; }
        public string GroupName { get; set; }
        public long BankId { get; set; }
        public int AutoSettlementDays { get; set; }
        public int QRSettlementDays { get; set; }
    }
}
