using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;
namespace PayInterface.Messages.Cube
{
    [DataContract]
    public  class GenerateQrRequest:PayLinkRequestBase
    {
        
        /// <summary>
        /// This decimal Amount hides the string Amount inherited from PayLinkRequestBase. Code that
        /// holds the object as PayLinkRequestBase sees the string member instead.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        /// <summary>
        /// used to generate QR by tahweel
        /// </summary>
        [DataMember]
        public bool TahweelQR { get; set; }


        /// <summary>
        /// used to generate mVisa QR
        /// </summary>
        [DataMember]
        public bool mVisaQR { get; set; }

        /// <summary>
        /// used with POS number to determine if response is dynamic or static, a holder of a static QR while calling this method will return the ISOQR of the POS
        /// </summary>
        [DataMember]
        public string BillNumber { get; set; }
        [DataMember]
        public string MerchantReference { get; set; }
        /// <summary>
        /// Reads as 0 when not sent.
        /// </summary>
        [DataMember]
        public int MaxNumberOfPayment { get; set; }
        [DataMember]
        public bool IsFromLightBox { get; set; }
        /// <summary>
        /// minutes - hours.minutes
        /// </summary>
        [DataMember]
        public string Validity { get; set; }
    }
}
