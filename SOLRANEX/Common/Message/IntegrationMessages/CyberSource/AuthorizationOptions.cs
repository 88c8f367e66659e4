namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Authorization options of a payment.
    /// </summary>
    public class AuthorizationOptions
    {
        /// <summary>
        /// Nullable so that CyberSourceRequestBase.ToString omits an unset flag instead of sending
        /// false.
        /// </summary>
        public bool? partialAuthIndicator { get; set; }
        public bool? ignoreAvsResult { get; set; }
        public bool? ignoreCvResult { get; set; }
    }
}
