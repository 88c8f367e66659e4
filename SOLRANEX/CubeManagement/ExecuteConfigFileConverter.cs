/*
 * Fetches an XML configuration document from a URL given in the request and returns it converted
 * to JSON. BeforeExecute screens the URL first: it must be absolute HTTP or HTTPS. Unless the URL
 * starts with the configured TMSCONF prefix, its host must not be loopback or resolve to any
 * internal address. A failed check sets an error response and throws, and Execute then loads the
 * XML and serializes it with Json.NET.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Newtonsoft.Json;

namespace SOLRANEX.CubeManagement
{
    public class ExecuteConfigFileConverter : ExecuteConfigFileConverter<Common.Message.CubeMessages.ConfigFileConverterReq, Common.Message.CubeMessages.ConfigFileConverterRes>
    {
        public ExecuteConfigFileConverter() : base()
        {
        }

    }

    public class ExecuteConfigFileConverter<T, R> : Framework.Core.CubeOperationBase<T, R>
        where T : Common.Message.CubeMessages.ConfigFileConverterReq, new()
        where R : Common.Message.CubeMessages.ConfigFileConverterRes, new()
    {

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            bool isValidUrl = true;


            if (string.IsNullOrEmpty(requestParameter.ConfigXmlUrl))
            {
                isValidUrl = false;

            }
            else
            {
                // Non-absolute URLs and schemes other than http and https are rejected outright.
                if (!Uri.TryCreate(requestParameter.ConfigXmlUrl, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    isValidUrl = false;
                }
                else if (string.IsNullOrEmpty(Common.Constants.TerminalConfStaticParams.TMSCONF) || !uri.AbsoluteUri.StartsWith(Common.Constants.TerminalConfStaticParams.TMSCONF, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Every resolved address is tested, so a host is refused if even one of
                        // its addresses is internal; a DNS failure also counts as invalid.
                        if (uri.IsLoopback || Array.Exists(Dns.GetHostAddresses(uri.DnsSafeHost), IsInternalAddress))
                        {
                            isValidUrl = false;
                        }
                    }
                    catch (SocketException)
                    {
                        isValidUrl = false;
                    }
                }
            }

            if (!isValidUrl)
            {
                responseParameter.Message = Common.Constants.MwServerConstants.InvalidRequest;
                responseParameter.ActionCode = "1";

                throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.InvalidRequest);
            }
        }

        private static bool IsInternalAddress(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
            if (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any)) return true;
            var b = address.GetAddressBytes();
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
                return address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || (b[0] & 0xFE) == 0xFC;
            return b[0] == 10 || b[0] == 127 || b[0] == 0 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                var doc = new XmlDocument();

                // DTDs are skipped instead of processed while reading.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };

                using (var reader = XmlReader.Create(requestParameter.ConfigXmlUrl, readerSettings))
                {
                    doc.Load(reader);
                }

                var jsonText = JsonConvert.SerializeXmlNode(doc);

                responseParameter.JsonResponse = jsonText;
            }
            catch (Exception ex)
            {
                // The exception text becomes the response message before the exception is
                // rethrown.
                responseParameter.Message = ex.Message;
                responseParameter.ActionCode = "1";

                throw ex;
            }

        }
    }
}
