namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// The authentication part of the MPGS INITIATE_AUTHENTICATION / AUTHENTICATE_PAYER requests.
    /// </summary>
    public class Authentication
    {
    }
}
