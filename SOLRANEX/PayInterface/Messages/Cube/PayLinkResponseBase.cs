/*
 * Gives each response type in this namespace the Message text and Success flag it inherits;
 * Success reads false when absent.
 */
using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;
namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class PayLinkResponseBase
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}
