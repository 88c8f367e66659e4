/*
 * Carries an id, auth_req_id, mobile number, FBToken, callback URL and host for a merchant info
 * lookup; GetMoMoPayResetPasswordReq has the identical field set.
 */
using Framework.Definitions;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class GetMoMoPayMerchantInfoReq : RequestBase
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string auth_req_id { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string FBToken { get; set; }

        [DataMember]
        public string CallBackURL { get; set; }

        [DataMember]
        public int HostId { get; set; }
    }
}
