/*
 * Gives terminal type ids as int constants on TerminalType. Each one is cast from a TerminalTypes
 * member, and several alias names share one value. Because they are const, their values are
 * compiled into every assembly that reads them, so callers pick up a change in TerminalTypes only
 * after they are rebuilt.
 */
using Common.Constants;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The terminal types (TerminalType.Id) under the names the portal compares Terminal.TerminalTypeId with; the ids of
    /// Common.Constants.TerminalTypes.
    /// </summary>
    public partial class TerminalType
    {
        public const int POS = (int)TerminalTypes.POS;
        /// <summary>
        /// Pos, like Mpos and MobilePos below, is only a second name for the same value.
        /// </summary>
        public const int Pos = POS;
        public const int MPOS = (int)TerminalTypes.MPOS;
        public const int Mpos = MPOS;
        public const int MobilePos = MPOS;
        public const int Ecommerce = (int)TerminalTypes.ECOMM_TERMINAL;
        public const int WebTerminal = Ecommerce;
        public const int QR = (int)TerminalTypes.DigitalQR;
        public const int StaticQr = QR;
        public const int Posintegrated = (int)TerminalTypes.ECR;
        public const int VPOSCardPresent = (int)TerminalTypes.VPOS;
        public const int VirtualTerminal = VPOSCardPresent;
        /// <summary>
        /// PayLink, VirtualTerminal and VPOSCardPresent hold one value, so a test against any of
        /// them matches all three.
        /// </summary>
        public const int PayLink = VPOSCardPresent;
        public const int VPOSCardNotPresent = (int)TerminalTypes.MOTO;
    }
}
