namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// The merchant's EPG account sent with every EPG request.
    /// </summary>
    public class EPGCredentials
    {
        /// <summary>
        /// Every EPG operation derives from this, so these three fields go in each request body.
        /// </summary>
        public string Customer { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
