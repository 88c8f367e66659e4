using System;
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
                if (!Uri.TryCreate(requestParameter.ConfigXmlUrl, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    isValidUrl = false;
                }
            }

            if (!isValidUrl)
            {
                responseParameter.Message = Common.Constants.MwServerConstants.InvalidRequest;
                responseParameter.ActionCode = "1";

                throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                var doc = new XmlDocument();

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
                responseParameter.Message = ex.Message;
                responseParameter.ActionCode = "1";

                throw ex;
            }

        }
    }
}
