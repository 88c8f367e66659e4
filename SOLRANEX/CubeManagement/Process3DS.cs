/*
 * Completes 3-D Secure authentication for a web payment by forwarding the cardholder's
 * authentication result to an MPGS or CyberSource host and turning the host's answer into a
 * success or failure response. ExecuteInternal finds the 3DS host and builds an
 * ExecuteTransactionReq, which a MessagesAdapter converts to the host's wire format. It attaches
 * gateway credentials from ComposeMPGSConfg or FillCyberSourceConfiguration, sends the message and
 * converts the reply back into an ExecuteTransactionRes. Card number and security code are masked
 * before the outgoing request is kept in ExternalRequest, and GetRequestForLog masks the incoming
 * request the same way. Gateway-specific branches then decide the outcome: MPGS by result text and
 * PARes status, CyberSource by matching ECI, indicator, PARes status and authentication data
 * against fixed per-scheme combinations.
 */
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CyberSource;
using Common.Message.IntegrationMessages.MPGS;
using Framework.Core;
using SOLRANEX.HostsCommunicatorEngine;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using PaymentCodesHelper = SOLRANEX.Utilities.PaymentCodesHelper;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Non-generic entry point that fixes the request and response types to the base 3DS message
    /// classes.
    /// </summary>
    public class Process3DS : Process3DS<Process3DSReq, Process3DSRes> { }
    public class Process3DS<T, R> : PayLinkOperationBase<T, R>
        where R : Process3DSRes, new()
        where T : Process3DSReq, new()
    {
        private Exception validationEx = null;
        /// <summary>
        /// Set from the request PAN during ExecuteInternal and used to replace the real card number
        /// in the stored external request text.
        /// </summary>
        public string maskedCardNo { get; set; }
        #region Overridden Methods
        /// <summary>
        /// Produces the JSON written to the log by masking PAN and cvv2 on the request object
        /// itself, serializing it, then restoring the originals. The restore is needed because the
        /// same object is later used to build the real transaction; without it the masked values
        /// would be sent to the host. Example: cvv2 "123" is logged as "XXX"; a four-digit code
        /// becomes "XXXX", because the mask keeps the original length.
        /// </summary>
        protected override string GetRequestForLog(T requestParameter)
        {
            string maskedPAN = string.Empty, actualPan = requestParameter.PAN, actualCvv2 = requestParameter.cvv2;
            if (!string.IsNullOrWhiteSpace(requestParameter.PAN))
            {
                maskedPAN = requestParameter.PAN.MaskCard();
                requestParameter.PAN = maskedPAN;
            }
            if (!string.IsNullOrWhiteSpace(requestParameter.cvv2))
            {
                requestParameter.cvv2 = new string('X', requestParameter.cvv2.Length);
            }
            var maskedRequestValue = JsonConvert.SerializeObject(requestParameter);

            requestParameter.PAN = actualPan;
            requestParameter.cvv2 = actualCvv2;

            return maskedRequestValue;
        }
        /// <summary>
        /// Runs the whole 3DS validation round trip. Every failure path either sets Success false
        /// with a message and returns early, or throws; Success is set true only when all checks
        /// for the chosen gateway pass.
        /// </summary>
        protected override void ExecuteInternal(T requestParameter, R responseParameter)
        {
            // The amount is passed as a string, and IsWebRequest marks the transaction as coming
            // from the web channel, as the adapter and host configurations below also do.
            var executeTrxn = new ExecuteTransactionReq
            {
                CardAcceptorTerminalID = requestParameter.TerminalId,
                CardAcceptorIDcode = requestParameter.MerchantId,
                PaRes = requestParameter.PaRes,
                ThreeDSId = requestParameter.ThreeDSId,
                GatewayId = requestParameter.GatewayId,
                PAN = requestParameter.PAN,
                DateExpiration = requestParameter.DateExpiration,
                cvv2 = requestParameter.cvv2,
                AmountTrxn = requestParameter.AmountTrxn.ToString(),
                CurrencyCodeTrxn = requestParameter.CurrencyCodeTrxn,
                SystemTraceNr = requestParameter.STAN,
                FingerPrintReference = requestParameter.FingerPrintReference,
                CardHolderName = requestParameter.CardHolderName,
                email = requestParameter.Email,
                IsWebRequest = true,
            };

            HostsCommunicator _3dsHost = null;

            // An explicit host id takes priority; zero or a negative value means none was given,
            // so the lookup falls through to the gateway-based choice below.
            if (requestParameter._3dHostId > 0)
            {
                _3dsHost = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostID == requestParameter._3dHostId);
            }

            if (_3dsHost == null)
            {
                MessageFormat? messageFormat = null;
                // Example: GatewayId 4 picks the first host using the CyberSource format, 3 the
                // first MPGS host; any other value leaves messageFormat empty, so no host is found
                // and the exception below is thrown.
                if (requestParameter.GatewayId == 4) //cybersource
                {
                    messageFormat = MessageFormat.CyberSource;
                }
                else if (requestParameter.GatewayId == 3) //mpgs
                {
                    messageFormat = MessageFormat.MPGS;
                }

                if (messageFormat.HasValue)
                {
                    _3dsHost = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.MessageFormat == messageFormat.Value);
                }
            }

            if (_3dsHost == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants._3DSHostNotExist);
            }

            executeTrxn.HostID = _3dsHost.HostID;
            ExecuteTransactionRes cardHolderDetails = new ExecuteTransactionRes();

            // A second lookup by the chosen HostID returns the communicator that carries per-call
            // variables; it is a business error if that host cannot be resolved, even though it
            // was found in HostsList above.
            HostsCommunicatorWithVariables dstHost = MWServer.Instance.HostsFactory.GetHost(executeTrxn.HostID);
            if (dstHost == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
            }

            dstHost.CommunicationLogId = this.CurrCommunicationLog;
            // The format "0" writes the merchant id as a whole number with no separators or
            // decimals, e.g. 1234 becomes "1234".
            dstHost.MerchantId = this.requestMerchant.MerchantId.ToString("0");

            if (!string.IsNullOrEmpty(executeTrxn.PAN))
            {
                maskedCardNo = executeTrxn.PAN.MaskCard();
            }

            // The adapter is picked from the destination host's message type and format and
            // receives the same merchant, terminal and channel context; IsProcess3DS tells it this
            // conversion is for the 3DS validation step.
            MessagesAdapter messageAdapter = MessagesAdapter.CreateAdapter(dstHost.MessageType, dstHost.MessageFormat);
            messageAdapter.CommunicationLogId = this.CurrCommunicationLog;
            messageAdapter.Host = dstHost;
            messageAdapter.TransactionMerchant = this.requestMerchant;
            messageAdapter.TransactionTerminal = this.requestTerminal;
            messageAdapter.IsWebRequest = true;
            messageAdapter.IsProcess3DS = true;
            messageAdapter.MerchantChannel = merchantChannel;
            ExternalRequestBase extReq = null;
            var extRes = default(ExternalResponseBase);
            extReq = messageAdapter.ConvertToExternalRequest(executeTrxn, dstHost.MessageFormat);

            // Only when conversion produced a request is its text masked and stored; the original
            // extReq object is still what gets sent.
            if (extReq != null)
            {
                string maskedExtReq = extReq.ToString();
                // Masking replaces every occurrence of the full PAN with maskedCardNo, so it only
                // works when the PAN appears verbatim in the serialized request.
                if (!string.IsNullOrWhiteSpace(maskedCardNo) && !string.IsNullOrWhiteSpace(executeTrxn.PAN))
                {
                    maskedExtReq = maskedExtReq.Replace(executeTrxn.PAN, maskedCardNo);
                }
                if (!string.IsNullOrWhiteSpace(executeTrxn.cvv2))
                {
                    // The security code is masked by exact text match, so the pattern must mirror
                    // how each format serializes it. Example: cvv2 "123" on MPGS matches
                    // "securityCode":123 and becomes "securityCode":XXX; on CyberSource the quoted
                    // form "securityCode":"123" is matched; any other format uses the
                    // vpc_CardSecurityCode=123& query form.
                    string cvvFormat = "vpc_CardSecurityCode={0}&";
                    if (dstHost.MessageFormat == MessageFormat.MPGS)
                    {
                        cvvFormat = "\"securityCode\":{0}";
                    }
                    else if (dstHost.MessageFormat == MessageFormat.CyberSource)
                    {
                        cvvFormat = "\"securityCode\":\"{0}\"";
                    }
                    string actualCvv2 = string.Format(cvvFormat, executeTrxn.cvv2);
                    string maskedCvv = string.Format(cvvFormat, "XXX");
                    maskedExtReq = maskedExtReq.Replace(actualCvv2, maskedCvv);
                }
                this.ExternalRequest = maskedExtReq;
                // The enum values of the host's format and type are kept as integers alongside the
                // masked request.
                this.MessageFormatId = Convert.ToInt32(dstHost.MessageFormat);
                this.MessageTypeId = Convert.ToInt32(dstHost.MessageType);
            }

            AdditionalConfigurations additionalConfigs = null;

            // MPGS needs at least one MPGS account on the merchant channel; a null or empty list
            // stops processing before anything is sent.
            if (dstHost.MessageFormat == MessageFormat.MPGS)
            {
                if (merchantChannel.MPGSAccountId == null || !merchantChannel.MPGSAccountId.Any())
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MPGSNotExist);
                }
                additionalConfigs = ComposeMPGSConfg(executeTrxn, _3dsHost.HostID);

                // With 3DS2 the call retrieves stored 3DS2 information, keyed by the request's
                // TxnGuid as order id and ThreeDSId as transaction number; otherwise the payer
                // authentication response is analysed. ComposeMPGSConfg sets Is3ds2 to true.
                if (((MPGSConfigurations)additionalConfigs).Is3ds2)
                {
                    ((MPGSConfigurations)additionalConfigs).TrxnType = MPGSConstants.TransactionType.Retrieve3DS2Information;
                    ((MPGSConfigurations)additionalConfigs).OrderId = requestParameter.TxnGuid;
                    additionalConfigs.TranactionNo = requestParameter.ThreeDSId;
                }
                else
                {
                    ((MPGSConfigurations)additionalConfigs).TrxnType = MPGSConstants.TransactionType.AnalyzePayerAuthResponse;
                }
            }
            else if (dstHost.MessageFormat == MessageFormat.CyberSource)
            {
                // CyberSource likewise requires at least one configured account on the merchant
                // channel.
                if (!merchantChannel.CyberSourceAccountId.Any())
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.CyberSourceNotExist);
                }
                additionalConfigs = FillCyberSourceConfiguration(_3dsHost);
            }

            // The host sends the converted request using the gateway-specific credentials and
            // transaction type prepared above.
            extRes = dstHost.SendMessage(extReq, additionalConfigs);

            if (extRes != null)
            {
                // The adapter fills cardHolderDetails from the raw reply, and the routing result
                // is copied so the failure check below can use it.
                messageAdapter.ConvertFromExternalResponse(extRes, cardHolderDetails);
                this.ExternalResponse = extRes.ToString();
                cardHolderDetails.RoutingResult = extRes.RoutingResult;
            }

            // For MPGS both stored texts are blanked after the exchange, so no MPGS request or
            // response content is kept on this operation.
            if (dstHost.MessageFormat == MessageFormat.MPGS)
            {
                this.ExternalRequest = string.Empty; this.ExternalResponse = string.Empty;
            }

            // A failed routing result ends processing with the generic Process3DS failure message
            // before any gateway-specific checks run.
            if (cardHolderDetails == null || cardHolderDetails.RoutingResult == RoutingResult.Failed)
            {
                responseParameter.Message = base.GetErrorMessage(ErrorMessagesEnum.Process3DSFailed);
                responseParameter.Success = false;
                return;
            }
            else if (dstHost.MessageFormat == MessageFormat.MPGS)
            {
                // The raw reply is cast to MPGSRes here because its result and _3DSecure fields
                // are needed alongside the adapter-converted cardHolderDetails.
                MPGSRes merchantInfo = (MPGSRes)extRes;

                if (((MPGSConfigurations)additionalConfigs).TrxnType == MPGSConstants.TransactionType.AnalyzePayerAuthResponse)
                {
                    // For payer-auth analysis, an "ERROR" result in any letter case or a missing
                    // _3DSecure block is treated as failure.
                    if ("ERROR".Equals(merchantInfo.result, StringComparison.InvariantCultureIgnoreCase) || merchantInfo._3DSecure == null)
                    {
                        responseParameter.Message = base.GetErrorMessage(ErrorMessagesEnum.Process3DSFailed);
                        responseParameter.Success = false;
                        return;
                    }
                    // Outside production, a merchant flagged IsDeclineNot3DS gets an exception for
                    // any non-empty status other than "Y". Example: status "A" in a test
                    // environment with that flag throws here, while in production it passes to the
                    // next check.
                    if (!string.IsNullOrWhiteSpace(cardHolderDetails.PaResStatus)
                        && !cardHolderDetails.PaResStatus.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (SOLRANEX_App_GlobalResources.EnvironmentName != EnvironmentName.Production.ToString())
                        {
                            if (requestMerchant.IsDeclineNot3DS)
                            {
                                throw new SOLRANEXSystemException("Card holder Authentication failed");
                            }
                        }
                    }
                    // Only "Y" or "A", case-insensitive, continue; an empty or other status
                    // returns a description looked up for that status, e.g. "N" returns its
                    // description with Success false.
                    if (string.IsNullOrWhiteSpace(cardHolderDetails.PaResStatus)
                        || (!cardHolderDetails.PaResStatus.Equals("Y", StringComparison.InvariantCultureIgnoreCase)
                         && !cardHolderDetails.PaResStatus.Equals("A", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        responseParameter.Message = PaymentCodesHelper.GetVerStatusDescription(cardHolderDetails.PaResStatus);
                        responseParameter.Success = false;
                        return;
                    }
                }
                else
                {
                    // For 3DS2 retrieval, a "FAILURE" result returns the generic failure, and any
                    // ResponseProceed other than "PROCEED" raises an authentication exception
                    // instead of a failed response.
                    if ("FAILURE".Equals(merchantInfo.result, StringComparison.InvariantCultureIgnoreCase))
                    {
                        responseParameter.Message = base.GetErrorMessage(ErrorMessagesEnum.Process3DSFailed);
                        responseParameter.Success = false;
                        return;
                    }
                    if (!"PROCEED".Equals(cardHolderDetails.ResponseProceed, StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new SOLRANEXSystemException("Card holder Authentication failed");
                    }
                }

                // On success the converted 3DS values are copied into the response; Status carries
                // the ResponseProceed value.
                responseParameter.AcsEci = cardHolderDetails.AcsEci; responseParameter.TransactionId = cardHolderDetails.TransactionId;
                responseParameter.Xid = cardHolderDetails.Xid;
                responseParameter.AuthenticationToken = cardHolderDetails.AuthenticationToken; responseParameter.PaResStatus = cardHolderDetails.PaResStatus;
                responseParameter.VeResEnrolled = cardHolderDetails.VeResEnrolled; responseParameter.Status = cardHolderDetails.ResponseProceed;
                responseParameter.ProtocolVersion = cardHolderDetails.ProtocolVersion;
                responseParameter.TransactionStatus = cardHolderDetails.TransactionStatus;
                responseParameter.Message = cardHolderDetails.Message;
            }
            else if (dstHost.MessageFormat == MessageFormat.CyberSource)
            {
                // The CyberSource reply carries its body as a JSON string in Response, which is
                // deserialized into ValidateAuthenticationRes; an empty body leaves it null and
                // leads to the failure branch below.
                ValidateAuthenticationRes cyberSourceResponse = null;
                CyberSourceRes response = (CyberSourceRes)extRes;
                if (response != null && !string.IsNullOrWhiteSpace(response.Response))
                {
                    cyberSourceResponse = JsonConvert.DeserializeObject<ValidateAuthenticationRes>(response.Response);
                }

                if (cyberSourceResponse != null)
                {
                    // Status is returned even when authentication is later judged failed, so the
                    // caller can see the gateway's status text.
                    responseParameter.Status = cyberSourceResponse.status;
                }

                // Only a status of exactly "AUTHENTICATION_SUCCESSFUL" with authentication details
                // present goes on to field-level checks; anything else fails with
                // AuthenticationFailed.
                if (cyberSourceResponse != null && !string.IsNullOrWhiteSpace(cyberSourceResponse.status)
                     && cyberSourceResponse.status == "AUTHENTICATION_SUCCESSFUL"
                     && cyberSourceResponse.consumerAuthenticationInformation != null)
                {
                    var isMaster = requestParameter.PAN.IsMasterCard();
                    responseParameter.PaResStatus = cyberSourceResponse.consumerAuthenticationInformation.paresStatus;
                    responseParameter.ucafAuthenticationData = cyberSourceResponse.consumerAuthenticationInformation.ucafAuthenticationData;
                    responseParameter.ThreeDScavv = cyberSourceResponse.consumerAuthenticationInformation.cavv;
                    responseParameter.cavvAlgorithm = cyberSourceResponse.consumerAuthenticationInformation.cavvAlgorithm;
                    responseParameter.VeResEnrolled = cyberSourceResponse.consumerAuthenticationInformation.veresEnrolled;
                    // Mastercard cards take the raw ECI value, other cards the normalised eci
                    // field, so the ECI comparisons below see scheme-specific values.
                    responseParameter.AcsEci = isMaster ? cyberSourceResponse.consumerAuthenticationInformation.eciRaw : cyberSourceResponse.consumerAuthenticationInformation.eci;
                    responseParameter.Xid = cyberSourceResponse.consumerAuthenticationInformation.xid;
                    responseParameter.indicator = cyberSourceResponse.consumerAuthenticationInformation.indicator;
                    responseParameter.specificationVersion = cyberSourceResponse.consumerAuthenticationInformation.specificationVersion;
                    responseParameter.ucafCollectionIndicator = cyberSourceResponse.consumerAuthenticationInformation.ucafCollectionIndicator;
                    responseParameter.directoryServerTransactionId = cyberSourceResponse.consumerAuthenticationInformation.directoryServerTransactionId;
                    var is3dSec2 = false;
                    // is3dSec2 is true when specificationVersion starts with "1". Example: "1.0.2"
                    // gives true, "2.2.0" gives false, and an empty version leaves it false.
                    if (!string.IsNullOrWhiteSpace(responseParameter.specificationVersion))
                    {
                        is3dSec2 = responseParameter.specificationVersion.Substring(0, 1) == "1";
                    }
                    var isSuccess = false;
                    // This stricter check needs the returned Xid to equal the request's ThreeDSXId
                    // and is3dSec2 to be true. Beyond the Visa cases, it accepts Visa indicator
                    // "internet" with ECI "07", status "U" and no CAVV. For Mastercard it needs
                    // indicator "spa" with UCAF data and status "Y" with collection indicator "2",
                    // or status "A" with "1", or indicator "internet", status "U", no UCAF data
                    // and collection indicator "0". Example: spa, "A", UCAF data, indicator "1"
                    // succeeds; the same with "2" fails.
                    if (responseParameter.Xid == requestParameter.ThreeDSXId && is3dSec2)
                    {

                        //If Scheme is Visa
                        // Successful Full Authentication:ECI = 05, Authentication Data (CAVV) = valid, PARes Status = Y
                        // Successful Full Attempts Authentication: ECI = 06, Authentication Data(CAVV) = valid, PARes Status = A
                        // Failed Authentication: ECI = 07
                        isSuccess = /*Visa */ (!isMaster && !string.IsNullOrWhiteSpace(responseParameter.ThreeDScavv)
                                                       && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                       && responseParameter.indicator == "vbv"
                                                       && !string.IsNullOrWhiteSpace(responseParameter.AcsEci) && responseParameter.AcsEci == "05"
                                                       && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "Y"
                                                       )
                                                       || (!isMaster && !string.IsNullOrWhiteSpace(responseParameter.ThreeDScavv)
                                                       && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                       && responseParameter.indicator == "vbv_attempted"
                                                       && !string.IsNullOrWhiteSpace(responseParameter.AcsEci) && responseParameter.AcsEci == "06"
                                                       && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "A")
                                                       || (!isMaster && string.IsNullOrWhiteSpace(responseParameter.ThreeDScavv)
                                                       && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                       && responseParameter.indicator == "internet"
                                                       && !string.IsNullOrWhiteSpace(responseParameter.AcsEci) && responseParameter.AcsEci == "07"
                                                       && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "U")
                                                       /*Master*/ || (isMaster && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                            && responseParameter.indicator == "spa"
                                                            && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "Y"
                                                            && !string.IsNullOrWhiteSpace(responseParameter.ucafAuthenticationData)
                                                            && !string.IsNullOrWhiteSpace(responseParameter.ucafCollectionIndicator) && responseParameter.ucafCollectionIndicator == "2")
                                                       || (isMaster && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                            && responseParameter.indicator == "spa"
                                                            && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "A"
                                                            && !string.IsNullOrWhiteSpace(responseParameter.ucafAuthenticationData)
                                                            && !string.IsNullOrWhiteSpace(responseParameter.ucafCollectionIndicator) && responseParameter.ucafCollectionIndicator == "1")
                                                       || (isMaster && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                            && responseParameter.indicator == "internet"
                                                            && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "U"
                                                            && string.IsNullOrWhiteSpace(responseParameter.ucafAuthenticationData)
                                                            && !string.IsNullOrWhiteSpace(responseParameter.ucafCollectionIndicator)
                                                            && responseParameter.ucafCollectionIndicator == "0");
                    }
                    else if (!isSuccess)
                    {
                        // The account matching the destination host's HostRefId supplies the
                        // Is3ds2 flag; no matching account counts as false.
                        var isCyber3dSec2 = merchantChannel.CyberSourceAccountId.FirstOrDefault(s => s.HostRefId == dstHost.HostRefId)?.Is3ds2 ?? false;
                        // These looser rules apply only when is3dSec2 differs from the account's
                        // Is3ds2 flag. Example: version "2.2.0" with an account flagged Is3ds2 is
                        // checked here, while matching values leave isSuccess false. Visa also
                        // passes with indicator "internet" or "vbv_failure", ECI "07", status "U"
                        // and no CAVV. Mastercard passes with "spa", status "Y" and UCAF data
                        // regardless of collection indicator, or "internet", status "U" and no
                        // UCAF data. No "A" status is accepted here.
                        if ((!is3dSec2 && isCyber3dSec2) || (is3dSec2 && !isCyber3dSec2))
                        {
                            //If Scheme is Visa
                            // Successful Full Authentication:ECI = 05, Authentication Data (CAVV) = valid, PARes Status = Y
                            // Failed Authentication: ECI = 07
                            isSuccess = (!isMaster && !string.IsNullOrWhiteSpace(responseParameter.ThreeDScavv)
                                                          && !string.IsNullOrWhiteSpace(responseParameter.indicator) && responseParameter.indicator == "vbv"
                                                          && !string.IsNullOrWhiteSpace(responseParameter.AcsEci) && responseParameter.AcsEci == "05"
                                                          && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "Y")
                                                          || (!isMaster && string.IsNullOrWhiteSpace(responseParameter.ThreeDScavv) && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                          && (responseParameter.indicator == "internet" || responseParameter.indicator == "vbv_failure") && !string.IsNullOrWhiteSpace(responseParameter.AcsEci)
                                                          && responseParameter.AcsEci == "07"
                                                          && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "U")
                                                          || (isMaster && !string.IsNullOrWhiteSpace(responseParameter.indicator)
                                                          && responseParameter.indicator == "spa"
                                                          && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "Y"
                                                          && !string.IsNullOrWhiteSpace(responseParameter.ucafAuthenticationData))
                                                          || (isMaster && !string.IsNullOrWhiteSpace(responseParameter.indicator) && responseParameter.indicator == "internet"
                                                          && !string.IsNullOrWhiteSpace(responseParameter.PaResStatus) && responseParameter.PaResStatus == "U"
                                                          && string.IsNullOrWhiteSpace(responseParameter.ucafAuthenticationData));
                        }
                    }

                    // Any combination that matched none of the accepted patterns fails with the
                    // authentication-failed message.
                    if (!isSuccess)
                    {
                        responseParameter.Message = ErrorMessages.AuthenticationFailed;
                        responseParameter.Success = false;
                        return;
                    }
                }
                else
                {
                    responseParameter.Message = ErrorMessages.AuthenticationFailed;
                    responseParameter.Success = false;
                    return;
                }
            }
            // Reached when the gateway checks passed, or when the host format is neither MPGS nor
            // CyberSource and routing did not fail.
            responseParameter.Success = true;
        }
        /// <summary>
        /// Loads the MPGS account for the merchant channel's support-services reference, the
        /// merchant's bank (0 when the bank id is null) and the host's HostRefId, then decrypts its
        /// name, URL, user and password. If the host id is not in HostsList, an empty account
        /// object is used instead. Is3ds2 is set to true, which sends ExecuteInternal down the
        /// Retrieve3DS2Information path.
        /// </summary>
        private MPGSConfigurations ComposeMPGSConfg(ExecuteTransactionReq transaction, int hostId)
        {
            HostsCommunicator _3dsHost = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostID == hostId);
            MPGSAccount vm = new MPGSAccount();
            if (_3dsHost != null)
            {
                vm = MPGSAccountDBHelper.GetMPGSAccountByMerchantRefIdTxn(merchantChannel.MerchantRefIdForSupportServices, requestMerchant.BankId.GetValueOrDefault(), _3dsHost.HostRefId);
            }
            MPGSConfigurations confg = new MPGSConfigurations()
            {
                MerchantName = RC4DataEncryption.DecryptData(vm.MerchantName),
                URL = RC4DataEncryption.DecryptData(vm.URL),
                MPGSUser = RC4DataEncryption.DecryptData(vm.UserName),
                MPGSPass = RC4DataEncryption.DecryptData(vm.Password),
                _3DSecureId = transaction.ThreeDSId,
                IsWebRequest = true,
                IsSubMerchant = vm.IsSubMerchant,
                Is3ds2 = true
            };
            return confg;
        }
        /// <summary>
        /// Takes the first CyberSource account whose HostRefId matches the 3DS host and decrypts
        /// its merchant id, key id and secret key into the configuration. If none matches, those
        /// credentials stay unset, but the web flag and the Validate3DS transaction type are still
        /// applied.
        /// </summary>
        private CybersourceConfigurations FillCyberSourceConfiguration(HostsCommunicator _3dsHost)
        {
            CybersourceConfigurations cyberSourceAdditionalConfg = new CybersourceConfigurations();
            if (merchantChannel.CyberSourceAccountId.Any())
            {
                CyberSourceAccountVM vm = merchantChannel.CyberSourceAccountId.FirstOrDefault(s => s.HostRefId == _3dsHost.HostRefId);
                if (vm != null)
                {
                    cyberSourceAdditionalConfg.CyberMerchantId = RC4DataEncryption.DecryptData(vm.MerchantId);
                    cyberSourceAdditionalConfg.CyberSourceKeyId = RC4DataEncryption.DecryptData(vm.KeyId);
                    cyberSourceAdditionalConfg.CyberSourceSecretKey = RC4DataEncryption.DecryptData(vm.SecretKey);
                }
            }
            cyberSourceAdditionalConfg.IsWebRequest = true;
            cyberSourceAdditionalConfg.TxnTypeId = CyberSourceConstants.TrasnactionType.Validate3DS;
            return cyberSourceAdditionalConfg;
        }
        #endregion
    }
}
