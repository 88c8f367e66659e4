/*
 * Supplies card number, expiry, CVV2, an int amount, an int currency code and merchant and order
 * references for composing a 3-D Secure transaction. These travel alongside the text Amount and
 * Currency inherited from the base request.
 */
using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class Compose3DsTransactionRequest : PayLinkRequestBase
    {
        /// <summary>
        /// result page after vpc call
        /// </summary>
        [DataMember]
        public string ReturnURL { get; set; }
        [DataMember]
        public int AmountTrxn { get; set; }

        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string CVV2 { get; set; }
        /// <summary>
        /// An int code here, whereas the base Currency is text.
        /// </summary>
        [DataMember]
        public int CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }
        [DataMember]
        public string OrderId { get; set; }
    }
}
