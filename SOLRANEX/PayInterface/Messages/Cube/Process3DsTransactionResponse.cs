/*
 * Returns 3-D Secure verification results as plain strings, namely the VerType, VerToken and
 * ThreeDS values, beside the inherited Message and Success.
 */
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class Process3DsTransactionResponse : PayLinkResponseBase
    {
        [DataMember]
        public string VerType { get; set; }

        [DataMember]
        public string VerToken { get; set; }

        [DataMember]
        public string ThreeDSXID { get; set; }

        [DataMember]
        public string ThreeDSECI { get; set; }

        [DataMember]
        public string ThreeDSenrolled { get; set; }

        [DataMember]
        public string ThreeDSstatus { get; set; }
    }
}
