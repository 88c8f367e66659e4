namespace Common.Constants
{
    /// <summary>
    /// Terminal types a merchant's MDR is set for (MerchantMDR.TerminalTypeId); the values of TerminalTypes
    /// (web terminal = e-commerce, QR = digital QR, VPOS card not present = MOTO).
    /// </summary>
    public enum MerchantTerminalType
    {
        Pos = TerminalTypes.POS,
        Mpos = TerminalTypes.MPOS,
        /// <summary>
        /// Each member takes its number from TerminalTypes, so changing a number there changes it
        /// here too.
        /// </summary>
        WebTerminal = TerminalTypes.ECOMM_TERMINAL,
        QR = TerminalTypes.DigitalQR,
        VPOSCardPresent = TerminalTypes.VPOS,
        VPOSCardNotPresent = TerminalTypes.MOTO
    }
}
