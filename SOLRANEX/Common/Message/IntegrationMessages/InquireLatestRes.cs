namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Latest PayMob transaction of a merchant.
    /// </summary>
    public class InquireLatestRes : TransactionInquiryRes
    {
    }
}
