/*
 * Exposes the PayMob operation with its request and response types fixed so it can be created
 * directly.
 */
using Common.Message.CubeMessages;
using Framework.Core;
using Newtonsoft.Json;
using RestSharp;

namespace SOLRANEX.CubeManagement
{
    public class ExecutePayMob : ExecutePayMob<PayMobReq, PayMobRes>
    {
        public ExecutePayMob() : base()
        {

        }
    }
}
