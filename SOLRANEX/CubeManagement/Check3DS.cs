/*
 * Binds the generic 3-D Secure check operation to its concrete request and response message types,
 * adding no behaviour of its own.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages.CyberSource;
using Common.Message.IntegrationMessages.MPGS;
using Framework.Core;
using SOLRANEX.HostsCommunicatorEngine;
using Newtonsoft.Json;
using SOLRANEX.Adapters;

namespace SOLRANEX.CubeManagement
{
    public class Check3DS : Check3DS<Check3DSReq, Check3DSRes> { }
}
