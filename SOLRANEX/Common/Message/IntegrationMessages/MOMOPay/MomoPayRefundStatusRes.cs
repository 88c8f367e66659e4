/*
 * Refund status reported as a single Status string.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MomoPayRefundStatusRes : SharedRes
    {
        public string Status { get; set; }
    }
}
