namespace Common.Constants
{
    /// <summary>
    /// Terminal types (Terminal.TerminalTypeId) the Cube's wallet operations check; values are those of SOLRANEX.Utilities.Enums.TerminalTypes.
    /// </summary>
    public enum TerminalTypesEnum
    {
        /// <summary>
        /// This must stay 106, equal to TerminalTypes.DigitalQR.
        /// </summary>
        DigiQR = 106
    }
}
