/*
 * Search request narrowing configuration history to one configuration profile id.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchConfigHistoryReq : SearchRequestBase
    {
        [DataMember]
        public int ConfigurationProfileId { get; set; }
    }
}
