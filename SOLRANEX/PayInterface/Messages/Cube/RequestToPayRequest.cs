/*
 * Requests payment from a mobile number against an ISOQR and TxnId; sub-merchant data travels as
 * the string MomoPaySubMerchantsDataStr rather than as the model other requests use.
 */
using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class RequestToPayRequest : PayLinkRequestBase
    {
        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string ISOQR { get; set; }

        [DataMember]
        public long TxnId { get; set; }

        [DataMember]
        public string MomoPaySubMerchantsDataStr { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }
    }
}
