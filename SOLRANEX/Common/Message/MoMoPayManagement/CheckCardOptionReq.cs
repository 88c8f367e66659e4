/*
 * Adds no fields; everything it carries comes from PayLinkRequestBase.
 */
using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
  public  class CheckCardOptionReq : PayLinkRequestBase
    {
    }
}
