using Common.Constants;
using Common.Constants.MpgsConstants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CybersourceMessages;
using Common.Message.IntegrationMessages.CyberSource;
using Common.Message.IntegrationMessages.MPGS;
using Framework.Core;
using Framework.Core.BusinessEntities.Mari3ValidationLayer;
using Framework.Manager.Rules.ConfigurableValidator.Rules;
using SOLRANEX.HostsCommunicatorEngine;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using MessageBlock = Common.Constants.Cybersource.MessageBlock;

namespace SOLRANEX.CubeManagement
{
    public class Check3DS : Check3DS<Check3DSReq, Check3DSRes> { }
}
