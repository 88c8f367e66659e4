/*
 * Adds no fields of its own; any result comes through TransformResponseBase.
 */
using Common.Message.CubeMessages.PayLink;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
   public class CheckTransferLogisticRes : TransformResponseBase
    {
    }
}
