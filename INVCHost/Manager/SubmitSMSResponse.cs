/*
 * Holds the SMS gateway's reply: VodafoneSMSManager deserializes the XML response body into it
 * through RestSharp.
 */
using RestSharp.Serializers;
using System.Xml.Serialization;

namespace INVCHost.Manager
{
    [XmlRoot]
    public class SubmitSMSResponse
    {
        [XmlElement]
        public string SMSStatus { get; set; }
        [XmlElement]
        public string ResultStatus { get; set; }
    }
}
