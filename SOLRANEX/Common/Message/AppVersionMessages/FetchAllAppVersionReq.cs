using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    /// <summary>Fetches the application versions of a bank, or all of them when BankId is 0.</summary>
    [DataContract]
    public class FetchAllAppVersionReq : TransformRequestBase
    {
        /// <summary>
        /// A long, so an unset BankId defaults to 0 and fetches every bank's versions.
        /// </summary>
        [DataMember]
        public long BankId { get; set; }
    }
}
