using System.Runtime.Serialization;

namespace PayInterface.Messages
{
    /// <summary>The Cube's notice that the payment of an order changed (POST api/CheckTxnStatus).</summary>
    [DataContract]
    public class CheckStatusReq
    {
        [DataMember]
        public string OrderKey { get; set; }
    }
}
