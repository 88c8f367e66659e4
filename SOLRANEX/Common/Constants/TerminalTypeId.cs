namespace Common.Constants
{
    /// <summary>
    /// Terminal types (Terminal.TerminalTypeId) of PC and kiosk terminals, which card gateways treat as POS (card present)
    /// though they send web-like requests; numbered after TerminalTypes.
    /// </summary>
    public enum TerminalTypeId
    {
        /// <summary>
        /// 114 and 115 follow TML (113), the last value of TerminalTypes.
        /// </summary>
        Pc = 114,
        Kiosk = 115
    }
}
