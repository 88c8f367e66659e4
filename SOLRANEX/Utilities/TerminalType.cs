namespace SOLRANEX.Utilities
{
    /// <summary>
    /// The terminal types (TerminalType.Id) by name, as Common.DbPropertyLayer.TerminalType names them.
    /// </summary>
    public enum TerminalType
    {
        /// <summary>
        /// Each value is taken from Common.DbPropertyLayer.TerminalType, so the ids stay in step. A
        /// cast between the two enums keeps the number.
        /// </summary>
        POS = Common.DbPropertyLayer.TerminalType.POS,
        MPOS = Common.DbPropertyLayer.TerminalType.MPOS,
        Ecommerce = Common.DbPropertyLayer.TerminalType.Ecommerce,
        QR = Common.DbPropertyLayer.TerminalType.QR,
        Posintegrated = Common.DbPropertyLayer.TerminalType.Posintegrated,
        VPOSCardPresent = Common.DbPropertyLayer.TerminalType.VPOSCardPresent,
        VPOSCardNotPresent = Common.DbPropertyLayer.TerminalType.VPOSCardNotPresent,
        PayLink = Common.DbPropertyLayer.TerminalType.PayLink
    }
}
