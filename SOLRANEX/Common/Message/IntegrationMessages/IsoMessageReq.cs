namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// An ISO 8583 request ready for a host: its bytes on the wire and its text for the communication log.
    /// </summary>
    public class IsoMessageReq : ExternalRequestBase
    {
        public string ISO { get; set; }

        public byte[] MessageBuffer { get; set; }

        /// <summary>
        /// Logging the object prints ISO, never the bytes; null when ISO is unset.
        /// </summary>
        public override string ToString()
        {
            return ISO;
        }
    }
}
