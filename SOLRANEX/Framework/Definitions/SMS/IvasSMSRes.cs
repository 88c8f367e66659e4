namespace Framework.Definitions.SMS
{
    /// <summary>
    /// Answer of the Ivas SMS gateway (code 5 = accepted).
    /// </summary>
    public class IvasSMSRes
    {
        /// <summary>
        /// The lower-case names follow the gateway's answer, because deserialization binds by name.
        /// </summary>
        public int code { get; set; }

        public string message { get; set; }
    }
}
