/*
 * Answers KeepAliveRequest. Besides the terminal's merchants, it can point to the configuration in
 * two forms, plain XML and compressed, each with a path, a file name and its own MD5. It can also
 * point to an application package with its version, GUID, MD5, URL and file name.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Answer to a heart beat: the merchants of the terminal and the configuration/application updates due.
    /// </summary>
    [DataContract]
    public class KeepAliveResponse : CubeResponseBase
    {
        [DataMember]
        public string RespCode { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// An array, which is null when the message carries no merchants.
        /// </summary>
        [DataMember]
        public LoginResponseMerchant[] Merchants { get; set; }

        [DataMember]
        public string ConfigVer { get; set; }

        [DataMember]
        public string ConfigXmlpath { get; set; }

        [DataMember]
        public string ConfigXmlFile { get; set; }

        [DataMember]
        public string ConfigCompressedpath { get; set; }

        [DataMember]
        public string ConfigCompressedFile { get; set; }

        /// <summary>
        /// ConfigVerMD5 goes with the XML path and file, and ConfigVerCompressedMD5 goes with the
        /// compressed ones, so a check must use the hash of the form it downloaded.
        /// </summary>
        [DataMember]
        public string ConfigVerMD5 { get; set; }

        [DataMember]
        public string ConfigVerCompressedMD5 { get; set; }

        [DataMember]
        public string FlashMessage { get; set; }

        [DataMember]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Typed System.Guid, so unlike the string fields it is never null. When absent it stays
        /// Guid.Empty.
        /// </summary>
        [DataMember]
        public System.Guid ApplicationVersionGUID { get; set; }

        [DataMember]
        public string ApplicationVersionMD5 { get; set; }

        [DataMember]
        public string ApplicationUrl { get; set; }

        [DataMember]
        public string ApplicationFile { get; set; }
    }
}
