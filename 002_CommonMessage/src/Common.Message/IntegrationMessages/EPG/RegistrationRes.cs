namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a Registration request.
    /// </summary>
    public class RegistrationRes
    {
        public EPGTransaction Transaction { get; set; }
    }
}
