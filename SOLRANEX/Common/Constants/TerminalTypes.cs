namespace Common.Constants
{
    /// <summary>
    /// Terminal types (TerminalType.Id). ECOMM_TERMINAL is 103, as the adapters and INVCHost compare TerminalTypeId with 103.
    /// </summary>
    public enum TerminalTypes
    {
        POS = 101,
        MPOS = 102,
        /// <summary>
        /// Keep this at 103, because the adapters and INVCHost compare TerminalTypeId with the
        /// literal.
        /// </summary>
        ECOMM_TERMINAL = 103,
        MiniPOS = 104,
        MOTO = 105,
        DigitalQR = 106,
        Mezanex_Digital = 107,
        POSBANK = 108,
        POSMerchant = 109,
        VPOS = 110,
        MPOSSmart = 111,
        ECR = 112,
        TML = 113
    }
}
