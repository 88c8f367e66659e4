namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Latest PayMob transaction of a merchant.
    /// </summary>
    public class InquireLatestReq : PayMobRequestBase
    {
        /// <summary>
        /// The snake_case name is the JSON key as written, so renaming the property changes it.
        /// </summary>
        public string merchant_id { get; set; }
    }
}
