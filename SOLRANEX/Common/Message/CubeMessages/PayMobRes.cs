/*
 * PayMob answer sent back to the terminal as a data contract built on CubeResponseBase. Every
 * field is a string, flags such as success, is_void and is_refund included, so a reader parses
 * them itself. Members with no Name on DataMember are serialized under their own names, so the
 * lower-case names stand as written.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// PayMob answer passed back to the terminal.
    /// </summary>
    [DataContract]
    public class PayMobRes : CubeResponseBase
    {
        [DataMember]
        public string StatusCode { get; set; }

        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string amount_cents { get; set; }

        /// <summary>
        /// Text, not bool: when no value is set it stays null rather than false.
        /// </summary>
        [DataMember]
        public string success { get; set; }

        [DataMember]
        public string created_at { get; set; }

        [DataMember]
        public string currency { get; set; }

        [DataMember]
        public string is_void { get; set; }

        [DataMember]
        public string is_refund { get; set; }

        /// <summary>
        /// Kept apart from amount_cents, so the refunded part is read on its own and the original
        /// amount stays as sent.
        /// </summary>
        [DataMember]
        public string refunded_amount_cents { get; set; }

        [DataMember]
        public string order_id { get; set; }

        [DataMember]
        public string profile_id { get; set; }

        [DataMember]
        public string ReferenceNumber { get; set; }

        [DataMember]
        public string wallet_notification { get; set; }

        [DataMember]
        public string approval_code { get; set; }

        [DataMember]
        public string message { get; set; }

        [DataMember]
        public string merchant_order_id { get; set; }

        [DataMember]
        public string paid_amount_cents { get; set; }
    }
}
