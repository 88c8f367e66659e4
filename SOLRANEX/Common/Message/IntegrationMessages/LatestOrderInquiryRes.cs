namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Latest PayMob order of a merchant.
    /// </summary>
    public class LatestOrderInquiryRes : OrderInquiryRes
    {
    }
}
