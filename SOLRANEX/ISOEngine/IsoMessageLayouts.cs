using Common.Constants;
using static SOLRANEX.ISOEngine.IsoFieldTemplate;

namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// The message layouts of the hosts' formats: ISO 8583:1987 and ISO 8583:1993 field definitions,
    /// in ASCII or in binary (BCD) form, with each host's header and own fields.
    /// </summary>
    public static class IsoMessageLayouts
    {
        /// <summary>
        /// TPDU in front of the binary POS formats (ALVAVEX family).
        /// </summary>
        public const string Tpdu = "6000050000";

        public static IsoMessageLayout Create(MessageFormat format)
        {
            switch (format)
            {
                // ISO 8583:1987, ASCII, "POSV10" header (FD)
                case MessageFormat.Ascii:
                    return Iso1987(format, false, "POSV10");

                // ISO 8583:1993, ASCII (SYRINEX; the adapter puts the frame length in the header)
                case MessageFormat.SYRINEX:
                    return Iso1993(format, false, string.Empty).Set(22, LL(99));

                // binary (BCD) ISO 8583:1987 POS protocol with TPDU: ALVAVEX and the hosts speaking it
                case MessageFormat.Ascii93:
                case MessageFormat.ALVAVEX:
                case MessageFormat.Superfive:
                case MessageFormat.IsoCBAxis:
                case MessageFormat.MessageSpec:
                case MessageFormat.Base1:
                case MessageFormat.EFinance:
                case MessageFormat.Eichrom:
                    return BinaryPos(format);

                // NPS (Meeza): ISO 8583:1987 ASCII, 16-character terminal id, binary chip data
                case MessageFormat.NPS:
                    return Iso1987(format, false, string.Empty).Set(41, A(16)).Set(55, LLLBin(999));

                // MADA: ISO 8583:1993 ASCII, 16-character terminal id
                case MessageFormat.MADA:
                    return Iso1993(format, false, string.Empty).Set(41, A(16));

                // DRAVOLIN: ISO 8583:1993 ASCII; the adapter writes field 43 with its own length byte, and reads the
                // response code as a number ("0" approves, "800" answers a network message)
                case MessageFormat.DRAVOLIN:
                    return Iso1993(format, false, string.Empty).Set(43, A(41)).Set(39, LL(3));

                // Selrelia: ISO 8583:1987 ASCII for transactions (16-character terminal id),
                // ISO 8583:1993 (Coral) for network, file and settlement messages
                case MessageFormat.SelreliaBankNew:
                case MessageFormat.Selrelia8583:
                    {
                        var l = Iso1987(MessageFormat.Selrelia8583, false, string.Empty).Set(41, A(16));
                        l.Layout93 = Iso1993(MessageFormat.Coral8583, false, string.Empty);
                        return l;
                    }
                case MessageFormat.Coral8583:
                    return Iso1993(format, false, string.Empty);

                // BM: ISO 8583:1993 in ASCII with binary private fields and the 2-character response codes of
                // ISO 8583:1987 (the adapter looks them up in the transaction response codes)
                case MessageFormat.Iso8583v2:
                case MessageFormat.HttpIso87Ascii:
                    return Iso1993(format, false, string.Empty).Set(15, N(4)).Set(39, A(2)).Set(53, LLBin(48)).Set(55, LLLBin(999))
                        .Set(62, LLLBin(999)).Set(63, LLLBin(999)).Set(72, LLLBin(999)).Set(101, LLBin(99));

                // EBS: binary, every value given as hex digits packed into nibbles
                case MessageFormat.EBS:
                    return Ebs(format);

                default:
                    return Iso1987(format, false, string.Empty);
            }
        }

        /// <summary>
        /// The binary POS protocol: TPDU header, BCD MTI and numbers, raw bitmap, BCD PAN and track 2,
        /// ASCII text fields, binary private fields 61-63.
        /// </summary>
        public static IsoMessageLayout BinaryPos(MessageFormat format)
        {
            return Iso1987(format, true, Tpdu)
                .Set(49, N(3)).Set(50, N(3)).Set(51, N(3))
                .Set(55, LLLBin(999)).Set(59, LLLBin(999))
                .Set(61, LLLBin(999)).Set(62, LLLBin(999)).Set(63, LLLBin(999));
        }

        /// <summary>
        /// EBS: text fields are sent as the hex of their characters, so every field is a run of nibbles.
        /// </summary>
        public static IsoMessageLayout Ebs(MessageFormat format)
        {
            var l = new IsoMessageLayout(format, true, "6000010000") { NibbleValues = true, TextPrefix = "EBS" };
            l.Set(2, LL(19)).Set(3, N(6)).Set(4, N(12)).Set(11, N(6)).Set(12, N(6)).Set(13, N(4)).Set(14, N(4))
             .Set(22, N(4)).Set(24, N(4)).Set(25, N(2)).Set(35, LL(37)).Set(37, N(24)).Set(38, N(12)).Set(39, N(4))
             .Set(41, N(16)).Set(42, N(30)).Set(49, N(6)).Set(52, N(16)).Set(54, LLL(999)).Set(55, LLL(999))
             .Set(57, LLL(999)).Set(60, LLL(999)).Set(61, LLL(999)).Set(62, LLL(999)).Set(63, LLL(999)).Set(64, N(16));
            return l;
        }

        /// <summary>
        /// ISO 8583:1987 field definitions.
        /// </summary>
        public static IsoMessageLayout Iso1987(MessageFormat format, bool binary, string header)
        {
            var l = new IsoMessageLayout(format, binary, header);
            l.Set(2, binary ? LLBcd(19) : LL(19)).Set(3, N(6)).Set(4, N(12)).Set(5, N(12)).Set(6, N(12)).Set(7, N(10))
             .Set(8, N(8)).Set(9, N(8)).Set(10, N(8)).Set(11, N(6)).Set(12, N(6)).Set(13, N(4)).Set(14, N(4))
             .Set(15, N(4)).Set(16, N(4)).Set(17, N(4)).Set(18, N(4)).Set(19, N(3)).Set(20, N(3)).Set(21, N(3))
             .Set(22, N(3)).Set(23, N(3)).Set(24, N(3)).Set(25, N(2)).Set(26, N(2)).Set(27, N(1))
             .Set(28, A(9)).Set(29, A(9)).Set(30, A(9)).Set(31, A(9)).Set(32, binary ? LLBcd(11) : LL(11))
             .Set(33, binary ? LLBcd(11) : LL(11)).Set(34, LL(28)).Set(35, binary ? LLBcd(37) : LL(37)).Set(36, LLL(104))
             .Set(37, A(12)).Set(38, A(6)).Set(39, A(2)).Set(40, A(3)).Set(41, A(8)).Set(42, A(15)).Set(43, A(40))
             .Set(44, LL(25)).Set(45, LL(76)).Set(46, LLL(999)).Set(47, LLL(999)).Set(48, LLL(999))
             .Set(49, A(3)).Set(50, A(3)).Set(51, A(3)).Set(52, B(8)).Set(53, N(16)).Set(54, LLL(120))
             .Set(55, LLL(999)).Set(56, LLL(999)).Set(57, LLL(999)).Set(58, LLL(999)).Set(59, LLL(999))
             .Set(60, LLL(999)).Set(61, LLL(999)).Set(62, LLL(999)).Set(63, LLL(999)).Set(64, B(8))
             .Set(66, N(1)).Set(67, N(2)).Set(68, N(3)).Set(69, N(3)).Set(70, N(3)).Set(71, N(4)).Set(72, N(4))
             .Set(73, N(6)).Set(74, N(10)).Set(75, N(10)).Set(76, N(10)).Set(77, N(10)).Set(78, N(10))
             .Set(79, N(10)).Set(80, N(10)).Set(81, N(10)).Set(82, N(12)).Set(83, N(12)).Set(84, N(12))
             .Set(85, N(12)).Set(86, N(16)).Set(87, N(16)).Set(88, N(16)).Set(89, N(16)).Set(90, N(42))
             .Set(91, A(1)).Set(92, N(2)).Set(93, N(5)).Set(94, A(7)).Set(95, A(42)).Set(96, B(8))
             .Set(97, A(17)).Set(98, A(25)).Set(99, LL(11)).Set(100, LL(11)).Set(101, LL(17)).Set(102, LL(28))
             .Set(103, LL(28)).Set(104, LLL(100)).Set(128, B(8));
            for (int f = 105; f <= 127; f++) l.Set(f, LLL(999));
            return l;
        }

        /// <summary>
        /// ISO 8583:1993 field definitions.
        /// </summary>
        public static IsoMessageLayout Iso1993(MessageFormat format, bool binary, string header)
        {
            var l = new IsoMessageLayout(format, binary, header);
            l.Set(2, binary ? LLBcd(19) : LL(19)).Set(3, N(6)).Set(4, N(12)).Set(5, N(12)).Set(6, N(12)).Set(7, N(10))
             .Set(8, N(8)).Set(9, N(8)).Set(10, N(8)).Set(11, N(6)).Set(12, N(12)).Set(13, N(4)).Set(14, N(4))
             .Set(15, N(6)).Set(16, N(4)).Set(17, N(4)).Set(18, N(4)).Set(19, N(3)).Set(20, N(3)).Set(21, N(3))
             .Set(22, A(12)).Set(23, N(3)).Set(24, N(3)).Set(25, N(4)).Set(26, N(4)).Set(27, N(1)).Set(28, N(6))
             .Set(29, N(3)).Set(30, N(24)).Set(31, LL(99)).Set(32, binary ? LLBcd(11) : LL(11))
             .Set(33, binary ? LLBcd(11) : LL(11)).Set(34, LL(28)).Set(35, binary ? LLBcd(37) : LL(37)).Set(36, LLL(104))
             .Set(37, A(12)).Set(38, A(6)).Set(39, N(3)).Set(40, N(3)).Set(41, A(8)).Set(42, A(15)).Set(43, LL(99))
             .Set(44, LL(99)).Set(45, LL(76)).Set(46, LLL(204)).Set(47, LLL(999)).Set(48, LLL(999))
             .Set(49, A(3)).Set(50, A(3)).Set(51, A(3)).Set(52, B(8)).Set(53, LLBin(48)).Set(54, LLL(120))
             .Set(55, LLLBin(255)).Set(56, LL(35)).Set(57, N(3)).Set(58, LL(11)).Set(59, LLL(999))
             .Set(60, LLL(999)).Set(61, LLL(999)).Set(62, LLL(999)).Set(63, LLL(999)).Set(64, B(8)).Set(65, B(8))
             .Set(66, LLL(204)).Set(67, N(2)).Set(68, N(3)).Set(69, N(3)).Set(70, N(3)).Set(71, N(8))
             .Set(72, LLL(999)).Set(73, N(6)).Set(74, N(10)).Set(75, N(10)).Set(76, N(10)).Set(77, N(10))
             .Set(78, N(10)).Set(79, N(10)).Set(80, N(10)).Set(81, N(10)).Set(82, N(10)).Set(83, N(10))
             .Set(84, N(10)).Set(85, N(10)).Set(86, N(16)).Set(87, N(16)).Set(88, N(16)).Set(89, N(16))
             .Set(90, N(10)).Set(91, N(3)).Set(92, N(3)).Set(93, LL(11)).Set(94, LL(11)).Set(95, LL(99))
             .Set(96, LLL(999)).Set(97, A(17)).Set(98, A(25)).Set(99, LL(11)).Set(100, LL(11)).Set(101, LL(99))
             .Set(102, LL(28)).Set(103, LL(28)).Set(104, LLL(100)).Set(105, N(16)).Set(106, N(16))
             .Set(107, N(10)).Set(108, N(10)).Set(109, LL(84)).Set(110, LL(84)).Set(128, B(8));
            for (int f = 111; f <= 127; f++) l.Set(f, LLL(999));
            return l;
        }
    }
}
