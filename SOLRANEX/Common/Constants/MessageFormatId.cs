namespace Common.Constants
{
    /// <summary>
    /// Message formats of the card hosts a merchant gets an account on (BankHost.CommunicationMessageFormatId); the values of MessageFormat.
    /// </summary>
    public enum MessageFormatId
    {
        /// <summary>
        /// Values come from MessageFormat, so change them there, not here.
        /// </summary>
        MiGS = MessageFormat.MiGS,
        MPGS = MessageFormat.MPGS,
        CyberSource = MessageFormat.CyberSource
    }
}
