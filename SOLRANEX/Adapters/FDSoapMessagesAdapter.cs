/*
 * Maps a SOAP order response from the IPG web service into the internal transaction result. The
 * incoming response is checked twice, first as an OrderRequestRes and then for the
 * IPGApiOrderResponse it wraps. The host's processor fields are copied across, and the numeric
 * response code is looked up in the cached response-code list to build a message. Members for the
 * DC and CYDAREL flows throw NotImplementedException.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.FDSoap;
using Common.DbPropertyLayer;
using Framework.Manager;
using SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference;

namespace SOLRANEX.Adapters
{
    public class FDSoapMessagesAdapter : HTTPMessagesAdapter
    {
        #region HTTPMessagesAdapter Members

        /// <summary>
        /// Any mismatch leaves internalResponse untouched apart from the final fallback message: a
        /// wrong response type, a null wrapper or a non-IPG inner response.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            OrderRequestRes response = externalResponse as OrderRequestRes;

            if(response != null && response.Response != null)
            {
                IPGApiOrderResponse ipgResponse = response.Response as IPGApiOrderResponse;

                if(ipgResponse != null)
                {
                    internalResponse.TransactionNo = ipgResponse.IpgTransactionId.ToString();
                    internalResponse.ApprovalCode = ipgResponse.ProcessorApprovalCode;
                    internalResponse.TxnResponseCode = ipgResponse.ProcessorResponseCode;
                    // The processor response code goes into both TxnResponseCode and ActionCode,
                    // so anything downstream that reads either field sees the same value.
                    internalResponse.ActionCode = ipgResponse.ProcessorResponseCode;

                    if(!string.IsNullOrWhiteSpace(ipgResponse.ProcessorResponseCode))
                    {
                        int parsedCode;
                        // A non-numeric code such as "A1" fails TryParse and gives null, so no
                        // message is set here. A numeric code with no matching cache entry also
                        // gives null.
                        TransactionResponseCode responseCode = int.TryParse(ipgResponse.ProcessorResponseCode, out parsedCode) ? CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == parsedCode) : null;

                        if(responseCode != null)
                            internalResponse.Message = responseCode.Code == 0 ? responseCode.Description : "Response code " + responseCode.Description;
                    }
                }
            }

            // This guarantees a non-blank Message. It catches unparsed, unknown or missing codes,
            // and also any message that was already blank on entry.
            if(string.IsNullOrWhiteSpace(internalResponse.Message))
            {
                internalResponse.Message = MwServerConstants.HostError;
            }
        }

        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            // No terminal-to-merchant check is made for this host, so every request passes.
            return true;
        }

        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            // This host produces no SMS template.
            return null;
        }

        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotImplementedException();
        }

        public override ExternalCYDARELRequestBase ConvertToExternalRequest(Common.Message.IntegrationMessages.CYDAREL.CYDARELReq internalRequest, MessageFormat format)
        {
            throw new NotImplementedException();
        }

        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, Common.Message.IntegrationMessages.CYDAREL.CYDARELRes internalResponse)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
