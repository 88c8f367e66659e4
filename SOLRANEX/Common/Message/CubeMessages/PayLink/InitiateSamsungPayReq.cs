using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A Samsung Pay payment of the pay page (Cube action InitiateSamsungPay): the amount in piasters, its order and the page
    /// to return to.
    /// </summary>
    [DataContract]
    public class InitiateSamsungPayReq : PayLinkRequestBase
    {
        /// <summary>
        /// A long, so the amount is whole piasters with no fraction.
        /// </summary>
        [DataMember]
        public long AmountTrxn { get; set; }

        /// <summary>
        /// A string code, unlike the int Currency of InitiateOrderReq.
        /// </summary>
        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string OrderID { get; set; }

        [DataMember]
        public string ReturnURL { get; set; }
    }
}
