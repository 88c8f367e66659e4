/*
 * Adds only a reference Guid to PayLinkRequestBase for a status check.
 */
using Common.Message.CubeMessages.PayLink;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class MomoPayCheckStatusReq : PayLinkRequestBase
    {
        [DataMember]
        public Guid ReferenceId { get; set; }
    }
}
