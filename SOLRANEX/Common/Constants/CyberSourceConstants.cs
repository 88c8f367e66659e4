/*
 * Gathers the fixed values of the CyberSource integration: an enum naming the API call a
 * transaction is sent as, commerce indicator strings, merchant-defined data field numbers and
 * bill-to defaults. The members are independent constants with no shared state or call order.
 */
namespace Common.Constants
{
    /// <summary>
    /// Constants of the CyberSource REST payments integration.
    /// </summary>
    public static class CyberSourceConstants
    {
        /// <summary>The CyberSource API call a Cube transaction is sent as.</summary>
        public enum TrasnactionType
        {
            /// <summary>
            /// The values run from 1 to 16 with no gaps. Because 0 is not a member, a
            /// TrasnactionType variable left at its default holds no named call.
            /// </summary>
            Sale = 1,
            PreAuthReversal = 2,
            Capture = 3,
            Refund = 4,
            OCT = 5,
            VoidSale = 6,
            VoidCapture = 7,
            VoidRefund = 8,
            VoidOCT = 9,
            Validate3DS = 10,
            ProceedPayment = 11,
            DecisionManager = 12,
            TrasnactionSearch = 13,
            TimeOutVoid = 14,
            TimeOutReversal = 15,
            SetupPayer3DS = 16
        }

        public const string CommerceIndicatorInternet = "internet";
        public const string CommerceIndicatorspa = "spa";
        public const string CommerceIndicatorvbv = "vbv";

        /// <summary>
        /// Each MerchantDefinedData value is just the number in its name, written as a string. The
        /// set has gaps (1, 4, 6, 7, 13, 15 to 17, 23 and 24 are absent), so only the listed field
        /// numbers have a constant.
        /// </summary>
        public const string MerchantDefinedData2 = "2";
        public const string MerchantDefinedData3 = "3";
        public const string MerchantDefinedData5 = "5";
        public const string MerchantDefinedData8 = "8";
        public const string MerchantDefinedData9 = "9";
        public const string MerchantDefinedData10 = "10";
        public const string MerchantDefinedData11 = "11";
        public const string MerchantDefinedData12 = "12";
        public const string MerchantDefinedData14 = "14";
        public const string MerchantDefinedData18 = "18";
        public const string MerchantDefinedData19 = "19";
        public const string MerchantDefinedData20 = "20";
        public const string MerchantDefinedData21 = "21";
        public const string MerchantDefinedData22 = "22";
        public const string MerchantDefinedData25 = "25";
        public const string MerchantDefinedData26 = "26";
        public const string MerchantDefinedData27 = "27";
        public const string MerchantDefinedData28 = "28";

        /// <summary>Bill-to values sent when the card holder gave none (CyberSource requires a bill-to).</summary>
        public const string DefaultConsumerName = "NA";
        public const string DefaultAddress1 = "NA";
        public const string DefaultCity = "NA";
        public const string DefaultState = "NA";
        /// <summary>
        /// Unlike the other defaults, DefaultPostalCode is five zeros rather than "NA", and
        /// DefaultCountry is a two-letter code.
        /// </summary>
        public const string DefaultPostalCode = "00000";
        public const string DefaultCountry = "EG";
        public const string DefaultEmail = "null@cybersource.com";
    }
}
