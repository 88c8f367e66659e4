using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A light-box payment that a merchant's site opened (Cube action AnonymousSecureHashOperations): the merchant's hash of
    /// it, its time, amount in piasters and reference. The same fields as the pay page's LBAnonymousSecureHashRequest.
    /// </summary>
    [DataContract]
    public class AnonymousSecureHashReq : PayLinkRequestBase
    {
        /// <summary>
        /// The field names match LBAnonymousSecureHashRequest, so renaming one means renaming both.
        /// </summary>
        [DataMember]
        public string SecureHashAnonymous { get; set; }

        [DataMember]
        public string TransactionDateAnonymous { get; set; }

        /// <summary>
        /// Nullable piasters, so an absent amount stays null and is told apart from 0.
        /// </summary>
        [DataMember]
        public int? Amount { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }
    }
}
