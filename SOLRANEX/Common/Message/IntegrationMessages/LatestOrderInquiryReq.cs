namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Latest PayMob order of a merchant.
    /// </summary>
    public class LatestOrderInquiryReq : PayMobRequestBase
    {
        /// <summary>
        /// Snake-case name kept, as Newtonsoft by default uses the property name as the JSON key.
        /// </summary>
        public string merchant_id { get; set; }
    }
}
