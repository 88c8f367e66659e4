namespace Framework.Definitions.SMS
{
    /// <summary>
    /// Answer of the Vodafone SMS gateway.
    /// </summary>
    public class SubmitSMSResponse
    {
        /// <summary>
        /// VodafoneSMSManager compares this with MwServerConstants.SUCCESS, and any other value
        /// counts as failure.
        /// </summary>
        public string ResultStatus { get; set; }

        public string SMSStatus { get; set; }
    }
}
