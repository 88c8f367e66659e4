using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// The QR: its text (ISOQR) and its modules as a 1-bit bitmap (base 64) of Width x Width padded to 64 x 64.
    /// </summary>
    [DataContract]
    public class GenerateQRRes : PWMSResponseBase
    {
        [DataMember]
        public string TxnId { get; set; }

        [DataMember]
        public string ISOQR { get; set; }

        /// <summary>
        /// The bitmap is always 64 x 64, but only the top-left Width x Width modules form the QR.
        /// Width is sent as text.
        /// </summary>
        [DataMember]
        public string QRImage { get; set; }

        [DataMember]
        public string Width { get; set; }
    }
}
