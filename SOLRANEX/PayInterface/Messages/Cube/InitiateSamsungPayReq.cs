using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>Starts a Samsung Pay payment; the answer gives the page to open.</summary>
    [DataContract]
    public class InitiateSamsungPayReq : PayLinkRequestBase
    {
        [DataMember]
        public long AmountTrxn { get; set; }

        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string OrderID { get; set; }

        [DataMember]
        public string ReturnURL { get; set; }
    }
}
