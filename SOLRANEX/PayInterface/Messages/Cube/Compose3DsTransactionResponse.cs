/*
 * Returns the payment server URL and access code together with named values such as card data,
 * command, merchant and order references, return URL, version and hash fields. It also returns a
 * ThreeDSGatewayType value beside the inherited Message and Success.
 */
using Common.Constants;
using System;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class Compose3DsTransactionResponse : PayLinkResponseBase
    {
        [DataMember]
        public string PaymentServerURL { get; set; }

        [DataMember]
        public string AccessCode { get; set; }
        /// <summary>
        /// An int here, unlike the text Amount of PayLinkRequestBase.
        /// </summary>
        [DataMember]
        public int Amount { get; set; }

        [DataMember]
        public string CardType { get; set; }

        [DataMember]
        public string CardExp { get; set; }

        [DataMember]
        public string CardNum { get; set; }
        [DataMember]
        public string CardSecurityCode { get; set; }

    
        [DataMember]
        public string Command { get; set; }

        /// <summary>
        /// Text here, while Compose3DsTransactionRequest sends its currency as the int
        /// CurrencyCodeTrxn.
        /// </summary>
        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public string Gateway { get; set; }

        [DataMember]
        public string MerchTxnRef { get; set; }

        [DataMember]
        public string MerchantAccount { get; set; }

        [DataMember]
        public string OrderInfo { get; set; }

        [DataMember]
        public string ReturnURL { get; set; }

        [DataMember]
        public string Version { get; set; }
        /// <summary>
        /// Belongs to this response alone; PayLinkResponseBase declares no SecureHash, so nothing
        /// is hidden.
        /// </summary>
        [DataMember]
        public string SecureHash { get; set; }

        [DataMember]
        public string SecureHashType { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        /// <summary>
        /// used to redirect response to cybersource or cardinal page for processing
        /// </summary>
        [DataMember]
        public ThreeDSGatewayType GatewayType { get; set; }
    }
}
