using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// PayMob service a terminal asks for (ServiceCode 00 latest transaction, 01 transaction, 02 latest order, 03 order, 04 request to pay).
    /// </summary>
    [DataContract]
    public class PayMobReq : CubeRequestBase
    {
        /// <summary>
        /// Two-digit text code, so "00" and "0" are different values.
        /// </summary>
        [DataMember]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Used by the transaction services 00 and 01.
        /// </summary>
        [DataMember]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Used by the order services 02 and 03.
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        /// <summary>
        /// Text; it must be parsed before any arithmetic.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string MobileNo { get; set; }
    }
}
