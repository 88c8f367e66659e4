/*
 * Returns the outcome of a card payment. It holds action, authorization and reference codes, and
 * 3-D Secure fields such as ChallengeRequired, ThreeDSUrl, AcsUrl and PaReq. It also carries token
 * details and a DisplayData list of InvoiceDisplayData title and information pairs, beside the
 * inherited Message and Success.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class DorreNoCardResponse : PayLinkResponseBase
    {
        /// <summary>
        /// if ActionCode !=000 then we are dealing exceptional way
        /// </summary>
        [DataMember]
        public string ActionCode { get; set; }

        [DataMember]
        public string AuthCode { get; set; }

        [DataMember]
        public string RefNumber { get; set; }

        [DataMember]
        public string ReceiptNumber { get; set; }
        [DataMember]
        public string MWMessage { get; set; }
        /// <summary>
        /// MWMessage and MWActionCode sit apart from Message and ActionCode, so the response holds
        /// two message and code pairs.
        /// </summary>
        [DataMember]
        public string MWActionCode { get; set; }
        [DataMember]
        public string TransactionNo { get; set; }

        /// <summary>
        /// Long here but int in CheckTxnStatusResponse, so a value above 2147483647 fits only in
        /// this one.
        /// </summary>
        [DataMember]
        public long SystemReference { get; set; }

        [DataMember]
        public string NetworkReference { get; set; }
        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public bool ChallengeRequired { get; set; }
      

        [DataMember]
        public string ThreeDSUrl { get; set; }
      

        /// <summary>
        /// Text here, whereas Compose3DsTransactionResponse uses the ThreeDSGatewayType enum.
        /// </summary>
        [DataMember]
        public string GatewayType { get; set; }
        [DataMember]
        public string ReturnURL { get; set; }

        [DataMember]
        public string OrderNumber { get; set; }

        [DataMember]
        public string ThreeDSTxnId { get; set; }

        [DataMember]
        public string CyberSourceFingerPrintOrgId { get; set; }

        [DataMember]
        public string CyberSourceMerchantId { get; set; }
        [DataMember]
        public string AcsUrl { get; set; }

        [DataMember]
        public string PaReq { get; set; }

        /// <summary>
        /// The lowercase leading letter is kept as the serialized member name.
        /// </summary>
        [DataMember]
        public string authenticationTransactionId { get; set; }

        [DataMember]
        public string _3dHostCardinalJSUrl { get; set; }

        [DataMember]
        public List<InvoiceDisplayData> DisplayData { get; set; }

        [DataMember]
        public string TokenCustomerId { get; set; }

        [DataMember]
        public string TokenCard { get; set; }

        [DataMember]
        public bool Is3ds2 { get; set; }

    }

    [DataContract]
    public class InvoiceDisplayData
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Information { get; set; }
    }
}
