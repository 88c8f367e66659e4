using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// A field of a biller service as the POS shows and fills it (values as text).
    /// </summary>
    [DataContract]
    public class FieldData
    {
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Value is text whatever the field's kind.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string SubType { get; set; }

        [DataMember]
        public string PlaceHolder { get; set; }

        /// <summary>
        /// Required is text, not a bool. Compare its value as sent.
        /// </summary>
        [DataMember]
        public string Required { get; set; }
    }
}
