/*
 * Every member, Amnt included, is a string, so values arrive as the sender formats them and
 * nothing in this class parses or checks them.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A transaction as shown on the terminal.
    /// </summary>
    [DataContract]
    public class CubeTransactionData
    {
        [DataMember]
        public string Amnt { get; set; }

        [DataMember]
        public string CardNo { get; set; }

        [DataMember]
        public string CardType { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public string TransType { get; set; }

        [DataMember]
        public string ReceiptNo { get; set; }

        /// <summary>
        /// STAN and RRN are separate strings beside ReceiptNo; the class links none of them.
        /// </summary>
        [DataMember]
        public string STAN { get; set; }

        [DataMember]
        public string RRN { get; set; }
    }
}
