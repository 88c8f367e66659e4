/*
 * Search filters for configuration parameters by key, value, system flag and bank; SystemConfig
 * and BankId are nullable, so either can be left null.
 */
using System.Runtime.Serialization;

namespace Common.Message.ConfParamaterMessages
{
    [DataContract]
    public class SearchConfParamReq : SearchRequestBase
    {
        [DataMember]
        public string ParamKey { get; set; }

        [DataMember]
        public string ParamValue { get; set; }

        [DataMember]
        public bool? SystemConfig { get; set; }

        [DataMember]
        public long? BankId { get; set; }
    }
}
