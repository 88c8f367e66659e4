/*
 * Builds a card transaction from the request, picks a 3-D Secure host and sends the adapter-built
 * check through it, then maps the answer onto Check3DSRes. The host is chosen either by explicit
 * host id or, failing that, by gateway id. The adapter's converted answer is supplemented by
 * fields parsed from the raw CyberSource or EPG response. The masked external request and the
 * response are kept on the operation, except for MPGS, where both are cleared. A missing host or
 * missing gateway accounts throw, a failed route answers Success false with a message, and a
 * refused EPG registration returns early with only a message.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Core;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using CyberSourceRes = Common.Message.IntegrationMessages.CyberSource.CyberSourceRes;
using EPGRes = Common.Message.IntegrationMessages.EPG.EPGRes;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Checks with the merchant's 3-D Secure gateway (MPGS or CyberSource) whether a card takes part in 3-D Secure and,
    /// when it does, answers where the card holder authenticates (ACS address) and with what (PaReq / JWT);
    /// Process3DS then checks the result of that authentication.
    /// </summary>
    public class Check3DS<T, R> : PayLinkOperationBase<T, R>
        where T : Check3DSReq, new()
        where R : Check3DSRes, new()
    {
        /// <summary>
        /// Used only by Find3DSHost, and only when no host was found by the request's explicit
        /// _3dHostId.
        /// </summary>
        private const int MPGSGatewayId = 3;
        private const int CyberSourceGatewayId = 4;

        /// <summary>
        /// Masks PAN and cvv2 on the live request object, serializes it, then restores both values.
        /// The restore must follow the serialization, or ExecuteInternal would go on with the
        /// masked card data. For example, a cvv2 of "123" is logged as "XXX".
        /// </summary>
        protected override string GetRequestForLog(T requestParameter)
        {
            string actualPan = requestParameter.PAN, actualCvv2 = requestParameter.cvv2;
            if (!string.IsNullOrWhiteSpace(requestParameter.PAN))
            {
                requestParameter.PAN = requestParameter.PAN.MaskCard();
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

        protected override void ExecuteInternal(T requestParameter, R responseParameter)
        {
            // Copies the card, amount, trace number and browser data from the request;
            // IsWebRequest is set both here and on the adapter below.
            var executeTrxn = new ExecuteTransactionReq
            {
                CardAcceptorTerminalID = requestParameter.TerminalId,
                CardAcceptorIDcode = requestParameter.MerchantId,
                GatewayId = requestParameter.GatewayId,
                PAN = requestParameter.PAN,
                DateExpiration = requestParameter.DateExpiration,
                cvv2 = requestParameter.cvv2,
                AmountTrxn = requestParameter.AmountTrxn.ToString(),
                CurrencyCodeTrxn = requestParameter.CurrencyCodeTrxn,
                SystemTraceNr = requestParameter.STAN,
                CardHolderName = requestParameter.CardHolderName,
                email = requestParameter.Email,
                DeviceFingerPrint = requestParameter.DeviceFingerPrint,
                ResponseUrl = requestParameter.ResponseURL,
                IsWebRequest = true,
            };

            // With no host found, the operation throws a system error rather than a business one.
            HostsCommunicator _3dsHost = Find3DSHost(requestParameter);
            if (_3dsHost == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants._3DSHostNotExist);
            }
            executeTrxn.HostID = _3dsHost.HostID;

            // Fetches the host again by id as a HostsCommunicatorWithVariables, and tags it with
            // the communication log id and merchant id for this exchange. ToString("0") writes the
            // merchant id with no decimals or separators.
            HostsCommunicatorWithVariables dstHost = MWServer.Instance.HostsFactory.GetHost(executeTrxn.HostID);
            if (dstHost == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
            }
            dstHost.CommunicationLogId = this.CurrCommunicationLog;
            dstHost.MerchantId = this.requestMerchant.MerchantId.ToString("0");

            // These adapter properties are set before the conversion below, so the conversion sees
            // the merchant, terminal, channel and the IsCheck3DS flag.
            MessagesAdapter messageAdapter = MessagesAdapter.CreateAdapter(dstHost.MessageType, dstHost.MessageFormat);
            messageAdapter.CommunicationLogId = this.CurrCommunicationLog;
            messageAdapter.Host = dstHost;
            messageAdapter.TransactionMerchant = this.requestMerchant;
            messageAdapter.TransactionTerminal = this.requestTerminal;
            messageAdapter.IsWebRequest = true;
            messageAdapter.IsCheck3DS = true;
            messageAdapter.MerchantChannel = merchantChannel;

            ExternalRequestBase extReq = messageAdapter.ConvertToExternalRequest(executeTrxn, dstHost.MessageFormat);
            // A null external request is not logged, but it is still passed to SendMessage below.
            if (extReq != null)
            {
                string maskedExtReq = extReq.ToString();
                if (!string.IsNullOrWhiteSpace(executeTrxn.PAN))
                {
                    // Only exact occurrences of the full PAN in the string form are replaced with
                    // the masked card.
                    maskedExtReq = maskedExtReq.Replace(executeTrxn.PAN, executeTrxn.PAN.MaskCard());
                }
                this.ExternalRequest = maskedExtReq;
                this.MessageFormatId = Convert.ToInt32(dstHost.MessageFormat);
                this.MessageTypeId = Convert.ToInt32(dstHost.MessageType);
            }

            // Stays null for formats other than MPGS and CyberSource, such as EPG, so those hosts
            // are sent nothing extra.
            AdditionalConfigurations additionalConfigs = null;
            if (dstHost.MessageFormat == MessageFormat.MPGS)
            {
                // An MPGS check needs at least one MPGS account on the channel, although the
                // credentials themselves are read from the database in ComposeMPGSConfg.
                if (merchantChannel.MPGSAccountId == null || !merchantChannel.MPGSAccountId.Any())
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MPGSNotExist);
                }
                additionalConfigs = ComposeMPGSConfg(requestParameter, _3dsHost);
            }
            else if (dstHost.MessageFormat == MessageFormat.CyberSource)
            {
                // For CyberSource, the credentials come from the channel's account whose HostRefId
                // matches the chosen host.
                if (merchantChannel.CyberSourceAccountId == null || !merchantChannel.CyberSourceAccountId.Any())
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.CyberSourceNotExist);
                }
                additionalConfigs = FillCyberSourceConfiguration(_3dsHost);
            }

            // Collects the answer from two sources: the adapter's conversion and the raw
            // CyberSource or EPG response parsed below.
            ExecuteTransactionRes cardHolderDetails = new ExecuteTransactionRes();
            ExternalResponseBase extRes = dstHost.SendMessage(extReq, additionalConfigs);
            if (extRes != null)
            {
                // The RoutingResult is copied so that the failure check further down can see it.
                messageAdapter.ConvertFromExternalResponse(extRes, cardHolderDetails);
                this.ExternalResponse = extRes.ToString();
                cardHolderDetails.RoutingResult = extRes.RoutingResult;
            }
            // For MPGS, nothing of the exchange is kept in the operation's ExternalRequest or
            // ExternalResponse.
            if (dstHost.MessageFormat == MessageFormat.MPGS)
            {
                this.ExternalRequest = string.Empty;
                this.ExternalResponse = string.Empty;
            }
            else if (extRes is CyberSourceRes && !string.IsNullOrWhiteSpace(((CyberSourceRes)extRes).Response))
            {
                // CyberSource's enrollment check: the ACS and PaReq of an enrolled card
                var enrollment = JsonConvert.DeserializeObject<Common.Message.IntegrationMessages.CyberSource.ValidateAuthenticationRes>(((CyberSourceRes)extRes).Response);
                // When consumerAuthenticationInformation is absent, only the status message is
                // taken.
                var authentication = enrollment.consumerAuthenticationInformation;
                if (authentication != null)
                {
                    cardHolderDetails.VeResEnrolled = authentication.veresEnrolled;
                    cardHolderDetails.AcsUrl = authentication.acsUrl;
                    cardHolderDetails.PaReq = authentication.pareq;
                    cardHolderDetails.Xid = authentication.xid;
                    cardHolderDetails.ThreeDSecureId = authentication.authenticationTransactionId;
                    cardHolderDetails.ProtocolVersion = authentication.specificationVersion;
                }
                cardHolderDetails.Message = enrollment.status;
            }
            else if (extRes is EPGRes && !string.IsNullOrWhiteSpace(((EPGRes)extRes).Response))
            {
                // EPG's registration: the holder pays at EPG's payment portal with the registered transaction's id
                var registration = JsonConvert.DeserializeObject<Common.Message.IntegrationMessages.EPG.FinalizationRes>(((EPGRes)extRes).Response).Transaction;
                // A ResponseCode of "0" means the registration was accepted. Any other code, or no
                // Transaction at all, returns with the gateway's description (or the generic
                // Check3DSFailed text) and maps no other field.
                if (registration == null || registration.ResponseCode != "0")
                {
                    responseParameter.Message = registration == null ? base.GetErrorMessage(ErrorMessagesEnum.Check3DSFailed) : registration.ResponseDescription;
                    return;
                }
                // A registered EPG transaction is treated as enrolled: the payment portal stands
                // in for the ACS address and the transaction id for the Xid.
                cardHolderDetails.VeResEnrolled = "Y";
                cardHolderDetails.AcsUrl = registration.PaymentPortal;
                cardHolderDetails.Xid = registration.TransactionID;
            }

            // Runs after the CyberSource parsing, so a failed route overrides anything parsed
            // there and answers Success false.
            if (extRes == null || cardHolderDetails.RoutingResult == RoutingResult.Failed)
            {
                responseParameter.Message = base.GetErrorMessage(ErrorMessagesEnum.Check3DSFailed);
                responseParameter.Success = false;
                return;
            }

            responseParameter.VeResEnrolled = cardHolderDetails.VeResEnrolled;
            // Either signal is enough. For example, VeResEnrolled "y" with no ACS, or a null
            // VeResEnrolled with an ACS address, both give IsEnrolled true.
            responseParameter.IsEnrolled = "Y".Equals(cardHolderDetails.VeResEnrolled, StringComparison.InvariantCultureIgnoreCase)
                || !string.IsNullOrWhiteSpace(cardHolderDetails.AcsUrl);
            responseParameter.ThreeDSId = cardHolderDetails.ThreeDSecureId;
            responseParameter.ThreeDSXId = cardHolderDetails.Xid;
            responseParameter.PaymentServerURL = cardHolderDetails.AcsUrl;
            // Command carries the PaReq that the holder's browser posts to the ACS address in
            // PaymentServerURL.
            responseParameter.Command = cardHolderDetails.PaReq;
            responseParameter.Status = cardHolderDetails.ResponseProceed;
            responseParameter.ProtocolVersion = cardHolderDetails.ProtocolVersion;
            // An enrolled card shows the gateway's message, while an unenrolled one shows the
            // description of its VeResEnrolled code from PaymentCodesHelper.
            responseParameter.Message = responseParameter.IsEnrolled
                ? cardHolderDetails.Message
                : PaymentCodesHelper.GetVerStatusDescription(cardHolderDetails.VeResEnrolled);
            responseParameter.Success = true;
        }

        /// <summary>The host asked for (_3dHostId), else the first host of the gateway's message format.</summary>
        private HostsCommunicator Find3DSHost(T requestParameter)
        {
            HostsCommunicator _3dsHost = null;
            // An explicit host id is tried first; if none is given, or the id is not in the hosts
            // list, the lookup falls back to the gateway id.
            if (requestParameter._3dHostId > 0)
            {
                _3dsHost = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostID == requestParameter._3dHostId);
            }
            if (_3dsHost == null)
            {
                MessageFormat? messageFormat = null;
                // For example, GatewayId 4 picks the first CyberSource host and 3 the first MPGS
                // host; any other id leaves the result null.
                if (requestParameter.GatewayId == CyberSourceGatewayId)
                {
                    messageFormat = MessageFormat.CyberSource;
                }
                else if (requestParameter.GatewayId == MPGSGatewayId)
                {
                    messageFormat = MessageFormat.MPGS;
                }
                if (messageFormat.HasValue)
                {
                    _3dsHost = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.MessageFormat == messageFormat.Value);
                }
            }
            return _3dsHost;
        }

        /// <summary>
        /// Reads the MPGS account by the channel's support-services merchant reference, the bank id
        /// (0 when the merchant has none) and the host's HostRefId. When no account is found, an
        /// empty MPGSAccount is used and its fields are passed to DecryptData as they are. When
        /// TxnGuid is blank, _3DSecureId becomes a new 32-digit GUID in "N" form, while OrderId
        /// takes TxnGuid as given.
        /// </summary>
        private MPGSConfigurations ComposeMPGSConfg(T requestParameter, HostsCommunicator _3dsHost)
        {
            MPGSAccount vm = MPGSAccountDBHelper.GetMPGSAccountByMerchantRefIdTxn(merchantChannel.MerchantRefIdForSupportServices,
                requestMerchant.BankId.GetValueOrDefault(), _3dsHost.HostRefId) ?? new MPGSAccount();
            return new MPGSConfigurations()
            {
                MerchantName = RC4DataEncryption.DecryptData(vm.MerchantName),
                URL = RC4DataEncryption.DecryptData(vm.URL),
                MPGSUser = RC4DataEncryption.DecryptData(vm.UserName),
                MPGSPass = RC4DataEncryption.DecryptData(vm.Password),
                _3DSecureId = string.IsNullOrWhiteSpace(requestParameter.TxnGuid) ? Guid.NewGuid().ToString("N") : requestParameter.TxnGuid,
                OrderId = requestParameter.TxnGuid,
                IsWebRequest = true,
                IsSubMerchant = vm.IsSubMerchant,
                TrxnType = MPGSConstants.TransactionType.Check3DSEnrollment
            };
        }

        /// <summary>
        /// When no channel account matches the host's HostRefId, the credentials stay unset, but
        /// IsWebRequest and the transaction type are still filled in.
        /// </summary>
        private CybersourceConfigurations FillCyberSourceConfiguration(HostsCommunicator _3dsHost)
        {
            CybersourceConfigurations cyberSourceAdditionalConfg = new CybersourceConfigurations();
            CyberSourceAccountVM vm = merchantChannel.CyberSourceAccountId.FirstOrDefault(s => s.HostRefId == _3dsHost.HostRefId);
            if (vm != null)
            {
                cyberSourceAdditionalConfg.CyberMerchantId = RC4DataEncryption.DecryptData(vm.MerchantId);
                cyberSourceAdditionalConfg.CyberSourceKeyId = RC4DataEncryption.DecryptData(vm.KeyId);
                cyberSourceAdditionalConfg.CyberSourceSecretKey = RC4DataEncryption.DecryptData(vm.SecretKey);
            }
            cyberSourceAdditionalConfg.IsWebRequest = true;
            // the CyberSource adapter runs a 3-D Secure check as its Validate3DS transaction
            cyberSourceAdditionalConfg.TxnTypeId = CyberSourceConstants.TrasnactionType.Validate3DS;
            return cyberSourceAdditionalConfg;
        }
    }
}
